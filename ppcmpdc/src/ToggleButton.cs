/*
 * Holds two image pairs and a flag A that picks which pair is copied into the base button's
 * images, which are the ones actually painted. Each mouse-up flips the flag.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ppcmpdc
{
	class ToggleButton : ImageButton
	{
		/// <summary>
		/// These fields hide the base ones; the base images change only when A is set or in the
		/// base constructor.
		/// </summary>
		Image image1, image2;
		Image imageA1, imageA2;
		bool a;
		
		public Image ImageA1
		{
			get
			{
				return imageA1;
			}
			set
			{
				imageA1 = value;
			}
		}

		public Image ImageA2
		{
			get
			{
				return imageA2;
			}
			set
			{
				imageA2 = value;
			}
		}

		public new Image Image1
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

		public new Image Image2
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

		public bool A
		{
			get
			{
				return a;
			}
			set
			{
				a = value;
				if (a)
				{
					base.Image1 = ImageA1;
					base.Image2 = ImageA2;
				}
				else
				{
					base.Image1 = Image1;
					base.Image2 = Image2;
				}
			}
		}

		public ToggleButton(Image image1, Image image2, Image imageA1, Image imageA2)
			: base(image1, image2)
		{
			a = false;
			this.image1 = image1;
			this.image2 = image2;
			this.imageA1 = imageA1;
			this.imageA2 = imageA2;
		}
		
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Flipping the flag before the base handler runs means the redraw that the base queues
			// shows the new pair.
			A = !a;
			base.OnMouseUp (e);
		}
	}
}
