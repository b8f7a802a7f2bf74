using System;
using System.CodeDom.Compiler;
using System.Windows;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.View.Classes;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;
using GalaSoft.MvvmLight.Command;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// View that implements an add contact request view.
    /// </summary>
    public partial class FederationContactRequestDialog : XWindow, IArrangeWindow
    {
        #region Constructor


        /// <summary>
        /// Initializes a new instance of the <see cref="FederationContactRequestDialog"/> class.
        /// </summary>
        /// <param name="a_isExecutedFromTeampanel">if set to <c>true</c> [a_is executed from teampanel].</param>
        public FederationContactRequestDialog(bool a_isExecutedFromTeampanel)
        {
            InitializeComponent();
            IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
            IsExecutedFromTeamPanel = a_isExecutedFromTeampanel;
        }

        #endregion

        #region Overrides of ControllableWindow

        /// <summary>
        /// Raises the <see cref="E:SourceInitialized" /> event.
        /// </summary>
        /// <param name="a_e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected override void OnSourceInitialized(EventArgs a_e)
        {
            base.OnSourceInitialized(a_e);
            // Runs after the base call so that the window exists but is not yet arranged; a dialog
            // already open for the same request is closed first, and its size is carried over
            // before this window is placed.
            CloseExistingContactRequest();
            // Arranging after the old dialog has closed keeps the closed window out of the
            // arrangement of this one.
            ArrangeWindowManager<FederationContactRequestDialog>.Arrange(this);
        }

        #endregion

        #region IArrangeWindow implementation

        /// <summary>
        /// The dialog stays open when it loses focus, so the user can switch away while answering a
        /// request.
        /// </summary>
        public bool IsAutoClosingAfterDeactivation => false;

        #endregion IArrangeWindow implementation

        /// <summary>
        /// Gets or sets a value indicating whether this instance is executed from team panel.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is executed from team panel; otherwise, <c>false</c>.
        /// </value>
        public bool IsExecutedFromTeamPanel { get; set; }

        /// <summary>
        /// Gets the referring window.
        /// </summary>
        /// <value>The referring window.</value>
        public Window ReferringWindow { get; set; }

        /// <summary>
        /// Cleans up the view model when the dialog is closed.
        /// </summary>
        private void ContactRequest_OnClosed(object a_sender, EventArgs a_args)
        {
            try
            {
                // Exceptions are logged and swallowed so that a failing cleanup cannot surface
                // while the window is closing.
                this.CleanUpViewModel();
            }
            catch (Exception exception)
            {
                Log.Write.ERROR(exception);
            }
        }

        /// <summary>
        /// This function checks if the dialog has already been opened for the shown contact request id.
        /// If so, then the size of the existing window is assigned to this one and 
        /// the existing window is closed.
        /// </summary>
        private void CloseExistingContactRequest()
        {
            var viewModel = DataContext as FederationContactRequestDialogViewModel;

            // Without a FederationContactRequestDialogViewModel there is no request id to compare,
            // so no existing dialog is closed.
            if (viewModel == null)
            {
                return;
            }

            if (TryGetWindowWithCtrlFederationRequestEditor(viewModel.ContactRequest.ContactRequestId, out FederationContactRequestDialog existingFederationContactRequest))
            {
                // The replacement takes over the size the user gave the earlier dialog for this
                // request before that dialog is closed.
                Width = existingFederationContactRequest.Width;
                Height = existingFederationContactRequest.Height;
                existingFederationContactRequest.Close();
            }
        }

        /// <summary>
        /// Checks if there is a existing instance of <see cref="FederationContactRequestDialog"/> for the given contact request id
        /// already open, if so, returns true and the open dialog.
        /// </summary>
        /// <param name="a_ContactRequestId">The contact request id.</param>
        /// <param name="a_existingContactRequest">The existing dialog.</param>
        /// <returns>True if a dialog was open for the contact request id, false otherwise.</returns>
        private bool TryGetWindowWithCtrlFederationRequestEditor(long a_ContactRequestId, out FederationContactRequestDialog a_existingContactRequest)
        {
            a_existingContactRequest = null;

            // A request id of 0 never matches, so dialogs whose request has id 0 are never treated
            // as duplicates.
            if (a_ContactRequestId == 0)
            {
                return false;
            }

            foreach (var existingWindowsWeakRef in ArrangeWindowManager<FederationContactRequestDialog>.Windows)
            {
                // The manager holds weak references; windows that were already collected are
                // skipped.
                if (existingWindowsWeakRef.TryGetTarget(out FederationContactRequestDialog existingWindow))
                {
                    // The first open dialog whose view model carries the same request id is
                    // returned; any later matches are ignored.
                    if (existingWindow.DataContext is FederationContactRequestDialogViewModel viewModel &&
                        viewModel.ContactRequest.ContactRequestId == a_ContactRequestId)
                    {
                        a_existingContactRequest = existingWindow;
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
