/*
 * Tests of the fax viewer program. Each run builds a two-page TIFF in a fresh temp folder, starts
 * the viewer through ProgramRunner with that file or a group file naming it, and polls the last
 * open form's XpFaxView until two pages are loaded before checking its state. The dithering test
 * calls a method of the viewer's assembly directly, and the exit test starts the viewer as a
 * separate mono process. TwoPageTiff and All are also used by FaxDialogTests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CALBEREL.XpFaxViewDotNet;
using Vintasoft.Imaging.UI;
using Xunit;

namespace FaxSms.Tests
{
    public class FaxViewerTests
    {
        private const string Viewer = "XpFaxViewer.exe";

        /// <summary>A two-page fax TIFF (written with the imaging stand-in's TIFF encoder; libgdiplus writes one page only).</summary>
        internal static string TwoPageTiff(string a_folder)
        {
            // The name is fixed, so a second call in the same folder overwrites the file; every
            // test passes its own new TempFolder.
            string fileName = Path.Combine(a_folder, "fax.tif");
            using (var images = new Vintasoft.Imaging.ImageCollection())
            {
                for (int i = 0; i < 2; i++)
                {
                    var page = new Bitmap(200, 280);
                    page.SetResolution(204, 196);
                    images.Add(page, true);
                }
                images.SaveSync(fileName, new Vintasoft.Imaging.Codecs.Encoders.TiffEncoder(true));
            }
            return fileName;
        }

        /// <summary>
        /// Depth-first and pre-order, without the control itself: a form holding a panel that holds
        /// a button yields the panel, then the button.
        /// </summary>
        internal static IEnumerable<Control> All(Control a_control) => a_control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        [Fact]
        public void OpensTwoPageTiffOnPageOne()
        {
            string folder = ProgramRunner.TempFolder();
            using (var run = new ProgramRunner(Viewer, TwoPageTiff(folder)))
            {
                var shown = run.WaitFor(f =>
                {
                    var view = All(f).OfType<XpFaxView>().Single();
                    // Only the visible viewer inside XpFaxView counts.
                    var viewer = All(view).OfType<ImageViewer>().First(v => v.Visible);
                    return Tuple.Create(view.NumberOfPages, viewer.Images.Count, viewer.FocusedIndex);
                }, t => t != null && t.Item1 == 2);
                Assert.Equal(Tuple.Create(2, 2, 0), shown);
            }
        }

        [Fact]
        public void GroupFileWithFaxRecipientOffersReplyWithFax()
        {
            string folder = ProgramRunner.TempFolder();
            string grp = Path.Combine(folder, "Fax_received.grp");
            // The number under key 300 is what should make the viewer offer a fax reply, with
            // FwSubject becoming ForwardSubject.
            File.WriteAllText(grp, "[Recipient]\r\n1=Muster\r\n2=Anna\r\n300=+49 711 123456\r\n"
                                 + "[XpFax]\r\nAttachmentName=" + TwoPageTiff(folder) + "\r\nFwSubject=Angebot\r\n");
            using (var run = new ProgramRunner(Viewer, grp))
            {
                var shown = run.WaitFor(f =>
                {
                    var view = All(f).OfType<XpFaxView>().Single();
                    return Tuple.Create(view.NumberOfPages, view.DisplayButtonForwardFaxAnswer, view.ForwardSubject);
                }, t => t != null && t.Item1 == 2);
                Assert.Equal(Tuple.Create(2, true, "Angebot"), shown);
            }
        }

        [Fact]
        public void DitherLeavesOnlyBlackAndWhite()
        {
            var page = new Bitmap(2, 2);
            page.SetResolution(204, 196);
            // i % 2 and i / 2 visit (0,0), (1,0), (0,1) and (1,1), so all four pixels get the same
            // grey.
            for (int i = 0; i < 4; i++)
                page.SetPixel(i % 2, i / 2, Color.FromArgb(100, 100, 100));
            var render = typeof(XpFaxView).Assembly.GetType("CALBEREL.XpFaxViewDotNet.Imaging.FloydSteinberg").GetMethod("Render");
            // A null target means Render must be static, and DynamicInvoke-style matching needs
            // the exact parameter type, hence the byte cast.
            var dithered = (Bitmap)render.Invoke(null, new object[] { page, (byte)127 });
            for (int i = 0; i < 4; i++)
                Assert.Contains(dithered.GetPixel(i % 2, i / 2).R, new byte[] { 0, 255 });
        }

        [Fact]
        public void ExitsWithoutUsableArgument()
        {
            // In a process of its own: Application.Exit() ends every message loop of the process that calls it.
            string folder = ProgramRunner.TempFolder();
            File.WriteAllText(Path.Combine(folder, "note.txt"), "x");
            // Both arguments are unusable: one file exists but is not a fax, the other does not
            // exist. Paths are quoted in case they contain spaces.
            var start = new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Viewer) + "\" \"" + Path.Combine(folder, "note.txt") + "\" \"" + Path.Combine(folder, "missing.tif") + "\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var process = System.Diagnostics.Process.Start(start))
            {
                Assert.True(process.WaitForExit(30000));
                // Standard error, standard output and DISPLAY go into the failure message, since a
                // missing display also stops the process.
                Assert.True(0 == process.ExitCode, process.StandardError.ReadToEnd() + process.StandardOutput.ReadToEnd() + Environment.GetEnvironmentVariable("DISPLAY"));
            }
        }
    }
}
