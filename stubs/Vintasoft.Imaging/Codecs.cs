// Stand-in for the Vintasoft imaging library (not served): reading and writing files. Pictures and
// multi-page TIFF are read through System.Drawing (one page per frame). TIFF is written with the served
// BitMiracle.LibTiff.NET (System.Drawing under Mono can't add frames): CCITT G4 for 1-bit pages, LZW
// otherwise. PDF is written with the served PDFsharp 6.2.4, one picture per page. Rendering PDF pages
// is a plain stand-in: PDFsharp reads the page count and sizes, and each page is a blank white page.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using BitMiracle.LibTiff.Classic;
using PdfSharp.Drawing;
using Vintasoft.Imaging.Pdf;
using Vintasoft.Imaging.Utils;
using PdfReader = PdfSharp.Pdf.IO.PdfReader;
using PdfDocumentOpenMode = PdfSharp.Pdf.IO.PdfDocumentOpenMode;

namespace Vintasoft.Imaging.Codecs.Decoders
{
    internal static class ImageDecoder
    {
        /// <summary>Resolution of the blank stand-in pages of a PDF.</summary>
        private const float PDF_PAGE_DPI = 96f;

        /// <summary>Reads every page of a stream (from its start). keepStream names the stream in the pages' source info.</summary>
        internal static VintasoftImage[] Decode(Stream stream, bool keepStream, bool closeStreamAfterUse)
        {
            if (stream.CanSeek)
                stream.Position = 0;
            MemoryStream memory = new MemoryStream();
            stream.CopyTo(memory);
            byte[] head = new byte[5];
            Array.Copy(memory.GetBuffer(), head, (int)Math.Min(5, memory.Length));
            memory.Position = 0;
            Stream source = keepStream ? stream : null;
            // Every page closes the stream when it is disposed; closing twice does no harm.
            Stream closeWith = closeStreamAfterUse ? stream : null;
            return System.Text.Encoding.ASCII.GetString(head) == "%PDF-"
                ? DecodePdf(memory, source, closeWith)
                : DecodePicture(memory, source, closeWith);
        }

        internal static string FormatName(Image image)
        {
            return new ImageFormatConverter().ConvertToString(image.RawFormat);
        }

        private static VintasoftImage[] DecodePicture(Stream memory, Stream source, Stream closeWith)
        {
            using (Image image = Image.FromStream(memory))
            {
                ImageSourceInfo info = new ImageSourceInfo(source, FormatName(image));
                Bitmap bitmap = image as Bitmap;
                if (bitmap == null)
                    return new[] { new VintasoftImage(BitmapTools.ToRgb(image), info, true, closeWith) };
                int count = image.FrameDimensionsList.Contains(FrameDimension.Page.Guid) ? image.GetFrameCount(FrameDimension.Page) : 1;
                VintasoftImage[] pages = new VintasoftImage[count];
                for (int i = 0; i < count; i++)
                {
                    if (count > 1)
                        image.SelectActiveFrame(FrameDimension.Page, i);
                    pages[i] = new VintasoftImage(BitmapTools.Copy(bitmap), info, true, closeWith);
                }
                return pages;
            }
        }

        private static VintasoftImage[] DecodePdf(Stream memory, Stream source, Stream closeWith)
        {
            PdfSharp.Pdf.PdfDocument document = PdfReader.Open(memory, PdfDocumentOpenMode.Import);
            PdfDocumentController.OnDocumentOpened(new PdfDocument());
            ImageSourceInfo info = new ImageSourceInfo(source, "Pdf");
            VintasoftImage[] pages = new VintasoftImage[document.PageCount];
            for (int i = 0; i < pages.Length; i++)
            {
                // Unlike Vintasoft's PDF rendering, which draws the page content, this stub
                // carries over only each page's size, at 96 dpi. For example, a 612 x 792 point
                // Letter page becomes 612 * 96 / 72 = 816 by 792 * 96 / 72 = 1056 pixels, left
                // blank white.
                Bitmap page = new Bitmap(
                    Math.Max(1, (int)Math.Round(document.Pages[i].Width.Point * PDF_PAGE_DPI / 72)),
                    Math.Max(1, (int)Math.Round(document.Pages[i].Height.Point * PDF_PAGE_DPI / 72)),
                    PixelFormat.Format24bppRgb);
                page.SetResolution(PDF_PAGE_DPI, PDF_PAGE_DPI);
                using (Graphics g = Graphics.FromImage(page))
                    g.Clear(Color.White);
                pages[i] = new VintasoftImage(page, info, true, closeWith);
            }
            return pages;
        }
    }
}

namespace Vintasoft.Imaging.Codecs.Encoders
{
    /// <summary>How annotations travel with a saved image. The stand-in keeps the choice but writes pictures only.</summary>
    public enum AnnotationsFormat { None, VintasoftXmp }

