using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    /// <summary>
    /// Dialog ViewModel to ask how long a presence pattern stays set (CustomValidityPeriod view).
    /// </summary>
    public sealed class CustomValidationPeriodViewModel : ViewModel
    {
        private IAUPAppointmentPattern m_appointmentPattern;

        /// <summary>
        /// gets the title of the dialog for binding purpose
        /// </summary>
        public string Title => Resource.CustomValidationPeriod_Title;

        /// <summary>
        /// gets or sets the pattern whose period is asked for
        /// </summary>
        public IAUPAppointmentPattern AppointmentPattern
        {
            get { return m_appointmentPattern; }
            set { Set(() => AppointmentPattern, ref m_appointmentPattern, value); }
        }
    }
}
