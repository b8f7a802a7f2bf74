namespace AddInOutlookApp.Conference
{
    using System.Windows;
    using Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// Interaction logic for MeetingOptionsDialog.
    /// </summary>
    public partial class MeetingOptionsDialog : Window
    {
        private readonly AppointmentItem m_appointmentItem;
        private readonly ConferenceMeetingData m_conferenceMeetingData;

        /// <summary>
        /// Initializes a new instance of the <see cref="MeetingOptionsDialog"/> class.
        /// </summary>
        /// <param name="a_conferenceMeetingData">The conference meeting data.</param>
        /// <param name="a_appointmentItem">The appointment item.</param>
        public MeetingOptionsDialog(ConferenceMeetingData a_conferenceMeetingData, AppointmentItem a_appointmentItem)
        {
            // InitializeComponent builds the XAML tree and wires the Loaded handler before the
            // fields are set.
            this.InitializeComponent();

            m_appointmentItem = a_appointmentItem;
            m_conferenceMeetingData = a_conferenceMeetingData;
        }

        /// <summary>
        /// Handles the <see cref="FrameworkElement.Loaded"/> event of the window.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The view model is only initialized if the DataContext is a
            // MeetingOptionsDialogViewModel; otherwise the meeting data never reaches the view.
            if (this.DataContext is MeetingOptionsDialogViewModel viewModel)
            {
                // Deferred to Loaded rather than the constructor so a DataContext assigned after
                // construction is still used.
                viewModel.Initialize(m_conferenceMeetingData, m_appointmentItem);
            }
        }
    }
}