    public abstract class EncoderBase : IDisposable
    {
        public AnnotationsFormat AnnotationsFormat { get; set; }

        /// <summary>Encodes the pages; goOn is asked before each page and returns false to cancel (then null is returned).</summary>
        internal abstract byte[] Encode(VintasoftImage[] pages, Func<int, bool> goOn);

        public void Dispose() { }

        internal static Bitmap SinglePage(VintasoftImage[] pages)
        {
            if (pages.Length != 1)
                throw new ArgumentException("This encoder writes one page.");
            return pages[0].Bitmap;
        }
    }

    public abstract class MultipageEncoderBase : EncoderBase
    {
        /// <summary>The stand-in always writes a new file; appending to one is not supported.</summary>
        protected MultipageEncoderBase(bool createNewFile)
        {
            if (!createNewFile)
                throw new NotSupportedException("Appending pages to an existing file is not supported.");
        }
    }

    public class TiffEncoder : MultipageEncoderBase
    {
        public TiffEncoder(bool createNewFile) : base(createNewFile) { }

        internal override byte[] Encode(VintasoftImage[] pages, Func<int, bool> goOn)
        {
            MemoryStream memory = new MemoryStream();
            using (Tiff tiff = Tiff.ClientOpen("VintasoftImage", "w", memory, new TiffStream()))
            {
                for (int i = 0; i < pages.Length; i++)
                {
                    if (!goOn(i))
                        return null;
                    Bitmap bitmap = pages[i].Bitmap;
                    tiff.SetField(TiffTag.IMAGEWIDTH, bitmap.Width);
                    tiff.SetField(TiffTag.IMAGELENGTH, bitmap.Height);
                    tiff.SetField(TiffTag.XRESOLUTION, bitmap.HorizontalResolution);
                    tiff.SetField(TiffTag.YRESOLUTION, bitmap.VerticalResolution);
                    tiff.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                    tiff.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
                    tiff.SetField(TiffTag.PAGENUMBER, i, pages.Length);
                    tiff.SetField(TiffTag.ROWSPERSTRIP, bitmap.Height);
                    if (bitmap.PixelFormat == PixelFormat.Format1bppIndexed)
                        WriteBilevel(tiff, bitmap);
                    else
                        WriteRgb(tiff, bitmap);
                    tiff.WriteDirectory();
                }
            }
            return memory.ToArray();
        }

        /// <summary>1-bit page, CCITT G4, 1 = black.</summary>
        private static void WriteBilevel(Tiff tiff, Bitmap bitmap)
        {
            tiff.SetField(TiffTag.BITSPERSAMPLE, 1);
            tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
            tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISWHITE);
            tiff.SetField(TiffTag.COMPRESSION, Compression.CCITTFAX4);
            // Bits that name palette entry 0 are black when that entry is dark; MINISWHITE wants 1 for black.
            bool zeroIsBlack = bitmap.Palette.Entries.Length == 0 || bitmap.Palette.Entries[0].GetBrightness() < 0.5f;
            BitmapTools.ReadRows(bitmap, PixelFormat.Format1bppIndexed, (y, row) =>
            {
                byte[] line = new byte[(bitmap.Width + 7) / 8];
                for (int x = 0; x < line.Length; x++)
                    line[x] = zeroIsBlack ? (byte)~row[x] : row[x];
                tiff.WriteScanline(line, y);
            });
        }

