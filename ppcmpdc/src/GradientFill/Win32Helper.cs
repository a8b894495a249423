using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace GradientFill
{
	/// <summary>
	/// The GDI GradientFill call of msimg32.dll and the two structures it takes. Where the DLL is
	/// absent the call throws, and GradientFill.Fill returns false.
	/// </summary>
	public sealed class Win32Helper
	{
		[StructLayout(LayoutKind.Sequential)]
		public struct TRIVERTEX
		{
			public int x;
			public int y;
			public ushort Red;
			public ushort Green;
			public ushort Blue;
			public ushort Alpha;

			/// <summary>
			/// Each colour channel is 16 bits: the 8-bit value shifted left by 8.
			/// </summary>
			public TRIVERTEX(int x, int y, Color color)
			{
				this.x = x;
				this.y = y;
				Red = (ushort)(color.R << 8);
				Green = (ushort)(color.G << 8);
				Blue = (ushort)(color.B << 8);
				Alpha = (ushort)(color.A << 8);
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct GRADIENT_RECT
		{
			public uint UpperLeft;
			public uint LowerRight;

			public GRADIENT_RECT(uint upperLeft, uint lowerRight)
			{
				UpperLeft = upperLeft;
				LowerRight = lowerRight;
			}
		}

		[DllImport("msimg32.dll")]
		public static extern bool GradientFill(IntPtr hdc, TRIVERTEX[] vertices, uint numVertices, GRADIENT_RECT[] meshes, uint numMeshes, uint mode);
	}
}
