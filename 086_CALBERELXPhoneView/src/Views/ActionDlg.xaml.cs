/*
 * Code-behind for a dialog in which the user picks a contact and a call number, placed directly
 * below a native parent window. A choice arrives either as a ContactSelectedMessage from the
 * MvvmLight messenger or by setting ActionDialogSelectedNumber. Either way m_closeWindowCalled is
 * set before DialogResult becomes true, which closes the dialog with success. If the dialog loses
 * activation before that flag is set, it closes itself without a true result. The messenger
 * registration and the Deactivated handler added in the constructor are both removed in
 * ActionDlg_OnUnloaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for ActionDlg.xaml
    /// </summary>
    public partial class ActionDlg 
    {
        /// <summary>
        /// Has no change callback. HandleMessages fills it from the selected contact.
        /// </summary>
        public static readonly DependencyProperty ContactProperty = DependencyProperty.Register("Contact", typeof(XPContact), typeof(ActionDlg), new PropertyMetadata());

        [System.ComponentModel.Description("Gets or sets the Contact property.")]
        [System.ComponentModel.Category("CALBEREL Additional")]
        public XPContact Contact
        {
            get => (XPContact)GetValue(ContactProperty);
            set => SetValue(ContactProperty, value);
        }

        /// <summary>
        /// The change callback makes setting a number an implicit confirmation. Any non-null number
        /// whose Type is not Any ends the dialog with success.
        /// </summary>
        public static readonly DependencyProperty ActionDialogSelectedNumberProperty = DependencyProperty.Register("ActionDialogSelectedNumber", typeof(XPCallNumber), typeof(ActionDlg), new PropertyMetadata(OnSelectedNumberChanged));
        /// <summary>
        /// Native handle of the window the dialog is positioned under. It is read only in
        /// OnSourceInitialized.
        /// </summary>
        private readonly IntPtr m_hWndParent;
        /// <summary>
        /// Becomes true just before DialogResult is set, so that the deactivation which accompanies
        /// closing does not call Close a second time.
        /// </summary>
        private bool m_closeWindowCalled;

        /// <summary>
        /// Null numbers and numbers of type Any leave the dialog open. The flag is set before
        /// DialogResult, because assigning DialogResult closes the window and may deactivate it
        /// right away.
        /// </summary>
        private static void OnSelectedNumberChanged(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_args)
        {
            if (a_dependencyObject is ActionDlg self)
            {
                if (self.ActionDialogSelectedNumber != null)
                {
                    Log.Write.INFO("OnSelectedNumberChanged:  self != null && self.SelectedNumber != null");

                    if (self.ActionDialogSelectedNumber.Type != XPCallNumberType.Any)
                    {

                        Log.Write.INFO("OnSelectedNumberChanged:  self.DialogResult = true");

                        self.m_closeWindowCalled = true;

                        self.DialogResult = true;
                    }
                }
            }
        }

        [System.ComponentModel.Description("Gets or sets the SelectedNumber property.")]
        [System.ComponentModel.Category("CALBEREL Additional")]
        public XPCallNumber ActionDialogSelectedNumber
        {
            get => (XPCallNumber)GetValue(ActionDialogSelectedNumberProperty);
            set => SetValue(ActionDialogSelectedNumberProperty, value);
        }

        /// <summary>
        /// Registered without metadata, so the default is false.
        /// </summary>
        public static readonly DependencyProperty HideCallNumbersProperty = DependencyProperty.Register("HideCallNumbers", typeof(bool), typeof(ActionDlg));

        [System.ComponentModel.Description("Gets or sets the HideCallNumbers property.")]
        [System.ComponentModel.Category("CALBEREL Additional")]
        public bool HideCallNumbers
        {
            get => (bool)GetValue(HideCallNumbersProperty);
            set => SetValue(HideCallNumbersProperty, value);
        }

        /// <summary>
        /// Without metadata the default is the enum's zero value. It is read only in
        /// OnSourceInitialized.
        /// </summary>
        public static readonly DependencyProperty FilterProperty = DependencyProperty.Register("Filter", typeof(CtrlContactFinderViewModel.PhoneNumberType), typeof(ActionDlg));

        [System.ComponentModel.Description("Gets or sets the Filter property.")]
        [System.ComponentModel.Category("CALBEREL Additional")]
        public CtrlContactFinderViewModel.PhoneNumberType Filter
        {
            get => (CtrlContactFinderViewModel.PhoneNumberType)GetValue(FilterProperty);
            set => SetValue(FilterProperty, value);
        }

        public string ActionDlgTitle { get; private set; }

        /// <summary>
        /// The registration happens before InitializeComponent, so messages sent while the XAML is
        /// built are already handled.
        /// </summary>
        public ActionDlg(string a_title, IntPtr a_hWndParent)
        {
            Messenger.Default.Register<ContactSelectedMessage>(this, HandleMessages);
            InitializeComponent();

            IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;

            ActionDlgTitle = a_title;

            m_hWndParent = a_hWndParent;

            ShowActivated = true;
            Deactivated += ActionDlg_Deactivated;
        }

        /// <summary>
        /// The native handle exists only from this point on, and WindowInteropHelper.Handle and
        /// MoveWindow both need it.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs a_e)
        {
            base.OnSourceInitialized(a_e);

            CtrlContactFinderViewModel ctrlContactFinderViewModel = CtrlContactFinder.DataContext as CtrlContactFinderViewModel;

            if (ctrlContactFinderViewModel != null)
            {
                // Only Callable is passed on to the finder's view model; other filter values
                // leave the view model's own filter unchanged.
                if (this.Filter == CtrlContactFinderViewModel.PhoneNumberType.Callable)
                {
                    ctrlContactFinderViewModel.PhoneNumberTypeFilter = CtrlContactFinderViewModel.PhoneNumberType.Callable;
                }
            }
            // Positions the dialog below the parent in device pixels.
            var myWindowHelper = new WindowInteropHelper(this);
            IntPtr hWndForm = myWindowHelper.Handle;

            var dpiInfo = VisualTreeHelper.GetDpi(this);
            // DesiredSize is in device-independent units. For example, a width of 400 at DpiScaleX
            // 1.5 gives 600 pixels.
            int widthInPixel = (int)(DesiredSize.Width * dpiInfo.DpiScaleX);
            int heightInPixel = (int)(DesiredSize.Height * dpiInfo.DpiScaleY);
            NativeMethods.Rect r = new NativeMethods.Rect();
            NativeMethods.GetWindowRect(m_hWndParent, ref r);
            // The top-left corner goes to the parent's left edge and bottom edge, so the dialog
            // sits directly beneath the parent. The false argument skips an immediate repaint.
            var returncode = NativeMethods.MoveWindow(hWndForm, r.Left, r.Bottom, widthInPixel, heightInPixel, false);
        }

        /// <summary>
        /// Acts only on messages whose State is ContactSelected and which really are
        /// ContactSelectedMessage. A null argument is turned into an exception that the catch block
        /// logs.
        /// </summary>
        private void HandleMessages(ViewControllerMessage a_args)
        {
            try
            {
                if (a_args == null)
                {
                    throw new Exception("Null MessengerViewControllerState argument on HandleMessages(...) call.");
                }

                if (a_args.State == Enums.ViewControllerMessageState.ContactSelected)
                {
                    var contactSelectedMessage = a_args as ContactSelectedMessage;
                    if (contactSelectedMessage != null)
                    {
                        Contact = contactSelectedMessage.SelectedContact;
                        // Setting the number runs OnSelectedNumberChanged, which may already set
                        // DialogResult to true. The HasValue check below prevents a second
                        // assignment.
                        ActionDialogSelectedNumber = contactSelectedMessage.SelectedNumber;

                        m_closeWindowCalled = true;

                        if (!DialogResult.HasValue)
                        {
                            DialogResult = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Every exception is logged and swallowed, so the messenger's caller never sees
                // it.
                Log.Write.ERROR(e);
            }
        }

        private void ActionDlg_Loaded(object a_sender, RoutedEventArgs a_args)
        {
            try
            {
                // Activation and the Topmost toggle in BringToFront raise the dialog even when
                // another window currently has focus.
                BringToFront();

                AccessibilityHelper.AnnounceToScreenReader(LiveRegion, Resource.ScreenReader_ActionDlgOpened);

                // The focus code is deferred to Background priority so it runs after
                // higher-priority work queued on the dispatcher. That gives the finder's template
                // a chance to be applied before its parts are looked up.
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    var contactFinderControl = CtrlContactFinder.FindName("ContactFinder") as Control;
                    if (contactFinderControl?.Template != null)
                    {
                        // The fallback order is the template's EditArea, then the ContactFinder
                        // control, then CtrlContactFinder itself.
                        if (contactFinderControl.Template.FindName("EditArea", contactFinderControl) is FrameworkElement contactFinderEditArea)
                        {
                            // The window is activated first so that keyboard focus lands in the
                            // active window.
                            Activate();
                            contactFinderEditArea.Focus();
                            Keyboard.Focus(contactFinderEditArea);
                        }
                        else
                        {
                            contactFinderControl.Focus();
                        }
                    }
                    else
                    {
                        CtrlContactFinder.Focus();
                    }
                }));
            }
            catch (Exception e)
            {
                Log.Write.ERROR(e);
            }
        }

        private void BringToFront()
        {
            Activate();
            // Switching Topmost on and straight off moves the window to the top of the z-order
            // without leaving it permanently topmost.
            Topmost = true;
            Topmost = false;
            Focus();
        }

        private void ActionDlg_Deactivated(object a_sender, EventArgs a_e)
        {
            // Losing activation before a choice was made dismisses the dialog like a popup,
            // without DialogResult being set to true.
            if (m_closeWindowCalled == false)
                Close();

        }

        private void ActionDlg_OnUnloaded(object a_sender, RoutedEventArgs a_e)
        {
            // Unregistering stops later ContactSelectedMessages from reaching this dialog after it
            // has gone.
            Messenger.Default.Unregister<ContactSelectedMessage>(this, HandleMessages);
            Deactivated -= ActionDlg_Deactivated;
        }
    }
}
