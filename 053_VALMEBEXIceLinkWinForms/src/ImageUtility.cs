using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace VALMEBEX.IceLink.WinForms
{
	/// <summary>
	/// Converts between RGB/BGR video buffers and 24-bit bitmaps.
	/// </summary>
	public class ImageUtility
	{
		/// <summary>
		/// Copies a BGR or RGB buffer into a new 24-bit bitmap; other formats give null.
		/// </summary>
		/// <param name="buffer">The buffer.</param>
		public static Bitmap BufferToBitmap(VideoBuffer buffer)
		{
			if (buffer == null || !buffer.IsRgbType)
			{
				return null;
			}
			
			var bitmap = new Bitmap(buffer.Width, buffer.Height, PixelFormat.Format24bppRgb);
			var bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, buffer.Width, buffer.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
			try
			{
				var source = buffer.DataBuffer;
				var row = new byte[buffer.Width * 3];
				for (var y = 0; y < buffer.Height; y++)
				{
					Buffer.BlockCopy(source.Data, source.Index + y * buffer.Stride, row, 0, row.Length);
					// 24-bit bitmaps hold BGR, so RGB rows are swapped.
					if (buffer.Format.IsRgb)
					{
						for (var x = 0; x < row.Length; x += 3)
						{
							var red = row[x];
							row[x] = row[x + 2];
							row[x + 2] = red;
						}
					}
					Marshal.Copy(row, 0, bitmapData.Scan0 + y * bitmapData.Stride, row.Length);
				}
			}
			finally
			{
				bitmap.UnlockBits(bitmapData);
			}
			return bitmap;
		}
		
		/// <summary>
		/// Copies a 24-bit bitmap into a new BGR buffer.
		/// </summary>
		/// <param name="bitmap">The bitmap.</param>
		public static VideoBuffer BitmapToBuffer(Bitmap bitmap)
		{
			var bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			try
			{
				var data = new byte[bitmapData.Stride * bitmap.Height];
				Marshal.Copy(bitmapData.Scan0, data, 0, data.Length);
				return new VideoBuffer(bitmap.Width, bitmap.Height, new[] { DataBuffer.Wrap(data) }, new[] { bitmapData.Stride }, VideoFormat.Bgr);
			}
			finally
			{
				bitmap.UnlockBits(bitmapData);
			}
		}
	}
}
