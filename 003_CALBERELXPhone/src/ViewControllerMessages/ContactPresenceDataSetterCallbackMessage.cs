/*
 * Asks the handler to create the window for setting a contact's presence data and return it
 * through the Window callback. The owner window goes into the inherited Owner, and the contact and
 * presence pair goes into Tag.
 */
using System;
using System.Windows;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class ContactPresenceDataSetterCallbackMessage : MessengerViewControllerCallbackArgs<Window>
    {
        public Tuple<XPContact, XPUserPresence> Tag { get; }

        public ContactPresenceDataSetterCallbackMessage(Window a_owner, Tuple<XPContact, XPUserPresence> a_tag, Action<Window> a_callback) : base(
                              ViewControllerMessageState.CreateContactPresenceDataSetter, a_callback)
        {
            Owner = a_owner;
            Tag = a_tag;
        }
    }
}
