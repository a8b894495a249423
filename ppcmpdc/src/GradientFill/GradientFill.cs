/*
 * Fills a rectangle with a two-color linear gradient through a native GDI GradientFill call and
 * returns whether the call succeeded.
 */
using System;
using System.Drawing;

namespace GradientFill
{
	public sealed class GradientFill
	{
		public enum FillDirection
		{
			LeftToRight  = 0x00000000,
			TopToBottom  = 0x00000001,

		}

		public static bool Fill(Graphics gr, Rectangle rc, Color startColor, Color endColor, FillDirection fillDir)
		{

			Win32Helper.TRIVERTEX[] trivertx =  new Win32Helper.TRIVERTEX[2];
			// The two vertices are the rectangle's top-left and bottom-right corners, and
			// GRADIENT_RECT(0, 1) names them by their index in this array.
			trivertx[0] = new Win32Helper.TRIVERTEX(rc.X, rc.Y, startColor);
			trivertx[1] = new Win32Helper.TRIVERTEX(rc.Right, rc.Bottom, endColor);
			Win32Helper.GRADIENT_RECT[] gRect = new Win32Helper.GRADIENT_RECT[1]  { new Win32Helper.GRADIENT_RECT(0, 1)};

			// The Graphics object must not be drawn on between GetHdc and ReleaseHdc.
			IntPtr hdc = gr.GetHdc();
			// The result stays false if the native call throws, because the exception is
			// swallowed.
			bool f = false;
			try
			{
				f = Win32Helper.GradientFill(hdc, trivertx, (uint) trivertx.Length, gRect, (uint)gRect.Length,
				                             (uint)fillDir);

			}
			catch (Exception)
			{
			}

			gr.ReleaseHdc(hdc);

			return f;
		}
	}
}
