/*
 * Builds the player's bottom row of five image buttons from Settings bitmaps and re-raises each
 * button's Click as its own event, with this panel as the source. Each addImageButton call redoes
 * the row layout. The play/stop toggle is public so the owner can set its state from server
 * status.
 */
using System;
using System.Windows.Forms;

namespace ppcmpdc.Player
{
	class PlayerButtonPanel : ButtonPanel
	{
		ImageButton plsButton, prevButton, nextButton, xButton;
		public ToggleButton playstopButton;
		
		public delegate void ButtonClickEventHandler(object source, EventArgs e);
		public event ButtonClickEventHandler PlsButtonClick;
		public event ButtonClickEventHandler PrevButtonClick;
		public event ButtonClickEventHandler PlayStopButtonClick;
		public event ButtonClickEventHandler NextButtonClick;
		public event ButtonClickEventHandler XButtonClick;

		public PlayerButtonPanel()
		{
			plsButton = new ImageButton(Settings.plsBmp, Settings.plsBmpP);
			prevButton = new ImageButton(Settings.prevBmp, Settings.prevBmpP);
			playstopButton = new ToggleButton(Settings.playBmp, Settings.playBmpP, Settings.stopBmp, Settings.stopBmpP);
			nextButton = new ImageButton(Settings.nextBmp, Settings.nextBmpP);
			xButton = new ImageButton(Settings.xBmp, Settings.xBmpP);

			// The add order fixes the slot order from left to right, and the slots narrow as each
			// button joins.
			addImageButton(plsButton);
			addImageButton(prevButton);
			addImageButton(playstopButton);
			addImageButton(nextButton);
			addImageButton(xButton);

			plsButton.Click+=new EventHandler(plsButton_Click);
			prevButton.Click+=new EventHandler(prevButton_Click);
			playstopButton.Click+=new EventHandler(playstopButton_Click);
			nextButton.Click+=new EventHandler(nextButton_Click);
			xButton.Click+=new EventHandler(xButton_Click);
		}

		private void plsButton_Click(object sender, EventArgs e)
		{
			// The null check skips raising the event when nothing has subscribed.
			if (PlsButtonClick != null)
			{
				PlsButtonClick(this, e);
			}
		}

		private void prevButton_Click(object sender, EventArgs e)
		{
			if (PrevButtonClick != null)
			{
				PrevButtonClick(this, e);
			}
		}

		private void playstopButton_Click(object sender, EventArgs e)
		{
			if (PlayStopButtonClick != null)
			{
				PlayStopButtonClick(this, e);
			}
		}

		private void nextButton_Click(object sender, EventArgs e)
		{
			if (NextButtonClick != null)
			{
				NextButtonClick(this, e);
			}
		}

		private void xButton_Click(object sender, EventArgs e)
		{
			if (XButtonClick != null)
			{
				XButtonClick(this, e);
			}
		}
	}
}
