/*
 * A KList item that draws a song's title in bold at the top of its row and its artist vertically
 * centred, with a selection image or fill behind them when selected. The constructor's text and
 * value serve the item interface. Render draws only Title and Artist, which start empty and must
 * be set separately. The selection bitmap and string format are static and shared by every item.
 */
using System;
using System.Reflection;
using System.Drawing;
using KList;

namespace ppcmpdc
{
	public class PlaylistItem : IKListItem, IDisposable
	{
        /// <summary>
        /// Loaded once in the static constructor; it stays null if the resource cannot be loaded,
        /// and Render then falls back to a solid fill.
        /// </summary>
        private static Bitmap m_selectionBitmap;
        private static StringFormat m_stringFormat;

		private string m_artist;
		private string m_title;
        public string Artist {
        	get {
                return m_artist;
            }
            set {
                m_artist = value;
            }
        }
        public string Title {
        	get {
                return m_title;
            }
            set {
                m_title = value;
            }
        }
        
		static PlaylistItem()
        {
			m_stringFormat = new StringFormat();
			try {
   	       		m_selectionBitmap = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("KList.Images.select.png"));
			}
			catch {
			}
        }

		public PlaylistItem(string text, object value) 
        {
			m_text = text;
			m_value = value;
			m_selected = false;
			m_artist = "";
			m_title = "";
        }

		/// <summary>
		/// Only drops the parent reference; the shared static bitmap and format are left alone.
		/// </summary>
		public void Dispose()
		{
			m_parent = null;
		}

		private KListControl m_parent;
		public KListControl Parent
		{
			get { return m_parent; }
			set { m_parent = value; }
		}

		private bool m_selected;
		public bool Selected
		{
			get { return m_selected; }
			set { m_selected = value; }
		}

		private string m_text;
		public string Text
		{
			get { return m_text; }
			set { m_text = value; }
		}

		private object m_value;
		public object Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		/// <summary>
		/// Reads its colors and font from Parent, so Parent must be set before rendering.
		/// </summary>
		public void Render(Graphics g, Rectangle bounds)
		{
			using (Pen p = new Pen(m_parent.ForeColor)) {
				g.DrawLine(p, bounds.Left, bounds.Bottom, bounds.Right, bounds.Bottom);
			}
			Font f = m_parent.Font;
			using (SolidBrush b = new SolidBrush(m_parent.ForeColor)) {
				Rectangle r = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height);
				if (m_selected)
				{
					using (SolidBrush bg = new SolidBrush(m_parent.SelectedBackColor))
					{
		                if (m_selectionBitmap != null) {
		                	g.DrawImage(m_selectionBitmap, bounds, new Rectangle(0, 0, m_selectionBitmap.Width, m_selectionBitmap.Height), GraphicsUnit.Pixel);
		                }
		                else {
					        // The fill starts one pixel lower and is one pixel shorter. For
					        // example, bounds at y 0 with height 40 give a fill at y 1 with height
					        // 39, leaving the row's top pixel unfilled.
					        Rectangle fillRect = new Rectangle(r.Left, r.Top, r.Width, r.Height);
					        fillRect.Offset(0, 1);
					        fillRect.Height -= 1;
		                	g.FillRectangle(bg, fillRect);
		                }
		            }
				}
				// Insets the text 3 pixels from the left and 5 from the top while keeping the
				// right and bottom edges; bounds (0, 0, 240, 40) give (3, 5, 237, 35).
				r.Offset(3, 5);
				r.Height -= 5;
				r.Width -= 3;
		        // The shared format is reset to Near on every render because the artist line below
		        // leaves it at Center.
		        m_stringFormat.Alignment = StringAlignment.Near;
		        m_stringFormat.LineAlignment = StringAlignment.Near;
				using (Font songFont = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Bold)) {
			        g.DrawString(Title, songFont, b, r, m_stringFormat);
			        m_stringFormat.LineAlignment = StringAlignment.Center;
			        g.DrawString(Artist, f, b, r, m_stringFormat);
		        }
			}
		}
	}
}
