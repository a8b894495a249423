/*
 * Cuts the width-by-height region at (x, y) out of an image into a new bitmap and returns null if
 * any step throws. For example, (10, 20, 32, 16) gives a 32x16 copy of pixels 10–41 across and
 * 20–35 down.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace ppcmpdc
{
	public static class ImageUtils
	{
		public static Bitmap crop(Image image,int x,int y,int width,int height){
			try{
				Bitmap bitmap = new Bitmap(width, height);
				Graphics g = Graphics.FromImage(bitmap);
				g.DrawImage(image, 0, 0, new Rectangle(x,y,width,height), GraphicsUnit.Pixel);
				g.Dispose();
		        return bitmap;
			}catch{
				return null;
			}
		}
	}
}
