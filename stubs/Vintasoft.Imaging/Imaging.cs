// Stand-in for the Vintasoft imaging library (not served): licence registration, images and image
// collections. A page is a System.Drawing bitmap; files and streams are read when they are added (every
// frame of a multi-page TIFF becomes a page, see Codecs.cs). Saving hands the pages on to an encoder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Vintasoft.Imaging.Annotation;
using Vintasoft.Imaging.Codecs.Decoders;
using Vintasoft.Imaging.Codecs.Encoders;
using Vintasoft.Imaging.Utils;

namespace Vintasoft.Imaging
{
    /// <summary>
    /// Licence registration of the library. The stand-in neither grants nor refuses anything: every
    /// Register call is a no-op and nothing in the stand-in depends on it. It runs in no server context,
    /// so ServerName and Url are null.
    /// </summary>
    public static class ImagingGlobalSettings
    {
        public static string ServerName { get; }
        public static string Url { get; }

        public static void RegisterImaging(string user, string email, string registrationCode) { }
        public static void RegisterAnnotation(string registrationCode) { }
        public static void RegisterJbig2(string registrationCode) { }
        public static void RegisterPdfReader(string registrationCode) { }
        public static void RegisterPdfWriter(string registrationCode) { }
    }

    /// <summary>Resolution of an image in dots per inch.</summary>
    [Serializable]
    public struct Resolution
    {
        public Resolution(float horizontal, float vertical) { Horizontal = horizontal; Vertical = vertical; }

        public float Horizontal { get; }
        public float Vertical { get; }
    }

    /// <summary>Where a page came from: the stream it was read from (null for a file or a picture) and its format.</summary>
    public class ImageSourceInfo
    {
        internal ImageSourceInfo(Stream stream, string decoderName) { Stream = stream; DecoderName = decoderName; }

        public Stream Stream { get; }
        public string DecoderName { get; }
    }

    /// <summary>One page: a bitmap with its resolution.</summary>
    public class VintasoftImage : IDisposable, ICloneable
    {
        private Bitmap m_bitmap;
        private bool m_ownsBitmap;
        private IDisposable m_disposeWith;

        internal VintasoftImage(Bitmap bitmap, ImageSourceInfo sourceInfo, bool ownsBitmap, IDisposable disposeWith = null)
        {
            m_bitmap = bitmap;
            m_ownsBitmap = ownsBitmap;
            m_disposeWith = disposeWith;
            SourceInfo = sourceInfo;
        }

        public int Width => m_bitmap.Width;
        public int Height => m_bitmap.Height;
        public Resolution Resolution => new Resolution(m_bitmap.HorizontalResolution, m_bitmap.VerticalResolution);
        public int BitsPerPixel => Image.GetPixelFormatSize(m_bitmap.PixelFormat);
        public object Tag { get; set; }
        public ImageSourceInfo SourceInfo { get; }

        /// <summary>Pages are read when they are added, so a page that can't be read fails the Add: no page here is bad.</summary>
        public bool IsBad => false;

        /// <summary>Counts the changes of the bitmap, so viewers know when a thumbnail is stale.</summary>
        internal int Version { get; private set; }

        internal event EventHandler Changed;

