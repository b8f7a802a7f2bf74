/*
 * Four string fields for the cover-page part of an ActionDlgSearchResult, each started as an empty
 * string and copied by Clonable.Clone through reflection.
 */
namespace CALBEREL.Component.contracts.ControlCTI.ActionDlg
{
    [System.Serializable]
    public class CoverPage : Clonable
    {
          public CoverPage()
          {
              this.XPCP_Betreff = string.Empty;
              this.XPCP_Nachricht = string.Empty;
              this.XPCP_Seiten = string.Empty;
              this.XPCP_Datum = string.Empty;
          }

          public string XPCP_Betreff { get; set; }

          public string XPCP_Nachricht { get; set; }

          public string XPCP_Seiten { get; set; }

          public string XPCP_Datum { get; set; }
    }
}
