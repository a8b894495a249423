/*
 * Supplies the playlist screen's five-button toolbar: back, browse, up, down and remove. For each
 * button the constructor builds an ImageButton from two Settings skin bitmaps, registers it
 * through the inherited addImageButton, and routes its Click to a private handler. That handler
 * raises the matching public event with the panel itself as sender, so listeners never deal with
 * the inner buttons.
 */
using System;
using System.Windows.Forms;

namespace ppcmpdc.Playlist
{
    class PlaylistButtonPanel : ButtonPanel
    {
		/// <summary>
		/// This delegate has the same shape as EventHandler but is a separate type, and all five
		/// events are declared with it.
		/// </summary>
		public delegate void ButtonClickEventHandler(object source, EventArgs e);
        public event ButtonClickEventHandler BackButtonClick;
        public event ButtonClickEventHandler BrowseButtonClick;
        public event ButtonClickEventHandler UpButtonClick;
        public event ButtonClickEventHandler DownButtonClick;
        public event ButtonClickEventHandler RemoveButtonClick;

        private ImageButton backButton;
        private ImageButton browseButton;
        private ImageButton upButton;
        private ImageButton downButton;
        private ImageButton removeButton;

        public PlaylistButtonPanel()
        {
            // The first access to Settings triggers its static constructor, so every bitmap is
            // non-null before the first ImageButton is made.
            backButton = new ImageButton(Settings.backBmp, Settings.backBmpP);
            addImageButton(backButton);
            backButton.Click += new EventHandler(backButton_Click);

            browseButton = new ImageButton(Settings.browseBmp, Settings.browseBmpP);
            addImageButton(browseButton);
            browseButton.Click += new EventHandler(browseButton_Click);

            upButton = new ImageButton(Settings.upBmp, Settings.upBmpP);
            addImageButton(upButton);
            upButton.Click += new EventHandler(upButton_Click);

            downButton = new ImageButton(Settings.downBmp, Settings.downBmpP);
            addImageButton(downButton);
            downButton.Click += new EventHandler(downButton_Click);

            removeButton = new ImageButton(Settings.removeBmp, Settings.removeBmpP);
            addImageButton(removeButton);
            removeButton.Click += new EventHandler(removeButton_Click);
        }

        /// <summary>
        /// A handler re-raises only when at least one listener is attached; with none, the click is
        /// dropped without effect.
        /// </summary>
        private void backButton_Click(Object sender, EventArgs e)
        {
            if (BackButtonClick != null)
                BackButtonClick(this, e);
        }

        private void browseButton_Click(Object sender, EventArgs e)
        {
            if (BrowseButtonClick != null)
                BrowseButtonClick(this, e);
        }

        private void upButton_Click(Object sender, EventArgs e)
        {
            if (UpButtonClick != null)
                UpButtonClick(this, e);
        }

        private void downButton_Click(Object sender, EventArgs e)
        {
            if (DownButtonClick != null)
                DownButtonClick(this, e);
        }

        /// <summary>
        /// Like the other handlers, this passes the original EventArgs through untouched.
        /// </summary>
        private void removeButton_Click(Object sender, EventArgs e)
        {
            if (RemoveButtonClick != null)
                RemoveButtonClick(this, e);
        }
    }
}
