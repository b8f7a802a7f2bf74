// Stand-in for the Vintasoft imaging library (not served): image processing commands, done with
// System.Drawing on the page's bitmap.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Vintasoft.Imaging.Utils;

namespace Vintasoft.Imaging.ImageProcessing
{
    /// <summary>How an annotation's fill meets the page; the stand-in draws either kind as alpha blending.</summary>
    public enum BlendingMode { Normal, Multiply }

    public abstract class ProcessingCommandBase
    {
        public void ExecuteInPlace(VintasoftImage image)
        {
            image.Bitmap = Process(image.Bitmap);
        }

        internal abstract Bitmap Process(Bitmap source);
    }

    /// <summary>Resamples the page to the given resolution, keeping its size in inches.</summary>
    public class ResampleCommand : ProcessingCommandBase
    {
        private readonly float m_horizontalResolution;
        private readonly float m_verticalResolution;

        public ResampleCommand(float horizontalResolution, float verticalResolution)
        {
            m_horizontalResolution = horizontalResolution;
            m_verticalResolution = verticalResolution;
        }

        internal override Bitmap Process(Bitmap source)
        {
            return BitmapTools.Draw(source,
                Math.Max(1, (int)Math.Round(source.Width * m_horizontalResolution / source.HorizontalResolution)),
                Math.Max(1, (int)Math.Round(source.Height * m_verticalResolution / source.VerticalResolution)),
                m_horizontalResolution, m_verticalResolution);
        }
    }

    /// <summary>Resizes the page to the given pixels, keeping its resolution; a 1-bit page stays 1-bit.</summary>
    public class ResizeCommand : ProcessingCommandBase
    {
        private readonly int m_width;
        private readonly int m_height;

        public ResizeCommand(int width, int height)
        {
            m_width = width;
            m_height = height;
        }

        internal override Bitmap Process(Bitmap source)
        {
            Bitmap result = BitmapTools.Draw(source, m_width, m_height, source.HorizontalResolution, source.VerticalResolution);
            if (source.PixelFormat != PixelFormat.Format1bppIndexed)
                return result;
            using (result)
                return BitmapTools.ToBlackWhite(result, 765 / 2);
        }
    }

    /// <summary>Makes a 1-bit page: a pixel whose red + green + blue (0..765) is below the threshold turns black.</summary>
    public class ChangePixelFormatToBlackWhiteCommand : ProcessingCommandBase
    {
        private readonly int m_threshold;

        public ChangePixelFormatToBlackWhiteCommand(int threshold)
        {
            m_threshold = threshold;
        }

        internal override Bitmap Process(Bitmap source)
        {
            return BitmapTools.ToBlackWhite(source, m_threshold);
        }
    }
}
