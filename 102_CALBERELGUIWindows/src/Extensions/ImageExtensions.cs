/*
 * Converts a System.Drawing image to a WPF BitmapSource by locking its pixels read-only and
 * copying them, with size, resolution, pixel format and palette, into a new bitmap source. A null
 * image gives null.
 */
using System;using System.Collections.Generic;using System.Drawing;using System.Drawing.Imaging;using System.IO;using System.Linq;using System.Windows;using System.Windows.Media;

namespace CALBEREL.GUI.Windows.Extensions
{
	public static class ImageExtensions
	{
		public static System.Windows.Media.Imaging.BitmapSource ToBitmapSource(this System.Drawing.Image image)
		{
			if (image is null)
			{
				return null;
			}

			BitmapData bitmapData = null;
			System.Windows.Media.Imaging.BitmapSource bitmapSource = null;
			// Images that are not Bitmaps are drawn into a temporary Bitmap that the finally block
			// disposes; a caller's Bitmap is only locked and unlocked, never disposed.
			var myBitmap = image is Bitmap bitmap ? bitmap : new Bitmap(image);

			try
			{
				bitmapData = myBitmap.LockBits(
					new System.Drawing.Rectangle(0, 0, myBitmap.Width, myBitmap.Height),
					ImageLockMode.ReadOnly,
					myBitmap.PixelFormat);

				// Create copies Stride × Height bytes out of the locked buffer, so the result
				// stays valid after UnlockBits; e.g. 100 rows with stride 400 copy 40,000 bytes.
				bitmapSource = System.Windows.Media.Imaging.BitmapSource.Create(
					image.Width,
					image.Height,
					image.HorizontalResolution,
					image.VerticalResolution,
					image.PixelFormat.Convert(),
					(image.Palette?.Entries?.Length ?? 0) == 0
						? null
						: new System.Windows.Media.Imaging.BitmapPalette(
							image.Palette.Entries
							.Select(e => e.ToColor())
							.ToArray()),
					bitmapData.Scan0,
					bitmapData.Stride * bitmapData.Height,
					bitmapData.Stride);
			}
			finally
			{
				// Failures while unlocking or disposing are swallowed, so they cannot replace an
				// exception thrown by Create.
				if (bitmapData is not null)
				{
					try
					{
						myBitmap.UnlockBits(bitmapData);
					}
					catch
					{ }
				}

				if (image is not Bitmap)
				{
					try
					{
						myBitmap.Dispose();
					}
					catch
					{ }
				}
			}

			return bitmapSource;
		}
	}
}
