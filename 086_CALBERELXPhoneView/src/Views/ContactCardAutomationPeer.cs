using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using CALBEREL.XPhone.Properties;
using ContactCard = CALBEREL.XPhone.View.Views.ContactCard;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Provides an automation peer for the ContactCard, which is used for UI automation and accessibility features.
    /// </summary>
    public class ContactCardAutomationPeer : WindowAutomationPeer
    {
        /// <summary>
        /// Held so GetNameCore can read the window's current DataContext each time a screen reader
        /// asks for the name, not a snapshot taken at construction.
        /// </summary>
        private readonly ContactCard _owner;

        /// <summary>
        /// Initializes a new instance of the ContactCardAutomationPeer class.
        /// </summary>
        /// <param name="owner">The window that the automation peer is associated with.</param>
        public ContactCardAutomationPeer(ContactCard owner)
            : base(owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Gets the class name of the window.
        /// </summary>
        /// <returns>The class name of the window.</returns>
        protected override string GetClassNameCore()
        {
            // Fixed class name that UI Automation clients can match on regardless of the window's
            // title or contact.
            return "ContactCard";
        }

        /// <summary>
        /// Gets the name of the window.
        /// </summary>
        /// <returns>The name of the window.</returns>
        protected override string GetNameCore()
        {
            // Get the current data context of the window
            var viewModel = _owner.DataContext as ViewModel.ViewModels.ContactCardViewModel;
            // When the DataContext is not a ContactCardViewModel, or it has no model or contact,
            // the name falls back to the bare label below.
            if (viewModel != null)
            {
                var contact = viewModel.Model?.Contact;
                if (contact != null)
                {
                    // Create a composite name for better accessibility
                    var contactName = contact.DisplayName ?? "Contact";

                    // Only the label is formatted; the contact name is appended afterwards, so
                    // braces in the contact name are kept as plain text.
                    return string.Format(Resource.ScreenReader_ContactCardLabel ?? "", Array.Empty<object>()) + " " + contactName;
                }
            }

            // If we can't get contact information, return a generic description
            return string.Format(Resource.ScreenReader_ContactCardLabel ?? "", Array.Empty<object>());
        }

        /// <summary>
        /// Gets the help text for the automation peer.
        /// </summary>
        /// <returns>The help text for the automation peer.</returns>
        protected override string GetHelpTextCore()
        {
            // May return null if the resource is missing; the caller then receives no help text.
            return Resource.ScreenReader_ContactCardMainWindowHelp;
        }

        /// <summary>
        /// Gets the control type of the window.
        /// </summary>
        /// <returns>The control type of the window.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Use Window control type for proper screen reader behavior
            return AutomationControlType.Window;
        }

        /// <summary>
        /// Gets the pattern interface that corresponds to the specified pattern interface.
        /// </summary>
        /// <param name="patternInterface">The pattern interface to retrieve.</param>
        /// <returns>The pattern interface that corresponds to the specified pattern interface.</returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // The base peer supplies the Window pattern, because this peer does not implement
            // the window pattern interface itself.
            return base.GetPattern(patternInterface);
        }
    }
}
