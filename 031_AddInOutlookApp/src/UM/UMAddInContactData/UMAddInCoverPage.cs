/*
 * A plain holder of four cover-page strings, empty by default and copied field by field by the
 * second constructor.
 */
namespace AddInOutlookApp.UM.UMAddInContactData
{
    internal class UMAddInCoverPage
    {
        public UMAddInCoverPage()
        {
            XPCP_Betreff = string.Empty;
            XPCP_Nachricht = string.Empty;
            XPCP_Seiten = string.Empty;
            XPCP_Datum = string.Empty;
        }

        /// <summary>
        /// Strings are immutable, so assigning them makes the copy fully independent; a_source must
        /// not be null.
        /// </summary>
        public UMAddInCoverPage(UMAddInCoverPage a_source)
        {
            XPCP_Betreff = a_source.XPCP_Betreff;
            XPCP_Nachricht = a_source.XPCP_Nachricht;
            XPCP_Seiten = a_source.XPCP_Seiten;
            XPCP_Datum = a_source.XPCP_Datum;
        }

        public string XPCP_Betreff { get; set; }
        public string XPCP_Nachricht { get; set; }
        public string XPCP_Seiten { get; set; }
        public string XPCP_Datum { get; set; }
    }
}
