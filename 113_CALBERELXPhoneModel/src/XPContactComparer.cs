/*
 * Orders XPContact objects for sorting. Nulls come first, then contacts with a display name, then
 * contacts with a blank one; named contacts sort by display name, with the base contact's name and
 * then its XMPP address breaking ties.
 */
using System.Collections.Generic;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.XPhone.Model
{
    //////////////////////////////////////////////////////////////////////////
    //
    // XPContactComparer - C#-File
    //
    // an comparer for XPContacts
    //
    //////////////////////////////////////////////////////////////////////////

    internal class XPContactComparer : IComparer<XPContact>
    {
        public int Compare(XPContact x, XPContact y)
        {
            // The same reference, including both being null, counts as equal before any member is
            // read.
            if (x == y)
            {
                return 0;
            }
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }
            // A blank or whitespace display name puts the contact after any named contact.
            if (string.IsNullOrWhiteSpace(x.DisplayName))
            {
                return 1;
            }
            if (string.IsNullOrWhiteSpace(y.DisplayName))
            {
                return -1;
            }
            var result = string.Compare(x.DisplayName, y.DisplayName);
            if (result == 0)
            {
                // Missing names and addresses compare as their default values, so contacts with
                // equal display names still get an order.
                result = string.Compare(x.BaseContact.Name.GetValueOrDefault(""), y.BaseContact.Name.GetValueOrDefault(""));
            }
            if (result == 0)
            {
                result = CALBEREL.Atlas.ATUri.Compare(x.BaseContact.XmppAddress.GetValueOrDefault(), y.BaseContact.XmppAddress.GetValueOrDefault());
            }
            return result;
        }
    }
}
