using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using CALBEREL.XpUmsShared.ControlWords;
using CALBEREL.XpUmsShared.Log;

using TXTextControl;

namespace CALBEREL.XpFaxShared.CoverPage
{
    /// <summary>
    /// Fax control words of group, mail-merge and text files, and the cover pages: each cover page is a template
    /// file (CoverPageInfo.FileName) with its CoverPageInfo beside it as XML of the same base name, both in
    /// CoverPagesPath. A template holds placeholders like &lt;&lt;RecipientSurname&gt;&gt;; converted into application
    /// fields («RecipientSurname») they are filled by MergeApplicationFields.
    /// </summary>
    public static partial class Util
    {
        /// <summary>
        /// Ids of the fax control words; the names are the words as written in the files ("XPRCP_Fax=...").
        /// </summary>
        public enum ControlWordIds
        {
            XPRCP_Company = 12,
            XPRCP_Department = 13,
            XPRCP_Salutation = 14,
            XPRCP_Fax = 15,
            XPRCP_Firstname = 16,
            XPRCP_Fn = 17,
            XPRCP_Surname = 18,
            XPRCP_Phone = 19,
            XPINF_Message = 22,
            XPINF_Subject = 23,
            AttachmentName = 100,
            CoverPage = 101,
            Importance = 108,
            Mode = 109,
            SendDateTime = 110,
            FwBody = 111,
            FwSubject = 112,
            FwReceivedDateTime = 114,
            FwNumberOfPages = 115,
            FwSenderId = 116,
            FwNumber = 117
        }

        /// <summary>
        /// Guid of the "no cover page" entry.
        /// </summary>
        public static readonly string CoverPageInfoGuid = Guid.Empty.ToString();

        private static readonly Logging logging = new Logging();

        /// <summary>
        /// The folder of the cover pages: %APPDATA%\CALBEREL\XPhone50\CoverPages.
        /// </summary>
        public static string CoverPagesPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CALBEREL", "XPhone50", "CoverPages"); }
        }

        #region Control words