        /// <summary>Any other page, 24-bit RGB, LZW.</summary>
        private static void WriteRgb(Tiff tiff, Bitmap bitmap)
        {
            tiff.SetField(TiffTag.BITSPERSAMPLE, 8);
            tiff.SetField(TiffTag.SAMPLESPERPIXEL, 3);
            tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.RGB);
            tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
            tiff.SetField(TiffTag.COMPRESSION, Compression.LZW);
            using (Bitmap rgb = BitmapTools.ToRgb(bitmap))
            {
                BitmapTools.ReadRows(rgb, PixelFormat.Format24bppRgb, (y, row) =>
                {
                    byte[] line = new byte[bitmap.Width * 3];
                    // GDI+ keeps the bytes as blue, green, red.
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        line[3 * x] = row[3 * x + 2];
                        line[3 * x + 1] = row[3 * x + 1];
                        line[3 * x + 2] = row[3 * x];
                    }
                    tiff.WriteScanline(line, y);
                });
            }
        }
    }

    public class PdfEncoderSettings
    {
        public bool PdfACompatible { get; set; }
    }

    /// <summary>Writes each page as a PNG picture filling a PDF page of the page's size.</summary>
    public class PdfEncoder : MultipageEncoderBase
    {
        public PdfEncoder(bool createNewFile) : base(createNewFile) { }

        public PdfEncoderSettings Settings { get; } = new PdfEncoderSettings();

        internal override byte[] Encode(VintasoftImage[] pages, Func<int, bool> goOn)
        {
            PdfSharp.Pdf.PdfDocument document = new PdfSharp.Pdf.PdfDocument();
            for (int i = 0; i < pages.Length; i++)
            {
                if (!goOn(i))
                    return null;
                VintasoftImage image = pages[i];
                PdfSharp.Pdf.PdfPage page = document.AddPage();
                page.Width = XUnit.FromPoint(image.Width * 72.0 / image.Resolution.Horizontal);
                page.Height = XUnit.FromPoint(image.Height * 72.0 / image.Resolution.Vertical);
                using (MemoryStream png = new MemoryStream())
                {
                    image.Bitmap.Save(png, ImageFormat.Png);
                    png.Position = 0;
                    using (XGraphics g = XGraphics.FromPdfPage(page))
                    using (XImage picture = XImage.FromStream(png))
                        g.DrawImage(picture, 0, 0, page.Width.Point, page.Height.Point);
                }
            }
            if (Settings.PdfACompatible)
                document.SetPdfA();
            MemoryStream memory = new MemoryStream();
            document.Save(memory, false);
            return memory.ToArray();
        }
    }

    public class JpegEncoderSettings
    {
        public JpegEncoderSettings(int quality) { Quality = quality; }

        public int Quality { get; }
    }

    public class JpegEncoder : EncoderBase
    {
        private readonly JpegEncoderSettings m_settings;

        public JpegEncoder(JpegEncoderSettings settings) { m_settings = settings; }

        internal override byte[] Encode(VintasoftImage[] pages, Func<int, bool> goOn)
        {
            ImageCodecInfo codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
            using (EncoderParameters parameters = new EncoderParameters(1))
            using (MemoryStream memory = new MemoryStream())
            {
                parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)m_settings.Quality);
                SinglePage(pages).Save(memory, codec, parameters);
                return memory.ToArray();
            }
        }
    }

    public class BmpEncoder : EncoderBase
    {
        internal override byte[] Encode(VintasoftImage[] pages, Func<int, bool> goOn)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                SinglePage(pages).Save(memory, ImageFormat.Bmp);
                return memory.ToArray();
            }
        }
    }
}

namespace Vintasoft.Imaging.Utils
{
    internal static class BitmapTools
    {
        /// <summary>An independent copy with the same pixel format and resolution.</summary>
        internal static Bitmap Copy(Bitmap bitmap)
        {
            Bitmap copy = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), bitmap.PixelFormat);
            copy.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
            return copy;
        }

        /// <summary>A 24-bit copy on white, same resolution.</summary>
        internal static Bitmap ToRgb(Image image)
        {
            return Draw(image, image.Width, image.Height, image.HorizontalResolution, image.VerticalResolution);
        }

        /// <summary>The image drawn into a new 24-bit bitmap of the given size and resolution, on white.</summary>
        internal static Bitmap Draw(Image image, int width, int height, float horizontalResolution, float verticalResolution)
        {
            Bitmap result = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            result.SetResolution(horizontalResolution, verticalResolution);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.Clear(Color.White);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                g.DrawImage(image, new Rectangle(0, 0, width, height));
            }
            return result;
        }

        /// <summary>A 1-bit bitmap: a pixel whose red + green + blue (0..765) is below the threshold is black.</summary>
        internal static Bitmap ToBlackWhite(Image image, int threshold)
        {
            Bitmap result = new Bitmap(image.Width, image.Height, PixelFormat.Format1bppIndexed);
            result.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            ColorPalette palette = result.Palette;
            palette.Entries[0] = Color.Black;
            palette.Entries[1] = Color.White;
            result.Palette = palette;
            BitmapData target = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
            try
            {
                using (Bitmap rgb = ToRgb(image))
                {
                    ReadRows(rgb, PixelFormat.Format24bppRgb, (y, row) =>
                    {
                        byte[] line = new byte[target.Stride];
                        for (int x = 0; x < rgb.Width; x++)
                        {
                            if (row[3 * x] + row[3 * x + 1] + row[3 * x + 2] >= threshold)
                                line[x >> 3] |= (byte)(0x80 >> (x & 7));
                        }
                        Marshal.Copy(line, 0, target.Scan0 + y * target.Stride, line.Length);
                    });
                }
            }
            finally
            {
                result.UnlockBits(target);
            }
            return result;
        }

        /// <summary>Hands each row of the bitmap, in the given pixel format, to the action.</summary>
        internal static void ReadRows(Bitmap bitmap, PixelFormat format, Action<int, byte[]> action)
        {
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, format);
            try
            {
                byte[] row = new byte[Math.Abs(data.Stride)];
                for (int y = 0; y < bitmap.Height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                    action(y, row);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }
    }
}
