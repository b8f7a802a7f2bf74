/*
 * Holds nine string fields for the sender part of an ActionDlgSearchResult; the constructor starts
 * each at an empty string, and Clonable.Clone copies them into a new Sender built through that
 * constructor.
 */
using System;

namespace CALBEREL.Component.contracts.ControlCTI.ActionDlg
{
    [Serializable]
    public class Sender : Clonable
    {
          public Sender()
          {
              this.XPABS_FirstName = string.Empty;
              this.XPABS_Name = string.Empty;
              this.XPABS_Firma = string.Empty;
              this.XPABS_Abteilung = string.Empty;
              this.XPABS_Titel = string.Empty;
              this.XPABS_Fax = string.Empty;
              this.XPABS_Tel = string.Empty;
              this.XPABS_Position = string.Empty;
              this.XPABS_Email = string.Empty;
          }

          /// <summary>
          /// The XPABS_ set is separate from Contact's XPDB_ set, and nothing here maps one onto
          /// the other.
          /// </summary>
          public string XPABS_FirstName { get; set; }
 
          public string XPABS_Name { get; set; }
  
          public string XPABS_Firma { get; set; }

          public string XPABS_Abteilung { get; set; }
        
          public string XPABS_Titel { get; set; }
 
          public string XPABS_Fax { get; set; }
    
          public string XPABS_Tel { get; set; }

          public string XPABS_Position { get; set; }

          public string XPABS_Email { get; set; }
    }
}
