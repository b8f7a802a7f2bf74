/*
 * Produces square PNG thumbnails as byte arrays from a file path, a byte array or a stream. The
 * path and byte overloads only check their input and open a stream for the stream overload, which
 * decodes the image with System.Drawing and hands it to Draw. Draw paints onto a white square of
 * the requested size, either stretched or scaled to cover and centred, and encodes the result as
 * PNG. Input that has no image mime type, is missing or fails to decode gives null, while
 * DefaultThumbnail returns the white square alone.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace CALBEREL.Atlas.IM
{
    /// <summary>
    /// Square PNG thumbnails of image attachments; other mime types get none.
    /// </summary>
    public static class IMThumbnailProvider
    {
        public enum IMThumbnailModes
        {
            /// <summary>The image fills the square, its proportions are not kept.</summary>
            Stretch,
            /// <summary>The image keeps its proportions, fills the square and the overhang is cut off.</summary>
            PadAndCrop,
        }

        public static byte[] CreateThumbnail(string a_filePath, string a_mimeType, int a_size, IMThumbnailModes a_mode = IMThumbnailModes.Stretch)
        {
            // The mime type is checked before the file is touched, so non-image files are never
            // opened, and a missing file gives null instead of an exception.
            if (!IsImage(a_mimeType) || !File.Exists(a_filePath))
                return null;
            using (var stream = File.OpenRead(a_filePath))
                return CreateThumbnail(stream, a_mimeType, a_size, a_mode);
        }

        public static byte[] CreateThumbnail(byte[] a_fileBytes, string a_mimeType, int a_size, IMThumbnailModes a_mode = IMThumbnailModes.Stretch)
        {
            if (!IsImage(a_mimeType) || (a_fileBytes == null))
                return null;
            // The MemoryStream wraps the array, so the stream overload reads it from position 0
            // and the using disposes only the wrapper.
            using (var stream = new MemoryStream(a_fileBytes))
                return CreateThumbnail(stream, a_mimeType, a_size, a_mode);
        }

        public static byte[] CreateThumbnail(Stream a_fileStream, string a_mimeType, int a_size, IMThumbnailModes a_mode = IMThumbnailModes.Stretch)
        {
            if (!IsImage(a_mimeType) || (a_fileStream == null))
                return null;
            try
            {
                // The position is kept only for seekable streams; a forward-only stream stays
                // consumed after decoding.
                long position = a_fileStream.CanSeek ? a_fileStream.Position : 0;
                try
                {
                    // Image.FromStream throws for data GDI+ cannot decode, even when the mime type
                    // says image, and the catch below turns that into null.
                    using (var image = Image.FromStream(a_fileStream))
                        return Draw(image, a_size, a_mode);
                }
                finally
                {
                    // The stream is read again for the upload.
                    if (a_fileStream.CanSeek)
                        a_fileStream.Position = position;
                }
            }
            catch (Exception)
            {
                // Decoding and drawing failures both end here, so a caller cannot tell a broken
                // image from a non-image.
                return null;
            }
        }

        /// <summary>Blank thumbnail.</summary>
        public static byte[] DefaultThumbnail(int a_size, IMThumbnailModes a_mode = IMThumbnailModes.Stretch)
        {
            // With no image, Draw skips DrawImage and returns the white square, so the mode has no
            // effect.
            return Draw(null, a_size, a_mode);
        }

        static bool IsImage(string a_mimeType)
        {
            // Only the "image/" prefix is tested, case-insensitively; e.g. "IMAGE/png" passes, and
            // whether GDI+ can read the content is found out only by FromStream.
            return (a_mimeType != null) && a_mimeType.StartsWith("image/", StringComparison.OrdinalIgnoreCase);
        }

        static byte[] Draw(Image a_image, int a_size, IMThumbnailModes a_mode)
        {
            // Bitmap throws for a zero or negative size; the stream overload turns that into null,
            // but DefaultThumbnail passes it on to the caller.
            using (var bitmap = new Bitmap(a_size, a_size))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    // The white fill shows through transparent pixels of the source image.
                    g.Clear(Color.White);
                    if (a_image != null)
                    {
                        Rectangle target = new Rectangle(0, 0, a_size, a_size);
                        if (a_mode == IMThumbnailModes.PadAndCrop)
                        {
                            // The larger factor makes the image cover the square: size 64 and a
                            // 200x100 image give max(0.32, 0.64) = 0.64, so w = 128 and h = 64.
                            double scale = Math.Max((double)a_size / a_image.Width, (double)a_size / a_image.Height);
                            int w = (int)Math.Round(a_image.Width * scale), h = (int)Math.Round(a_image.Height * scale);
                            // Continuing the example, target is (-32, 0, 128, 64), so 32 pixels
                            // are cut off on each side by the bitmap edge.
                            target = new Rectangle((a_size - w) / 2, (a_size - h) / 2, w, h);
                        }
                        // In Stretch mode the target is the whole square, so the same 200x100
                        // image is squeezed into 64x64.
                        g.DrawImage(a_image, target);
                    }
                }
                using (var ms = new MemoryStream())
                {
                    bitmap.Save(ms, ImageFormat.Png);
                    return ms.ToArray();
                }
            }
        }
    }
}
