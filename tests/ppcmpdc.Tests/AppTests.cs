/*
 * Drives the ppcmpdc app through its screens with simulated taps, and checks both the widgets and
 * the state of the zmpserver it talks to. xUnit builds a new instance for each test, so the
 * constructor resets the server's queue and modes before every test. A test opens the main form
 * with Open, then alternates taps with Until, which polls until a condition holds and no panel is
 * mid-refresh. Server state is read back through the fixture's Probe client (Status, Queue,
 * EntryId), and two tests count requests in the server's log instead. Form parts are found by
 * field name, so renaming a field in the app breaks these lookups.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using KList;
using ppcmpdc.Browser;
using ppcmpdc.Player;
using ppcmpdc.Playlist;
using zmpclientlib;
using Xunit;
using AppSettings = ppcmpdc.Settings;

namespace ppcmpdc.Tests
{
    /// <summary>
    /// The app's jobs, driven as a user drives them, against the server stand-in.
    /// </summary>
    [Collection("app")]
    public class AppTests : IDisposable
    {
        private readonly AppFixture app;
        private MainForm1 form;

        public AppTests(AppFixture app)
        {
            this.app = app;
            app.Probe.clear();
            app.Probe.stop();
            app.Probe.repeat(false);
            app.Probe.random(false);
            // Status waits for a reply, and the server answers one connection's requests in order,
            // so the four resets sent before it on that connection are done when it returns.
            Status();
        }

        public void Dispose()
        {
            // form stays null in a test that never opens the app.
            if (form != null)
            {
                Ui.CloseApp(form);
            }
        }

        private StatusInfo Status()
        {
            return Ui.Ask<StatusInfo>(app.Probe, app.Probe.status);
        }

        private string[] Queue()
        {
            return Ui.Ask<Song[]>(app.Probe, app.Probe.playlist).Select(s => s.Title).ToArray();
        }

        private int EntryId(int index)
        {
            // This is the queue entry's id, not the library song's. The server numbers entries
            // from a running counter and names the current one by that id in status, so tests
            // compare status's song field with this.
            return Ui.Ask<Song[]>(app.Probe, app.Probe.playlist)[index].Id;
        }

        /// <summary>
        /// Waits until the condition holds and no panel has a request chain in flight, as a user
        /// waits for the screen before the next tap.
        /// </summary>
        private void Until(Func<bool> condition)
        {
            // The panels are looked up once here, so Until can only be used after the form is
            // open.
            object[] panels = { Panel<PlayerPanel>("player"), Panel<PlaylistPanel>("playlist"), Panel<BrowserPanel>("browser") };
            // isRefreshing is read on every poll. Waiting for all three to be false keeps the next
            // tap from landing while a chain of requests is still running.
            Assert.True(Ui.Until(() => condition() && panels.All(p => !Ui.Field<bool>(p, "isRefreshing"))));
        }

        private static string[] Rows(KListControl list)
        {
            return Enumerable.Range(0, list.Count).Select(i => list[i].Text).ToArray();
        }

        private static void TapRow(KListControl list, int index)
        {
            // Taps the middle of the row, which the list maps back as (y + scroll offset) /
            // ItemHeight. With ItemHeight 40, row 1 is tapped at y 60, and 60 / 40 gives 1. This
            // holds only while the list is not scrolled.
            Ui.Tap(list, 10, index * list.ItemHeight + list.ItemHeight / 2);
        }

        private void Open(params int[] songIds)
        {
            foreach (int id in songIds)
            {
                app.Probe.add(id);
            }
            // The status round trip makes sure the adds have reached the server before the app
            // first reads the queue.
            Status();
            form = Ui.OpenApp();
        }

        private T Panel<T>(string name)
        {
            return Ui.Field<T>(form, name);
        }

        private KListControl OpenPlaylist()
        {
            Ui.Tap(PlayerButton("plsButton"));
            KListControl list = Ui.Field<KListControl>(Panel<PlaylistPanel>("playlist"), "kListControl1");
            // The list counts as ready when it is shown and has as many rows as the server's
            // queue.
            Until(() => list.Count == Queue().Length && list.Visible);
            return list;
        }

        private Control PlayerButton(string name)
        {
            return Ui.Field<Control>(Ui.Field<object>(Panel<PlayerPanel>("player"), "playerButtonPanel"), name);
        }

        private Control PlaylistButton(string name)
        {
            return Ui.Field<Control>(Ui.Field<object>(Panel<PlaylistPanel>("playlist"), "playlistButtonPanel1"), name);
        }

        [Fact]
        public void StartReadsTheSettingsFileAndPollsTheServer()
        {
            using (ServerProcess server = new ServerProcess())
            {
                // The config file sits beside the exe, where the app's ConfigurationManager reads
                // appSettings. It points the app at this test's own server process.
                File.WriteAllText(Path.Combine(Ui.Here, "ppcmpdc.exe.config"),
                    "<configuration><appSettings><add key=\"host\" value=\"127.0.0.1\" /><add key=\"port\" value=\"" + server.Port + "\" /></appSettings></configuration>");
                // The app runs as a separate process under mono, so its start-up reads the file
                // just written.
                Process exe = Process.Start(new ProcessStartInfo("mono", Path.Combine(Ui.Here, "ppcmpdc.exe")) { UseShellExecute = false });
                try
                {
                    // A status request in the server's log shows the app connected and began
                    // polling; the exe must also still be running.
                    Assert.True(Ui.Until(() => server.Count("status") > 0, 30000), "the app asked no status");
                    Assert.False(exe.HasExited);
                }
                finally
                {
                    // Killed in finally, so the app does not outlive a failed assertion.
                    exe.Kill();
                }
            }
        }

        [Fact]
        public void NoServerShowsTheErrorAndStillOpens()
        {
            // Nothing listens on this port, so the client library's own connect failure gives the
            // message the app is expected to show.
            int port = ServerProcess.FreePort();
            string expected = Assert.Throws<ZMPClientException>(() => new ClientThread("127.0.0.1", port).connect()).Message;
            AppSettings.port = port;
            try
            {
                // The form is built and shown inside MessageBoxText, so the box the app raises
                // while opening is caught and its text returned.
                string text = Ui.MessageBoxText(() => { form = new MainForm1(); form.Show(); });
                Assert.Equal(expected, text);
                Assert.True(form.Visible);
                Assert.True(Panel<PlayerPanel>("player").Visible);

                // once the server is there, the next poll connects and shows its status
                app.Probe.repeat(true);
                AppSettings.port = app.Server.Port;
                // A short poll interval makes the retry come soon.
                Ui.Field<Timer>(Panel<PlayerPanel>("player"), "timer").Interval = 1000;
                ToggleButton repeat = Ui.Field<ToggleButton>(Panel<PlayerPanel>("player"), "repeatButton");
                Assert.True(Ui.Until(() => repeat.A));
            }
            finally
            {
                // Settings.port is shared by every test in the collection, so it is put back even
                // on failure.
                AppSettings.port = app.Server.Port;
            }
        }

        [Fact]
        public void PlayerShowsTheCurrentSongAndCover()
        {
            app.Probe.add(1);
            app.Probe.add(2);
            app.Probe.play();
            Open();
            PlayerPanel player = Panel<PlayerPanel>("player");
            Until(() => player.AlbumArt != null);
            Assert.Equal(new[] { "One", "First", "Alpha" }, new[] { player.Title, player.Album, player.Artist });
            // The server scales the cover to the size the app asks for, so its width must match
            // the setting.
            Assert.Equal(AppSettings.player_albumart_width, player.AlbumArt.Width);
            Assert.True(((ToggleButton)PlayerButton("playstopButton")).A);

            // the next song has no cover: the frame shows again
            Ui.Tap(PlayerButton("nextButton"));
            Until(() => player.Title == "Two" && player.AlbumArt == null);

            // Clearing leaves the server with no current entry, so its status has no song line and
            // the player fields are expected to go blank.
            app.Probe.clear();
            Status();
            Ui.Tap(PlayerButton("playstopButton"));
            Until(() => player.Title == "" && player.Artist == "" && player.Album == "");
        }

        [Fact]
        public void TransportButtonsDriveTheServer()
        {
            Open(1, 2, 3);
            ToggleButton playstop = (ToggleButton)PlayerButton("playstopButton");
            Ui.Tap(playstop);
            // With no current entry, the server's play starts the first queue entry, hence
            // EntryId(0).
            Until(() => Status().get("state") == "play" && Status().get("song") == EntryId(0).ToString() && playstop.A);
            Ui.Tap(PlayerButton("nextButton"));
            // Repeat and random are off from the constructor, so next can only move to the
            // following entry.
            Until(() => Status().get("song") == EntryId(1).ToString());
            Ui.Tap(PlayerButton("prevButton"));
            Until(() => Status().get("song") == EntryId(0).ToString());
            Ui.Tap(playstop);
            Until(() => Status().get("state") == "stop" && !playstop.A);
        }

        [Fact]
        public void RepeatAndRandomToggle()
        {
            Open();
            PlayerPanel player = Panel<PlayerPanel>("player");
            // Each name is both the button's field prefix and the status key. Each mode is toggled
            // twice, so the server ends as it began.
            foreach (string name in new[] { "repeat", "random" })
            {
                ToggleButton button = Ui.Field<ToggleButton>(player, name + "Button");
                Ui.Tap(button);
                Until(() => Status().get(name) == "on" && button.A);
                Ui.Tap(button);
                Until(() => Status().get(name) == "off" && !button.A);
            }
        }

        [Fact]
        public void ExitClosesDisconnectsAndSavesTheSettings()
        {
            Open();
            // This is the same file the app's ConfigurationManager saves to.
            string config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).FilePath;
            // A second of slack allows for file times that are coarser than the clock.
            DateTime before = DateTime.UtcNow.AddSeconds(-1);
            // The static client is read before the exit tap, so its connection can be checked once
            // the form is gone.
            Client client = Ui.Field<Client>(typeof(MainForm1), "s_zmpClient");
            Ui.Tap(PlayerButton("xButton"));
            Assert.True(Ui.Until(() => form.IsDisposed && !client.isConnected()));
            Assert.True(File.GetLastWriteTimeUtc(config) >= before, "settings not saved");
            // Load throws on malformed XML, so this fails if the save wrote a broken file.
            System.Xml.Linq.XDocument.Load(config);
        }

        [Fact]
        public void PlaylistScreen()
        {
            Open(1, 2, 3);
            KListControl list = OpenPlaylist();
            Assert.Equal(new[] { "One", "Two", "Three" }, Rows(list));

            TapRow(list, 1);
            Assert.Equal("Two", list.SelectedItem.Text);
            Assert.NotNull(Ui.Field<System.Drawing.Bitmap>(typeof(PlaylistItem), "m_selectionBitmap"));
            Ui.Tap(PlaylistButton("upButton"));
            // Up swaps the selected entry with the one above it, and the selection follows: One,
            // Two, Three becomes Two, One, Three with row 0 selected.
            Until(() => Queue().SequenceEqual(new[] { "Two", "One", "Three" }) && Rows(list).SequenceEqual(Queue()) && list.SelectedIndex == 0);

            // a tap on the selected row plays it
            TapRow(list, 0);
            // The entry expected to play is the one now on top.
            Until(() => Status().get("state") == "play" && Status().get("song") == EntryId(0).ToString());

            Ui.Tap(PlaylistButton("removeButton"));
            // Remove takes the selected row, Two, which was playing. The server then finds no
            // current entry and stops.
            Until(() => Queue().SequenceEqual(new[] { "One", "Three" }) && list.Count == 2);

            Ui.Tap(Ui.Field<Control>(Ui.Field<object>(Panel<PlaylistPanel>("playlist"), "playlistTitleBarPanel1"), "clearButton"));
            Until(() => Queue().Length == 0 && list.Count == 0);

            Ui.Tap(PlaylistButton("browseButton"));
            Until(() => Panel<BrowserPanel>("browser").Visible && !Panel<PlaylistPanel>("playlist").Visible);
            // Home in the browser returns to the playlist, whose back button leads to the player.
            Ui.Tap(Ui.Field<Control>(Ui.Field<object>(Panel<BrowserPanel>("browser"), "browseButtonPanel1"), "homeButton"));
            Ui.Tap(PlaylistButton("backButton"));
            Until(() => Panel<PlayerPanel>("player").Visible && !Panel<PlaylistPanel>("playlist").Visible);
        }

        [Fact]
        public void Playlist_UpAndDownWrapAtTheEndsAndKeepTheSelection()
        {
            Open(1, 2, 3);
            KListControl list = OpenPlaylist();
            TapRow(list, 0);
            Ui.Tap(PlaylistButton("upButton"));
            // Up on the first row wraps by swapping the first and last entries, not by rotating:
            // One, Two, Three becomes Three, Two, One with the selection on row 2. Down on the
            // last row swaps them back.
            Until(() => Queue().SequenceEqual(new[] { "Three", "Two", "One" }) && Rows(list).SequenceEqual(Queue()) && list.SelectedIndex == 2);
            Ui.Tap(PlaylistButton("downButton"));
            Until(() => Queue().SequenceEqual(new[] { "One", "Two", "Three" }) && Rows(list).SequenceEqual(Queue()) && list.SelectedIndex == 0);
        }

        private KListControl OpenBrowser()
        {
            // Reaches the browser through the playlist's browse button, opening the playlist first
            // when it is not shown.
            if (!Panel<BrowserPanel>("browser").Visible)
            {
                if (!Panel<PlaylistPanel>("playlist").Visible)
                {
                    OpenPlaylist();
                }
                Ui.Tap(PlaylistButton("browseButton"));
            }
            return Ui.Field<KListControl>(Panel<BrowserPanel>("browser"), "kListControl1");
        }

        private Control BrowseButton(string name)
        {
            return Ui.Field<Control>(Ui.Field<object>(Panel<BrowserPanel>("browser"), "browseButtonPanel1"), name);
        }

        private string BrowserTitle()
        {
            return Ui.Field<BrowseInfoBarPanel>(Panel<BrowserPanel>("browser"), "browseInfoBarPanel1").TitleText;
        }

        /// <summary>
        /// A tap selects the row (unless it is selected already), a second tap opens it; waits for
        /// the list of the level below.
        /// </summary>
        private void Open(KListControl list, int index, string title, params string[] rows)
        {
            // The list raises its clicked event only for the row already selected, so a tap on any
            // other row only selects it.
            if (list.SelectedIndex != index)
            {
                TapRow(list, index);
            }
            TapRow(list, index);
            Until(() => BrowserTitle() == title && Rows(list).SequenceEqual(rows));
        }

        [Fact]
        public void LibraryBrowser()
        {
            Open();
            KListControl list = OpenBrowser();
            Until(() => BrowserTitle() == "Artists" && Rows(list).SequenceEqual(new[] { "Alpha", "Beta" }));
            Open(list, 0, "Alpha", "First", "Second");
            Open(list, 0, "Alpha - First", "One", "Two");
            // A double tap on a song row adds that one song to the queue.
            TapRow(list, 0);
            TapRow(list, 0);
            Until(() => Queue().SequenceEqual(new[] { "One" }));
            TapRow(list, 1);
            Ui.Tap(BrowseButton("addButton"));
            Ui.Tap(BrowseButton("addAllButton"));
            // At the songs level, add appends the selected song (Two) and add all appends the
            // whole album (One, Two). Both follow the One from the double tap.
            Until(() => Queue().SequenceEqual(new[] { "One", "Two", "One", "Two" }));

            Ui.Tap(BrowseButton("backButton"));
            Until(() => BrowserTitle() == "Alpha" && list.Count == 2);
            TapRow(list, 1);
            Ui.Tap(BrowseButton("addButton"));
            Ui.Tap(BrowseButton("addAllButton"));
            // At the albums level, add appends the selected album Second (Three) and add all
            // appends every song of Alpha (One, Two, Three).
            Until(() => Queue().Skip(4).SequenceEqual(new[] { "Three", "One", "Two", "Three" }));

            Ui.Tap(BrowseButton("backButton"));
            // Going back to Artists keeps Alpha selected.
            Until(() => BrowserTitle() == "Artists" && list.SelectedIndex == 0);
            TapRow(list, 1);
            Ui.Tap(BrowseButton("addButton"));
            // At the artists level, add appends all of Beta, expected to be the single song Four,
            // making nine entries.
            Until(() => Queue().Length == 9 && Queue()[8] == "Four");

            Assert.Equal("This function is not available in this early release.", Ui.MessageBoxText(() => Ui.Tap(BrowseButton("searchButton"))));
            Ui.Tap(BrowseButton("backButton"));
            // Back at the top level leaves the browser for the playlist.
            Until(() => Panel<PlaylistPanel>("playlist").Visible && !Panel<BrowserPanel>("browser").Visible);
            OpenBrowser();
            Until(() => BrowserTitle() == "Artists");
            Ui.Tap(BrowseButton("homeButton"));
            Until(() => Panel<PlaylistPanel>("playlist").Visible && !Panel<BrowserPanel>("browser").Visible);
        }

        /// <summary>
        /// A tap that lands while a list is being fetched (its redraw waits for this thread) does
        /// not change the level, so the next one opens the artist.
        /// </summary>
        [Fact]
        public void Browser_DropsATapWhileAListIsBeingFetched()
        {
            Open();
            KListControl list = OpenBrowser();
            Until(() => BrowserTitle() == "Artists" && list.Count == 2);
            // Row 0 is selected first, so any single tap that got through would open Alpha and
            // change the title.
            if (list.SelectedIndex != 0)
            {
                TapRow(list, 0);
            }
            Ui.Tap(BrowseButton("homeButton"));
            Ui.Tap(PlaylistButton("browseButton"));
            // The pause lets the fetch started by browse get under way before the tap below.
            System.Threading.Thread.Sleep(1000);
            TapRow(list, 0);
            Until(() => BrowserTitle() == "Artists");
            Open(list, 0, "Alpha", "First", "Second");
        }

        [Fact]
        public void Browser_RefetchesOnlyOnANewLibraryVersionOrAnotherArtist()
        {
            Open();
            KListControl list = OpenBrowser();
            Until(() => BrowserTitle() == "Artists" && list.Count == 2);
            // The server logs each request as its fields joined by spaces, so counting lines shows
            // how often a list was fetched; "albums Alpha" is the albums request for Alpha.
            int artists = app.Server.Count("artists");
            Ui.Tap(BrowseButton("homeButton"));
            list = OpenBrowser();
            Until(() => BrowserTitle() == "Artists");
            // Reopening with an unchanged library must send no new artists request.
            Assert.Equal(artists, app.Server.Count("artists"));

            Open(list, 0, "Alpha", "First", "Second");
            Ui.Tap(BrowseButton("backButton"));
            Until(() => BrowserTitle() == "Artists");
            int alpha = app.Server.Count("albums Alpha");
            Open(list, 0, "Alpha", "First", "Second");
            Assert.Equal(alpha, app.Server.Count("albums Alpha"));
            Ui.Tap(BrowseButton("backButton"));
            Until(() => BrowserTitle() == "Artists");
            Open(list, 1, "Beta", "Third");

            try
            {
                // Appending changes the file's length, which the server's library checks along
                // with its write time. So the next request re-reads the file and raises the
                // version the app compares.
                File.AppendAllText(app.Server.LibraryPath, "Gamma\tFive\tFirst\t1\t100\n");
                Ui.Tap(BrowseButton("backButton"));
                // The new version makes the app fetch the artists once more, now with Gamma.
                Until(() => Rows(list).SequenceEqual(new[] { "Alpha", "Beta", "Gamma" }));
                Assert.Equal(artists + 1, app.Server.Count("artists"));

                // songs of an album of the same name by another artist, and after the library changed
                Open(list, 0, "Alpha", "First", "Second");
                Open(list, 0, "Alpha - First", "One", "Two");
                Ui.Tap(BrowseButton("backButton"));
                Until(() => BrowserTitle() == "Alpha");
                Ui.Tap(BrowseButton("backButton"));
                Until(() => BrowserTitle() == "Artists");
                Open(list, 2, "Gamma", "First");
                Open(list, 0, "Gamma - First", "Five");
                // This is the same artist and album as the list shown last, so only the new
                // library version can make the app fetch the songs again.
                File.AppendAllText(app.Server.LibraryPath, "Gamma\tSix\tFirst\t2\t100\n");
                Ui.Tap(BrowseButton("backButton"));
                Until(() => BrowserTitle() == "Gamma");
                Open(list, 0, "Gamma - First", "Five", "Six");
                Ui.Tap(BrowseButton("backButton"));
                Until(() => BrowserTitle() == "Gamma");
                Ui.Tap(BrowseButton("backButton"));
                Until(() => BrowserTitle() == "Artists");
            }
            finally
            {
                // The original library is written back, so later tests see the songs they expect.
                File.WriteAllText(app.Server.LibraryPath, ServerProcess.Songs);
            }
        }
    }
}
