using Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.WatchDogs
{
    /// <summary>
    /// What a watchdog observes: the window context, the mail item and its UM kind.
    /// </summary>
    internal class WatchDogData
    {
        public WatchDogData(OlContext a_context, MailItem a_olMailItem, UMType a_umType)
        {
            Context = a_context;
            OlMailItem = a_olMailItem;
            UmType = a_umType;
        }

        public OlContext Context { get; private set; }
        public MailItem OlMailItem { get; private set; }
        public UMType UmType { get; private set; }
    }
}
