using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Represents a popup-window which is used to assign contacts
    /// to a group. By passing commands using the UIAction it is
    /// also possible to add contacts to a team based on their association.
    /// </summary>
    public partial class AddContactToGroup : PopupWindow, IAddContactToGroup
    {
        #region Private fields

        /// <summary>
        /// The task completion source to set the result when the dialog closes.
        /// </summary>
        private readonly TaskCompletionSource<bool> m_tcs;

        /// <summary>
        /// The command to add yourself to a team.
        /// </summary>
        private readonly XPCommand m_command;

        /// <summary>
        /// The group to which the contact should be added.
        /// </summary>
        private readonly CLSGroup m_group;

        /// <summary>
        /// The owner window.
        /// </summary>
        private readonly Window m_host;

        #endregion

        #region Ctor.

        /// <summary>
        /// Initializes a new instance of the <see cref="AddContactToGroup" /> class.
        /// </summary>
        /// <param name="a_tcs">The task completion source to set the result when the dialog closes.</param>
        /// <param name="a_command">The command to add yourself to a team. </param>
        /// <param name="a_group">The group to which the contact should be added.</param>
        /// <param name="a_host">The owner window.</param>
        public AddContactToGroup(TaskCompletionSource<bool> a_tcs, XPCommand a_command, CLSGroup a_group, Window a_host)
        {
            InitializeComponent();
            IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
            CloseCommand = new RelayCommand(Close);

            m_tcs = a_tcs;
            m_command = a_command;
            m_group = a_group;
            m_host = a_host;

            // When adding to a team, hotlines are hidden from the finder.
            if (m_command.CommandId == Atlas.Model.ATCommandId.ContactGroupAddNewContact)
            {
                CtrlContactFinder.HideHotlines = true;
            }

            // Registration is paired with the Unregister in OnClosed.
            Messenger.Default.Register<ContactSelectedMessage>(this, (Action<ContactSelectedMessage>)HandleMessages);
        }

        #endregion

        /// <summary>
        /// Gets a value indicating whether this instance is enhanced accessibility.
        /// </summary>
        /// <value><c>true</c> if this instance is enhanced accessibility; otherwise, <c>false</c>.</value>
        public bool IsEnhancedAccessibility { get; }

        /// <summary>
        /// Gets the close command.
        /// </summary>
        /// <value>The close command.</value>
        public ICommand CloseCommand { get; }

        /// <summary>
        /// The contact dependency property.
        /// </summary>
        public static readonly DependencyProperty ContactProperty =
            DependencyProperty.Register(
                nameof(Contact),
                typeof(XPContact),
                typeof(AddContactToGroup),
                new PropertyMetadata(OnContactChanged));

        /// <summary>
        /// Handles changes to the <see cref="ContactProperty"/>.
        /// </summary>
        private static void OnContactChanged(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_args)
        {
            if (!(a_dependencyObject is AddContactToGroup atgPopup) || atgPopup.Contact == null)
            {
                return;
            }

            // The chosen contact is attached to the command under the key "contact" before the
            // popup closes, so whoever runs the command can read it.
            atgPopup.m_command?.SetCommandData("contact", atgPopup.Contact);

            // The task result is set in one of two places. Here it is set when the view model is
            // creating a new contact; otherwise OnClosed sets it. Each TaskCompletionSource is
            // completed only once, and SetResult throws if it is called twice.
            if (atgPopup.m_tcs != null)
            {
                if (atgPopup.DataContext is AddContactToGroupViewModel viewModel)
                {
                    if (viewModel.CreateNewContact)
                    {
                        // Contact is non-null here because of the guard above, so this always
                        // yields true.
                        atgPopup.m_tcs.SetResult(atgPopup.Contact != null);
                    }
                }
            }

            // Closing runs OnClosed, which completes the task when no new contact is being
            // created.
            atgPopup.Close();
        }

        #region CALBEREL Additional

        /// <summary>
        /// Gets or sets the <see cref="Contact"/> property.
        /// </summary>
        [Description("Gets or sets the Contact property.")]
        [Category("CALBEREL Additional")]
        public XPContact Contact
        {
            get { return (XPContact)GetValue(ContactProperty); }
            set { SetValue(ContactProperty, value); }
        }

        #endregion CALBEREL Additional

        private void OnLoaded(object a_sender, RoutedEventArgs a_args)
        {
            Log.Write.TRACE("OnLoaded: AddContactToGroup");

            // The group and owner are handed to the view model at load time, when the DataContext
            // is available from the view.
            if (DataContext is AddContactToGroupViewModel vm)
            {
                vm.Group = m_group;
                vm.Host = m_host;
            }

            // announce openeing of simple dialog to the screenreader
            AccessibilityHelper.NotifyDialogOpened(this);

            // defer the keyboard focus until the template has been built
            Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                // finds and focuses the search text box
                var innerControl = (CtrlContactFinder.FindName("ContactFinder")) as Control;

                if (innerControl?.Template != null)
                {
                    var entryField =
                        innerControl.Template.FindName("EditArea", innerControl) as FrameworkElement;

                    if (entryField != null)
                    {
                        // set that the dialog is opened to the automation tree
                        AutomationProperties.SetName(entryField, Resource.ScreenReader_AddContactToGroupOpened);

                        // focus to the text control hosted inside the contact finder
                        entryField.Focus();
                        Keyboard.Focus(entryField);
                        return;
                    }

                    innerControl.Focus();
                    return;
                }

                CtrlContactFinder.Focus();
            }));
        }

        #region Overrides of PopupWindow

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Window.Closed" /> event.
        /// </summary>
        /// <param name="a_args">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected override void OnClosed(EventArgs a_args)
        {
            Log.Write.TRACE("OnClosed: AddContactToGroup");

            Messenger.Default.Unregister<ContactSelectedMessage>(this, (Action<ContactSelectedMessage>)HandleMessages);

            if (DataContext is AddContactToGroupViewModel vm)
            {
                // Closing without a selection completes the task with false, so a caller awaiting
                // it is not left waiting.
                if (m_tcs != null)
                {
                    // In the create-new-contact case the result was already set in
                    // OnContactChanged, so it is skipped here to avoid completing the task twice.
                    if (!vm.CreateNewContact)
                    {
                        m_tcs.SetResult(Contact != null);
                    }
                }

                // The view model is cleaned up and detached only after the result is set, because
                // the result depends on vm.CreateNewContact.
                vm.Cleanup();
                DataContext = null;
            }

            this.ClearAllBindings();

            base.OnClosed(a_args);
        }

        #endregion

        #region IAddContactToGroup implementation

        void IAddContactToGroup.Close()
        {
            // Calls the window's Close directly, which still runs OnClosed and completes the task.
            base.Close();
        }

        #endregion

        private void HandleMessages(ViewControllerMessage a_args)
        {
            try
            {
                if (a_args == null)
                {
                    // A null message is logged as an error, not thrown to the sender.
                    throw new Exception(message: "Null MessengerViewControllerState argument on HandleMessages(...) call.");
                }

                // Setting Contact raises OnContactChanged, which attaches the contact to the
                // command and closes the popup.
                if (a_args.State == ViewControllerMessageState.ContactSelected
                    && a_args is ContactSelectedMessage contactSelectedMsg)
                {
                    Contact = contactSelectedMsg.SelectedContact;
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }
    }
}
