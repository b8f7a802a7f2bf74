// Stand-in for the Vintasoft imaging library (not served): PDF documents as the viewer opens them. The
// page content of a PDF is not rendered (no served package does that here): its pages are blank stand-ins
// (see Codecs.cs), so the font programs controller that rendering would ask is kept but not asked.
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace Vintasoft.Imaging.Pdf
{
    public static class PdfDocumentController
    {
        /// <summary>Raised for every PDF that is read into an image collection.</summary>
        public static event EventHandler<PdfDocumentOpenedEventArgs> DocumentOpened;

        internal static void OnDocumentOpened(PdfDocument document)
        {
            DocumentOpened?.Invoke(null, new PdfDocumentOpenedEventArgs(document));
        }
    }

    public class PdfDocumentOpenedEventArgs : EventArgs
    {
        internal PdfDocumentOpenedEventArgs(PdfDocument document) { Document = document; }

        public PdfDocument Document { get; }
    }

    public class PdfDocument
    {
        internal PdfDocument() { }

        public SystemFontProgramsController FontProgramsController { get; set; }
    }

    /// <summary>Finds the font file of an installed TrueType font.</summary>
    public class SystemFontProgramsController
    {
        /// <summary>
        /// The font file named for fontName in the Windows font list (e.g. "Arial Bold (TrueType)"), else a
        /// file in the font folders whose name is the font name without spaces (e.g. DejaVuSans.ttf); null if none.
        /// </summary>
        public virtual Stream GetTrueTypeFontProgram(string fontName)
        {
            string fonts = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts"))
            {
                string name = key?.GetValueNames().FirstOrDefault(n => n.Equals(fontName + " (TrueType)", StringComparison.OrdinalIgnoreCase));
                if (name != null)
                {
                    string file = (string)key.GetValue(name);
                    return File.OpenRead(Path.IsPathRooted(file) ? file : Path.Combine(fonts, file));
                }
            }
            string wanted = fontName.Replace(" ", string.Empty);
            foreach (string folder in new[] { fonts, "/usr/share/fonts", "/usr/local/share/fonts" }.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f)))
            {
                string file = Directory.EnumerateFiles(folder, "*.*", SearchOption.AllDirectories).FirstOrDefault(f =>
                    (f.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".otf", StringComparison.OrdinalIgnoreCase))
                    && Path.GetFileNameWithoutExtension(f).Equals(wanted, StringComparison.OrdinalIgnoreCase));
                if (file != null)
                    return File.OpenRead(file);
            }
            return null;
        }
    }
}
