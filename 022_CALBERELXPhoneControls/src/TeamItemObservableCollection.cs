using System.Collections.Generic;
using System.Threading;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// The team panel's search results: each found contact wrapped as a team item, following the search's contact list.
    /// </summary>
    public class TeamItemObservableCollection : ATReadOnlyObservableCollectionConvertableVM<XPContact, XPTeamItem>
    {
        /// <param name="a_refreshItems">each new item formats its number at once</param>
        public TeamItemObservableCollection(IEnumerable<XPContact> a_contacts, SynchronizationContext a_dispatcher, bool a_refreshItems)
            : base(a_contacts, a_contact => CreateItem(a_contact, a_refreshItems), (a_contact, a_item) => a_item.Contact == a_contact, a_dispatcher)
        {
        }

        private static XPTeamItem CreateItem(XPContact a_contact, bool a_refresh)
        {
            var item = new XPTeamItem(a_contact);
            if (a_refresh) item.RefreshIfRequired();
            return item;
        }
    }
}
