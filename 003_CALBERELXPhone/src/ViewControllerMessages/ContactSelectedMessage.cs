/*
 * Notifies listeners that a contact, and one of its numbers, was picked in a given window. No
 * answer is expected, so the class derives from ViewControllerMessage directly rather than from
 * the callback base.
 */
using System.Windows;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class ContactSelectedMessage : ViewControllerMessage
    {
        public XPContact SelectedContact { get; }

        public XPCallNumber SelectedNumber { get; }
        
        public Window Window { get; }


        public ContactSelectedMessage(Window a_window, XPContact a_selectedContact, XPCallNumber a_selectedNumber) : base(ViewControllerMessageState.ContactSelected)
        {
            Window = a_window;
            SelectedContact = a_selectedContact;
            SelectedNumber = a_selectedNumber;
        }
    }
}
