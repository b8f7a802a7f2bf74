/*
 * Holds one image attachment as a WPF BitmapSource together with its file name, and derives
 * everything else from that bitmap. Setting the image converts it to a BitmapSource, which
 * immediately regenerates a 120-pixel thumbnail and raises change notifications for both. The file
 * extension chooses the encoder used to re-encode the bitmap into a memory stream. A missing or
 * unknown extension produces no stream, so Image, Thumbnail and GetImageDataScaled all yield null.
 * GetImageDataScaled can also shrink large images with GDI+ and save them at JPEG-style quality
 * 80.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

using CALBEREL.Atlas.IM;
using CALBEREL.GUI.Windows.Extensions;

namespace CALBEREL.XPhone.Classes
{
	public class Attachment : INotifyPropertyChanged
	{
		#region Members

		/// <summary>
		/// The only stored copy of the picture; Image and the thumbnail are both rebuilt from it.
		/// </summary>
		private BitmapSource m_bitmapSource;
		private byte[] m_thumbnail;

		#endregion


		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion


		#region Construction

		public Attachment(string a_fileName, bool a_isScreenshot, Image a_image)
		{
			// FileName must be assigned before Image, because the thumbnail built in the setter
			// needs the extension; with a null name the thumbnail would stay null.
			FileName = a_fileName;
			IsScreenshot = a_isScreenshot;
			Image = a_image;
		}

		public Attachment(string a_fileName, bool a_isScreenshot, BitmapSource a_bitmapSource)
		{
			FileName = a_fileName;
			IsScreenshot = a_isScreenshot;
			BitmapSource = a_bitmapSource;
		}

		#endregion


		#region Properties and Indexers
		
		public string FileName { get; }
		public bool IsScreenshot { get; }

		public Image Image
		{
			get
			{
				// Each read re-encodes the bitmap and returns a new Image. The stream is
				// deliberately left undisposed, because GDI+ needs it open for the Image's
				// lifetime.
				var t_imageStream = GetImageStream(true);
				if (t_imageStream == null)
				{
					return null;
				}

				return Image.FromStream(t_imageStream.Item1);
			}
			set
			{
				UpdateImageSource(value);
			}
		}

		public BitmapSource BitmapSource
		{
			get
			{
				return m_bitmapSource;
			}
			// The thumbnail is refreshed before PropertyChanged fires, so listeners see a matching
			// Thumbnail.
			private set
			{
				m_bitmapSource = value;
				UpdateThumbnail();
				OnPropertyChanged();
			}
		}

		public byte[] Thumbnail
		{
			get
			{
				return m_thumbnail;
			}
			private set
			{
				m_thumbnail = value;
				OnPropertyChanged();
			}
		}
		#endregion


		#region Internal/Debug Methods

		public byte[] GetImageDataScaled()
		{
			// The pixel format is not converted here, unlike in the Image getter.
			var t_imageStream = GetImageStream(false);
			if (t_imageStream == null)
			{
				return null;
			}

			using (t_imageStream.Item1)
			{
				// Width and Height are the BitmapSource's device-independent sizes, and they are
				// what decides the scaling.
				return ScaleDownImage(t_imageStream.Item2, t_imageStream.Item1, m_bitmapSource.Width, m_bitmapSource.Height, IsScreenshot);
			}
		}
		#endregion


		#region Private Helpers

		/// <summary>
		/// Returns null when there is no bitmap, no file name, or an unsupported extension;
		/// otherwise the caller owns and must dispose the returned stream.
		/// </summary>
		private Tuple<MemoryStream, System.Drawing.Imaging.ImageFormat> GetImageStream(bool convertPixelformat = false)
		{
			if (m_bitmapSource == null || string.IsNullOrEmpty(FileName))
			{
				return null;
			}

			var type = GetBitmapEncoderAndImageFormat();
			if (!type.IsValid)
			{
				return null;
			}

			var result = new MemoryStream();

			var source = m_bitmapSource;
			// When asked to, formats that IsConversationSupported rejects are first converted to
			// Bgr32 before encoding.
			if (convertPixelformat && !source.Format.IsConversationSupported())
			{
				var converter = new FormatConvertedBitmap();
				converter.BeginInit();
				converter.Source = m_bitmapSource;
				converter.DestinationFormat = System.Windows.Media.PixelFormats.Bgr32;
				converter.EndInit();
				source = converter;
			}

			// A fresh encoder comes from GetBitmapEncoderAndImageFormat on every call, which
			// matters because a WPF encoder can be saved only once.
			type.Encoder.Frames.Add(BitmapFrame.Create(source));
			type.Encoder.Save(result);

			return new Tuple<MemoryStream, System.Drawing.Imaging.ImageFormat>(result, type.ImageFormat);
		}

		private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string a_propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_propertyName));
		}

		
		/// <summary>
		/// A null image clears the bitmap, and with it the thumbnail. If conversion throws, the
		/// setter is never reached, so the previous BitmapSource stays in place.
		/// </summary>
		private void UpdateImageSource(Image a_image)
		{
			if (a_image == null)
			{
				BitmapSource = null;
				return;
			}

			try
			{
				BitmapSource = a_image.ToBitmapSource();
			}
			catch
			{
				//Unznow how to handle errors, attachment will be empty
			}
		}

		private void UpdateThumbnail()
		{
			var t_imageStream = GetImageStream();
			if (t_imageStream == null)
			{
				Thumbnail = null;
				return;
			}

			using (t_imageStream.Item1)
			{
				// The MIME type comes from the file extension; the thumbnail is 120 pixels in
				// PadAndCrop mode.
				Thumbnail = IMThumbnailProvider.CreateThumbnail(t_imageStream.Item1, MimeTypeMap.GetMimeType(Path.GetExtension(FileName)), 120, IMThumbnailProvider.IMThumbnailModes.PadAndCrop);
			}
		}

		/// <summary>
		/// Pairs a WPF encoder with the matching GDI+ format; the invalid instance has both set to
		/// null.
		/// </summary>
		private class BitmapEncoderAndImageFormat
		{
			public BitmapEncoder Encoder { get; }
			public System.Drawing.Imaging.ImageFormat ImageFormat { get; }
			public bool IsValid => Encoder != null && ImageFormat != null;

			private BitmapEncoderAndImageFormat()
			{
			}

			public BitmapEncoderAndImageFormat(BitmapEncoder a_encoder, System.Drawing.Imaging.ImageFormat a_imageFormat)
			{
				Encoder = a_encoder;
				ImageFormat = a_imageFormat;
			}

			public static BitmapEncoderAndImageFormat CreateInvalidResult()
			{
				return new BitmapEncoderAndImageFormat();
			}
		}

		/// <summary>
		/// Matching ignores case, so "Shot.PNG" gives ".png" and selects the PNG encoder.
		/// </summary>
		private BitmapEncoderAndImageFormat GetBitmapEncoderAndImageFormat()
		{
			var extension = Path.GetExtension(FileName);
			if (string.IsNullOrEmpty(extension))
			{
				return BitmapEncoderAndImageFormat.CreateInvalidResult();
			}

			switch (extension.ToLower())
			{
				case ".bmp":
					return new BitmapEncoderAndImageFormat(new BmpBitmapEncoder(), System.Drawing.Imaging.ImageFormat.Bmp);

				case ".gif":
					return new BitmapEncoderAndImageFormat(new GifBitmapEncoder(), System.Drawing.Imaging.ImageFormat.Gif);

				case ".jpg":
				case ".jpeg":
					return new BitmapEncoderAndImageFormat(new JpegBitmapEncoder(), System.Drawing.Imaging.ImageFormat.Jpeg);

				case ".png":
					return new BitmapEncoderAndImageFormat(new PngBitmapEncoder(), System.Drawing.Imaging.ImageFormat.Png);

				case ".tif":
				case ".tiff":
					return new BitmapEncoderAndImageFormat(new TiffBitmapEncoder(), System.Drawing.Imaging.ImageFormat.Tiff);

				default:
					return BitmapEncoderAndImageFormat.CreateInvalidResult();
			}
		}

		private byte[] ScaleDownImage(System.Drawing.Imaging.ImageFormat a_imageFormat, MemoryStream a_imageStream, double a_width, double a_height, bool a_attachmentIsScreenshot)
		{
			// For screenshots the limit equals the larger side, so the size test below always
			// fails and the image is re-encoded at its own size. Other images are capped at 1280:
			// 800x600 is returned unchanged, and 2560x1440 becomes 1280x720.
			var maxSize = a_attachmentIsScreenshot ? (int)Math.Max(a_width, a_height) : 1280;

			// The comparison is strict, so an image exactly 1280 wide is still re-encoded at the
			// same size.
			if (a_width < maxSize && a_height < maxSize)
			{
				return a_imageStream.ToArray();
			}

			Image img = null;
			Bitmap bmp = null;
			try
			{
				img = Image.FromStream(a_imageStream);
			
				var newSize = GetNewSize(a_width, a_height, maxSize);
				bmp = new Bitmap(img, newSize);

				using (MemoryStream ms = new MemoryStream())
				{
					// The codec is looked up by the format's Guid, and the encoder parameters ask
					// for quality 80.
					bmp.Save(ms, GetThumbEncoder(a_imageFormat), GetThumbEncoderParameters());
					return ms.ToArray();
				}
			}
			finally
			{
				// Both GDI+ objects are disposed whether saving succeeded or threw.
				img?.Dispose();
				bmp?.Dispose();
			}
		}
		
		/// <summary>
		/// Scales the longer side down to the limit and keeps the aspect ratio, truncating to whole
		/// pixels; for example, 1000x3000 with limit 1280 gives 426x1280.
		/// </summary>
		private Size GetNewSize(double a_width, double a_height, int a_maxImageSize)
		{
			if (a_width >= a_height)
			{
				a_height = a_height / (a_width / a_maxImageSize);
				a_width = a_maxImageSize;
			}
			else
			{
				a_width = a_width / (a_height / a_maxImageSize);
				a_height = a_maxImageSize;
			}

			return new Size((int)a_width, (int)a_height);
		}

		private static System.Drawing.Imaging.ImageCodecInfo GetThumbEncoder(System.Drawing.Imaging.ImageFormat a_imageFormat)
		{
			return ImageCodecInfo.GetImageDecoders().FirstOrDefault(a_e => a_e.FormatID == a_imageFormat.Guid);
		}

		private static System.Drawing.Imaging.EncoderParameters GetThumbEncoderParameters()
		{
			var t_info = new EncoderParameters(1);
			t_info.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 80L);
			return t_info;
		}
		#endregion
	}
}
