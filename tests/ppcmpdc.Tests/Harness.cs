using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ppcmpdc;
using ppcmpdc.Player;
using zmpclientlib;
using Xunit;
using AppSettings = ppcmpdc.Settings;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ppcmpdc.Tests
{
    /// <summary>
    /// The server stand-in run as a user runs it, on a free loopback port, with a small library
    /// of its own (song 1 has a cover); it records the requests it prints.
    /// </summary>
    public sealed class ServerProcess : IDisposable
    {
        public const string Songs = "Alpha\tOne\tFirst\t1\t100\tcover.png\nAlpha\tTwo\tFirst\t2\t110\nAlpha\tThree\tSecond\t1\t120\nBeta\tFour\tThird\t1\t130\n";
        public readonly int Port = FreePort();
        public readonly string LibraryPath;
        public readonly Process Process;
        private readonly List<string> requests = new List<string>();

        public ServerProcess()
        {
            string dir = Path.Combine(Path.GetTempPath(), "zmptest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            using (Bitmap cover = new Bitmap(40, 40))
            {
                cover.Save(Path.Combine(dir, "cover.png"));
            }
            LibraryPath = Path.Combine(dir, "library.txt");
            File.WriteAllText(LibraryPath, Songs);
            Process = Process.Start(new ProcessStartInfo("mono", Path.Combine(Ui.Here, "zmpserver.exe") + " " + LibraryPath + " " + Port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            Process.OutputDataReceived += (s, e) => { lock (requests) { if (e.Data != null) requests.Add(e.Data); } };
            Process.BeginOutputReadLine();
            Assert.True(Ui.Until(() => Count("zmpserver:") > 0, 20000), "server did not start");
        }

        /// <summary>
        /// How many printed lines start with request: "albums Alpha", say.
        /// </summary>
        public int Count(string request)
        {
            lock (requests)
            {
                return requests.Count(r => r.StartsWith(request));
            }
        }

        public Client Connect()
        {
            Client client = new Client();
            client.Hostname = "127.0.0.1";
            client.Port = Port;
            client.connect();
            return client;
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            if (!Process.HasExited)
            {
                Process.Kill();
            }
        }
    }

    /// <summary>
    /// One server for all the app's tests, so the panels' static caches see its versions go up;
    /// a probe client reads back the server's queue and state.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        public readonly ServerProcess Server = new ServerProcess();
        public readonly Client Probe;

        public AppFixture()
        {
            AppSettings.host = "127.0.0.1";
            AppSettings.port = Server.Port;
            Probe = Server.Connect();
            // kept open however long a test leaves it idle
            Probe.Timeout = int.MaxValue;
        }

        public void Dispose()
        {
            Probe.disconnect();
            Server.Dispose();
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }

    public static class Ui
    {
        public static readonly string Here = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Pumps the message loop until the condition holds or the time runs out.
        /// </summary>
        public static bool Until(Func<bool> condition, int ms = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > ms)
                {
                    return false;
                }
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        public static T Field<T>(object owner, string name)
        {
            Type type = owner as Type ?? owner.GetType();
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
                if (field != null)
                {
                    return (T)field.GetValue(owner is Type ? null : owner);
                }
            }
            throw new MissingFieldException(name);
        }

        /// <summary>
        /// Sends the control the mouse messages of a press and a release (with a move between
        /// when toY differs), as the windowing system does for a tap or a drag.
        /// </summary>
        public static void Tap(Control control, int x = -1, int y = -1, int toY = -1)
        {
            x = x < 0 ? control.Width / 2 : x;
            y = y < 0 ? control.Height / 2 : y;
            toY = toY < 0 ? y : toY;
            send(control, 0x201, 1, x, y);
            if (toY != y)
            {
                send(control, 0x200, 1, x, (y + toY) / 2);
                send(control, 0x200, 1, x, toY);
            }
            send(control, 0x202, 0, x, toY);
            Application.DoEvents();
        }

        private static void send(Control control, int msg, int buttons, int x, int y)
        {
            object[] args = { System.Windows.Forms.Message.Create(control.Handle, msg, (IntPtr)buttons, (IntPtr)((y << 16) | x)) };
            typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, args);
        }

        /// <summary>
        /// Runs action; closes each message box it opens and returns the text of the last.
        /// </summary>
        public static string MessageBoxText(Action action)
        {
            string text = null;
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                timer.Interval = 100;
                timer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        text = Field<string>(box, "msgbox_text");
                        box.Close();
                    }
                };
                timer.Start();
                action();
                Until(() => text != null, 3000);
            }
            return text;
        }

        /// <summary>
        /// Sends a command through client and waits for its decoded reply.
        /// </summary>
        public static T Ask<T>(Client client, Action<CommandCallback> send)
        {
            object result = null;
            ManualResetEvent done = new ManualResetEvent(false);
            send(r => { result = r; done.Set(); });
            Assert.True(done.WaitOne(5000), "no reply");
            return (T)result;
        }

        public static MainForm1 OpenApp()
        {
            MainForm1 form = new MainForm1();
            form.Show();
            PlayerPanel player = Field<PlayerPanel>(form, "player");
            Assert.True(Until(() => !Field<bool>(player, "isRefreshing")), "no status shown");
            return form;
        }

        /// <summary>
        /// Hides the player (which stops its poll), disposes the form, which disconnects, and
        /// drops what the app's client still had queued, so the next test starts clean.
        /// </summary>
        public static void CloseApp(MainForm1 form)
        {
            if (!form.IsDisposed)
            {
                Field<PlayerPanel>(form, "player").Visible = false;
                form.Dispose();
            }
            Client client = Field<Client>(typeof(MainForm1), "s_zmpClient");
            Assert.True(Until(() => !client.isConnected()), "still connected");
            Field<IList>(client, "requests").Clear();
            Field<IList>(client, "responses").Clear();
            typeof(MainForm1).GetField("stopping", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }
    }
}
