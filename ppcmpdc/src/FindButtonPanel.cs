/*
 * Builds a button bar of three image buttons, back, find and home, each made from two bitmaps
 * embedded in the executing assembly. Each button's Click is turned into a panel-level event of
 * its own. Listeners subscribe through the public events and receive this panel as the source, not
 * the button.
 */
using System;
using KList;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;


namespace ppcmpdc
{
	class FindButtonPanel : ButtonPanel
	{
		/// <summary>
		/// Each private delegate field below backs the event declared after it; the custom add and
		/// remove accessors only combine handlers with that field or remove them from it.
		/// </summary>
		private ImageButton backButton, findButton, homeButton;
		public delegate void BackButtonClickEventHandler(object source, EventArgs e);
		private BackButtonClickEventHandler backButtonClickEventHandler;
		public event BackButtonClickEventHandler BackButtonClick {
			add { backButtonClickEventHandler += value; }
			remove { backButtonClickEventHandler -= value; }
		}
		public delegate void FindButtonClickEventHandler(object source, EventArgs e);
		private FindButtonClickEventHandler findButtonClickEventHandler;
		public event FindButtonClickEventHandler FindButtonClick {
			add { findButtonClickEventHandler += value; }
			remove { findButtonClickEventHandler -= value; }
		}
		public delegate void HomeButtonClickEventHandler(object source, EventArgs e);
		private HomeButtonClickEventHandler homeButtonClickEventHandler;
		public event HomeButtonClickEventHandler HomeButtonClick {
			add { homeButtonClickEventHandler += value; }
			remove { homeButtonClickEventHandler -= value; }
		}
		
		
		public FindButtonPanel() : base()
		{
			// The buttons are created in the order back, find, home. If a resource stream or
			// bitmap fails, the exception is swallowed and the buttons after it are neither
			// created nor added.
			try {
				// back button
				backButton = new ImageButton(
						new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("ppcmpdc.buttons.back1.png")),
						new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("ppcmpdc.buttons.back2.png")));
				addImageButton(backButton);
				backButton.Click += new EventHandler(backButton_Click);
				
				// find button
				findButton = new ImageButton(
						new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("ppcmpdc.buttons.lsearch1.png")),
						new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("ppcmpdc.buttons.lsearch2.png")));
				addImageButton(findButton);
				findButton.Click += new EventHandler(findButton_Click);

				// home button
				homeButton = new ImageButton(
						new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("ppcmpdc.buttons.home1.png")),
						new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("ppcmpdc.buttons.home2.png")));
				addImageButton(homeButton);
				homeButton.Click += new EventHandler(homeButton_Click);
			}
			catch(Exception) {
			}
		}
		
		/// <summary>
		/// Each click handler raises its event only when a listener is attached, passing this panel
		/// as the source and the button's EventArgs unchanged.
		/// </summary>
		private void backButton_Click(object sender, EventArgs e) {
			if(backButtonClickEventHandler != null) {
				backButtonClickEventHandler(this, e);
			}
		}
		private void findButton_Click(object sender, EventArgs e) {
			if(findButtonClickEventHandler != null) {
				findButtonClickEventHandler(this, e);
			}
		}
		private void homeButton_Click(object sender, EventArgs e) {
			if(homeButtonClickEventHandler != null) {
				homeButtonClickEventHandler(this, e);
			}
		}

		
	}
}
