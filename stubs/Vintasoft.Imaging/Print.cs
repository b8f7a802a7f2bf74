// Stand-in for the Vintasoft imaging library (not served): printing pages through System.Drawing.Printing.
// Before each sheet the PrintImage event asks for the page to print; it is drawn into the margins.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;

namespace Vintasoft.Imaging.Print
{
    /// <summary>None prints the page at its size in inches; BestFit scales it to fill the margins, keeping its shape.</summary>
    public enum PrintScaleMode { None, BestFit }

    public class PrintImageEventArgs : CancelEventArgs
    {
        public VintasoftImage Image { get; set; }
        public bool HasMoreImages { get; set; }
    }

    public class ImagePrintDocument : PrintDocument
    {
        public bool Center { get; set; }
        public PrintScaleMode PrintScaleMode { get; set; }

        public event EventHandler<PrintImageEventArgs> PrintImage;

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            PrintImageEventArgs args = new PrintImageEventArgs();
            PrintImage?.Invoke(this, args);
            if (args.Cancel)
            {
                e.Cancel = true;
                return;
            }
            e.HasMorePages = args.HasMoreImages;
            if (args.Image == null)
                return;
            // Sizes in hundredths of an inch, the unit of the printer graphics.
            Rectangle bounds = e.MarginBounds;
            SizeF size = new SizeF(args.Image.Width * 100f / args.Image.Resolution.Horizontal, args.Image.Height * 100f / args.Image.Resolution.Vertical);
            if (PrintScaleMode == PrintScaleMode.BestFit)
            {
                float scale = Math.Min(bounds.Width / size.Width, bounds.Height / size.Height);
                size = new SizeF(size.Width * scale, size.Height * scale);
            }
            PointF location = Center
                ? new PointF(bounds.X + (bounds.Width - size.Width) / 2, bounds.Y + (bounds.Height - size.Height) / 2)
                : new PointF(bounds.X, bounds.Y);
            e.Graphics.DrawImage(args.Image.Bitmap, new RectangleF(location, size));
        }
    }
}
