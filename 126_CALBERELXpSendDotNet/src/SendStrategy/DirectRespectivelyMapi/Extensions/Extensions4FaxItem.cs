/*
 * Resolves a fax item's attachment into a list of file paths, for the item itself and, through the
 * SentItem variants, for its sent-item copy. Check helpers decide whether the item carries file
 * names or a stream. A non-empty stream wins over file names and is first written to a uniquely
 * named .tif file in a per-user temp folder. Save_Stream_2_File reports its outcome through
 * callbacks rather than exceptions, and the two path getters turn a reported error into an
 * IOException.
 */
using CALBEREL.Component.contracts.XpSendDotNet;
using System;
using System.Collections.Generic;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.Extensions
{
    internal static class Extensions4FaxItem
    {
        public static bool Has_Attachment_File(this FaxItem a_faxItem)
        {
            // Only the first entry is checked, so a list whose first name is null or empty counts
            // as having no file even if later entries are filled.
            return ((a_faxItem.AttachmentFileNames.Count > 0) && (!string.IsNullOrEmpty(a_faxItem.AttachmentFileNames[0])));
        }

        public static bool Has_Attachment_File_SentItem(this FaxItem a_faxItem)
        {
            return ((a_faxItem.AttachmentFileNamesSentItem.Count > 0) && (!string.IsNullOrEmpty(a_faxItem.AttachmentFileNamesSentItem[0])));
        }

        public static bool Has_Attachment_Stream(this FaxItem a_faxItem)
        {
            // A stream of length zero counts as no attachment.
            return ((a_faxItem.AttachmentStream != null) && (a_faxItem.AttachmentStream.Length > 0));
        }

        public static bool Has_Attachment_Stream_SentItem(this FaxItem a_faxItem)
        {
            return ((a_faxItem.AttachmentStreamSentItem != null) && (a_faxItem.AttachmentStreamSentItem.Length > 0));
        }

        public static List<string> Get_Path_2_AttachmentFile(this FaxItem a_faxItem)
        {
            if (!a_faxItem.Has_Attachment_File() && !a_faxItem.Has_Attachment_Stream())
            {
                return new List<string>();
            }

            // File names are used only when no usable stream exists; with both present the stream
            // is saved and the names are ignored.
            if (a_faxItem.Has_Attachment_File() && !a_faxItem.Has_Attachment_Stream())
            {
                // Returns the item's own list object, not a copy, so changes made by the caller
                // show up on the item.
                return a_faxItem.AttachmentFileNames;
            }

            string path2AttachmentFile = string.Empty;
            string saveErrMsg = null;
            // A failed save throws an IOException carrying the error message.
            a_faxItem.Save_Stream_2_File(
                a_faxItem.AttachmentStream,
                x => { path2AttachmentFile = x; },
                errMsg => { saveErrMsg = errMsg; });
            if (saveErrMsg != null)
            {
                throw new System.IO.IOException(saveErrMsg);
            }

            return new List<string>() { path2AttachmentFile};
        }

        public static List<string> Get_Path_2_AttachmentFile_SentItem(this FaxItem a_faxItem)
        {
            if (!a_faxItem.Has_Attachment_File_SentItem() && !a_faxItem.Has_Attachment_Stream_SentItem())
            {
                return new List<string>();
            }

            if (a_faxItem.Has_Attachment_File_SentItem() && !a_faxItem.Has_Attachment_Stream_SentItem())
            {
                return a_faxItem.AttachmentFileNamesSentItem;
            }

            string path2AttachmentFile = string.Empty;
            string saveErrMsg = null;
            a_faxItem.Save_Stream_2_File(
                a_faxItem.AttachmentStreamSentItem,
                x => { path2AttachmentFile = x; },
                errMsg => { saveErrMsg = errMsg; });
            if (saveErrMsg != null)
            {
                throw new System.IO.IOException(saveErrMsg);
            }

            return new List<string>() { path2AttachmentFile };
        }

        public static void Save_Stream_2_File(
            this FaxItem a_faxItem,
            System.IO.Stream a_stream,
            Action<string> out_path2AttachmentFile,
            Action<string> out_errMsg)
        {
            // GetWorkTempDir ends with a backslash, so the file name is appended directly; a new
            // GUID per call keeps the names unique.
            string path2AttachmentFile = $@"{GetWorkTempDir()}FaxAttachment{Guid.NewGuid()}.tif";

            System.IO.FileStream outStream = null;
            bool isSuccess = false;
            try
            {
                // CreateNew throws if the file already exists; that and every other exception in
                // the copy is caught below and reported as a message.
                outStream = new System.IO.FileStream(path2AttachmentFile, System.IO.FileMode.CreateNew);
                int bytesRead;
                byte[] buffer = new byte[8192];
                // Rewinds before copying, so the whole stream is written even after earlier reads;
                // a stream that cannot seek throws here and is reported through out_errMsg.
                a_stream.Position = 0;
                while ((bytesRead = a_stream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    outStream.Write(buffer, 0, bytesRead);
                }
                isSuccess = true;
            }
            catch (Exception exc)
            {
                // The exception is not rethrown, so callers learn of a failure only through this
                // callback.
                out_errMsg($"Save_Stream_2_File Exception: {exc}");
            }
            finally
            {
                if (outStream != null)
                {
                    outStream.Close();
                }
                // The path is reported only after the file is closed and only when the copy loop
                // finished, so a caller never receives the path of an incomplete file.
                if (isSuccess)
                {
                    out_path2AttachmentFile(path2AttachmentFile);
                }
            }
        }

        static string GetWorkTempDir()
        {
            string workTempDir =
                $@"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}\XPhoneUM\Temp\";

            // Creation errors are swallowed; if the folder is still missing, the FileStream in
            // Save_Stream_2_File fails and that error is reported instead.
            try
            {
                if (!System.IO.Directory.Exists(workTempDir))
                {
                    System.IO.Directory.CreateDirectory(workTempDir);
                }
            }
            catch (Exception)
            {
            }
            return workTempDir;
        }
    }
}
