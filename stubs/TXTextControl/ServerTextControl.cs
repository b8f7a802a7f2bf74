// Stand-in for TX Text Control's ServerTextControl (document engine, not served): a one-page document holding
// plain Text. A page image is the text drawn on a white A4 page; AdobePDF is a one-page PDF of the text lines.
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

namespace TXTextControl
{
    public enum BinaryStreamType { AdobePDF }

    public class Page
    {
        public enum PageContent { PagePrintablePart }

        private readonly ServerTextControl m_owner;

        internal Page(ServerTextControl a_owner)
        {
            m_owner = a_owner;
        }

        /// <summary>The page as a bitmap: A4 at a_resolution percent of 100 dpi (827 x 1169 pixels at 100).</summary>
        public Bitmap GetImage(int a_resolution, PageContent a_content)
        {
            float scale = a_resolution / 100f;
            var bitmap = new Bitmap((int)(827 * scale), (int)(1169 * scale));
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 11f * scale, GraphicsUnit.Pixel))
            {
                graphics.Clear(Color.White);
                graphics.DrawString(m_owner.Text, font, Brushes.Black, new RectangleF(79 * scale, 79 * scale, bitmap.Width - 158 * scale, bitmap.Height - 158 * scale));
            }
            return bitmap;
        }
    }

    /// <summary>
    /// Holds only page 1, where the real collection has one entry for each laid-out page.
    /// </summary>
    public class PageCollection
    {
        private readonly Page m_page;

        internal PageCollection(ServerTextControl a_owner)
        {
            m_page = new Page(a_owner);
        }

        /// <summary>Pages are numbered from 1.</summary>
        public Page this[int a_number] => a_number == 1 ? m_page : throw new ArgumentOutOfRangeException(nameof(a_number));
    }

    public class ServerTextControl : IDisposable
    {
        private bool m_created;

        /// <summary>The document's content.</summary>
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// Always 1 once Create has run, however long Text is, unlike TX Text Control, which counts
        /// the pages its layout fills.
        /// </summary>
        public int Pages => m_created ? 1 : 0;

        public bool Create()
        {
            m_created = true;
            return true;
        }

        public void Clear() => Text = string.Empty;

        public PageCollection GetPages() => new PageCollection(this);

        public void Save(out byte[] a_data, BinaryStreamType a_type)
        {
            a_data = WritePdf(Text);
        }

        public void Dispose() => m_created = false;

        /// <summary>A4 (595 x 842 pt), Helvetica 11 pt, one text line per document line.</summary>
        private static byte[] WritePdf(string a_text)
        {
            var content = new StringBuilder("BT /F1 11 Tf 14 TL 56 786 Td\n");
            // Lines are neither wrapped nor carried onto a second page, whereas the real PDF
            // export lays out and paginates the formatted document.
            foreach (string line in a_text.Replace("\r\n", "\n").Split('\n'))
                content.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
            content.Append("ET");
            string stream = content.ToString();

            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + Encoding.GetEncoding(1252).GetByteCount(stream) + " >>\nstream\n" + stream + "\nendstream",
            };
            Encoding latin = Encoding.GetEncoding(1252);
            using (var pdf = new MemoryStream())
            {
                var offsets = new long[objects.Length];
                void Write(string a_s) { byte[] bytes = latin.GetBytes(a_s); pdf.Write(bytes, 0, bytes.Length); }
                Write("%PDF-1.4\n");
                for (int i = 0; i < objects.Length; i++)
                {
                    offsets[i] = pdf.Position;
                    Write($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
                }
                long xref = pdf.Position;
                var table = new StringBuilder($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
                foreach (long offset in offsets)
                    table.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
                Write(table + $"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
                return pdf.ToArray();
            }
        }
    }
}
