/*
 * Hosts the player, playlist and browser panels, all stacked and docked to fill the form, and
 * switches between them by toggling visibility. It also owns the one static client that the panels
 * reach through zmpClient, which reconnects on demand until closing begins. The player is shown on
 * Load. showPlaylist, hidePlaylist and showBrowser move between views, and hiding the browser
 * brings the playlist back through its Deactivated event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using zmpclientlib;
using ppcmpdc.Player;
using ppcmpdc.Playlist;
using ppcmpdc.Browser;

namespace ppcmpdc
{
	public class MainForm1 : System.Windows.Forms.Form
	{
		private static Client s_zmpClient = new Client();
		private static bool stopping = false;
		public static Client zmpClient
		{
			get
			{
				// Each read reconnects with the current host and port from Settings when the link
				// is down. A failed connect is shown in a message box and the still disconnected
				// client is returned, so callers can end up issuing commands on a dead link. Once
				// stopping is set, no reconnect is tried.
				if (!s_zmpClient.isConnected() && !stopping)
				{
					// retry
					try
					{
						s_zmpClient.Hostname = Settings.host;
						s_zmpClient.Port = Settings.port;
						s_zmpClient.connect();
					}
					catch (ZMPClientException e)
					{
						MessageBox.Show(e.Message);
					}
					
				}
				
				return s_zmpClient;
			}
		}

		PlayerPanel player;
		PlaylistPanel playlist;
		BrowserPanel browser;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			s_zmpClient.disconnect();
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		public MainForm1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			
			player = new PlayerPanel(this);
			playlist = new PlaylistPanel(this);
			browser = new BrowserPanel();

			// Because MyPanel replaces Visible, setting it false here fires the player's
			// Deactivated handler, which stops its polling timer until Load shows the panel.
			player.Visible = false;
			playlist.Visible = false;
			browser.Visible = false;

			player.Location = new Point(0, 0);
			player.Size = new Size(this.ClientRectangle.Width, this.ClientRectangle.Height);
            player.Dock = DockStyle.Fill;
			playlist.Location = new Point(0, 0);
			playlist.Size = new Size(this.ClientRectangle.Width, this.ClientRectangle.Height);
            playlist.Dock = DockStyle.Fill;
			browser.Location = new Point(0, 0);
			browser.Size = new Size(this.ClientRectangle.Width, this.ClientRectangle.Height);
            browser.Dock = DockStyle.Fill;

			this.Controls.Add(player);
			this.Controls.Add(playlist);
			this.Controls.Add(browser);

			browser.Deactivated += new MyPanel.MyPanelEventHandler(browser_Deactivated);

			this.Load+=new EventHandler(MainForm1_Load);
		}

		private void MainForm1_Load(object sender, System.EventArgs e)
		{
			//Show player
			player.Visible = true;
		}

		private void MainForm1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// This is set before disconnecting so that later reads of zmpClient during shutdown do
			// not reconnect.
			stopping = true;
			if (s_zmpClient.isConnected())
			{
				s_zmpClient.disconnect();
			}
			try
			{
				Settings.saveToFile();
			}
			catch (Exception)
			{
			}
		}
		
		public void showBrowser()
		{
			playlist.Visible = false;
			browser.Visible = true;
		}

		public void showPlaylist()
		{
			player.Visible = false;
			playlist.Visible = true;
		}

		public void hidePlaylist()
		{
			playlist.Visible = false;
			player.Visible = true;
		}

		private void browser_Deactivated(object source, EventArgs e)
		{
			playlist.Visible = true;
		}

		public void closeApp()
		{
			Close();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// MainForm1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Name = "MainForm1";
			this.Text = "zmp";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm1_Closing);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
