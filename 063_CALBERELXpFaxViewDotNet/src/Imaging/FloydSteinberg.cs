/*
 * Converts a bitmap to black and white with error diffusion. It copies a clone's pixel bytes into
 * a managed array and turns each pixel gray. It then walks the rows top to bottom and left to
 * right, thresholding each pixel and spreading its error to four neighbours not yet visited.
 * Finally it writes the array into a new bitmap with the source resolution.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace CALBEREL.XpFaxViewDotNet.Imaging
{
	/// <summary>
	/// Floyd-Steinberg dithering conversion
	/// </summary>
	class FloydSteinberg
	{
		#region Methods

		public static System.Drawing.Bitmap Render(System.Drawing.Bitmap bitmap, byte threshold)
		{
			// With a threshold of 255 no byte can exceed it, so every pixel would become black;
			// 127 is used instead.
			if (threshold.Equals((byte)255))
				threshold = 127;

			// The weights are 7/16, 3/16, 5/16 and 1/16, which sum to 1.
			float rightConstant = 0.4375f, bottomleftConstant = 0.1875f, bottomConstant = 0.3125f, bottomrightConstant = 0.0625f;

			int height = bitmap.Height;
			int width = bitmap.Width;

			Rectangle bounds = new Rectangle(0, 0, width, height);

			int x, y, quantError, pos;
			byte quantYellow;

			using (Bitmap clone = bitmap.Clone() as Bitmap)
			{
				using (Bitmap copy = new Bitmap(width, height, clone.PixelFormat))
				{
					BitmapData originalData = clone.LockBits(bounds, ImageLockMode.ReadOnly, clone.PixelFormat);
					BitmapData newData = copy.LockBits(bounds, ImageLockMode.ReadWrite, copy.PixelFormat);

					IntPtr iptrOriginal = originalData.Scan0;
					IntPtr iptrCopy = newData.Scan0;

					// Offsets use the stride for rows and a fixed 4 bytes per pixel, so the layout
					// assumes a 32-bit pixel format.
					int pixelSizeOriginal = originalData.Stride;
					int dataSize = originalData.Stride * height;
					byte[] data = new byte[dataSize];

					Marshal.Copy(iptrOriginal, data, 0, dataSize);

					for (x = 0; x < width; x++)
					{
						for (y = 0; y < height; y++)
						{
							pos = y * pixelSizeOriginal + x * 4;
							// In 32-bit GDI+ layouts bytes 0, 1 and 2 are blue, green and red. The
							// weighted gray goes into all three, and the fourth byte is left
							// unchanged.
							data[pos] = data[pos + 1] = data[pos + 2] = (byte)((0.11f * data[pos]) + (0.59f * data[pos + 1]) + (0.30f * data[pos + 2]));
						}
					}

					for (y = 0; y < height; y++)
					{
						for (x = 0; x < width; x++)
						{
							pos = (x * 4) + (y * pixelSizeOriginal);

							quantYellow = data[pos];

							byte quantized = (byte)(quantYellow > threshold ? 255 : 0);

							data[pos] = data[pos + 1] = data[pos + 2] = quantized;
							// Example with threshold 127: a gray of 150 becomes 255 with error
							// -105, so the right neighbour gets (int)(0.4375 * -105) = -45 added.
							quantError = quantYellow - quantized;


							if (x < width - 1)
							{
								pos = ((x + 1) * 4) + (y * pixelSizeOriginal);
								// Each neighbour update is clamped to 0..255 before it is stored,
								// so diffused error cannot wrap a byte.
								byte oldVal = (byte)Math.Max(0, Math.Min(255, data[pos] + (int)(rightConstant * quantError)));
								data[pos] = oldVal;
								data[pos + 1] = oldVal;
								data[pos + 2] = oldVal;
							}

							if (y < height - 1)
							{
								if (x > 0)
								{
									pos = ((x - 1) * 4) + ((y + 1) * pixelSizeOriginal);
									byte oldVal = (byte)Math.Max(0, Math.Min(255, data[pos] + (int)(bottomleftConstant * quantError)));
									data[pos] = oldVal;
									data[pos + 1] = oldVal;
									data[pos + 2] = oldVal;
								}

								pos = (x * 4) + ((y + 1) * pixelSizeOriginal);
								byte oldVal2 = (byte)Math.Max(0, Math.Min(255, data[pos] + (int)(bottomConstant * quantError)));
								data[pos] = oldVal2;
								data[pos + 1] = oldVal2;
								data[pos + 2] = oldVal2;

								if (x < width - 1)
								{
									pos = ((x + 1) * 4) + ((y + 1) * pixelSizeOriginal);
									byte oldVal3 = (byte)Math.Max(0, Math.Min(255, data[pos] + (int)(bottomrightConstant * quantError)));
									data[pos] = oldVal3;
									data[pos + 1] = oldVal3;
									data[pos + 2] = oldVal3;
								}
							}
						}
					}

					Marshal.Copy(data, 0, iptrCopy, dataSize);

					clone.UnlockBits(originalData);
					copy.UnlockBits(newData);

					// clone the Bitmap to preserve the correct encoding
					System.Drawing.Bitmap result = new Bitmap(copy);

					// store the current resolution in the clone
					result.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
					// The result is separate from clone and copy, which the using blocks dispose;
					// the caller owns it.
					return result;
				}
			}
		}
		#endregion
	}
}
