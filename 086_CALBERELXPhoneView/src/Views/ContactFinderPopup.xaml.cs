using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Popup that allows the user to select a contact from his contact sources
    /// </summary>
    public partial class ContactFinderPopup : PopupWindow
    {
        private readonly TaskCompletionSource<bool> m_tcs;
        private readonly XPCommand m_command;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactFinderPopup"/> class.
        /// </summary>
        /// <param name="a_tcs">Completed when the popup closes, true if a number was selected.</param>
        /// <param name="a_command">Command that receives the selected number as its context.</param>
        public ContactFinderPopup(TaskCompletionSource<bool> a_tcs, XPCommand a_command)
        {
            this.InitializeComponent();
            this.IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
            this.m_tcs = a_tcs;
            this.m_command = a_command;

            // Registration is tied to this instance and removed in OnClosed; any CallNumber
            // message sent while the popup is open closes it with that number.
            Messenger.Default.Register<XPCallNumber>(this, MessengerToken.ContactFinder, this.MakeCall);
        }

        public bool IsEnhancedAccessibility { get; }

        private void MakeCall(XPCallNumber a_callNumber)
        {
            try
            {
                // A null number is ignored and leaves the popup open.
                if (a_callNumber != null)
                {
                    // Tag carries the chosen number to OnClosed, which is the only place the
                    // command and task are completed.
                    this.Tag = a_callNumber;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        /// <summary>
        /// Is called on closing the popup to pass the selected number to the command
        /// </summary>
        /// <param name="a_args"></param>
        protected override void OnClosed(EventArgs a_args)
        {
            var messenger = Messenger.Default;
            // Unregistered first so no further CallNumber message reaches a closed window, even
            // when there is no task to complete.
            messenger.Unregister<XPCallNumber>(this, MessengerToken.ContactFinder);
            // Without a task there is nobody to notify, so the command context is not set and the
            // view model is not cleaned up.
            if (this.m_tcs == null)
                return;

            if (this.m_command != null && this.Tag is XPCallNumber xpNumber)
            {
                try
                {
                    // Commands expecting a plain number get it directly; any other command gets a
                    // pair of the number and a null contact.
                    if (this.m_command.ContextType == typeof(XPCallNumber))
                    {
                        this.m_command.CommandContext = xpNumber;
                    }
                    else
                    {
                        this.m_command.CommandContext = Tuple.Create(xpNumber, (XPContact)null);
                    }
                    this.m_tcs.SetResult(true);
                }
                catch (Exception ex)
                {
                    // SetResult is called exactly once on every path; a second call on the same
                    // task would throw InvalidOperationException.
                    this.m_tcs.SetResult(false);
                    Log.Write.ERROR(ex);
                }
            }
            else
            {
                this.m_tcs.SetResult(false);
            }

            // Cleanup runs after the result is set, and the DataContext is cleared so the view
            // model is released with the window.
            if (this.DataContext is ViewModel.ViewModels.ContactFinderPopupViewModel vm)
            {
                vm.Cleanup();
            }
            this.DataContext = null;
        }
    }
}
