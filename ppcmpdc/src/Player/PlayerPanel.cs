using System;
using System.Drawing;
using System.Windows.Forms;
using GradientFill;
using zmpclientlib;

namespace ppcmpdc.Player
{
	/// <summary>
	/// Polls the server status, shows track text and cover art, and forwards button clicks to the
	/// client.
	/// </summary>
	public class PlayerPanel : MyPanel
	{
		MainForm1 parent;
		Timer timer;

		// An idx szama
		int id = 0;
		// Az elozo dal id-je, ha ugyan az, akkor nincs ertelme lekerdezni az egeszet ujbol, pl repeat on mellett
		int lastId = -1;
		bool isRefreshing;

		// Repeat and Random
		ToggleButton repeatButton;
		ToggleButton randomButton;

		public delegate void ButtonClickEventHandler(object source, EventArgs e);
		public event ButtonClickEventHandler RepeatButtonClick;
		public event ButtonClickEventHandler RandomButtonClick;

		public delegate void EsemenyKezelo(object result);

		PlayerButtonPanel playerButtonPanel;

		/// <summary>
		/// Static, so every instance shares it, and each construction reloads it from Settings.
		/// </summary>
		static Image frame;
		Image albumArt;
		
		public Image AlbumArt
		{
			get
			{
				return albumArt;
			}
			set
			{
				albumArt = value;
				this.Invalidate();
			}
		}

		string title, album, artist;

