/*
 * Maps System.Drawing pixel formats and colours onto their WPF types. Convert picks the WPF format
 * through a fixed switch. IsConversationSupported checks a WPF format against the set that Convert
 * can produce. ToColor copies the four channels.
 */
using System.Linq;
using System.Windows.Media;

namespace CALBEREL.GUI.Windows.Extensions
{
	/// <summary>
	/// Converts System.Drawing pixel formats and colours into their WPF counterparts.
	/// </summary>
	public static class DrawingExtensions
	{
		public static PixelFormat Convert(this System.Drawing.Imaging.PixelFormat pixelFormat)
		{
			// Each listed GDI+ format maps to exactly one WPF format. Any other value, such as
			// Format32bppArgb or Format16bppArgb1555, falls to the default branch and becomes
			// Bgra32.
			switch (pixelFormat)
			{
				case System.Drawing.Imaging.PixelFormat.Format1bppIndexed: return PixelFormats.Indexed1;
				case System.Drawing.Imaging.PixelFormat.Format4bppIndexed: return PixelFormats.Indexed4;
				case System.Drawing.Imaging.PixelFormat.Format8bppIndexed: return PixelFormats.Indexed8;
				case System.Drawing.Imaging.PixelFormat.Format16bppGrayScale: return PixelFormats.Gray16;
				case System.Drawing.Imaging.PixelFormat.Format16bppRgb555: return PixelFormats.Bgr555;
				case System.Drawing.Imaging.PixelFormat.Format16bppRgb565: return PixelFormats.Bgr565;
				case System.Drawing.Imaging.PixelFormat.Format24bppRgb: return PixelFormats.Bgr24;
				case System.Drawing.Imaging.PixelFormat.Format32bppRgb: return PixelFormats.Bgr32;
				case System.Drawing.Imaging.PixelFormat.Format32bppPArgb: return PixelFormats.Pbgra32;
				case System.Drawing.Imaging.PixelFormat.Format48bppRgb: return PixelFormats.Rgb48;
				case System.Drawing.Imaging.PixelFormat.Format64bppArgb: return PixelFormats.Rgba64;
				case System.Drawing.Imaging.PixelFormat.Format64bppPArgb: return PixelFormats.Prgba64;
				default: return PixelFormats.Bgra32;
			}
		}

		/// <summary>
		/// True for the WPF formats that have a System.Drawing counterpart (see Convert).
		/// </summary>
		public static bool IsConversationSupported(this PixelFormat pixelFormat)
		{
			return s_supportedFormats.Contains(pixelFormat);
		}

		/// <summary>
		/// Holds exactly the thirteen formats Convert can return, including Bgra32 from its default
		/// branch, so every format that passes this check is one the switch produces.
		/// </summary>
		private static readonly PixelFormat[] s_supportedFormats =
		{
			PixelFormats.Indexed1, PixelFormats.Indexed4, PixelFormats.Indexed8, PixelFormats.Gray16, PixelFormats.Bgr555, PixelFormats.Bgr565,
			PixelFormats.Bgr24, PixelFormats.Bgr32, PixelFormats.Bgra32, PixelFormats.Pbgra32, PixelFormats.Rgb48, PixelFormats.Rgba64, PixelFormats.Prgba64
		};

		public static Color ToColor(this System.Drawing.Color color)
		{
			// Alpha is copied as it is, so a transparent System.Drawing colour stays transparent
			// in WPF.
			return Color.FromArgb(color.A, color.R, color.G, color.B);
		}
	}
}
