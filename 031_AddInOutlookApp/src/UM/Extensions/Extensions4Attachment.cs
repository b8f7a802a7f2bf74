/*
 * Helpers for Outlook attachments. They test the file type from the attachment's file name, build
 * a .tiff file name, walk an Attachments collection, and save one attachment into the add-in's
 * work temp directory, where the saved file is queued for deletion when Outlook quits.
 */
using Microsoft.Office.Interop.Outlook;
using CALBEREL.AddIn.Common;
using System;
using System.IO;

namespace AddInOutlookApp.UM.Extensions
{
    internal static class Extensions4Attachment
    {
        /// <summary>
        /// The type tests lower-case FileName and match only its ending, so a null name gives false
        /// and 'A.XPW' gives true. No dot is required before the ending.
        /// </summary>
        public static bool Is_Xpw(this Attachment a_olAttachment)
        {
            return a_olAttachment.FileName?.ToLower().EndsWith("xpw") == true;
        }

        public static bool Is_Tiff(this Attachment a_olAttachment)
        {
            if(a_olAttachment.FileName == null)
                return false;

            string lower = a_olAttachment.FileName.ToLower();
            return  lower.EndsWith("tiff") || lower.EndsWith("tif");
        }

        public static bool Is_PDF(this Attachment a_olAttachment)
        {
            return a_olAttachment.FileName?.ToLower().EndsWith("pdf") == true;
        }

        public static bool Is_Wave(this Attachment a_olAttachment)
        {
            return a_olAttachment.FileName?.ToLower().EndsWith("wav") == true;
        }

        /// <summary>
        /// Swaps the extension, so 'scan.pdf' becomes 'scan.tiff', and a null file name gives just
        /// '.tiff'.
        /// </summary>
        public static string Get_FileName_With_Tiff_Extension(this Attachment a_olAttachment)
        {
            return Path.GetFileNameWithoutExtension( a_olAttachment.FileName ?? String.Empty ) + ".tiff";
        }

        public static void Iterate(this Attachments a_olAttachments, Action<Attachment, int> out_olAttachment_index)
        {
            if (a_olAttachments.Count == 0)
                return;

            Attachment? oAttch = null;

            try
            {
                // Runs from 1 to Count because Outlook collections are 1-based. Each attachment is
                // released before the next one is fetched, and the last one is released in
                // finally. Exceptions from the callback are not caught.
                for (int i = 1; i <= a_olAttachments.Count; i++)
                {
                    ReleaseComObjectSafe.Execute(oAttch);
                    oAttch = null;

                    oAttch = a_olAttachments[i];

                    out_olAttachment_index(oAttch, i);
                }
            }
            finally
            {
                ReleaseComObjectSafe.Execute(oAttch);
            }

            return;
        }

        public static void Save_2_TempDirectory(this Attachment a_olAttachment, Action<String> out_path)
        {
            if (!System.IO.Directory.Exists(Paths.WorkTempDirectory()))
                Directory.CreateDirectory(Paths.WorkTempDirectory());

            // Only the file-name part of FileName is kept, so the file is saved directly in the
            // work temp directory.
            string sFile = Path.Combine(Paths.WorkTempDirectory(), Path.GetFileName(a_olAttachment.FileName ?? String.Empty));
            a_olAttachment.SaveAsFile(sFile);

            AddinOutlookApp.AddinModule.CurrentInstance.UmModule.TempFiles.Remember_2_Delete_On_AppQuit(sFile);

            out_path(sFile);
        }
    }
}