		 /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				title = value;
				this.Invalidate();
			}
		}

		public string Album
		{
			get
			{
				return album;
			}
			set
			{
				album = value;
				this.Invalidate();
			}
		}

		public string Artist
		{
			get
			{
				return artist;
			}
			set
			{
				artist = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// The public constructor chains here, so parent is still null for the whole of this body.
		/// </summary>
		private PlayerPanel()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			frame = Settings.albumartFrameBmp;

			this.BackColor = Settings.list_default_bgcolor;
			title = "";
			album = "";
			artist = "";
			isRefreshing = false;


			repeatButton = new ToggleButton(Settings.repeatBmp, Settings.repeatBmpP, Settings.repeatABmp, Settings.repeatABmpP);
			randomButton = new ToggleButton(Settings.randomBmp, Settings.randomBmpP, Settings.randomABmp, Settings.randomABmpP);
			
			playerButtonPanel = new PlayerButtonPanel();


			repeatButton.Location = new Point(0, 0);
			randomButton.Location = new Point(repeatButton.Width, 0);
			
			// PlayerButtonPanel
			playerButtonPanel.Size = new Size(this.ClientRectangle.Width, Settings.player_buttonpanel_height);
			// Placed using the designer size. PlayerPanel_Resize recomputes the position once the
			// panel is docked.
			playerButtonPanel.Location = new Point(0, this.ClientRectangle.Height - playerButtonPanel.Height);
			
			
			this.Controls.Add(repeatButton);
			this.Controls.Add(randomButton);
			this.Controls.Add(playerButtonPanel);

			repeatButton.Click+=new EventHandler(repeatButton_Click);
			randomButton.Click+=new EventHandler(randomButton_Click);

			playerButtonPanel.PlsButtonClick+=new PlayerButtonPanel.ButtonClickEventHandler(PlayerPanel_PlsButtonClick);
			playerButtonPanel.PrevButtonClick+=new PlayerButtonPanel.ButtonClickEventHandler(PlayerPanel_PrevButtonClick);
			playerButtonPanel.PlayStopButtonClick+=new PlayerButtonPanel.ButtonClickEventHandler(PlayerPanel_PlayStopButtonClick);
			playerButtonPanel.NextButtonClick+=new PlayerButtonPanel.ButtonClickEventHandler(PlayerPanel_NextButtonClick);
			playerButtonPanel.XButtonClick+=new PlayerButtonPanel.ButtonClickEventHandler(PlayerPanel_XButtonClick);
			this.RepeatButtonClick+=new ButtonClickEventHandler(PlayerPanel_RepeatButtonClick);
			this.RandomButtonClick+=new ButtonClickEventHandler(PlayerPanel_RandomButtonClick);

			this.Resize+=new EventHandler(PlayerPanel_Resize);

			timer = new Timer();
			// Polls every 30 seconds.
			timer.Interval = 30000;
			timer.Tick+=new EventHandler(timer_Tick);
			timer.Enabled = true;

			// On visible/invisible event handler

			this.Activated+=new MyPanelEventHandler(PlayerPanel_Activated);
			// Stopping the timer here pauses polling while hidden. Becoming visible runs
			// refreshInfo, which turns it back on.
			this.Deactivated+=new MyPanelEventHandler(PlayerPanel_Deactivated);
		}

		private void PlayerPanel_Activated(object source, EventArgs e)
		{
			refreshInfo();
		}

		private void PlayerPanel_Deactivated(object source, EventArgs e)
		{
			timer.Enabled = false;
		}


		public PlayerPanel(MainForm1 parent) : this()
		{
            this.parent = parent;
		}

		private void PlayerPanel_Resize(object sender, EventArgs e)
		{
			playerButtonPanel.Location = new Point(0, this.ClientRectangle.Height - playerButtonPanel.Height);
			playerButtonPanel.Size = new Size(this.ClientRectangle.Width, playerButtonPanel.Height);
			this.Invalidate();
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			// A request still unanswered after a whole interval is given up.
			isRefreshing = false;
			refreshInfo();
		}

		/// <summary>
		/// Allows only one status request in flight. Calls made during a refresh are skipped. Every
		/// completion path clears isRefreshing, and so does the next tick when no reply comes.
		/// </summary>
		private void refreshInfo()
		{
			// Mindig megkerdezi a zene allapotat

			if (!isRefreshing)
			{
				isRefreshing = true;
				// Letiltjuk a timert, hogy ne fussunk ossze out of order esemenyekekkel
				timer.Enabled = false;

				// Invoke runs the handler on the UI thread, where the controls may be touched.
				MainForm1.zmpClient.status(new CommandCallback( statusInfoResult => {Invoke(new EsemenyKezelo(statusInfoReceived), new object[1]{statusInfoResult});} ));
			}
			// The timer restarts once the request is out (after any connect error shown), so a
			// server that is unreachable or a reply that never arrives is asked again at the next tick.
			timer.Enabled = true;
		}

		private void statusInfoReceived(object statusInfoResult)
		{
			StatusInfo statusInfo = (StatusInfo)statusInfoResult;
			// Checkeljuk a repeat es shuffle beallitasat
			string repeat = statusInfo.get("repeat");
			string random = statusInfo.get("random");
			string state = statusInfo.get("state");

			// Only the exact value "on" shows the active images. A missing or different value
			// shows them as off.
			repeatButton.A = !string.IsNullOrEmpty(repeat) && repeat.Equals("on");
			repeatButton.Invalidate();
			randomButton.A = !string.IsNullOrEmpty(random) && random.Equals("on");
			randomButton.Invalidate();

			// PlayerNutton allapota (play/stop)
			playerButtonPanel.playstopButton.A = !string.IsNullOrEmpty(state) && state.Equals("play");
			playerButtonPanel.playstopButton.Invalidate();

			try
			{
				// A missing or non-numeric song value throws into the catch below, which blanks
				// the text.
				id = int.Parse(statusInfo.get("song"));
				
				// Play allapotban vagyunk es mas a dal => kerjuk le az info-t
				if (!string.IsNullOrEmpty(state) && state.Equals("play") && lastId != id)
				{
					// Lekerjuk a dal infojat
					MainForm1.zmpClient.plsinfo(id, new CommandCallback( result => {Invoke(new EsemenyKezelo(songInfoReceived), new object[1]{result});}));
				}
				else
				{
					isRefreshing = false;
					timer.Enabled = true;
				}
			}
			catch (Exception)
			{
				// HA nem sikerult kinyerer a dal id-jet, akkor toroljuk az info-t
				Title = "";
				Album = "";
				Artist = "";
				isRefreshing = false;
				timer.Enabled = true;
			}
		}

		private void songInfoReceived(object result)
		{
			Song song = (Song)result;
			Title = song.Title;
			Album = song.Album;
			Artist = song.Artist;

			// lastId is updated only after the info has arrived, so a lost reply leads to a retry
			// on the next poll.
			lastId = id;

			// Vegul lekerdezi a boritokepet
			// visszairasa utan engedelyezzuk a timert, es allitjuk a refreshinfot
			isRefreshing = false;
			timer.Enabled = true;

			MainForm1.zmpClient.albumart(Settings.player_albumart_width, Settings.player_albumart_height, new CommandCallback( imgresult => {Invoke(new EsemenyKezelo(albumArtReceived), new object[1]{imgresult});}));
		}

		private void albumArtReceived(object result)
		{
			Image image = (Image)result;
			// the cover it replaces is drawn no more
			if (albumArt != null) albumArt.Dispose();
			AlbumArt = image;
		}

		private void PlayerPanel_RandomButtonClick(object source, EventArgs e)
		{
			// The requested value comes from the button's current A. The refresh afterwards resets
			// A from the server's reply.
			MainForm1.zmpClient.random(!randomButton.A);
			refreshInfo();
		}

		private void PlayerPanel_RepeatButtonClick(object source, EventArgs e)
		{
			MainForm1.zmpClient.repeat(!repeatButton.A);
			refreshInfo();
		}

		private void PlayerPanel_XButtonClick(object source, EventArgs e)
		{
			timer.Enabled = false;
			// The client is closed before the form. The Closing handler then sets stopping, so the
			// getter does not reconnect.
			MainForm1.zmpClient.close();
			parent.closeApp();
		}

		private void PlayerPanel_NextButtonClick(object source, EventArgs e)
		{
			MainForm1.zmpClient.next();
			refreshInfo();
		}

		private void PlayerPanel_PlayStopButtonClick(object source, EventArgs e)
		{
			// A is true when the last status said "play", so pressing the button sends stop.
			if (playerButtonPanel.playstopButton.A)
			{
				MainForm1.zmpClient.stop();
			}
			else
			{
				MainForm1.zmpClient.play();
			}
			refreshInfo();
		}

		private void PlayerPanel_PrevButtonClick(object source, EventArgs e)
		{
			MainForm1.zmpClient.prev();
			refreshInfo();
		}

		private void PlayerPanel_PlsButtonClick(object source, EventArgs e)
		{
			parent.showPlaylist();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);

			// Tolteni a hatteret - albumartot, es a hatolso harom sort - atte fog folyni

			Bitmap bmpOffScreen = new Bitmap(this.Width, this.Height);
			Graphics canvas = Graphics.FromImage( bmpOffScreen );
						
			GradientFill.GradientFill.Fill(canvas, this.ClientRectangle, Settings.list_bgcolor_top, Settings.list_bgcolor_bottom, GradientFill.GradientFill.FillDirection.TopToBottom);

			if (Settings.topEmptySpaceBmp != null)
			{
				// Tiles the top strip across the full width.
				for (int x = 0; x < this.ClientRectangle.Width; x += Settings.topEmptySpaceBmp.Width)
				{
					canvas.DrawImage(Settings.topEmptySpaceBmp, x, 0);
				}
			}

			// Albumart keret
			int albartX = (this.ClientRectangle.Width - Settings.player_albumart_width) / 2;
			// Centres the art, spacing and text block vertically, but never higher than the top
			// bar.
			int albartY = Math.Max(Settings.player_topbar_height, (this.ClientRectangle.Height - Settings.player_albumart_height - Settings.player_spacing - Settings.player_songinfo_height) / 2);

			if (albumArt != null)
			{
				canvas.DrawImage(albumArt, albartX, albartY);
			}
			else if (frame != null)
			{
				// Frame
				canvas.DrawImage(frame, albartX, albartY);
			}




			// Dal info helye
			int songinfo_width = this.ClientRectangle.Width - this.ClientRectangle.Width / 5;

			int songinfo_x = (this.ClientRectangle.Width - songinfo_width) / 2;

			// Set the maximum
			int songinfo_y = Math.Min(this.ClientRectangle.Height - playerButtonPanel.Height - Settings.player_songinfo_height, albartY + Settings.player_albumart_height + Settings.player_spacing);
			
			Brush brush = new SolidBrush(Settings.player_textcolor);
			Font boldFont = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold), regularFont = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Regular);
			// The text area is split into three rows, each a third of player_songinfo_height.
			canvas.DrawString(title,  boldFont, brush, new Rectangle(songinfo_x, songinfo_y, songinfo_width, Settings.player_songinfo_height / 3));
			canvas.DrawString(album, regularFont, brush, new Rectangle(songinfo_x, songinfo_y + (Settings.player_songinfo_height / 3), songinfo_width, Settings.player_songinfo_height / 3));
			canvas.DrawString(artist, regularFont, brush, new Rectangle(songinfo_x, songinfo_y + (Settings.player_songinfo_height / 3) * 2, songinfo_width, Settings.player_songinfo_height / 3));
			brush.Dispose();
			boldFont.Dispose();
			regularFont.Dispose();
			
            e.Graphics.DrawImage(bmpOffScreen, 0, 0);

			canvas.Dispose();
			bmpOffScreen.Dispose();
		}

		#region Click eventek
		private void repeatButton_Click(object sender, EventArgs e)
		{
			if (RepeatButtonClick != null)
			{
				RepeatButtonClick(this, e);
			}
		}
		private void randomButton_Click(object sender, EventArgs e)
		{
			if (RandomButtonClick != null)
			{
				RandomButtonClick(this, e);
			}
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// PlayerPanel
			// 
			this.Name = "PlayerPanel";
			this.Size = new System.Drawing.Size(265, 355);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
