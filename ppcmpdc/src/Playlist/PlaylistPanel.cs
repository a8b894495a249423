/*
 * Shows the playlist in a list between a title bar and a button bar, and sends edits to the player
 * through the shared MainForm1.zmpClient. Every button handler calls the client and then
 * refreshPlaylist, and so does each activation of the panel. refreshPlaylist asks for the playlist
 * version and downloads the songs only when that version has changed. The songs are cached in
 * static fields that all instances share. The list is rebuilt on the UI thread through Invoke, and
 * the last selected item is restored by matching both its id and its text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using zmpclientlib;
using KList;

namespace ppcmpdc.Playlist
{
    public class PlaylistPanel : MyPanel
    {
        private Panel panel;
        private KListControl kListControl1;
        private PlaylistTitleBarPanel playlistTitleBarPanel1;
        private PlaylistButtonPanel playlistButtonPanel1;
        /// <summary>
        /// Set while a version or playlist request is outstanding, so a second refresh that starts
        /// meanwhile returns at once instead of issuing overlapping requests; only the callbacks
        /// clear it.
        /// </summary>
        private bool isRefreshing;
        /// <summary>
        /// Static cache of the last downloaded songs, shared by every PlaylistPanel and reused
        /// whenever the server's version number has not changed.
        /// </summary>
        private static List<Song> songList = new List<Song>();
        /// <summary>
        /// Version of the cached songList; -1 means nothing has been downloaded yet, so the first
        /// comparison in refreshPlaylist normally fails and forces a download.
        /// </summary>
        private static int playlistVersion = -1;
        private static int version = 0;
        /// <summary>
        /// Id and text of the item last entered in the list, kept across rebuilds; -1 disables
        /// selection restore.
        /// </summary>
        private static int lastSelectedId = -1;
        private static String lastSelectedFilename = null;

        private MainForm1 parent;
        public PlaylistPanel(MainForm1 parent)
            : base()
        {
            this.parent = parent;
            this.isRefreshing = false;

            playlistTitleBarPanel1 = new PlaylistTitleBarPanel();
            playlistTitleBarPanel1.ForeColor = Settings.playlist_title_forecolor;
            playlistTitleBarPanel1.Size = new Size(ClientRectangle.Width, Settings.playlist_toppanel_height);
            playlistTitleBarPanel1.Location = new Point(0, 0);

            playlistButtonPanel1 = new PlaylistButtonPanel();
            playlistButtonPanel1.Size = new Size(ClientRectangle.Width, Settings.playlist_buttonpanel_height);
            playlistButtonPanel1.Location = new Point(0, this.ClientRectangle.Height - playlistButtonPanel1.Height);

            // The middle panel takes whatever height is left between the two bars, e.g. client
            // height 300 with a 30 title bar and a 40 button bar gives 230.
            this.panel = new Panel();
            panel.Location = new Point(0, playlistTitleBarPanel1.Height);
            panel.Size = new Size(this.ClientRectangle.Width, this.ClientRectangle.Height - playlistTitleBarPanel1.Height - playlistButtonPanel1.Height);
            this.kListControl1 = new KListControl();
            this.kListControl1.BackColor = Settings.list_default_bgcolor;
            this.kListControl1.ForeColor = Settings.list_forecolor;
            this.kListControl1.SelectedBackColor = Settings.list_selected_bgcolor;
            this.kListControl1.SelectedForeColor = Settings.list_selected_forecolor;
            this.kListControl1.PointerColor = Settings.list_pointercolor;
            this.kListControl1.GradientBgColorTop = Settings.list_bgcolor_top;
            this.kListControl1.GradientBgColorBottom = Settings.list_bgcolor_bottom;
            this.kListControl1.UseGradientBg = true;
            this.kListControl1.ItemHeight = Settings.list_itemheight;
            this.kListControl1.Dock = DockStyle.Fill;
            panel.Controls.Add(kListControl1);

            Controls.Add(playlistTitleBarPanel1);
            Controls.Add(panel);
            Controls.Add(playlistButtonPanel1);

            #region events
            playlistButtonPanel1.BackButtonClick += new ppcmpdc.Playlist.PlaylistButtonPanel.ButtonClickEventHandler(playlistButtonPanel1_BackButtonClick);
            playlistButtonPanel1.BrowseButtonClick += new ppcmpdc.Playlist.PlaylistButtonPanel.ButtonClickEventHandler(playlistButtonPanel1_BrowseButtonClick);
            playlistButtonPanel1.UpButtonClick += new ppcmpdc.Playlist.PlaylistButtonPanel.ButtonClickEventHandler(playlistButtonPanel1_UpButtonClick);
            playlistButtonPanel1.DownButtonClick += new ppcmpdc.Playlist.PlaylistButtonPanel.ButtonClickEventHandler(playlistButtonPanel1_DownButtonClick);
            playlistButtonPanel1.RemoveButtonClick += new ppcmpdc.Playlist.PlaylistButtonPanel.ButtonClickEventHandler(playlistButtonPanel1_RemoveButtonClick);
            playlistTitleBarPanel1.ClearButtonClick += new ppcmpdc.Playlist.PlaylistTitleBarPanel.ButtonClickEventHandler(playlistTitleBarPanel1_ClearButtonClick);
            kListControl1.SelectedItemChanged += new KListControl.OnSelectedItemChanged(kListControl1_SelectedItemChanged);
            kListControl1.SelectedItemClicked += new KListControl.OnSelectedItemClicked(kListControl1_SelectedItemClicked);
            this.Resize += new System.EventHandler(PlaylistPanel_Resize);
            this.Activated += new ppcmpdc.MyPanel.MyPanelEventHandler(PlaylistPanel_Activated);
            #endregion
        }

        /// <summary>
        /// Bar heights stay fixed; only widths, the button bar's Y position and the middle panel's
        /// height follow the new client size. The middle panel's location needs no update because
        /// the title bar height does not change.
        /// </summary>
        void PlaylistPanel_Resize(object sender, EventArgs e)
        {
            playlistTitleBarPanel1.Size = new Size(ClientRectangle.Width, playlistTitleBarPanel1.Height);
            playlistButtonPanel1.Size = new Size(ClientRectangle.Width, playlistButtonPanel1.Height);
            playlistButtonPanel1.Location = new Point(0, this.ClientRectangle.Height - playlistButtonPanel1.Height);
            panel.Size = new Size(this.ClientRectangle.Width, this.ClientRectangle.Height - playlistTitleBarPanel1.Height - playlistButtonPanel1.Height);
        }

        private void PlaylistPanel_Activated(object source, EventArgs e)
        {
            refreshPlaylist();
        }

        #region events
        void playlistButtonPanel1_BackButtonClick(object sender, EventArgs e)
        {
            parent.hidePlaylist();
        }

        void playlistButtonPanel1_BrowseButtonClick(object sender, EventArgs e)
        {
            parent.showBrowser();
        }

        /// <summary>
        /// Each item's Value holds the song id, so the swap uses ids rather than list indexes. The
        /// selected item trades places with the previous one, and the first item wraps to the end:
        /// with 3 items and index 0 selected, it swaps with index 2. With a single item, i1 and i2
        /// are the same id.
        /// </summary>
        void playlistButtonPanel1_UpButtonClick(object sender, EventArgs e)
        {
            if (kListControl1.SelectedIndex > -1)
            {
                int selindex = kListControl1.SelectedIndex;
                int i1 = (int)kListControl1[selindex].Value, i2 = (int)kListControl1[kListControl1.Count - 1].Value; // wrap around to the last element
                if (selindex - 1 >= 0) i2 = (int)kListControl1[selindex - 1].Value; // swap with previous

                MainForm1.zmpClient.swap(i1, i2);
                refreshPlaylist();
            }
        }

        /// <summary>
        /// Mirror of the Up handler: with 3 items and index 2 selected, no next item exists, so it
        /// swaps with index 0.
        /// </summary>
        void playlistButtonPanel1_DownButtonClick(object sender, EventArgs e)
        {
            if (kListControl1.SelectedIndex > -1)
            {
                int selindex = kListControl1.SelectedIndex;
                int i1 = (int)kListControl1[selindex].Value, i2 = (int)kListControl1[0].Value; // wrap around to the first element
                if (selindex + 1 < kListControl1.Count) i2 = (int)kListControl1[selindex + 1].Value; // swap with next

                MainForm1.zmpClient.swap(i1, i2);
                refreshPlaylist();
            }
        }

        void playlistButtonPanel1_RemoveButtonClick(object sender, EventArgs e)
        {
            if (kListControl1.SelectedIndex > -1)
            {
                // Clearing the remembered id stops the rebuild from trying to reselect the removed
                // song.
                lastSelectedId = -1;
                int id = (int)kListControl1.SelectedItem.Value;
                MainForm1.zmpClient.remove(id);
                refreshPlaylist();
            }
        }

        void playlistTitleBarPanel1_ClearButtonClick(object sender, EventArgs e)
        {
            // Same reset as in Remove, since no song survives the clear.
            lastSelectedId = -1;
            MainForm1.zmpClient.clear();
            refreshPlaylist();
        }

        void kListControl1_SelectedItemChanged(object sender, KListSelectedItemChangedEventArgs e)
        {
            switch (e.StateChange)
            {
                // Only Enter records anything; Leave keeps the old values, so the last selection
                // can still be restored after the list is cleared and rebuilt.
                case KListSelectedItemChangedEventArgs.StateChangeEvent.Enter:
                    lastSelectedId = (int)kListControl1.SelectedItem.Value;
                    lastSelectedFilename = kListControl1.SelectedItem.Text;
                    break;
                case KListSelectedItemChangedEventArgs.StateChangeEvent.Leave:
                    break;
                default:
                    break;
            }
        }

        void kListControl1_SelectedItemClicked(object sender, KListSelectedItemClickedEventArgs e)
        {
            // Plays the clicked song by its id, not its list position.
            int sel_id = (int)kListControl1.SelectedItem.Value;

            MainForm1.zmpClient.play(sel_id);
        }
        #endregion

        /// <summary>
        /// Control flow is two nested asynchronous calls: the version request, then, only if the
        /// version differs from the cached one, the playlist download. Each path ends by redrawing
        /// through Invoke, which runs on the UI thread and returns before isRefreshing is reset.
        /// </summary>
        private void refreshPlaylist()
        {
            if (!isRefreshing)
            {
                isRefreshing = true;
                MainForm1.zmpClient.plsver((object versionInfoResult) =>
                {
                    version = ((zmpclientlib.VersionInfo)versionInfoResult).Value;
                    if (PlaylistPanel.playlistVersion != version)
                    {
                        MainForm1.zmpClient.playlist((object songListResult) =>
                        {
                            // Replaces the shared cache wholesale, so songs dropped on the server
                            // disappear here too.
                            PlaylistPanel.songList.Clear();
                            Song[] songs = (Song[])songListResult;
                            foreach (Song song in songs)
                            {
                                PlaylistPanel.songList.Add(song);
                            }

                            Invoke(new EventHandler(listamegjelenitese));
                            // The version is stored only after the cache and the list have been
                            // updated, so a failed download leaves the old version and triggers a
                            // retry on the next refresh.
                            PlaylistPanel.playlistVersion = version;
                            isRefreshing = false;
                        });
                    }
                    else
                    {
                        // The version is unchanged, so the cached songList is redrawn without
                        // downloading it again.
                        Invoke(new EventHandler(listamegjelenitese));
                        isRefreshing = false;
                    }
                });
            }
        }

        /// <summary>
        /// Must run on the UI thread; refreshPlaylist reaches it through Invoke. BeginUpdate and
        /// EndUpdate batch the clear and the adds into a single redraw.
        /// </summary>
        private void listamegjelenitese(object sender, EventArgs e)
        {
            kListControl1.BeginUpdate();
            kListControl1.Clear();

            foreach (Song song in PlaylistPanel.songList)
            {
                // The item text is the song title and its Value is the song id; the swap, remove,
                // play and restore code all read the id back from Value.
                PlaylistItem item = new PlaylistItem(song.Title, song.Id);
                item.Artist = song.Artist;
                item.Title = song.Title;
                kListControl1.AddItem(item);
            }
            kListControl1.EndUpdate();

            // restore selection
            if (lastSelectedId > -1)
            {
                for (int i1 = 0; i1 < kListControl1.Count; i1++)
                {
                    // Both the id and the text must match, and the first match wins. If the song
                    // is gone, the loop ends without selecting anything.
                    if (kListControl1[i1].Text == lastSelectedFilename && (int)kListControl1[i1].Value == lastSelectedId)
                    {
                        kListControl1.SelectItem(i1);
                        return;
                    }
                }
            }
        }
    }
}
