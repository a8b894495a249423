/*
 * Shows a three-level drill-down of the music database in one list control: artists, then one
 * artist's albums, then one album's songs. It queues chosen entries on the server through
 * MainForm1.zmpClient. Each activation, drill-down click or Back calls refreshList. That method
 * first asks the server for its database version and refetches the current level only when that
 * version, or the chosen artist or album, differs from what the cached list was built for. Lists,
 * level, choices and saved selection indices are static, so they outlive a single panel instance
 * and a new panel resumes where the last one stopped.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using zmpclientlib;
using KList;

namespace ppcmpdc.Browser
{
	public class BrowserPanel : MyPanel
	{
		/// <summary>
		/// Last version the server reported; each cached list keeps the version it was fetched
		/// under in the matching last*Version field below.
		/// </summary>
		private static long dbVersion = 0;
		/// <summary>
		/// The artist and album the user last drilled into; they key the album and song requests
		/// and make up the info bar title.
		/// </summary>
		private static string currentArtist;
		private static string currentAlbum;
		/// <summary>
		/// Artist the albums list was fetched for; while null or empty, the albums level always
		/// refetches.
		/// </summary>
		private static string cachedArtist;
		private static string cachedAlbum;
		/// <summary>
		/// Artist the songs list was fetched for, kept apart from cachedArtist because two artists
		/// can have albums of the same title, and matching the title alone would reuse another
		/// artist's songs.
		/// </summary>
		private static string cachedSongsArtist;

		private BrowseInfoBarPanel browseInfoBarPanel1;
		private Panel panel;
		private KListControl kListControl1;
		private BrowseButtonPanel browseButtonPanel1;
		
		/// <summary>
		/// Current depth of the drill-down; a click on an item moves one step down, Back one step
		/// up.
		/// </summary>
		private enum Status { Artists, Albums, Songs };
		private static Status status = Status.Artists;
		
		private static List<string> artists = new List<string>();
		private static List<string> albums = new List<string>();
		private static List<Song> songs = new List<Song>();
		
		/// <summary>
		/// Start at -1 so the first refresh of each level fetches, as long as the server reports a
		/// version other than -1.
		/// </summary>
		private static long lastArtistsVersion = -1;
		private static long lastAlbumsVersion = -1;
		private static long lastSongsVersion = -1;
		
		/// <summary>
		/// Per instance, unlike the cached lists: true from the stats request until the fetched or
		/// cached list has been shown, and it blocks clicks and level changes meanwhile.
		/// </summary>
		private bool isRefreshing;
		/// <summary>
		/// Selected row per level, recorded on focus changes and restored when that level is shown
		/// again; -1 means no saved selection.
		/// </summary>
		private static int artistLastSelectedIndex = -1;
		private static int albumLastSelectedIndex = -1;
		private static int songLastSelectedIndex = -1;
		
		/// <summary>
		/// Stacks the info bar at the top, the button bar at the bottom and the list's panel in the
		/// height between them. For example, a 268-pixel client height with a 20-pixel info bar and
		/// a 30-pixel button bar gives a 218-pixel list panel at y 20, with the button bar at y
		/// 238.
		/// </summary>
		public BrowserPanel()
		{
			isRefreshing = false;
			
			browseInfoBarPanel1 = new BrowseInfoBarPanel();
			browseInfoBarPanel1.ForeColor = Settings.browser_info_forecolor;
			// Stays until the first list is shown, since each show method sets its own title.
			browseInfoBarPanel1.TitleText = "Loading...";
			browseInfoBarPanel1.Size = new Size(ClientRectangle.Width, Settings.browser_infopanel_height);
			browseInfoBarPanel1.Location = new Point(0, 0);
			
			browseButtonPanel1 = new BrowseButtonPanel();
			browseButtonPanel1.Size = new Size(ClientRectangle.Width, Settings.browser_buttonpanel_height);
			browseButtonPanel1.Location = new Point(0, ClientRectangle.Height - browseButtonPanel1.Height);
			
			panel = new Panel();		//a panel to hold 'kListControl1'
			panel.Location = new Point(0, browseInfoBarPanel1.Height);
			panel.Size = new Size(ClientRectangle.Width, ClientRectangle.Height - browseInfoBarPanel1.Height - browseButtonPanel1.Height);
			
			kListControl1 = new KListControl();
			kListControl1.BackColor = Settings.list_default_bgcolor;
			kListControl1.ForeColor = Settings.list_forecolor;
			kListControl1.SelectedBackColor = Settings.list_selected_bgcolor;
			kListControl1.SelectedForeColor = Settings.list_selected_forecolor;
			kListControl1.PointerColor = Settings.list_pointercolor;
			kListControl1.GradientBgColorTop = Settings.list_bgcolor_top;
			kListControl1.GradientBgColorBottom = Settings.list_bgcolor_bottom;
			kListControl1.UseGradientBg = true;
			kListControl1.ItemHeight = Settings.list_itemheight;
			kListControl1.Dock = DockStyle.Fill;
			
			panel.Controls.Add(kListControl1);
			
			Controls.Add(browseInfoBarPanel1);
			Controls.Add(panel);
			Controls.Add(browseButtonPanel1);
			
			kListControl1.SelectedItemChanged += new KListControl.OnSelectedItemChanged(kListControl1_SelectedItemChanged);
			kListControl1.SelectedItemClicked += new KListControl.OnSelectedItemClicked(kListControl1_SelectedItemClicked);
			browseButtonPanel1.BackButtonClick += new BrowseButtonPanel.ButtonClickEventHandler(browseButtonPanel1_BackButtonClick);
			browseButtonPanel1.AddButtonClick += new BrowseButtonPanel.ButtonClickEventHandler(browseButtonPanel1_AddButtonClick);
			browseButtonPanel1.AddAllButtonClick += new BrowseButtonPanel.ButtonClickEventHandler(browseButtonPanel1_AddAllButtonClick);
			browseButtonPanel1.SearchButtonClick += new BrowseButtonPanel.ButtonClickEventHandler(browseButtonPanel1_SearchButtonClick);
			browseButtonPanel1.HomeButtonClick += new BrowseButtonPanel.ButtonClickEventHandler(browseButtonPanel1_HomeButtonClick);
			Resize += new EventHandler(BrowserPanel_Resize);
			Activated += new MyPanelEventHandler(BrowserPanel_Activated);
		}
		
		private void BrowserPanel_Resize(object sender, EventArgs e)
		{
			// Keeps both bar heights and only stretches widths; the list panel takes the height
			// left over, and its location needs no change because the info bar height stays fixed.
			browseInfoBarPanel1.Size = new Size(ClientRectangle.Width, browseInfoBarPanel1.Height);
			browseButtonPanel1.Size = new Size(ClientRectangle.Width, browseButtonPanel1.Height);
			panel.Size = new Size(ClientRectangle.Width, ClientRectangle.Height - browseInfoBarPanel1.Height - browseButtonPanel1.Height);
			browseButtonPanel1.Location = new Point(0, ClientRectangle.Height - browseButtonPanel1.Height);
		}

		/// <summary>
		/// Every activation redisplays the current level, refetching it first if it is stale.
		/// </summary>
		private void BrowserPanel_Activated(object source, EventArgs e)
		{
			refreshList();
		}
		
		private void refreshList()
		{
			// A call made while a refresh is pending is dropped, not queued, so the request
			// already running decides what is shown.
			if(!isRefreshing) {
				isRefreshing = true;
				// The stats result's Value is the server's database version, which is compared
				// below with the version each cached list was built from.
				MainForm1.zmpClient.stats(delegate(object versionInfoResult) {
					dbVersion = ((VersionInfo)versionInfoResult).Value;
					if(status == Status.Artists) {
						if(dbVersion != lastArtistsVersion) {
							MainForm1.zmpClient.artists(delegate(object stringListResult) {
								artists.Clear();
								foreach(string s in (string[])stringListResult) {
									artists.Add(s);
								}
								lastArtistsVersion = dbVersion;
								// Invoke runs the show method on the control's own thread and
								// waits for it, so isRefreshing clears only after the list is on
								// screen.
								Invoke(new EventHandler(showArtists));
								isRefreshing = false;
							});
						}
						else {
							Invoke(new EventHandler(showArtists));
							isRefreshing = false;
						}
					}
					else if(status == Status.Albums) {
						// The albums list is reused only if it was built for the same artist under
						// the same database version.
						if(dbVersion != lastAlbumsVersion || cachedArtist != currentArtist || String.IsNullOrEmpty(cachedArtist)) {
							MainForm1.zmpClient.albums(currentArtist, delegate(object stringListResult) {
								albums.Clear();
								foreach(string s in (string[])stringListResult) {
									albums.Add(s);
								}
								cachedArtist = currentArtist;
								lastAlbumsVersion = dbVersion;
								Invoke(new EventHandler(showAlbums));
								isRefreshing = false;
							});
						}
						else {
							Invoke(new EventHandler(showAlbums));
							isRefreshing = false;
						}
					}
					else if(status == Status.Songs) {
						// Songs are fetched again when the database version changed, when the
						// artist or the album name differs from the cached one, or none is cached.
						if(dbVersion != lastSongsVersion || cachedSongsArtist != currentArtist || cachedAlbum != currentAlbum || String.IsNullOrEmpty(cachedAlbum)) {
							MainForm1.zmpClient.songs(currentArtist, currentAlbum, delegate(object songListResult) {
								songs.Clear();
								foreach(Song s in (Song[])songListResult) {
									songs.Add(s);
								}
								cachedAlbum = currentAlbum;
								cachedSongsArtist = currentArtist;
								lastSongsVersion = dbVersion;
								Invoke(new EventHandler(showSongs));
								isRefreshing = false;
							});
						}
						else {
							Invoke(new EventHandler(showSongs));
							isRefreshing = false;
						}
					}
				});
			}
		}
		
		/// <summary>
		/// Rebuilds the list from the cached artists between BeginUpdate and EndUpdate, then
		/// reselects the saved row; each item's Text and Value are both the artist name.
		/// </summary>
		private void showArtists(object sender, EventArgs e)
		{
			kListControl1.BeginUpdate();
			kListControl1.Clear();
			foreach(string s in artists) {
				kListControl1.AddItem(s, s);
			}
			kListControl1.EndUpdate();
			if(artistLastSelectedIndex > -1) {
				kListControl1.SelectItem(artistLastSelectedIndex);
			}
			browseInfoBarPanel1.TitleText = "Artists";
		}
		
		private void showAlbums(object sender, EventArgs e)
		{
			kListControl1.BeginUpdate();
			kListControl1.Clear();
			foreach(string s in albums) {
				kListControl1.AddItem(s, s);
			}
			kListControl1.EndUpdate();
			if(albumLastSelectedIndex > -1) {
				kListControl1.SelectItem(albumLastSelectedIndex);
			}
			browseInfoBarPanel1.TitleText = currentArtist;
		}
		
		/// <summary>
		/// Each item's Text is the song title and its Value the song id, which the click and Add
		/// handlers unbox to int before queuing it.
		/// </summary>
		private void showSongs(object sender, EventArgs e)
		{
			kListControl1.BeginUpdate();
			kListControl1.Clear();
			foreach(Song s in songs) {
				kListControl1.AddItem(s.Title, s.Id);
			}
			kListControl1.EndUpdate();
			if(songLastSelectedIndex > -1) {
				kListControl1.SelectItem(songLastSelectedIndex);
			}
			// For example, artist "A" and album "B" give the title "A - B".
			browseInfoBarPanel1.TitleText = currentArtist + " - " + currentAlbum;
		}
		
		/// <summary>
		/// A click drills down (artist to albums, album to songs) or, at song level, queues the
		/// clicked song. Any exception here is swallowed. While a list is being fetched the click
		/// is dropped, as the list showing may not be the current level's.
		/// </summary>
		private void kListControl1_SelectedItemClicked(object sender, EventArgs e)
		{
			if(isRefreshing) {
				return;
			}
			try {
				string selectedString = kListControl1.SelectedItem.Text;
				switch(status) {
					case Status.Artists:
						currentArtist = selectedString;
						status = Status.Albums;
						refreshList();
						break;
					case Status.Albums:
						currentAlbum = selectedString;
						status = Status.Songs;
						refreshList();
						break;
					case Status.Songs:
	                   	// Value is the Song Id stored by showSongs; if unboxing it to int throws,
	                   	// the catch below swallows the exception.
	                   	int id = (int)kListControl1.SelectedItem.Value;
	                   	MainForm1.zmpClient.add(id);
						break;
				}
			}
			catch {
			}
		}
		
		private void kListControl1_SelectedItemChanged(object source, KListSelectedItemChangedEventArgs e) 
		{
			// ADD_ITEM changes come from filling the list in the show methods and are ignored, so
			// rebuilding a list does not overwrite the saved index.
			if(e.StateChange == KListSelectedItemChangedEventArgs.StateChangeEvent.ADD_ITEM) {
				return;
			}
			else if(e.StateChange == KListSelectedItemChangedEventArgs.StateChangeEvent.FOCUS) {
				// Only focus changes record the index, and it goes into the slot of the level
				// currently shown.
				switch(status) {
					case Status.Artists:
						artistLastSelectedIndex = kListControl1.SelectedIndex;
						break;
					case Status.Albums:
						albumLastSelectedIndex = kListControl1.SelectedIndex;
						break;
					case Status.Songs:
						songLastSelectedIndex = kListControl1.SelectedIndex;
						break;
				}
			}
		}
			
		/// <summary>
		/// Back climbs one level and clears the saved selection of the level being left, so
		/// re-entering it starts without a selection. At the top level it hides the panel. While a
		/// list is being fetched the level stays.
		/// </summary>
		private void browseButtonPanel1_BackButtonClick(object sender, EventArgs e)
		{
			// At the top level Back only hides the panel, so it is allowed even while a fetch is
			// running.
			if(isRefreshing && status != Status.Artists) {
				return;
			}
			switch(status) {
				case Status.Artists:
					this.Visible = false;
					break;
				case Status.Albums:
					albumLastSelectedIndex = -1;
					status = Status.Artists;
					refreshList();
					break;
				case Status.Songs:
					songLastSelectedIndex = -1;
					status = Status.Albums;
					refreshList();
					break;
			}
		}
		
		private void browseButtonPanel1_AddButtonClick(object sender, EventArgs e)
		{
			// Does nothing without a selection; otherwise it queues the selected artist, the
			// selected album of currentArtist, or the single selected song by its id.
			if(kListControl1.SelectedIndex > -1) {
				switch(status) {
					case Status.Artists:
					    string selectedArtist = this.kListControl1.SelectedItem.Text;
					    MainForm1.zmpClient.add_artist(selectedArtist);
						break;
					case Status.Albums:
					    string selectedAlbum = this.kListControl1.SelectedItem.Text;
					    MainForm1.zmpClient.add_album(currentArtist, selectedAlbum);
						break;
					case Status.Songs:
	                   	int id = (int)kListControl1.SelectedItem.Value;
	                   	MainForm1.zmpClient.add(id);
						break;
				}
            }
		}
		
		private void browseButtonPanel1_AddAllButtonClick(object sender, EventArgs e)
		{
			// Queues everything below the current level: all of currentArtist at album level, or
			// the whole current album at song level. The top level has no wider scope and does
			// nothing.
			switch(status) {
				case Status.Artists:
					break;
				case Status.Albums:
					MainForm1.zmpClient.add_artist(currentArtist);
					break;
				case Status.Songs:
                   	MainForm1.zmpClient.add_album(currentArtist, currentAlbum);
					break;
			}
		}
		
		private void browseButtonPanel1_SearchButtonClick(object sender, EventArgs e)
		{
			MessageBox.Show("This function is not available in this early release.");
		}
		
		private void browseButtonPanel1_HomeButtonClick(object sender, EventArgs e)
		{
			// Leaves the level and the choices as they are, so the next refresh shows the same
			// level.
			this.Visible = false;
		}
	}
}
