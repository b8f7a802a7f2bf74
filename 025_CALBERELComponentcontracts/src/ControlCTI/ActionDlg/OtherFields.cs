/*
 * Holds fifteen string fields that sit in ActionDlgSearchResult beside contact, sender and cover
 * page. The constructor starts each at an empty string, and Clonable.Clone copies them by
 * reflection into a new instance built through that constructor.
 */
namespace CALBEREL.Component.contracts.ControlCTI.ActionDlg
{
    [System.Serializable]
    public class OtherFields : Clonable
    {
          public OtherFields()
          {
            // The prefixes XPSEL_, XPAUTO_ and XP_ group the fields; the groups share no behaviour
            // beyond their empty-string start.
            this.XPSEL_Fax = string.Empty;
            this.XPSEL_Adreßart = string.Empty;
            
            this.XPAUTO_Name = string.Empty;
            this.XPAUTO_Grußformel = string.Empty;
            this.XPAUTO_NameAnschrift1 = string.Empty;
            this.XPAUTO_NameAnschrift2 = string.Empty;
            this.XPAUTO_NameAnschrift3 = string.Empty;
            this.XPAUTO_NameAnschrift4 = string.Empty;
            this.XPAUTO_NameAnschrift5 = string.Empty;
            this.XPAUTO_NameAnschrift6 = string.Empty;
            this.XPAUTO_NameAnschrift7 = string.Empty;
            this.XPAUTO_NameAnschrift8 = string.Empty;
 
            this.XPSEL_SMS = string.Empty;
            this.XP_BookID = string.Empty;
            this.XPSEL_Manual = string.Empty;
      }

      public string XPSEL_Fax { get; set; }


      /// <summary>
      /// Names with non-ASCII letters such as ß are valid C# identifiers, and the reflection in
      /// Clone treats them like any other name.
      /// </summary>
      public string XPSEL_Adreßart { get; set; }


      public string XPAUTO_Name { get; set; }


      public string XPAUTO_Grußformel { get; set; }


      /// <summary>
      /// XPAUTO_NameAnschrift1 to 8 are eight independent strings; nothing here orders, joins or
      /// limits them, and an unused slot stays an empty string.
      /// </summary>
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
    }
}