        internal Bitmap Bitmap
        {
            get { return m_bitmap; }
            set
            {
                if (m_ownsBitmap && !ReferenceEquals(m_bitmap, value))
                    m_bitmap.Dispose();
                m_bitmap = value;
                m_ownsBitmap = true;
                Version++;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public object Clone()
        {
            return new VintasoftImage(BitmapTools.Copy(m_bitmap), SourceInfo, true) { Tag = Tag };
        }

        /// <summary>Rotates the page clockwise by a multiple of 90 degrees.</summary>
        public void Rotate(float angle)
        {
            int quarters = (int)Math.Round(angle / 90f);
            if (quarters * 90f != angle)
                throw new ArgumentException("Only multiples of 90 degrees are supported.", nameof(angle));
            quarters = ((quarters % 4) + 4) % 4;
            if (quarters == 0)
                return;
            Bitmap rotated = BitmapTools.Copy(m_bitmap);
            rotated.RotateFlip(quarters == 1 ? RotateFlipType.Rotate90FlipNone : quarters == 2 ? RotateFlipType.Rotate180FlipNone : RotateFlipType.Rotate270FlipNone);
            if (quarters != 2)
                rotated.SetResolution(m_bitmap.VerticalResolution, m_bitmap.HorizontalResolution);
            Bitmap = rotated;
        }

        public void Save(Stream stream, EncoderBase encoder)
        {
            byte[] bytes = encoder.Encode(new[] { this }, page => true);
            stream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            if (m_ownsBitmap)
                m_bitmap.Dispose();
            m_disposeWith?.Dispose();
            m_disposeWith = null;
        }
    }

    public enum ImageCollectionChangeAction { Add, Remove, Clear }

    public class ImageCollectionChangeEventArgs : EventArgs
    {
        internal ImageCollectionChangeEventArgs(ImageCollectionChangeAction action, VintasoftImage[] images) { Action = action; Images = images; }

        public ImageCollectionChangeAction Action { get; }
        public VintasoftImage[] Images { get; }
    }

    public class ImageCollectionSavingEventArgs : CancelEventArgs { }

    public class ProgressEventArgs : EventArgs
    {
        internal ProgressEventArgs(int progress, bool canCancel) { Progress = progress; CanCancel = canCancel; }

        public int Progress { get; }
        public bool CanCancel { get; }
        public bool Cancel { get; set; }
    }

    public class ExceptionEventArgs : EventArgs
    {
        internal ExceptionEventArgs(Exception exception) { Exception = exception; }

        public Exception Exception { get; }
    }

    public class ImageLoadedEventArgs : EventArgs
    {
        internal ImageLoadedEventArgs(int imageIndex) { ImageIndex = imageIndex; }

        public int ImageIndex { get; }
    }

    /// <summary>The pages of a document, with change and saving events.</summary>
    public class ImageCollection : IEnumerable<VintasoftImage>, IDisposable
    {
        private readonly List<VintasoftImage> m_items = new List<VintasoftImage>();

        public event EventHandler<ImageCollectionChangeEventArgs> ImageCollectionChanging;
        public event EventHandler<ImageCollectionChangeEventArgs> ImageCollectionChanged;
        public event EventHandler<ImageCollectionSavingEventArgs> ImageCollectionSaving;
        public event EventHandler<ProgressEventArgs> ImageCollectionSavingProgress;
        public event EventHandler ImageCollectionSaved;
        public event EventHandler<ExceptionEventArgs> ImageSavingException;

        /// <summary>Raised when the bitmap of a page changes (rotation, processing).</summary>
        internal event EventHandler ImageChanged;

        /// <summary>The annotations of these pages, set by the AnnotationDataController made for this collection.</summary>
        internal AnnotationDataController AnnotationController { get; set; }

        public int Count => m_items.Count;

        public VintasoftImage this[int index] => m_items[index];

        /// <summary>Adds every page of a file; the file is read at once and closed.</summary>
        public void Add(string fileName)
        {
            using (FileStream stream = File.OpenRead(fileName))
                Insert(Count, ImageDecoder.Decode(stream, false, false));
        }

        public void Add(Stream stream, bool closeStreamAfterUse)
        {
            Insert(Count, stream, closeStreamAfterUse);
        }

        /// <summary>Adds a picture as a page; with disposeAfterUse the picture is disposed with the page.</summary>
        public void Add(Image image, bool disposeAfterUse)
        {
            Bitmap bitmap = image as Bitmap;
            VintasoftImage page = bitmap != null
                ? new VintasoftImage(bitmap, new ImageSourceInfo(null, ImageDecoder.FormatName(image)), disposeAfterUse)
                : new VintasoftImage(BitmapTools.ToRgb(image), new ImageSourceInfo(null, ImageDecoder.FormatName(image)), true, disposeAfterUse ? image : null);
            Insert(Count, new[] { page });
        }

        public void Add(VintasoftImage image)
        {
            Insert(Count, new[] { image });
        }

        /// <summary>Inserts every page of a stream; with closeStreamAfterUse the stream is closed when its pages are disposed.</summary>
        public void Insert(int index, Stream stream, bool closeStreamAfterUse)
        {
            Insert(index, ImageDecoder.Decode(stream, true, closeStreamAfterUse));
        }

        public void RemoveRange(int[] indices)
        {
            VintasoftImage[] images = indices.Distinct().OrderBy(i => i).Select(i => m_items[i]).ToArray();
            ImageCollectionChanging?.Invoke(this, new ImageCollectionChangeEventArgs(ImageCollectionChangeAction.Remove, images));
            foreach (VintasoftImage image in images)
            {
                m_items.Remove(image);
                image.Changed -= Image_Changed;
            }
            ImageCollectionChanged?.Invoke(this, new ImageCollectionChangeEventArgs(ImageCollectionChangeAction.Remove, images));
        }

        /// <summary>Removes every page without disposing it (the pages may belong to another collection too).</summary>
        public void Clear()
        {
            VintasoftImage[] images = m_items.ToArray();
            ImageCollectionChanging?.Invoke(this, new ImageCollectionChangeEventArgs(ImageCollectionChangeAction.Clear, images));
            m_items.Clear();
            ImageCollectionChanged?.Invoke(this, new ImageCollectionChangeEventArgs(ImageCollectionChangeAction.Clear, images));
            foreach (VintasoftImage image in images)
            {
                image.Changed -= Image_Changed;
            }
        }

        public void ClearAndDisposeItems()
        {
            VintasoftImage[] images = m_items.ToArray();
            Clear();
            foreach (VintasoftImage image in images)
            {
                image.Dispose();
            }
        }

        public void SaveSync(string fileName, EncoderBase encoder) { Save(null, fileName, encoder); }

        public void SaveSync(Stream stream, EncoderBase encoder) { Save(stream, null, encoder); }

        /// <summary>Saves on a pool thread; the saving events are raised on that thread.</summary>
        public void SaveAsync(string fileName, EncoderBase encoder) { ThreadPool.QueueUserWorkItem(state => Save(null, fileName, encoder)); }

        public void SaveAsync(Stream stream, EncoderBase encoder) { ThreadPool.QueueUserWorkItem(state => Save(stream, null, encoder)); }

        public void Dispose()
        {
            ClearAndDisposeItems();
        }

        public IEnumerator<VintasoftImage> GetEnumerator() => m_items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void Insert(int index, VintasoftImage[] images)
        {
            ImageCollectionChanging?.Invoke(this, new ImageCollectionChangeEventArgs(ImageCollectionChangeAction.Add, images));
            m_items.InsertRange(index, images);
            foreach (VintasoftImage image in images)
                image.Changed += Image_Changed;
            ImageCollectionChanged?.Invoke(this, new ImageCollectionChangeEventArgs(ImageCollectionChangeAction.Add, images));
        }

        private void Image_Changed(object sender, EventArgs e)
        {
            ImageChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// The encoder writes the pages into memory first, so a cancelled or failed save leaves the target untouched.
        /// </summary>
        private void Save(Stream stream, string fileName, EncoderBase encoder)
        {
            ImageCollectionSavingEventArgs saving = new ImageCollectionSavingEventArgs();
            ImageCollectionSaving?.Invoke(this, saving);
            if (saving.Cancel)
                return;
            try
            {
                VintasoftImage[] pages = m_items.ToArray();
                byte[] bytes = encoder.Encode(pages, page =>
                {
                    ProgressEventArgs progress = new ProgressEventArgs(100 * page / pages.Length, true);
                    ImageCollectionSavingProgress?.Invoke(this, progress);
                    return !progress.Cancel;
                });
                if (bytes == null)
                    return;
                if (fileName != null)
                    File.WriteAllBytes(fileName, bytes);
                else
                    stream.Write(bytes, 0, bytes.Length);
                ImageCollectionSaved?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                ImageSavingException?.Invoke(this, new ExceptionEventArgs(ex));
            }
        }
    }
}
