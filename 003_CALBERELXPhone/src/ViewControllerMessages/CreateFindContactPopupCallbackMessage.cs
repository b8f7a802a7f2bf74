/*
 * Asks the handler to create a contact-search popup, positioned relative to PlacementTarget, and
 * return the popup window through the callback.
 */
using System;
using System.Windows;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class CreateFindContactPopupCallbackMessage : MessengerViewControllerCallbackArgs<Window>
    {
        public FrameworkElement PlacementTarget { get; }

        /// <summary>
        /// A second callback, separate from the window callback, that receives the contact the user
        /// picks in the popup.
        /// </summary>
        public Action<XPContact> SelectedContactAction { get; }

        public CreateFindContactPopupCallbackMessage(FrameworkElement a_placementTarget, Action<Window> a_callback, Action<XPContact> a_selectedContactAction) : base(
            ViewControllerMessageState.CreateFindContactPopup, a_callback)
        {
            PlacementTarget = a_placementTarget;
            SelectedContactAction = a_selectedContactAction;
        }
    }
}
