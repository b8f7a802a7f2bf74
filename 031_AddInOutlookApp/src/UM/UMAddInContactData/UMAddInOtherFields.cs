/*
 * Carries the remaining fields of a contact: a group of strings plus three string lists. The
 * default constructor empties the strings and creates empty lists. The copy constructor copies the
 * strings and gives the copy new lists holding the same entries, so adding to or removing from one
 * instance's lists does not affect the other.
 */
using System.Collections.Generic;

namespace AddInOutlookApp.UM.UMAddInContactData
{
    internal class UMAddInOtherFields
    {
        public UMAddInOtherFields()
        {
            XPSEL_Adreßart = string.Empty;
            XPAUTO_Name = string.Empty;
            XPAUTO_Grußformel = string.Empty;
            XPAUTO_NameAnschrift1 = string.Empty;
            XPAUTO_NameAnschrift2 = string.Empty;
            XPAUTO_NameAnschrift3 = string.Empty;
            XPAUTO_NameAnschrift4 = string.Empty;
            XPAUTO_NameAnschrift5 = string.Empty;
            XPAUTO_NameAnschrift6 = string.Empty;
            XPAUTO_NameAnschrift7 = string.Empty;
            XPAUTO_NameAnschrift8 = string.Empty;
            XP_BookID = string.Empty;

            // The three lists start empty rather than null, so callers can add to them or
            // enumerate them right away.
            XPSEL_Manual = string.Empty;
            XPSEL_EMails = new List<string>();
            XPSEL_SMSNrs = new List<string>();
            XPSEL_FAXNrs = new List<string>();
        }

        /// <summary>
        /// a_source must not be null; this constructor is called from UMAddInContact's copy
        /// constructor for its OtherFields part.
        /// </summary>
        public UMAddInOtherFields(UMAddInOtherFields a_source)
        {
            XPSEL_Adreßart = a_source.XPSEL_Adreßart;
            XPAUTO_Name = a_source.XPAUTO_Name;
            XPAUTO_Grußformel = a_source.XPAUTO_Grußformel;
            XPAUTO_NameAnschrift1 = a_source.XPAUTO_NameAnschrift1;
            XPAUTO_NameAnschrift2 = a_source.XPAUTO_NameAnschrift2;
            XPAUTO_NameAnschrift3 = a_source.XPAUTO_NameAnschrift3;
            XPAUTO_NameAnschrift4 = a_source.XPAUTO_NameAnschrift4;
            XPAUTO_NameAnschrift5 = a_source.XPAUTO_NameAnschrift5;
            XPAUTO_NameAnschrift6 = a_source.XPAUTO_NameAnschrift6;
            XPAUTO_NameAnschrift7 = a_source.XPAUTO_NameAnschrift7;
            XPAUTO_NameAnschrift8 = a_source.XPAUTO_NameAnschrift8;
            XP_BookID = a_source.XP_BookID;

            XPSEL_Manual = a_source.XPSEL_Manual;
            // New lists are created instead of reusing the source's references, so the copy's
            // lists are independent; the string entries themselves are shared, which is harmless
            // since strings are immutable.
            XPSEL_EMails = new List<string>();
            XPSEL_SMSNrs = new List<string>();
            XPSEL_FAXNrs = new List<string>();
            // AddRange throws ArgumentNullException on a null argument, so the source's lists must
            // not have been set to null through their public setters. For example, a source with
            // EMails ["a","b"] gives a copy whose own list also holds ["a","b"].
            XPSEL_EMails.AddRange(a_source.XPSEL_EMails);
            XPSEL_SMSNrs.AddRange(a_source.XPSEL_SMSNrs);
            XPSEL_FAXNrs.AddRange(a_source.XPSEL_FAXNrs);
        }

        public string XPSEL_Adreßart { get; set; }
        public string XPAUTO_Name { get; set; }
        public string XPAUTO_Grußformel { get; set; }
        public string XPAUTO_NameAnschrift1 { get; set; }
        public string XPAUTO_NameAnschrift2 { get; set; }
        public string XPAUTO_NameAnschrift3 { get; set; }
        public string XPAUTO_NameAnschrift4 { get; set; }
        public string XPAUTO_NameAnschrift5 { get; set; }
        public string XPAUTO_NameAnschrift6 { get; set; }
        public string XPAUTO_NameAnschrift7 { get; set; }
        public string XPAUTO_NameAnschrift8 { get; set; }
        public string XPSEL_SMS { get; set; }

        public string XP_BookID { get; set; }


        public string XPSEL_Manual { get; set; }
        public List<string> XPSEL_EMails { get; set; }
        public List<string> XPSEL_SMSNrs { get; set; }
        public List<string> XPSEL_FAXNrs { get; set; }

    }
}
