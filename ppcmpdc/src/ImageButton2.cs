/*
 * A stretched picture box that acts as a two-state button: it shows Image2 while the mouse is down
 * and Image1 again once the mouse is released.
 */
using System.Windows.Forms;
using System.Drawing;

namespace ppcmpdc
{
	class ImageButton2 : PictureBox
	{
		private Image image1;
		public Image Image1 {
			get {
				return image1;
			}
			set {
				image1 = value;
				this.Image = image1;
			}
		}

		private Image image2;
		public Image Image2 {
			get {
				return image2;
			}
			// Setting Image2 leaves the displayed image unchanged; the new image appears only on
			// the next mouse down.
			set {
				image2 = value;
			}
		}
		
		public ImageButton2() : base()
		{
			SizeMode = PictureBoxSizeMode.StretchImage;
		}

		public ImageButton2(Image image1_, Image image2_) : this()
		{
			Image1 = image1_;
			Image2 = image2_;
		}

		protected override void OnMouseDown(MouseEventArgs e) 
		{
			Image = Image2;
			base.OnMouseDown(e);
		}
		protected override void OnMouseUp(MouseEventArgs e) 
		{
			Image = Image1;
			base.OnMouseUp(e);
		}
	}
}