        /// <summary>
        /// Reads the control words of a file, in the order of ControlWordIds, each word as often as it occurs: as a
        /// line "name = value" or inline as "@@~~name=value~~" (a doubled '@' or '#', a doubled '~' or '*').
        /// A missing or unreadable file gives an empty list.
        /// </summary>
        public static ControlWords ExtractControlWords(string path)
        {
            ControlWords controlWords = new ControlWords();
            try
            {
                if (File.Exists(path))
                {
                    string text = File.ReadAllText(path, Encoding.Default);
                    foreach (ControlWordIds id in Enum.GetValues(typeof(ControlWordIds)))
                    {
                        string name = id.ToString();
                        Regex regex = new Regex(@"(^[ \t]*" + name + @"[ \t]*=[ \t]*(.+)$)"
                                              + @"|((?<start>[@#]{1})(\s*\k<start>\s*)(?<margin>[~\*]{1})(\s*\k<margin>\s*)"
                                              + "(" + string.Join(@"\s*", name.Select(c => Regex.Escape(c.ToString())).ToArray()) + @"\s*=)"
                                              + @"((.|\n)+?)(\k<margin>\s*\k<margin>))",
                                                RegexOptions.IgnoreCase | RegexOptions.Multiline);
                        foreach (Match match in regex.Matches(text))
                        {
                            string value = (match.Groups[2].Value.Length > 0 ? match.Groups[2].Value : match.Groups[7].Value).Trim(' ', '\f', '\n', '\r', '\t', '\v');
                            if (value.Length > 0)
                                controlWords.Add(new ControlWord((int)id, value));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
            }
            return controlWords;
        }

        /// <summary>
        /// The name of a recipient: first name and surname, else the company, else the fax number, else emptyValue.
        /// Example: ("Ann", null, "ACME", "0711 1") gives "Ann"; (null, "", "ACME", "0711 1") gives "ACME".
        /// </summary>
        public static string GetFullName(string firstname, string surname, string company, string fax, string emptyValue)
        {
            string fullname = ((firstname ?? string.Empty) + " " + (surname ?? string.Empty)).Trim();
            if (fullname.Length == 0)
                fullname = (company ?? string.Empty).Trim();
            if (fullname.Length == 0)
                fullname = (fax ?? string.Empty).Trim();
            return fullname.Length == 0 ? emptyValue ?? string.Empty : fullname;
        }

        #endregion

        #region Cover pages

        /// <summary>
        /// The cover pages of CoverPagesPath whose template exists, after the "no cover page" entry (which comes
        /// only when there is a cover page). With bitmaps, each gets the image of its first page.
        /// </summary>
        public static List<CoverPageInfo> GetCoverPageInfos(ServerTextControl serverTextControl, bool withBitmaps = false)
        {
            List<CoverPageInfo> coverPageInfos = new List<CoverPageInfo>();
            if (Directory.Exists(CoverPagesPath))
            {
                foreach (string infoFileName in Directory.GetFiles(CoverPagesPath, "*.xml"))
                {
                    try
                    {
                        CoverPageInfo coverPageInfo = CoverPageInfo.ReadFromXmlFile(infoFileName);
                        if (coverPageInfo != null && coverPageInfo.FileName.Length > 0 && File.Exists(Path.Combine(CoverPagesPath, coverPageInfo.FileName)))
                        {
                            if (withBitmaps)
                            {
                                Load(serverTextControl, coverPageInfo);
                                if (serverTextControl.Pages > 0)
                                    coverPageInfo.Bitmap = serverTextControl.GetPages()[1].GetImage(100, Page.PageContent.PagePrintablePart);
                            }
                            coverPageInfos.Add(coverPageInfo);
                        }
                    }
                    catch (Exception ex)
                    {
                        logging.LogError(ex.Message);
                    }
                }
            }
            if (coverPageInfos.Count > 0)
                coverPageInfos.Insert(0, new CoverPageInfo(CoverPageInfoGuid, Resource.CoverPage_Empty, null, null));
            return coverPageInfos;
        }

        /// <summary>
        /// Loads the template of the cover page into the text control.
        /// </summary>
        public static void Load(ServerTextControl serverTextControl, CoverPageInfo coverPageInfo)
        {
            serverTextControl.Text = File.ReadAllText(Path.Combine(CoverPagesPath, coverPageInfo.FileName), Encoding.Default);
        }

        /// <summary>
        /// Deletes the template and the info of the cover page.
        /// </summary>
        public static void Delete(CoverPageInfo coverPageInfo)
        {
            foreach (string fileName in new[] { coverPageInfo.FileName, Path.ChangeExtension(coverPageInfo.FileName, ".xml") })
            {
                if (File.Exists(Path.Combine(CoverPagesPath, fileName)))
                {
                    File.SetAttributes(Path.Combine(CoverPagesPath, fileName), FileAttributes.Normal);
                    File.Delete(Path.Combine(CoverPagesPath, fileName));
                }
            }
        }

        /// <summary>
        /// Turns the placeholders &lt;&lt;Name&gt;&gt; of the document into application fields «Name».
        /// </summary>
        public static void ConvertPlaceholdersToApplicationFields(ServerTextControl serverTextControl)
        {
            serverTextControl.Text = Regex.Replace(serverTextControl.Text, @"<<\s*(\w+)\s*>>", "«$1»");
        }

        /// <summary>
        /// Fills the application fields of the document; a field without a value given here stays as it is.
        /// </summary>
        public static void MergeApplicationFields(ServerTextControl serverTextControl,
                                                  string recipientCompany, string recipientFax, string recipientSalutation, string recipientFirstname, string recipientSurname,
                                                  string senderCompany, string senderCustom1, string senderCustom2, string senderCustom3, string senderCustom4,
                                                  string senderDepartment, string senderEMail, string senderFax, string senderFirstname, string senderSurname, string senderPhone,
                                                  string body, string note, string subject, int numberOfPages)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "RecipientCompany", recipientCompany }, { "RecipientFax", recipientFax }, { "RecipientSalutation", recipientSalutation },
                { "RecipientFirstname", recipientFirstname }, { "RecipientSurname", recipientSurname },
                { "SenderCompany", senderCompany }, { "SenderCustom1", senderCustom1 }, { "SenderCustom2", senderCustom2 },
                { "SenderCustom3", senderCustom3 }, { "SenderCustom4", senderCustom4 }, { "SenderDepartment", senderDepartment },
                { "SenderEMail", senderEMail }, { "SenderFax", senderFax }, { "SenderFirstname", senderFirstname },
                { "SenderSurname", senderSurname }, { "SenderPhone", senderPhone },
                { "Body", body }, { "Note", note }, { "Subject", subject }, { "Pages", numberOfPages.ToString() }
            };
            serverTextControl.Text = Regex.Replace(serverTextControl.Text, "«(\\w+)»", m => fields.TryGetValue(m.Groups[1].Value, out string value) ? value ?? string.Empty : m.Value);
        }

        #endregion
    }
}
