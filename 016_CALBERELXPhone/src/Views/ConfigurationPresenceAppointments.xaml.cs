using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;

namespace CALBEREL.XPhone.Views
{
    /// <summary>
    /// Interaction logic for ConfigurationPresenceAppointments.xaml
    /// </summary>
    public partial class ConfigurationPresenceAppointments : XWindow
    {
        #region Dependency Properties
        /// <summary>
        /// The owner type passed here is ConfigurationPresenceCalendarSync, not this class; the
        /// change callback only acts when the sender casts to ConfigurationPresenceAppointments.
        /// </summary>
        public static readonly DependencyProperty CalendarSyncButtonCaptionProperty = DependencyProperty.Register("CalendarSyncButtonCaption", typeof(string), typeof(ConfigurationPresenceCalendarSync), new PropertyMetadata(OnCalendarSyncButtonCaptionChanged));
        #endregion

        #region Properties

        [Description("Gets or sets the CalendarSyncButtonCaption property.")]
        [Category("CALBEREL Additional")]
        public string CalendarSyncButtonCaption
        {
            // Returns null until a caption is set, since the metadata gives no default value.
            get { return (string)GetValue(CalendarSyncButtonCaptionProperty); }
            set { SetValue(CalendarSyncButtonCaptionProperty, value); }
        }
        #endregion

        #region Creator + Destructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigurationPresenceAppointments()
        {
            InitializeComponent();

            // Register KeyDown event for delete shortcut
            this.PreviewKeyDown += ConfigurationPresenceAppointments_PreviewKeyDown;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Event Handler when user presses a key.
        /// </summary>
        private async void ConfigurationPresenceAppointments_PreviewKeyDown(object a_sender, KeyEventArgs a_e)
        {
            // Only the Delete key is handled; every other key passes through to the focused
            // control.
            if (Key.Delete == a_e.Key)
            {
                // Marked handled before any await, so the list view never sees the Delete key even
                // when nothing is selected.
                a_e.Handled = true;

                try
                {
                    // SelectedItem is read before the await; a selection change during the delete
                    // does not alter which appointment is removed.
                    var appointment = listView.SelectedItem as IAUPAppointment;
                    if (appointment != null)
                    {
                        // Without this view model as DataContext the key press is swallowed and
                        // nothing is deleted.
                        var viewModel = this.DataContext as CtrlPresenceProfilesViewModel;
                        if (viewModel != null)
                        {
                            // Get appointment name for announcement
                            string appointmentName = appointment.Status?.Name ?? Resource.ConfigurationPresenseAppointments_PresenceState;

                            // Delete the appointment
                            await viewModel.DeleteAppointmentAsync(appointment);

                            // Announce deletion to screen reader
                            string message = string.Format(Resource.ScreenReader_AppointmentDeleted, appointmentName);
                            // Announced only after the delete completes; if DeleteAppointmentAsync
                            // throws, the empty catch skips both the announcement and the refocus.
                            AnnounceToScreenReader(message);

                            // Restore focus to listView after deletion
                            listView?.Focus();
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Called when the window has been loaded.
        /// Sets up screen reader support and focuses the list view.
        /// </summary>
        private void OnLoaded(object a_sender, RoutedEventArgs e)
        {
            // Hands this window to the view model as its target control; skipped when the
            // DataContext is not this view model type.
            var model = this.DataContext as CtrlPresenceProfilesViewModel;
            if (model != null)
            {
                model.TargetControl = this;
            }

            InitializeAccessibility();
        }

        /// <summary>
        /// Initializes screen reader support and accessibility features.
        /// </summary>
        private void InitializeAccessibility()
        {
            // Read once at load; toggling enhanced accessibility later does not change focus
            // behaviour until the window reopens.
            bool isAccessibilityEnabled = AccessibilityHelper.IsEnhancedAccessibilityActivated();

            // Always set up selection changed handler for screen reader support
            if (listView != null)
            {
                // Subscribed on every load, so a second Loaded event would announce each selection
                // twice.
                listView.SelectionChanged += ListView_SelectionChanged;
            }

            // Focus listView only when screen reader is active
            if (isAccessibilityEnabled)
            {
                // Focus() alone can leave keyboard focus elsewhere inside a window; Keyboard.Focus
                // makes the list view the keyboard target.
                listView?.Focus();
                Keyboard.Focus(listView);

                // Announce to screen reader that the dialog is ready
                AnnounceToScreenReader(Resource.ScreenReader_AppointmentsWindowHelpText);
            }
        }

        /// <summary>
        /// Copies the caption onto SyncButton; a null caption leaves the current button content
        /// unchanged.
        /// </summary>
        private static void OnCalendarSyncButtonCaptionChanged(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_args)
        {
            ConfigurationPresenceAppointments dialog = a_dependencyObject as ConfigurationPresenceAppointments;
            if (dialog != null)
            {
                if (dialog.CalendarSyncButtonCaption != null)
                {
                    dialog.SyncButton.Content = dialog.CalendarSyncButtonCaption;
                }
            }
        }

        /// <summary>
        /// Handles selection changes in the ListView to announce appointment details to screen readers.
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first added item is announced, so a multi-selection reads out one
            // appointment.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                var selectedAppointment = e.AddedItems[0] as IAUPAppointment;
                if (selectedAppointment != null)
                {
                    // Get localized appointment details
                    string presenceState = selectedAppointment.Status?.Name ?? Resource.ConfigurationPresenseAppointments_PresenceState;
                    // The category fallback is used when TeamStatusText has no value.
                    string category = selectedAppointment.TeamStatusText?.Value ?? Resource.ConfigurationPresenseAppointments_Category; 
                    string createdBy = selectedAppointment.OriginName ?? Resource.ConfigurationPresenseAppointments_CreatedBy;

                    // Format announcement using localized resource string
                    string announcement = string.Format(
                        Resource.ScreenReader_AppointmentSelected,
                        presenceState,
                        category,
                        createdBy
                    );

                    // Announce to screen reader
                    AnnounceToScreenReader(announcement);
                }
            }
        }

        /// <summary>
        /// Announces a message to screen readers via the announcer text block.
        /// </summary>
        /// <param name="message">The message to announce</param>
        private async void AnnounceToScreenReader(string message)
        {
            // Blank messages would clear the announcer and announce nothing.
            if (string.IsNullOrWhiteSpace(message))
                return;

            try
            {                
                if (ScreenReaderAnnouncer != null)
                {
                    // Clear first to ensure the new text triggers the announcement
                    ScreenReaderAnnouncer.Text = string.Empty;                    
                    // The 50 ms gap lets screen readers see the empty text before the new one;
                    // setting the same message twice in a row would otherwise raise no change.
                    await System.Threading.Tasks.Task.Delay(50);                    
                    ScreenReaderAnnouncer.Text = message;
                }
            }
            catch
            {
                // Silently ignore errors - screen reader announcement is not critical
            }
        }

        #endregion
    }
}
