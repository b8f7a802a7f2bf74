using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace CALBEREL.Atlas.VDir.Contacts
{
    /// <summary>
    /// Extension helpers for VDCContact: switching optional extensions, building a display name,
    /// exporting a vCard file and turning distinguished names into ATUri values.
    /// </summary>
    public static class VDCContactExtensionMethods
    {
        /// <summary>
        /// Change all optional vdc extension(s) when(!) Enabled of given contact
        /// </summary>
        /// <param name="a_enable">true = enable optional extension; false = disable optional extension; null = refresh optional extension with the current state of enable</param>
        /// <returns>true when vdc must be processed; otherwise false</returns>
        public static bool ChangeOptionalExtensions(this VDCContact a_this, bool? a_enable)
        {
            // Returns false without touching anything when the contact has no extensions. True
            // only means extensions exist, even if every optional extension failed.
            if (!a_this.HasExtensions)
                return false;

            // Each optional extension is switched on its own. An exception from one is swallowed
            // so the remaining ones still get the call.
            foreach (var optionalExtension in a_this.Extensions.FindAll<IVDCContactOptionalExtension>())
            {
                try
                {
                    optionalExtension.ChangeOptionalExtension(a_this, a_enable);
                    continue;
                }
                catch { }
            }
            return true;
        }

        public static bool HasOptionalExtensions(this VDCContact a_this)
        {
            // A null contact counts as having no optional extensions, so callers need no null
            // check.
            if (a_this == null || !a_this.HasExtensions)
                return false;

            return a_this.Extensions.Find<IVDCContactOptionalExtension>() != null;
        }

        public static int CountOptionalExtensions(this VDCContact a_this)
        {
            if (a_this == null || !a_this.HasExtensions)
                return 0;

            return a_this.Extensions.FindAll<IVDCContactOptionalExtension>().Count;
        }

        /// <summary>
        /// Fallback order is DisplayName, then "FirstName Name", then Name, then FirstName, then
        /// Company. Whitespace-only values count as missing. Example: no DisplayName, FirstName
        /// "Ada", Name "Lovelace" gives "Ada Lovelace".
        /// </summary>
        public static string GetDisplayName(this VDCContact a_this)
        {
            if (a_this == null)
                return string.Empty;

            string displayName = a_this.DisplayName.GetValueOrDefault();
            if (!string.IsNullOrWhiteSpace(displayName))
                return displayName;

            string firstName = a_this.FirstName.GetValueOrDefault();
            string name = a_this.Name.GetValueOrDefault();

            if (!string.IsNullOrWhiteSpace(firstName) && !string.IsNullOrWhiteSpace(name))
                return firstName + " " + name;

            if (!string.IsNullOrWhiteSpace(name))
                return name;
            if (!string.IsNullOrWhiteSpace(firstName))
                return firstName;

            string company = a_this.Company.GetValueOrDefault();
            // A whitespace-only company yields an empty string rather than the whitespace.
            if (string.IsNullOrWhiteSpace(company))
                return string.Empty;

            return company;
        }

        /// <summary>
        /// Generate Vcf file with data of given vdc
        /// </summary>
        /// <param name="a_this">mandatory</param>
        /// <param name="a_path">path for vcf file; optional</param>
        /// <returns>path of Vcf file; filename is <see cref="GetFileName"/></returns>
        /// <exception cref="ArgumentException">Thrown contact does not content the required fields for filename</exception>
        /// <remarks>for more information see https://www.ietf.org/rfc/rfc2426.txt</remarks>
        public static string ToVcf(this VDCContact a_this, string a_path = null)
        {
            // These characters are stripped from the file name, including space, comma and hyphen.
            // Example: "Ada Lovelace-Byron" becomes "AdaLovelaceByron".
            const string ForbiddenCharacters = @"<>:""/\|?*#%{}&$!@-, ";

            var vcfFilename = GetFileName(a_this);
            foreach (var letter in ForbiddenCharacters)
            {
                vcfFilename = vcfFilename.Replace(letter.ToString(), "");
            }

            // Checked after stripping, so a name made only of stripped characters, such as "- -",
            // also throws.
            if (string.IsNullOrEmpty(vcfFilename))
            {
                throw new ArgumentException($"Contact does not contains DisplayName or Name or Company or CnoCompany, that is required to build the vcf filename.");
            }

            vcfFilename += ".vcf";
            // A null path writes into the user's temp folder. The name is not made unique, so two
            // contacts that reduce to the same name write to the same file.
            var vcfFilepath = Path.Combine(a_path ?? Path.GetTempPath(), vcfFilename);
            var sb = new StringBuilder();
            sb.AppendLine("BEGIN:VCARD");
            sb.AppendLine("VERSION:2.1");
            sb.AppendLine("KIND:individual");
            sb.AppendLine("ORG" + GetValueDecorated(a_this.Company));
            sb.AppendLine("TITLE"+ GetValueDecorated(a_this.GetData("personalTitle")));
            // Components are Name;FirstName;;Title. Only the first carries charset and colon.
            // Example: "N;CHARSET=utf-8:Lovelace;Ada;;Dr".
            sb.AppendLine("N;CHARSET=utf-8:" + GetValueWithoutDecoration(a_this.Name)
                              + ";" + GetValueDecorated(a_this.FirstName, false, false)
                              + ";;" + GetValueDecorated(a_this.Title, false, false));

            // FN puts the first name before the family name, e.g. "FN;CHARSET=utf-8:Ada Lovelace".
            sb.AppendLine("FN;CHARSET=utf-8:" + GetValueWithoutDecoration(a_this.FirstName)
                               + " " + GetValueWithoutDecoration(a_this.Name));
            
            // The raw call number is written as is. A missing field leaves nothing after the
            // colon.
            sb.AppendLine("TEL;WORK;VOICE:" + GetPhoneNumber(a_this.CnoCompany));
            sb.AppendLine("TEL;HOME;VOICE:" + GetPhoneNumber(a_this.CnoPrivate));
            sb.AppendLine("TEL;CELL;VOICE:" + GetPhoneNumber(a_this.CnoMobile));
            sb.AppendLine("TEL;WORK;FAX:" + GetPhoneNumber(a_this.CnoFax));
            sb.AppendLine("TEL;HOME;FAX:" + GetPhoneNumber(a_this.CnoFax2));
            sb.AppendLine("NOTE" + GetValueDecorated(a_this.Note));
            // GetAddress already ends with its own line break, hence Append and not AppendLine.
            sb.Append(GetAddress(a_this));
            sb.AppendLine("URL;WORK" + GetValueDecorated(a_this.Web));
            sb.AppendLine("EMAIL;PREF;INTERNET" + GetValueDecorated(a_this.EMail1));
            sb.AppendLine("EMAIL;INTERNET" + GetValueDecorated(a_this.EMail2));
            sb.AppendLine("EMAIL;INTERNET" + GetValueDecorated(a_this.EMail3));

            // The picture bytes go out as one base64 line. The following empty line closes the
            // base64 block.
            if (a_this.Picture != null)
            {
                sb.AppendLine("PHOTO;ENCODING=BASE64;TYPE=JPEG:");
                sb.AppendLine(Convert.ToBase64String(a_this.Picture.Value));
                sb.AppendLine(string.Empty);
            }
            sb.AppendLine("END:VCARD");

            // StreamWriter overwrites an existing file and writes UTF-8 by default, matching the
            // charset declared in the lines.
            using (var streamWriter = new StreamWriter(vcfFilepath))
            {
                streamWriter.Write(sb.ToString());
            }

            return vcfFilepath;
        }

        /// <summary>
        /// Get filename which should be used when the result of <see cref="ToVcf"/> is used.
        /// Filename according to DisplayName, Name, Company or CnoCompany.
        /// </summary>
        /// <returns>filename for this contact without any extension</returns>
        private static string GetFileName(VDCContact a_contact)
        {
            // Priority is DisplayName, Name, Company, then the company call number. Only null or
            // empty is skipped here, so a whitespace-only DisplayName still wins. It then strips
            // to nothing in ToVcf, which throws.
            if (a_contact.DisplayName != null && !string.IsNullOrEmpty(a_contact.DisplayName.Value))
                return GetValueWithoutDecoration(a_contact.DisplayName);

            if (a_contact.Name != null && !string.IsNullOrEmpty(a_contact.Name.Value))
                return GetValueWithoutDecoration(a_contact.Name);

            if (a_contact.Company != null && !string.IsNullOrEmpty(a_contact.Company.Value))
                return GetValueWithoutDecoration(a_contact.Company);

            if (a_contact.CnoCompany != null && !string.IsNullOrEmpty(a_contact.CnoCompany.Value.Number))
                return GetPhoneNumber(a_contact.CnoCompany);

            return string.Empty;
        }

        /// <summary>
        /// Get value of a field directly.
        /// </summary>
        /// <returns>value of field; otherwise empty string</returns>
        private static string GetValueWithoutDecoration(VDCField a_field)
        {
            // A null field gives an empty string, but a field holding null returns null.
            // StringBuilder.Append treats both the same.
            if (a_field != null)
                return a_field.Value;

            return string.Empty;
        }

        /// <summary>
        /// Get a valid telephone number in the format number:extension
        /// </summary>
        /// <returns>valid phonenumber; otherwise empty string</returns>
        private static string GetPhoneNumber(VDCFieldCallNumber a_callNumber)
        {
            // A null field gives an empty string, so the TEL line still ends with its colon.
            if (a_callNumber == null)
                return "";

            return a_callNumber.RawValue;
        }

        /// <summary>
        /// Get a valid full address
        /// </summary>
        /// <returns>address; otherwise empty string</returns>
        private static string GetAddress(VDCContact a_contact)
        {
            // ADR components are: empty PO box, empty extended address, street, city, empty
            // region, postal code, country. Example: "ADR;WORK;PREF;CHARSET=utf-8:;;Street
            // 1;Town;;1000;XX".
            var sb = new StringBuilder("ADR;WORK;PREF;CHARSET=utf-8:;;");
            sb.Append(GetValueWithoutDecoration(a_contact.Street));
            sb.Append(";");
            sb.Append(GetValueWithoutDecoration(a_contact.City));
            sb.Append(";;");
            sb.Append(GetValueWithoutDecoration(a_contact.PostalCode));
            sb.Append(";");
            sb.Append(GetValueWithoutDecoration(a_contact.Country));
            sb.AppendLine();

            return sb.ToString();
        }

        /// <summary>
        /// Get field value decorated with charset information
        /// </summary>
        /// <returns>decorated value of field; otherwise empty string</returns>
        private static string GetValueDecorated(VDCField a_field, bool a_addCharset = true, bool a_addColon = true)
        {
            // Three forms exist for value "Ada": ";CHARSET=utf-8:Ada" (default), ":Ada", or "Ada"
            // for later components. Charset takes precedence over a_addColon. A null field yields
            // an empty string in every form.
            if (a_field == null)
                return "";

            if (a_addCharset)
                return ";CHARSET=utf-8:" + a_field.Value;

            if (a_addColon)
                return ":" + a_field.Value;

            return a_field.Value;
        }

        #region Uri helper

        /// <summary>
        /// Get a uri from contacts distinguished name.
        /// </summary>
        /// <param name="a_contact">Vdc Contact instance</param>
        /// <returns>distinguished name as uri; othrewise an empty uri instance</returns>
        /// <remarks>
        /// Uri scheme /DirSrv/{adapter prefix}/{organization dn/branch dn/contact dn}
        /// </remarks>
        public static ATUri DistinguishedNameUri(this VDCContact a_contact)
        {
            // A null contact or a blank distinguished name yields ATUri.Empty instead of throwing.
            if (a_contact == null)
                return ATUri.Empty;

            string distinguishedName = a_contact.DistinguishedName.GetValueOrDefault();
            if (string.IsNullOrWhiteSpace(distinguishedName))
                return ATUri.Empty;

            return new ATUri(distinguishedName, ATUri.UriKind.VDir);
        }

        /// <summary>
        /// Get a uri from contacts original distinguished name.
        /// </summary>
        /// <param name="a_contact">Vdc Contact instance</param>
        /// <returns>distinguished name as uri; othrewise an empty uri instance</returns>
        /// <remarks>
        /// Uri scheme /DirSrv/{adapter prefix}/{organization dn/branch dn/contact dn}
        /// </remarks>
        public static ATUri OriginalDistinguishedNameUri(this VDCContact a_contact)
        {
            if (a_contact == null)
                return ATUri.Empty;

            string orginalDistinguishedName = a_contact.OriginalDistinguishedName;
            if (string.IsNullOrWhiteSpace(orginalDistinguishedName))
                return ATUri.Empty;

            return new ATUri(orginalDistinguishedName, ATUri.UriKind.VDir);
        }

        /// <summary>
        /// Get a uri from adapters distinguished name.
        /// </summary>
        /// <param name="a_adapter">Vdc Adapter instance</param>
        /// <returns>distinguished name as uri; othrewise an empty uri instance</returns>
        /// <remarks>
        /// Uri scheme /DirSrv/{adapter prefix}/{organization dn/branch dn/contact dn}
        /// </remarks>
        public static ATUri AdapterDNUri(this IVDCAdapter a_adapter)
        {
            // Only the adapter is checked. AdapterDN is passed to ATUri as is.
            if (a_adapter == null)
                return ATUri.Empty;

            return new ATUri(a_adapter.AdapterDN, ATUri.UriKind.VDir);
        }
        #endregion
    }
}
