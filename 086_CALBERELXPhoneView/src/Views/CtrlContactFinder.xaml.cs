using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Threading;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for CtrlContactFinder.xaml
    /// </summary>
    public partial class CtrlContactFinder : UserControl
    {
        /// <summary>
        /// Has no change callback, so unlike HideHotlines and HideEmptyEmailAddresses a new value
        /// is not pushed into the view model from here.
        /// </summary>
        public static readonly DependencyProperty HideCallNumbersProperty =
            DependencyProperty.Register("HideCallNumbers", typeof(bool), typeof(CtrlContactFinder));

        /// <summary>
        /// The change callback copies the value into the current view model. A value set while
        /// DataContext is not a CtrlContactFinderViewModel is forwarded later when one is
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty HideHotlinesProperty =
            DependencyProperty.Register("HideHotlines", typeof(bool), typeof(CtrlContactFinder),
            new PropertyMetadata(OnHideHotlinesPropertyChanged));

        public static readonly DependencyProperty HideEmptyEmailAddressesProperty =
            DependencyProperty.Register("HideEmptyEmailAddresses", typeof(bool), typeof(CtrlContactFinder),
            new PropertyMetadata(OnHideEmptyEmailAddressesPropertyChanged));

        public static readonly DependencyProperty AllowCallsProperty =
             DependencyProperty.Register("AllowCalls", typeof(bool), typeof(CtrlContactFinder));

        /// <summary>
        /// Like HideCallNumbers, this has no change callback; readers get the value through the
        /// property or FilterTuple.
        /// </summary>
        public static readonly DependencyProperty PhoneNumberTypeProperty =
            DependencyProperty.Register("PhoneNumberType", typeof(CtrlContactFinderViewModel.PhoneNumberType), typeof(CtrlContactFinder));

        private CtrlContactFinderViewModel _viewModel;
        private bool _hasAnnouncedWelcome = false;
        private System.Windows.Controls.TextBlock _liveRegion;

        /// <summary>
        /// Gets or sets whether call numbers should be displayed in the control.
        /// </summary>
        [Description("Specifies whether the call numbers will be displayed on mouse hovering on a contact.")]
        [Category("CALBEREL Additional")]
        public bool HideCallNumbers
        {
            get { return (bool)GetValue(HideCallNumbersProperty); }
            set { SetValue(HideCallNumbersProperty, value); }
        }

        /// <summary>
        /// Is called when the dependency property HideHotlines changed.
        /// </summary>
        static void OnHideHotlinesPropertyChanged(DependencyObject a_d, DependencyPropertyChangedEventArgs a_args)
        {
            var ctrlContactFinder = a_d as CtrlContactFinder;
            if (ctrlContactFinder == null)
                return;

            var ctrlContactFinderViewModel = ctrlContactFinder.DataContext as CtrlContactFinderViewModel;
            if (ctrlContactFinderViewModel != null)
                ctrlContactFinderViewModel.HideHotlines = ctrlContactFinder.HideHotlines;
        }

        /// <summary>
        /// Gets or sets whether hotlines should be displayed in the control.
        /// </summary>
        [Description("Specifies whether hotlines will be displayed or not.")]
        [Category("CALBEREL Additional")]
        public bool HideHotlines
        {
            get { return (bool)GetValue(HideHotlinesProperty); }
            set { SetValue(HideHotlinesProperty, value); }
        }

        /// <summary>
        /// Is called when the dependency property HideEmptyEmailAddresses changed.
        /// </summary>
        static void OnHideEmptyEmailAddressesPropertyChanged(DependencyObject a_d, DependencyPropertyChangedEventArgs a_args)
        {
            var ctrlContactFinder = a_d as CtrlContactFinder;
            if (ctrlContactFinder == null)
                return;

            var ctrlContactFinderViewModel = ctrlContactFinder.DataContext as CtrlContactFinderViewModel;
            if (ctrlContactFinderViewModel != null)
                ctrlContactFinderViewModel.HideEmptyEmailAddresses = ctrlContactFinder.HideEmptyEmailAddresses;
        }

        /// <summary>
        /// Gets or sets whether contacts without email addresses should be shown but not selectable.
        /// If set to <c>true</c> contacts without email addresses will not be shown.
        /// </summary>
        [Description("Specifies whether contacts without email addresses should be shown but not selectable.")]
        [Category("CALBEREL Additional")]
        public bool HideEmptyEmailAddresses
        {
            get { return (bool)GetValue(HideEmptyEmailAddressesProperty); }
            set { SetValue(HideEmptyEmailAddressesProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether contact calls are allowed.
        /// </summary>
        [Description("Specifies whether contact calls are allowed.")]
        [Category("CALBEREL Additional")]
        public bool AllowCalls
        {
            get { return (bool)GetValue(AllowCallsProperty); }
            set { SetValue(AllowCallsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the phone number used as contact filter criteria.
        /// </summary>
        [Description("Gets/Sets the phone number used as contact filter criteria.")]
        [Category("CALBEREL Additional")]
        public CtrlContactFinderViewModel.PhoneNumberType PhoneNumberType
        {
            get { return (CtrlContactFinderViewModel.PhoneNumberType)GetValue(PhoneNumberTypeProperty); }
            set { SetValue(PhoneNumberTypeProperty, value); }
        }

        /// <summary>
        /// Returns a tuple with all filter options as one object.
        /// </summary>
        public Tuple<CtrlContactFinderViewModel.PhoneNumberType, bool, bool> FilterTuple
        {
            // A fresh tuple is built on every read, so compare by value (Equals), not by
            // reference, when detecting filter changes.
            get { return Tuple.Create(PhoneNumberType, HideHotlines, HideEmptyEmailAddresses); }
        }

        /// <summary>
        /// Read once in the constructor; toggling the global setting later does not affect an
        /// existing control.
        /// </summary>
        public bool IsEnhancedAccessibility { get; }

        public CtrlContactFinder()
        {
            InitializeComponent();

            // Requires MasterViewModel.Instance to exist before the control is constructed,
            // otherwise construction throws.
            this.IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
            DataContextChanged += OnDataContextChanged;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            DataContextChanged -= OnDataContextChanged;
            DataContextChanged += OnDataContextChanged;
            OnDataContextChanged(this, default(DependencyPropertyChangedEventArgs));
            SetupAccessibility();
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Unloaded removes the DataContextChanged handler; Loaded attaches it again, so a
            // control that is unloaded and then reloaded, for example on a tab switch, still runs
            // SetupAccessibility and tracks view model changes.
            DataContextChanged -= OnDataContextChanged;
            
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
            
            if (ContactFinder != null)
            {
                ContactFinder.GotFocus -= OnSearchBoxGotFocus;
            }
        }

        /// <summary>
        /// Keeps exactly one PropertyChanged subscription, on whatever view model is current. The
        /// old one is detached first, so switching DataContext does not leave announcements coming
        /// from a stale view model.
        /// </summary>
        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribe from old view model
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
            
            // Subscribe to new view model
            _viewModel = DataContext as CtrlContactFinderViewModel;
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += OnViewModelPropertyChanged;
                if (DependencyPropertyHelper.GetValueSource(this, HideHotlinesProperty).BaseValueSource != BaseValueSource.Default)
                    _viewModel.HideHotlines = HideHotlines;
                if (DependencyPropertyHelper.GetValueSource(this, HideEmptyEmailAddressesProperty).BaseValueSource != BaseValueSource.Default)
                    _viewModel.HideEmptyEmailAddresses = HideEmptyEmailAddresses;
            }
        }

        /// <summary>
        /// Runs on every Loaded while the handler is attached. The welcome guard in
        /// OnSearchBoxGotFocus keeps repeat subscriptions from announcing twice.
        /// </summary>
        void SetupAccessibility()
        {
            // Get the LiveRegion TextBlock for screen reader announcements
            _liveRegion = FindName("LiveRegion") as TextBlock;
            
            // Focus the SearchBox for screen reader accessibility
            if (ContactFinder != null)
            {
                // Subscribe before calling Focus, because Focus raises GotFocus synchronously and
                // the welcome would otherwise be missed.
                ContactFinder.GotFocus += OnSearchBoxGotFocus;
                ContactFinder.Focus();
            }
        }

        void OnSearchBoxGotFocus(object sender, RoutedEventArgs e)
        {
            // The welcome is spoken at most once per control instance, and only when enhanced
            // accessibility was active at construction.
            if (_hasAnnouncedWelcome || !this.IsEnhancedAccessibility)
                return;

            _hasAnnouncedWelcome = true;
            if (ContactFinder != null)
            {
                ContactFinder.GotFocus -= OnSearchBoxGotFocus;
            }
            
            // Use Dispatcher to ensure proper timing with screen reader
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                AnnounceToScreenReader(Properties.Resource.ScreenReader_ContactFinderWelcome);
            }));
        }

        void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsEnhancedAccessibility)
                return;
                
            try
            {
                switch (e.PropertyName)
                {
                    case "IsSearchInProgress":
                        // Only the start of a search is announced. The end is reported through the
                        // ContactsView change with the result count.
                        if (_viewModel?.IsSearchInProgress == true)
                        {
                            AnnounceToScreenReader(Properties.Resource.ScreenReader_ContactFinderSearching);
                        }
                        break;
                        
                    case "ContactsView":
                        AnnounceSearchResults();
                        break;
                }
            }
            catch
            {
                // Ignore exceptions to prevent crashes
            }
        }

        void AnnounceSearchResults()
        {
            try
            {
                if (_viewModel?.ContactsView == null)
                    return;
                    
                // ContactsView is enumerated in full to count it, so the cost grows with the
                // number of contacts. Example: 3 matches give the results-count message formatted
                // with 3, and 0 matches give the no-results message.
                var count = ((IEnumerable)_viewModel.ContactsView).Cast<object>().Count();
                
                string message;
                if (count == 0)
                {
                    message = Properties.Resource.ScreenReader_ContactFinderNoResults;
                }
                else
                {
                    message = string.Format(Properties.Resource.ScreenReader_ContactFinderResultsCount, count);
                }
                
                AnnounceToScreenReader(message);
            }
            catch
            {
                // Ignore exceptions
            }
        }

        void AnnounceToScreenReader(string message)
        {
            if (string.IsNullOrWhiteSpace(message))
                return;
                
            // Use LiveRegion for screen reader announcements
            try
            {
                // Stays null if LiveRegion cannot be found or SetupAccessibility has not run yet;
                // announcements are then silently dropped.
                if (_liveRegion != null)
                {
                    // Clear the region first to ensure the screen reader picks up the change
                    _liveRegion.Text = string.Empty;
                    
                    // Small delay to ensure screen reader notices the change
                    Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => 
                    {
                        try
                        {
                            _liveRegion.Text = message;
                            
                            // Also raise an automation event for extra reliability
                            var peer = UIElementAutomationPeer.CreatePeerForElement(_liveRegion);
                            // Goes out alongside the text change; a screen reader that ignores one
                            // of the two may still catch the other.
                            peer?.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
                        }
                        catch
                        {
                            // Ignore exceptions to prevent crashes
                        }
                    }));
                }
            }
            catch
            {
                // Ignore exceptions to prevent crashes
            }
        }
    }
}
