/*
 * Draws a button image that swaps while pressed: image1 normally, and image2 from mouse-down until
 * mouse-up, with each change redrawn through Invalidate. Painting goes through an offscreen
 * bitmap, which is cleared to the back color and gets the chosen image at the top-left at its own
 * pixel size. The bitmap is then copied to the screen in one draw.
 */
using System.Drawing;
using System.Windows.Forms;
using GradientFill;

namespace ppcmpdc
{
	public class ImageButton : System.Windows.Forms.Control
	{
		Image image1, image2;
		bool bPushed;

		public Image Image1
		{
			get
			{
				return image1;
			}
			set
			{
				image1 = value;
			}
		}

		public Image Image2
		{
			get
			{
				return image2;
			}
			set
			{
				image2 = value;
			}
		}
														 
		public ImageButton()
		{
			bPushed = false;
			this.Size = new Size(32, 32);
		}

		public ImageButton(Image image1_, Image image2_) : this()
		{
			Image1 = image1_;
			Image2 = image2_;

			if (image1_ != null)
			{
				// Without a first image the button keeps the 32 by 32 default size.
				this.Size = image1_.Size;
			}
		}

		Bitmap m_bmpOffscreen = null;

		protected override void OnPaint(PaintEventArgs e)
		{
			// The offscreen bitmap is made once, at the client size of the first paint.
			if ( m_bmpOffscreen == null )
				m_bmpOffscreen = new Bitmap( this.ClientSize.Width, this.ClientSize.Height );

			Graphics canvas = Graphics.FromImage( m_bmpOffscreen );
			canvas.Clear(this.BackColor);
			
			Image image= null;
			if (!bPushed)
			{
				image = image1;
			} 
			else
			{
				image = image2;
			}

			if (image != null)
			{
				int x=0, y=0;
				Rectangle destRect = new Rectangle(x, y, image.Width, image.Height);
				canvas.DrawImage(image, destRect, new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
			}

			e.Graphics.DrawImage( m_bmpOffscreen, 0, 0 );
			canvas.Dispose();

			base.OnPaint (e);
		}

        protected override void OnMouseDown(MouseEventArgs e)
		{
			bPushed = true;
			base.OnMouseDown (e);
			Invalidate();
		}

        protected override void OnMouseUp(MouseEventArgs e)
		{
			bPushed = false;
			base.OnMouseUp (e);
			Invalidate();
		}
	}
}
