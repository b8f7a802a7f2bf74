/*
 * Builds and reads a small vCard 2.1 text that carries a contact's company, mobile and fax numbers
 * and the CREATENEWDATA value in a custom X- property. CreateVcf writes one property per
 * CRLF-terminated line between the BEGIN and END markers. Parse splits the text back into lines
 * and marks it valid only when both markers are present. It then fills the four properties from
 * the TEL and X-CREATENEWDATA lines. Every property starts as an empty string, so a line that is
 * not found leaves an empty value rather than null.
 */
using System;
using System.Linq;
using System.Text;
using CALBEREL.DashboardLibrary;

namespace CALBEREL.Dashboard.Actions
{
    /// <summary>
    /// The vCard that the NewContact actions hand to their executors: the company, mobile and fax
    /// numbers and the adapter's CREATENEWDATA (where the new contact is to be created).
    /// </summary>
    public class VcfServices
    {
        private const string Begin = "BEGIN:VCARD";
        private const string End = "END:VCARD";
        private const string CreateNewDataProperty = "X-CREATENEWDATA";

        public string CnoCompany { get; private set; } = string.Empty;
        public string CnoMobile { get; private set; } = string.Empty;
        public string CnoFax { get; private set; } = string.Empty;
        public string CreateNewData { get; private set; } = string.Empty;

        /// <summary>
        /// Stays false unless Parse finds both markers; IsInvalid returns the inverse.
        /// </summary>
        private bool m_isValid;

        public static string CreateVcf(IDashboardContact a_contact)
        {
            var vcf = new StringBuilder();
            vcf.Append(Begin).Append("\r\n");
            vcf.Append("VERSION:2.1\r\n");
            // Each TEL line carries types that Parse maps back: CELL to mobile, FAX to fax, and
            // WORK without those two to company.
            vcf.Append("TEL;WORK;VOICE:").Append(a_contact.CNOCOMPANY).Append("\r\n");
            vcf.Append("TEL;CELL;VOICE:").Append(a_contact.CNOMOBILE).Append("\r\n");
            vcf.Append("TEL;WORK;FAX:").Append(a_contact.CNOFAX).Append("\r\n");
            vcf.Append(CreateNewDataProperty).Append(":").Append(a_contact.CREATENEWDATA).Append("\r\n");
            vcf.Append(End).Append("\r\n");
            return vcf.ToString();
        }

        /// <summary>
        /// Never throws; text that is no vCard gives an instance for which IsInvalid is true. TEL
        /// types may come as "TEL;CELL" or "TEL;TYPE=WORK,FAX".
        /// </summary>
        public static VcfServices Parse(string a_vcf)
        {
            var result = new VcfServices();
            if (string.IsNullOrEmpty(a_vcf))
                return result;

            // Both CRLF and bare LF endings are accepted, and empty lines are dropped.
            string[] lines = a_vcf.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            // The markers may stand on any line and in any letter case. The properties below are
            // still read when a marker is missing.
            result.m_isValid = lines.Any(l => l.Trim().Equals(Begin, StringComparison.OrdinalIgnoreCase))
                            && lines.Any(l => l.Trim().Equals(End, StringComparison.OrdinalIgnoreCase));

            foreach (string line in lines)
            {
                // Only the first colon separates name from value, so a value may hold colons:
                // "X-CREATENEWDATA:a:b" gives "a:b".
                int pos = line.IndexOf(':');
                if (pos < 0)
                    continue;

                // Upper-casing and splitting on ';', ',' and '=' turn both TEL forms into flat
                // lists; "tel;type=work,fax" becomes TEL, TYPE, WORK, FAX.
                string[] name = line.Substring(0, pos).ToUpperInvariant().Split(';', ',', '=');
                string value = line.Substring(pos + 1).Trim();
                // The order of the checks decides the target: "TEL;WORK;FAX" sets the fax, not the
                // company. A TEL line without CELL, FAX or WORK is skipped, and a later line of
                // the same kind overwrites an earlier one.
                if (name[0] == CreateNewDataProperty)
                    result.CreateNewData = value;
                else if (name[0] != "TEL")
                    continue;
                else if (name.Contains("CELL"))
                    result.CnoMobile = value;
                else if (name.Contains("FAX"))
                    result.CnoFax = value;
                else if (name.Contains("WORK"))
                    result.CnoCompany = value;
            }
            return result;
        }

        public bool IsInvalid()
        {
            return !m_isValid;
        }
    }
}
