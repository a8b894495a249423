// Stand-in for the ZMP music player server, which can't be had. It keeps a real library and play
// queue and computes every reply from them; it plays no sound. Each message is a 7-byte ASCII
// header (2 hex digits of id, 5 of payload length) and the payload; a reply carries the id of its
// request. Start: zmpserver.exe LIBRARY [PORT], listening on 127.0.0.1, port 6600 unless given.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace zmpserver
{
    class Entry
    {
        public int Id;
        public Song Song;
    }

    class Server
    {
        private static readonly Encoding encoding = Encoding.UTF8;

        private object sync = new object();
        private Library library;
        private List<Entry> queue = new List<Entry>();
        private int nextEntryId = 1;
        private int plsVersion = 1;
        // the current queue entry's id, -1 when there is none
        private int current = -1;
        private string state = "stop";
        private bool repeat = false, random = false;
        private Random rnd = new Random();

        static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: zmpserver.exe LIBRARY [PORT]");
                Environment.Exit(2);
            }
            int port = args.Length > 1 ? int.Parse(args[1]) : 6600;
            Server server = new Server();
            server.library = new Library(args[0]);
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("zmpserver: " + server.library.Songs.Count + " songs, listening on 127.0.0.1:" + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Thread thread = new Thread(() => server.serve(client));
                thread.IsBackground = true;
                thread.Start();
            }
        }

        /// <summary>
        /// Answers one connection's requests in order until it closes or sends close.
        /// </summary>
        private void serve(TcpClient client)
        {
            try
            {
                serveRequests(client);
            }
            catch (IOException)
            {
                // the client went away in the middle of a request or reply
            }
        }

        private void serveRequests(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                byte[] header = new byte[7];
                while (readFully(stream, header))
                {
                    string head = encoding.GetString(header);
                    int id = int.Parse(head.Substring(0, 2), NumberStyles.HexNumber);
                    byte[] payload = new byte[int.Parse(head.Substring(2), NumberStyles.HexNumber)];
                    if (!readFully(stream, payload))
                    {
                        return;
                    }
                    string[] fields = encoding.GetString(payload).Split('\t');
                    // one line a request, so a run shows what the client asked
                    Console.WriteLine(string.Join(" ", fields));
                    byte[] reply;
                    lock (sync)
                    {
                        try
                        {
                            reply = handle(fields);
                        }
                        catch (Exception e)
                        {
                            reply = encoding.GetBytes("ERR " + e.Message);
                        }
                    }
                    byte[] replyHeader = encoding.GetBytes(id.ToString("X2") + reply.Length.ToString("X5"));
                    stream.Write(replyHeader.Concat(reply).ToArray(), 0, replyHeader.Length + reply.Length);
                    if (fields[0] == "close")
                    {
                        return;
                    }
                    if (fields[0] == "shutdown")
                    {
                        Environment.Exit(0);
                    }
                }
            }
        }

        private static bool readFully(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        private byte[] handle(string[] f)
        {
            library.Refresh();
            string reply = "";
            switch (f[0])
            {
                case "artists":
                    reply = string.Join("\t", library.Songs.Select(s => s.Artist).Distinct());
                    break;
                case "albums":
                    reply = string.Join("\t", library.Songs.Where(s => s.Artist == f[1]).Select(s => s.Album).Distinct());
                    break;
                case "songs":
                    reply = string.Join("\n", library.Songs.Where(s => s.Artist == f[1] && s.Album == f[2]).Select(s => s.Row(s.Id)));
                    break;
                case "playlist":
                    reply = string.Join("\n", queue.Select(e => e.Song.Row(e.Id)));
                    break;
                case "plsver":
                    reply = "plsver=" + plsVersion;
                    break;
                case "plsinfo":
                    Entry entry = find(int.Parse(f[1]));
                    reply = entry != null ? entry.Song.Row(entry.Id) : "ERR no such entry";
                    break;
                case "add":
                    append(library.Songs.Where(s => s.Id == int.Parse(f[1])));
                    break;
                case "add_album":
                    append(library.Songs.Where(s => s.Artist == f[1] && s.Album == f[2]));
                    break;
                case "add_artist":
                    append(library.Songs.Where(s => s.Artist == f[1]));
                    break;
                case "remove":
                    if (queue.RemoveAll(e => e.Id == int.Parse(f[1])) > 0)
                    {
                        plsVersion++;
                    }
                    if (find(current) == null)
                    {
                        current = -1;
                        state = "stop";
                    }
                    break;
                case "swap":
                    int i1 = queue.FindIndex(e => e.Id == int.Parse(f[1])), i2 = queue.FindIndex(e => e.Id == int.Parse(f[2]));
                    if (i1 > -1 && i2 > -1)
                    {
                        Entry swapped = queue[i1];
                        queue[i1] = queue[i2];
                        queue[i2] = swapped;
                        plsVersion++;
                    }
                    break;
                case "clear":
                    queue.Clear();
                    plsVersion++;
                    current = -1;
                    state = "stop";
                    break;
                case "play":
                    Entry toPlay = f.Length > 1 ? find(int.Parse(f[1])) : (find(current) ?? queue.FirstOrDefault());
                    if (toPlay != null)
                    {
                        current = toPlay.Id;
                        state = "play";
                    }
                    break;
                case "pause":
                    state = state == "play" ? "pause" : state == "pause" ? "play" : state;
                    break;
                case "stop":
                    state = "stop";
                    break;
                case "next":
                    step(1);
                    break;
                case "prev":
                    step(-1);
                    break;
                case "random":
                    random = f[1] == "on";
                    break;
                case "repeat":
                    repeat = f[1] == "on";
                    break;
                case "status":
                    reply = "state\t" + state + (current > -1 ? "\nsong\t" + current : "") + "\nrepeat\t" + onoff(repeat) + "\nrandom\t" + onoff(random);
                    break;
                case "stats":
                    reply = "version=" + library.Version;
                    break;
                case "albumart":
                    return albumart(int.Parse(f[1]), int.Parse(f[2]));
                case "ping":
                case "close":
                case "shutdown":
                    break;
                default:
                    reply = "ERR unknown command " + f[0];
                    break;
            }
            return encoding.GetBytes(reply);
        }

        private static string onoff(bool value)
        {
            return value ? "on" : "off";
        }

        private Entry find(int id)
        {
            return queue.Find(e => e.Id == id);
        }

        private void append(IEnumerable<Song> songs)
        {
            foreach (Song song in songs)
            {
                Entry entry = new Entry();
                entry.Id = nextEntryId++;
                entry.Song = song;
                queue.Add(entry);
                plsVersion++;
            }
        }

        /// <summary>
        /// Moves to the neighbour in the queue, or to a random other entry when random is on. Past
        /// an end it wraps when repeat is on, else it stops.
        /// </summary>
        private void step(int direction)
        {
            int i = queue.FindIndex(e => e.Id == current);
            if (i < 0)
            {
                return;
            }
            if (random && queue.Count > 1)
            {
                int j = rnd.Next(queue.Count - 1);
                i = j >= i ? j + 1 : j;
            }
            else
            {
                i += direction;
                if (i < 0 || i >= queue.Count)
                {
                    if (!repeat)
                    {
                        state = "stop";
                        return;
                    }
                    i = (i + queue.Count) % queue.Count;
                }
            }
            current = queue[i].Id;
        }

        /// <summary>
        /// The current song's cover scaled to width x height as PNG bytes; empty when there is no
        /// current song or it has no cover.
        /// </summary>
        private byte[] albumart(int width, int height)
        {
            Entry entry = find(current);
            if (entry == null || entry.Song.Cover == null || !File.Exists(entry.Song.Cover))
            {
                return new byte[0];
            }
            using (Image cover = Image.FromFile(entry.Song.Cover))
            using (Bitmap scaled = new Bitmap(cover, width, height))
            using (MemoryStream png = new MemoryStream())
            {
                scaled.Save(png, ImageFormat.Png);
                return png.ToArray();
            }
        }
    }
}
