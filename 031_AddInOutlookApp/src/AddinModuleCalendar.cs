using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;

namespace AddinOutlookApp
{
    public partial class AddinModule : ADXAddinModule
    {
        /// <summary>
        /// Hooks ItemAdd of the default calendar, so that conferences created there are marked (OlCalendarItems_ItemAdd).
        /// The Items collection is kept in m_olCalendarItems, otherwise its events would stop with its release.
        /// </summary>
        private void SubscribeCalendarItemAdded()
        {
            m_olCalendarItems = OutlookApp.GetNamespace("MAPI").GetDefaultFolder(OlDefaultFolders.olFolderCalendar).Items;
            m_olCalendarItems.ItemAdd += OlCalendarItems_ItemAdd;
        }
    }
}
