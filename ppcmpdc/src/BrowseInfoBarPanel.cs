/*
 * Draws a title bar whose background is the skin's top tile repeated across the width, with a
 * settable title centered in bold on top. Setting TitleText or resizing invalidates the panel.
 * OnPaint builds the whole picture in an offscreen bitmap and then copies it to the screen in one
 * draw.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ppcmpdc
{
    public class BrowseInfoBarPanel : Panel
    {
        private String m_titleText;

        public String TitleText
        {
            // A null title is turned into an empty string, so OnPaint always has a string to draw.
            get { if (!String.IsNullOrEmpty(m_titleText)) return m_titleText; else return ""; }
            set { m_titleText = value; Invalidate(); }
        }

        public BrowseInfoBarPanel()
        {
            m_titleText = "";
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Composing in an offscreen bitmap and copying it once keeps the tiles and the text
            // from appearing on screen as separate steps.
            Bitmap offscreen = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
            Graphics graph = Graphics.FromImage(offscreen);

            if (Settings.topEmptySpaceBmp != null)
            {
                // Tiles start at x = 0 and step by the tile width. With a 48-pixel tile and a
                // 200-pixel panel, copies land at 0, 48, 96, 144 and 192, and the last one is
                // clipped at the right edge.
                for (int x = 0; x < ClientRectangle.Width; x += Settings.topEmptySpaceBmp.Width)
                    graph.DrawImage(Settings.topEmptySpaceBmp, x, 0);
            }

            String titleText = TitleText;
            Font textFont = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold);
            StringFormat sf = new StringFormat();
            SolidBrush textBrush = new SolidBrush(ForeColor);
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            Rectangle titleRect = new Rectangle(0, 0, ClientRectangle.Width, ClientRectangle.Height);
            graph.DrawString(titleText, textFont, textBrush, titleRect, sf);

            e.Graphics.DrawImage(offscreen, 0, 0);

            // A fresh font, format, brush, Graphics and bitmap are made on every repaint, so each
            // is disposed here before returning.
            textFont.Dispose();
            sf.Dispose();
            textBrush.Dispose();
            graph.Dispose();
            offscreen.Dispose();
        }
    }
}
