/*
 * Carries the fax options as one object: the domain, the format, and flags for editing the format,
 * for copy confirmation and its editing, for editing the cover page, and for the success and
 * failure settings. ToString prints them as one line for logging.
 */
namespace CALBEREL.Component.contracts.GetUMSettings
{
    public class FAXSettings
    {
        public string FaxDomain { get; set; }
        public string FaxFormat { get; set; }
        public bool IsEditFaxFormat { get; set; }
        public bool IsFaxCopyConfirmation { get; set; }
        public bool IsEditFaxCopyConfirmation { get; set; }
        public bool IsEditCoverPage { get; set; }
        public bool IsConfigSuccessFax { get; set; }
        public bool IsConfigFailedFax { get; set; }

        /// <summary>
        /// Every string starts empty and every flag false, so an instance nobody has filled reports
        /// all options as off.
        /// </summary>
        public FAXSettings()
        {
            FaxDomain = string.Empty;
            FaxFormat = string.Empty;
            IsEditFaxFormat = false;
            IsFaxCopyConfirmation = false;
            IsEditFaxCopyConfirmation = false;
            IsEditCoverPage = false;
            IsConfigSuccessFax = false;
            IsConfigFailedFax = false;
        }

        /// <summary>
        /// Placeholders {0} to {7} follow the property order declared above, so the format string
        /// and the argument list have to change together.
        /// </summary>
        public override string ToString()
        {
            return string.Format("FaxDomain: '{0}' FaxFormat: '{1}' IsEditFaxFormat: '{2}' IsFaxCopyConfirmation: '{3}' IsEditFaxCopyConfirmation: '{4}' IsEditCoverPage: '{5}' IsConfigSuccessFax: '{6}' IsConfigFailedFax: '{7}'", FaxDomain, FaxFormat, IsEditFaxFormat, IsFaxCopyConfirmation, IsEditFaxCopyConfirmation, IsEditCoverPage, IsConfigSuccessFax, IsConfigFailedFax);
        }
    }
}
