/*
 * Lays out child controls in a row of equal-width slots, centering each one horizontally in its
 * slot along the top edge. It also tiles a Settings bitmap across the bottom of the background.
 * The layout runs after every added button and on every resize, so positions follow the current
 * width and child count.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using zmpclientlib;

namespace ppcmpdc
{
	class ButtonPanel : System.Windows.Forms.Control
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		
		public ButtonPanel()
		{
		}

		public void addImageButton(ImageButton imgBtn)
		{
			Controls.Add(imgBtn);

			if (Controls.Count > 0)
			{
				// Center elemei
				int btnArraySize = this.ClientRectangle.Width / Controls.Count;
				// Example: a width of 240 and five 32-pixel buttons give 48-pixel slots and a
				// margin of 8, so button i sits at x = 48*i + 8. A button wider than its slot gets
				// a negative margin and reaches into the slot to its left.
				for (int i = 0; i < Controls.Count; i++)
				{
					Control c = Controls[i];
					int marginX = (btnArraySize - c.Width) / 2;
					c.Location = new Point(i * (btnArraySize) + marginX, 0);
				}
			}
		}

		protected override void OnResize(EventArgs e) 
		{
			if (Controls.Count > 0)
			{
				// Center elemei
				int btnArraySize = this.ClientRectangle.Width / Controls.Count;
				for (int i = 0; i < Controls.Count; i++)
				{
					Control c = Controls[i];
					int marginX = (btnArraySize - c.Width) / 2;
					c.Location = new Point(i * (btnArraySize) + marginX, 0);
				}
			}
			base.OnResize (e);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground (e);
			if (Settings.bottomEmptySpaceBmp != null)
			{
				// Tiles are laid left to right with their bottom edges on the bottom of the client
				// area.
				for (int x = 0; x < this.ClientRectangle.Width; x += Settings.bottomEmptySpaceBmp.Width)
				{
					e.Graphics.DrawImage(Settings.bottomEmptySpaceBmp, x, this.ClientRectangle.Height - Settings.bottomEmptySpaceBmp.Height);
				}
			}
		}

		#region Clean up any resources being used.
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
		#endregion
	}
}
