/*
 * Draws the playlist header: the skin's top tile repeated across the width, a fixed bold
 * "Playlist" caption, and a clear button pinned to the top-right corner. The button's click is
 * re-raised as ClearButtonClick with the panel as source. OnResize keeps the button in the corner,
 * and OnPaint renders into an offscreen bitmap and copies it in one step.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ppcmpdc.Playlist
{
    public class PlaylistTitleBarPanel : Panel
    {
		public delegate void ButtonClickEventHandler(object source, EventArgs e);
        public event ButtonClickEventHandler ClearButtonClick;

        ImageButton clearButton;

        public PlaylistTitleBarPanel()
        {
            clearButton = new ImageButton(Settings.clearBmp, Settings.clearBmpP);
            // At construction the panel still has its default size, so this position is
            // provisional until OnResize sees the real width.
            clearButton.Location = new Point(ClientRectangle.Width - clearButton.Width, 0);
            Controls.Add(clearButton);
            clearButton.Click += new EventHandler(clearButton_Click);
        }

        private void clearButton_Click(Object sender, EventArgs e)
        {
            if (ClearButtonClick != null)
                ClearButtonClick(this, e);
        }

        protected override void OnResize(EventArgs e)
        {
            // The button's right edge is aligned with the panel's right edge. For example, a
            // 240-pixel panel and a 48-pixel button put it at x = 192.
            clearButton.Location = new Point(ClientRectangle.Width - clearButton.Width, 0);
            base.OnResize(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Bitmap offscreen = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
            Graphics graph = Graphics.FromImage(offscreen);

            if (Settings.topEmptySpaceBmp != null)
            {
                for (int x = 0; x < ClientRectangle.Width; x += Settings.topEmptySpaceBmp.Width)
                    graph.DrawImage(Settings.topEmptySpaceBmp, x, 0);
            }

            String titleText = "Playlist";
            Font textFont = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold);
            StringFormat sf = new StringFormat();
            SolidBrush textBrush = new SolidBrush(ForeColor);
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            // The caption is centered in the width to the left of the clear button rather than in
            // the whole bar, so the text never runs under the button.
            Rectangle titleRect = new Rectangle(0, 0, ClientRectangle.Width - clearButton.Width, ClientRectangle.Height);
            graph.DrawString(titleText, textFont, textBrush, titleRect, sf);

            e.Graphics.DrawImage(offscreen, 0, 0);

            textFont.Dispose();
            sf.Dispose();
            textBrush.Dispose();
            graph.Dispose();
            offscreen.Dispose();
        }
    }
}
