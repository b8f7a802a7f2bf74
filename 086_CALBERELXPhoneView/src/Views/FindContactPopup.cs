using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for FindContactPopup.xaml
    /// </summary>
    public partial class FindContactPopup : PopupWindow
    {
        #region Private fields

        /// <summary>
        /// Action to be executed for the selected contact.
        /// </summary>
        private readonly Action<XPContact> m_selectedContactAction;

        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="FindContactPopup" /> class.
        /// </summary>
        /// <param name="a_selectedContAction">The a selected on contact action.</param>
        /// <param name="a_placementPoint">The a placement point.</param>
        /// <param name="a_placementWidth">The a placement width.</param>
        /// <param name="a_placementHeight">The a placement height.</param>
        /// <param name="a_hideHotlines">if set to <c>true</c> [a_hide hotlines].</param>
        /// <param name="a_hideEmptyEmailaddresses">if set to <c>true</c> [a_hide empty emailaddresses].</param>
        public FindContactPopup(Action<XPContact> a_selectedContAction, Point a_placementPoint, double a_placementWidth, double a_placementHeight, bool a_hideHotlines = false, bool a_hideEmptyEmailaddresses = false)
            : this(a_selectedContAction)
        {
            // Chains to the single-argument constructor first, so the finder control exists before
            // these options are set on it.
            this.CtrlContactFinder.HideHotlines = a_hideHotlines;
            this.CtrlContactFinder.HideEmptyEmailAddresses = a_hideEmptyEmailaddresses;
            // Positions the popup relative to the given point and size.
            SetPlacementPoint(a_placementPoint, a_placementWidth, a_placementHeight);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FindContactPopup" /> class.
        /// </summary>
        /// <param name="a_selectedContAction">The selected contact action.</param>
        public FindContactPopup(Action<XPContact> a_selectedContAction)
        {
            InitializeComponent();
            IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;

            // Exposed for binding so the view can close the popup.
            CloseCommand = new RelayCommand(Close);
            m_selectedContactAction = a_selectedContAction;

            // A contact chosen in the finder reaches the popup through the default messenger; the
            // same registration is removed in OnClosed, and without that the popup would keep
            // receiving selections after it closes.
            Messenger.Default.Register<ContactSelectedMessage>(this, (Action<ContactSelectedMessage>)HandleMessages);
        }

        #endregion

        /// <summary>
        /// Gets the close command.
        /// </summary>
        /// <value>The close command.</value>
        public ICommand CloseCommand { get; }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // make the screenreader announce the opening of the popup
            AccessibilityHelper.AnnounceToScreenReader(LiveRegion, Resource.ScreenReader_FindContactPopupOpened);

            // defer the keyboard focus until the template has been built
            Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)( () =>
            {
                // finds and focuses the search text box
                var innerControl = (CtrlContactFinder.FindName("ContactFinder")) as Control;

                // Falls back step by step: the edit field, then the inner finder control, then the
                // outer finder control, so that some element always takes focus.
                if (innerControl?.Template != null)
                {
                    var entryField = 
                        innerControl.Template.FindName("EditArea", innerControl) as FrameworkElement;

                    if (entryField != null)
                    {
                        // focus to the text control hosted inside the contact finder
                        // set focus to the dialog itself
                        Activate();
                        entryField.Focus();
                        // Keyboard focus is also set explicitly, because Focus alone may only set
                        // logical focus.
                        Keyboard.Focus(entryField);
                        return;
                    }

                    innerControl.Focus();
                    return;
                }

                CtrlContactFinder.Focus();
            }));
        }

        /// <summary>
        /// Gets a value indicating whether this instance is enhanced accessibility.
        /// </summary>
        /// <value><c>true</c> if this instance is enhanced accessibility; otherwise, <c>false</c>.</value>
        public bool IsEnhancedAccessibility { get; }

        /// <summary>
        /// The contact dependency property.
        /// </summary>
        public static readonly DependencyProperty ContactProperty =
            DependencyProperty.Register(
                nameof(Contact),
                typeof(XPContact),
                typeof(FindContactPopup),
                new PropertyMetadata(OnContactChanged));

        /// <summary>
        /// Handles changes to the <see cref="ContactProperty"/>.
        /// </summary>
        private static void OnContactChanged(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_args)
        {
            // Clearing Contact to null does not run the action or close the popup.
            if (!(a_dependencyObject is FindContactPopup findContactPopup) || findContactPopup.Contact == null)
            {
                return;
            }

            //Perform Execute
            findContactPopup.m_selectedContactAction.Invoke(findContactPopup.Contact);
            findContactPopup.Close();
        }

        #region CALBEREL Additional

        /// <summary>
        /// Gets or sets the <see cref="Contact"/> property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the Contact property.")]
        [System.ComponentModel.Category("CALBEREL Additional")]
        public XPContact Contact
        {
            get { return (XPContact)GetValue(ContactProperty); }
            set { SetValue(ContactProperty, value); }
        }

        /// <summary>
        /// The hide hot lines dependency property.
        /// </summary>
        public static readonly DependencyProperty HideHotlinesProperty =
            DependencyProperty.Register(
                nameof(HideHotlines),
                typeof(bool),
                typeof(FindContactPopup),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the <see cref="HideHotlines"/> property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the IgnoreHotlines property.")]
        [System.ComponentModel.Category("CALBEREL Additional")]
        public bool HideHotlines
        {
            get { return (bool)GetValue(HideHotlinesProperty); }
            set { SetValue(HideHotlinesProperty, value); }
        }

        #endregion CALBEREL Additional

        #region Overrides of PopupWindow

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Window.Closed" /> event.
        /// </summary>
        /// <param name="a_args">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected override void OnClosed(EventArgs a_args)
        {
            Log.Write.TRACE("OnClosed: FindContactPopup");

            // Unregisters before bindings are cleared, so that a late selection message cannot set
            // Contact on a closing window.
            Messenger.Default.Unregister<ContactSelectedMessage>(this, (Action<ContactSelectedMessage>)HandleMessages);
            
            this.ClearAllBindings();

            base.OnClosed(a_args);
        }



        #endregion

        private void HandleMessages(ViewControllerMessage a_args)
        {
            try
            {
                // A null message is logged as an error, never thrown to the sender.
                if (a_args == null)
                {
                    throw new Exception(message: "Null MessengerViewControllerState argument on HandleMessages(...) call.");
                }

                // Only Execute messages that carry a selected contact are acted on; setting
                // Contact then triggers OnContactChanged.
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
