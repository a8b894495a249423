/*
 * Builds a five-button browse toolbar and turns each button's Click into a panel-level event that
 * a parent form can subscribe to. The constructor creates each ImageButton from a pair of skin
 * bitmaps in Settings, hands it to the inherited addImageButton, and wires its Click to a private
 * relay. Each relay re-raises its own public event with this panel as the source.
 */
using System;
using System.Windows.Forms;

namespace ppcmpdc
{
    class BrowseButtonPanel : ButtonPanel
    {
		/// <summary>
		/// All five events use this delegate, so a subscriber receives the panel as source, not the
		/// inner ImageButton that was tapped.
		/// </summary>
		public delegate void ButtonClickEventHandler(object source, EventArgs e);
        public event ButtonClickEventHandler BackButtonClick;
        public event ButtonClickEventHandler AddButtonClick;
        public event ButtonClickEventHandler AddAllButtonClick;
        public event ButtonClickEventHandler SearchButtonClick;
        public event ButtonClickEventHandler HomeButtonClick;

        private ImageButton backButton;
        private ImageButton addButton;
        private ImageButton addAllButton;
        private ImageButton searchButton;
        private ImageButton homeButton;

        public BrowseButtonPanel()
        {
            // Buttons go to addImageButton in the order back, add, add all, search, home. Reading
            // Settings runs its static constructor first, so these bitmaps are already cut from
            // the skin when they are read here.
            backButton = new ImageButton(Settings.backBmp, Settings.backBmpP);
            addImageButton(backButton);
            backButton.Click += new EventHandler(backButton_Click);

            addButton = new ImageButton(Settings.addBmp, Settings.addBmpP);
            addImageButton(addButton);
            addButton.Click += new EventHandler(addButton_Click);

            addAllButton = new ImageButton(Settings.addallBmp, Settings.addallBmpP);
            addImageButton(addAllButton);
            addAllButton.Click += new EventHandler(addAllButton_Click);

            searchButton = new ImageButton(Settings.searchBmp, Settings.searchBmpP);
            addImageButton(searchButton);
            searchButton.Click += new EventHandler(searchButton_Click);

            homeButton = new ImageButton(Settings.homeBmp, Settings.homeBmpP);
            addImageButton(homeButton);
            homeButton.Click += new EventHandler(homeButton_Click);
        }

        /// <summary>
        /// The null check is needed because raising an event that has no subscribers would throw a
        /// NullReferenceException. The original EventArgs are passed on unchanged.
        /// </summary>
        private void backButton_Click(Object sender, EventArgs e)
        {
            if (BackButtonClick != null)
                BackButtonClick(this, e);
        }

        private void addButton_Click(Object sender, EventArgs e)
        {
            if (AddButtonClick != null)
                AddButtonClick(this, e);
        }

        private void addAllButton_Click(Object sender, EventArgs e)
        {
            if (AddAllButtonClick != null)
                AddAllButtonClick(this, e);
        }

        private void searchButton_Click(Object sender, EventArgs e)
        {
            if (SearchButtonClick != null)
                SearchButtonClick(this, e);
        }

        private void homeButton_Click(Object sender, EventArgs e)
        {
            if (HomeButtonClick != null)
                HomeButtonClick(this, e);
        }
    }
}
