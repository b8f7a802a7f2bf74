/*
 * Writes INI-style control files with a .grp extension that describe fax or SMS recipients and,
 * for a received fax, the attachment to show. Each file lives in the CALBEREL\Temp folder under
 * the local application data folder and is named after the message type and a millisecond
 * timestamp. Recipients become numbered sections of "number=value" lines; the numbers come from
 * the FileFieldNumbers constants, and contact data is mapped to them by field name. Text goes into
 * the file through several separate UTF-8 appends, so a failure part-way leaves the sections
 * already written while the result reports failure. Both public methods return an
 * ATOperationResult with the file path on success and a message on failure instead of throwing.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir.Contacts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CALBEREL.XPhone.Classes
{
    public static class UMFaxSmsControlFile
    {
        /// <summary>
        /// Selects the key of each recipient's number line (300 for Fax, 323 for Sms), and its name
        /// becomes the prefix of the file name.
        /// </summary>
        public enum UmType
        {
            Fax,
            Sms,
        }

        /// <summary>
        /// Numeric keys written before "=" in the control file; changing a value changes the key
        /// under which that data appears in every file written afterwards.
        /// </summary>
        private static class FileFieldNumbers
        {
            /// <summary>
            /// Keys 1 to 50 for contact data; GetAttributeNumber maps contact field names onto a
            /// subset of them.
            /// </summary>
            public static class Contact
            {
                public const int XPDB_Name = 1;
                public const int XPDB_Vorname = 2;
                public const int XPDB_Anrede = 3;
                public const int XPDB_Titel = 4;
                public const int XPDB_Geburtstag = 5;
                public const int XPDB_Firma = 6;
                public const int XPDB_Abteilung = 7;
                public const int XPDB_Kundennummer = 8;
                public const int XPDB_Position = 9;
                public const int XPDB_Straße = 10;
                public const int XPDB_Plz = 11;
                public const int XPDB_Ort = 12;
                public const int XPDB_Bundesland = 13;
                public const int XPDB_Land = 14;
                public const int XPDB_Straße_Privat = 15;
                public const int XPDB_Plz_Privat = 16;
                public const int XPDB_Ort_Privat = 17;
                public const int XPDB_Bundesland_Privat = 18;
                public const int XPDB_Land_Privat = 19;
                public const int XPDB_Rufnummer_Dienst = 20;
                public const int XPDB_Rufnummer_Privat = 21;
                public const int XPDB_Rufnummer_Mobil = 22;
                public const int XPDB_Rufnummer_Weitere_1 = 23;
                public const int XPDB_Rufnummer_Weitere_2 = 24;
                public const int XPDB_Fax = 25;
                public const int XPDB_Fax_Privat = 26;
                public const int XPDB_EMail = 27;
                public const int XPDB_EMail_Privat = 28;
                public const int XPDB_EMail_Weitere = 29;
                public const int XPDB_Web_Seite = 30;
                public const int XPDB_ID = 31;
                public const int XPDB_Konto = 32;
                public const int XPDB_Privatkennz = 33;
                public const int XPDB_Benutzerdef_1 = 34;
                public const int XPDB_Benutzerdef_2 = 35;
                public const int XPDB_Benutzerdef_3 = 36;
                public const int XPDB_Benutzerdef_4 = 37;
                public const int XPDB_Letzter_Anruf = 38;
                public const int XPDB_Geplanter_Anruf = 39;
                public const int XPDB_Anrufintervall = 40;
                public const int XPDB_Notiz = 41;
                public const int XPDB_ID1 = 42;
                public const int XPDB_ID2 = 43;
                public const int XPDB_ID3 = 44;
                public const int XPDB_ID4 = 45;
                public const int XPDB_ID5 = 46;
                public const int XPDB_Kategorie = 47;
                public const int XPDB_Firma_2 = 48;
                public const int XPDB_Res1 = 49;
                public const int XPDB_Res2 = 50;
            }

            public static class CoverPage
            {
                public const int XPCP_Betreff = 400;
                public const int XPCP_Nachricht = 401;
                public const int XPCP_Seiten = 402;
                public const int XPCP_Datum = 403;
            }

            /// <summary>
            /// XPSEL_Fax and XPSEL_SMS are the keys of the number line that ends every recipient
            /// section.
            /// </summary>
            public static class OtherFields
            {
                public const int XPSEL_Fax = 300;
                public const int XPSEL_Adreßart = 301;
                public const int XPAUTO_Name = 302;
                public const int XPAUTO_Grußformel = 303;
                public const int XPAUTO_NameAnschrift1 = 304;
                public const int XPAUTO_NameAnschrift2 = 305;
                public const int XPAUTO_NameAnschrift3 = 306;
                public const int XPAUTO_NameAnschrift4 = 307;
                public const int XPAUTO_NameAnschrift5 = 308;
                public const int XPAUTO_NameAnschrift6 = 309;
                public const int XPAUTO_NameAnschrift7 = 310;
                public const int XPAUTO_NameAnschrift8 = 311;
                public const int XPSEL_SMS = 323;
                public const int XP_BookID = 325;
                public const int XPSEL_Manual = 605;
            }

            public static class Sender
            {
                public const int XPABS_FirstName = 500;
                public const int XPABS_Name = 501;
                public const int XPABS_Firma = 502;
                public const int XPABS_Abteilung = 503;
                public const int XPABS_Titel = 504;
                public const int XPABS_Fax = 505;
                public const int XPABS_Tel = 506;
                public const int XPABS_Position = 507;
                public const int XPABS_Email = 508;
            }

            /// <summary>
            /// GetAttributeNumber maps both "distinguishedName" and "recordInfo" to RecordInfo
            /// (262).
            /// </summary>
            public static class VDir
            {
                public const int RecordInfo = 262;
                public const int EditInfo = 263;
                public const int DocRef = 273;
                public const int Adapter = 274;
                public const int Vdir = 275;
                public const int DistinguishedName = 262;
            }
        }

        /// <summary>
        /// GetAttributeNumber returns this for field names without a key. CreateRecipientDetails
        /// skips such fields, so unknown contact fields are left out of the file rather than
        /// written under an invalid key.
        /// </summary>
        private const int MatchingNumberNotFound = -1;

        /// <summary>
        /// Writes one recipient section for the fax's number and contact, followed by an [XpFax]
        /// section describing the attachment, into a new file, and returns the file path on
        /// success. Invalid input is rejected before any folder or file is created.
        /// </summary>
        public static ATOperationResult<string> CreateFileToShowReceivedFax(ReceivedFaxData a_receivedFaxData)
        {
            try
            {
                if (IsInvalid(a_receivedFaxData))
                {
                    return ATOperationResult<string>.CreateFailed($"{nameof(ReceivedFaxData)} are missing or attachment is not specified or not found");
                }

                // The folder must exist before File.AppendAllText creates the file. The recipient
                // section comes before the attachment section because each write appends to the
                // end.
                string path = GetPath();
                CreateDirectory(path);
                string fileName = CreateFileName(path, UmType.Fax);
                AddRecipientsToFile(UmType.Fax, new List<ReceivedFaxData> { a_receivedFaxData }, fileName);
                AddFaxAttachmentToFile(a_receivedFaxData, fileName);

                return ATOperationResult<string>.CreateSucceeded(fileName);
            }
            catch (Exception ex)
            {
                return ATOperationResult<string>.CreateFailed($"Exception creating FaxFile: {ex}");
            }
        }

        /// <summary>
        /// Invalid when there is no data at all or IsInvalidAttachment reports a problem with the
        /// attachment.
        /// </summary>
        private static bool IsInvalid(ReceivedFaxData a_receivedFaxData)
        {
            return a_receivedFaxData == null || a_receivedFaxData.IsInvalidAttachment();
        }

        /// <summary>
        /// UMFileStore builds the same folder path for downloaded fax files.
        /// </summary>
        private static string GetPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CALBEREL", "Temp");
        }

        /// <summary>
        /// Directory.CreateDirectory also succeeds for an existing folder; the Exists check only
        /// skips that call.
        /// </summary>
        private static void CreateDirectory(string a_path)
        {
            if(Directory.Exists(a_path))
            {
                return;
            }

            Directory.CreateDirectory(a_path);
        }

        /// <summary>
        /// The timestamp uses local time down to the millisecond, giving e.g.
        /// "Sms_&lt;yyyy&gt;_&lt;MM&gt;_&lt;dd&gt;_&lt;HH&gt;_&lt;mm&gt;_&lt;ss&gt;_&lt;fff&gt;.grp"
        /// inside a_path.
        /// </summary>
        internal static string CreateFileName(string a_path, UmType a_fileType)
        {            
            string timeStamp = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff");
            string fileName = $"{a_fileType}_{timeStamp}.grp";

            return Path.Combine(a_path, fileName);
        }

        /// <summary>
        /// Writes the recipients in list order and numbers their sections by position: three
        /// entries give the headers [Recipient], [Recipient-1] and [Recipient-2]. Each recipient is
        /// appended to the file as its own write.
        /// </summary>
        private static void AddRecipientsToFile<T>(UmType a_umType, List<T> a_umMessageDatas, string a_fileName) where T : UmMessageData
        {
            int recipientCounter = 0;
            a_umMessageDatas.ForEach(umMessageData =>
            {
                string recipient = AddRecipientToFile(a_umType, umMessageData, recipientCounter);

                AppendAllTextToFile(a_fileName, recipient);

                recipientCounter++;
            });
        }

        /// <summary>
        /// File.AppendAllText creates the file on first use and appends on later calls, opening and
        /// closing it each time.
        /// </summary>
        private static void AppendAllTextToFile(string a_fileName, string a_text)
        {
            File.AppendAllText(a_fileName, a_text, Encoding.UTF8);
        }

        /// <summary>
        /// Returns the text of one section: the header line, then the mapped contact fields when a
        /// recipient contact exists, then the number line. The caller appends this text to the
        /// file.
        /// </summary>
        private static string AddRecipientToFile(UmType a_umType, UmMessageData a_umMessageData, int a_recipientCounter)
        {
            StringBuilder recipient = new StringBuilder();
            recipient.AppendLine(CreateRecipientHeader(a_recipientCounter));

            if (a_umMessageData.RecipientExists())
            {
                recipient.AppendLine(CreateRecipientDetails(a_umMessageData.Recipient));
            }

            recipient.AppendLine(CreateRecipientNumber(a_umType, a_umMessageData.Number));

            return recipient.ToString();
        }

        /// <summary>
        /// Counter 0 gives the bare header; any counter n above 0 gives "[Recipient-n]", e.g.
        /// "[Recipient-2]" for n = 2.
        /// </summary>
        private static string CreateRecipientHeader(int a_recipientCounter)
        {
            if (a_recipientCounter == 0)
            {
                return "[Recipient]";
            }

            return $"[Recipient-{a_recipientCounter}]";
        }

        /// <summary>
        /// Walks VDCFields in its enumeration order and writes one "key=value" line for each
        /// contact field that has a non-null value, is not a photo field, has a key and is not
        /// empty. For example, a field named "sn" with value X becomes "1=X", and "mail" becomes a
        /// line starting "27=". Each line ends in a line break, so the caller's AppendLine adds a
        /// blank line after the block.
        /// </summary>
        private static string CreateRecipientDetails(VDCContact a_contact)
        {
            StringBuilder details = new StringBuilder();

            var enumerator = VDCFields.GetEnumerator();
            while (enumerator.MoveNext())
            {
                VDCField field = a_contact.GetData(enumerator.Current.Name);
                if (IgnoreField(field))
                {
                    continue;
                }

                int attributeNumber = GetAttributeNumber(field.Name);
                if (attributeNumber == MatchingNumberNotFound || field.IsEmpty)
                {
                    continue;
                }

                string attribute = $"{attributeNumber}={field.GenericValue}";
                details.AppendLine(attribute);
            }

            return details.ToString();
        }

        /// <summary>
        /// Null fields and null values are dropped before the key lookup, and the two photo fields
        /// are dropped by name whatever they hold.
        /// </summary>
        private static bool IgnoreField(VDCField a_field)
        {
            if(a_field == null)
            {
                return true;
            }

            if (a_field.GenericValue == null)
            {
                return true;
            }

            return
                a_field.Name == "jpegPhoto" ||
                a_field.Name == "hasPhoto";
        }

        /// <summary>
        /// Maps contact field names to file keys by exact, case-sensitive comparison; names not
        /// listed return MatchingNumberNotFound. Several names can share a key: "homePhone" and
        /// "telephoneNumber2" both give 21, so a contact with both writes two "21=" lines.
        /// </summary>
        private static int GetAttributeNumber(string a_vdcFieldName)
        {
            switch(a_vdcFieldName)
            {
                case "contactUrl": return FileFieldNumbers.Contact.XPDB_Web_Seite;
                case "adapter": return FileFieldNumbers.VDir.Adapter;
                case "birthdate": return FileFieldNumbers.Contact.XPDB_Geburtstag;
                case "co": return FileFieldNumbers.Contact.XPDB_Land;
                case "company": return FileFieldNumbers.Contact.XPDB_Firma;
                case "custom1": return FileFieldNumbers.Contact.XPDB_Benutzerdef_1;
                case "custom2": return FileFieldNumbers.Contact.XPDB_Benutzerdef_2;
                case "custom3": return FileFieldNumbers.Contact.XPDB_Benutzerdef_3;
                case "custom4": return FileFieldNumbers.Contact.XPDB_Benutzerdef_4;
                case "department": return FileFieldNumbers.Contact.XPDB_Abteilung;
                case "distinguishedName": return FileFieldNumbers.VDir.RecordInfo;
                case "docref": return FileFieldNumbers.VDir.DocRef;
                case "editInfo": return FileFieldNumbers.VDir.EditInfo;
                case "entryID": return FileFieldNumbers.Contact.XPDB_ID;
                case "facsimileTelephoneNumber": return FileFieldNumbers.Contact.XPDB_Fax;
                case "facsimileTelephoneNumber2": return FileFieldNumbers.Contact.XPDB_Fax_Privat;
                case "givenName": return FileFieldNumbers.Contact.XPDB_Vorname;
                case "homePhone": return FileFieldNumbers.Contact.XPDB_Rufnummer_Privat;
                case "l": return FileFieldNumbers.Contact.XPDB_Ort;
                case "mail": return FileFieldNumbers.Contact.XPDB_EMail;
                case "mail2": return FileFieldNumbers.Contact.XPDB_EMail_Privat;
                case "mail3": return FileFieldNumbers.Contact.XPDB_EMail_Weitere;
                case "mobile": return FileFieldNumbers.Contact.XPDB_Rufnummer_Mobil;
                case "notice": return FileFieldNumbers.Contact.XPDB_Notiz;
                case "personalTitle": return FileFieldNumbers.Contact.XPDB_Titel;
                case "postalCode": return FileFieldNumbers.Contact.XPDB_Plz;
                case "privateAddressCity": return FileFieldNumbers.Contact.XPDB_Ort_Privat;
                case "privateAddressCountry": return FileFieldNumbers.Contact.XPDB_Land_Privat;
                case "privateAddressPostalCode": return FileFieldNumbers.Contact.XPDB_Plz_Privat;
                case "privateAddressState": return FileFieldNumbers.Contact.XPDB_Bundesland_Privat;
                case "privateAddressStreet": return FileFieldNumbers.Contact.XPDB_Straße_Privat;
                case "recordInfo": return FileFieldNumbers.VDir.RecordInfo;
                case "salutation": return FileFieldNumbers.Contact.XPDB_Anrede;
                case "sn": return FileFieldNumbers.Contact.XPDB_Name;
                case "st": return FileFieldNumbers.Contact.XPDB_Bundesland;
                case "streetAddress": return FileFieldNumbers.Contact.XPDB_Straße;
                case "telephoneNumber": return FileFieldNumbers.Contact.XPDB_Rufnummer_Dienst;
                case "telephoneNumber2": return FileFieldNumbers.Contact.XPDB_Rufnummer_Privat;
                case "telephoneNumber3": return FileFieldNumbers.Contact.XPDB_Rufnummer_Weitere_1;
                case "vdir": return FileFieldNumbers.VDir.Vdir;

                default: return MatchingNumberNotFound;
            }
        }

        /// <summary>
        /// A fax number gives "300=&lt;number&gt;" and an SMS number gives "323=&lt;number&gt;";
        /// the number is written as passed in.
        /// </summary>
        private static string CreateRecipientNumber(UmType a_umType, string a_faxOrSmsNumber)
        {
            int fieldNumber = (a_umType == UmType.Fax) ? FileFieldNumbers.OtherFields.XPSEL_Fax : FileFieldNumbers.OtherFields.XPSEL_SMS;
            string number = $"{fieldNumber}={a_faxOrSmsNumber}";

            return number;
        }


        /// <summary>
        /// The attachment section is appended after all recipient sections already in the file.
        /// </summary>
        private static void AddFaxAttachmentToFile(ReceivedFaxData a_receivedFaxData, string a_fileName)
        {
            StringBuilder attachment = new StringBuilder();
            attachment.AppendLine(CreateAttachmentHeader());
            attachment.AppendLine(CreateAttachmentDetails(a_receivedFaxData));            

            AppendAllTextToFile(a_fileName, attachment.ToString());
        }

        private static string CreateAttachmentHeader()
        {
            return "[XpFax]";
        }

        /// <summary>
        /// Writes one "Name=value" line per fax property in a fixed order. AppendFormat uses the
        /// current culture, so ReceivedDateTime appears in the local date format. The last line has
        /// no break of its own; the AppendLine in AddFaxAttachmentToFile supplies it.
        /// </summary>
        private static string CreateAttachmentDetails(ReceivedFaxData a_receivedFaxData)
        {
            StringBuilder details = new StringBuilder();
            details.AppendFormat("AttachmentName={0}", a_receivedFaxData.AttachmentName);
            details.AppendLine();
            details.AppendFormat("FwSubject={0}", a_receivedFaxData.Subject);
            details.AppendLine();
            details.AppendFormat("FwBody={0}", a_receivedFaxData.Body);
            details.AppendLine();
            details.AppendFormat("FwReceivedDateTime={0}", a_receivedFaxData.ReceivedDateTime);
            details.AppendLine();
            details.AppendFormat("FwNumberOfPages={0}", a_receivedFaxData.NumberOfPages);
            details.AppendLine();
            details.AppendFormat("FwSenderId={0}", a_receivedFaxData.SenderId);
            details.AppendLine();
            details.AppendFormat("FwNumber={0}", a_receivedFaxData.Number);

            return details.ToString();
        }

        /// <summary>
        /// Writes only recipient sections, one per entry, for the given message type. The whole
        /// list is validated first, so no file is created when any entry lacks a number.
        /// </summary>
        public static ATOperationResult<string> CreateFileToSend(UmType a_umType, List<UmMessageData> a_recipients)
        {
            try
            {
                if (AreInvalid(a_recipients))
                {
                    return ATOperationResult<string>.CreateFailed($"Recipients are missing or contains no data");
                }

                string path = GetPath();
                CreateDirectory(path);
                string fileName = CreateFileName(path, a_umType);
                AddRecipientsToFile(a_umType, a_recipients, fileName);                

                return ATOperationResult<string>.CreateSucceeded(fileName);
            }
            catch (Exception ex)
            {
                return ATOperationResult<string>.CreateFailed($"Exception creating FaxFile: {ex}");
            }
        }

        /// <summary>
        /// A null or empty list, or any entry whose IsNumberMissing is true, makes the whole list
        /// invalid; entries are never skipped one by one.
        /// </summary>
        private static bool AreInvalid(List<UmMessageData> a_recipients)
        {
            if(a_recipients == null || a_recipients.Count == 0)
            {
                return true;
            }

            if (a_recipients.Any(recipient =>
               recipient.IsNumberMissing()
            ))
            {
                return true;
            }

            return false;
        }
    }
}
