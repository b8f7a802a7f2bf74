using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    /// <summary>
    /// Default infotoaster ViewModel.
    /// </summary>
    /// <remarks>Implement specific toaster ViewModels and reference them in rsd template file.</remarks>
    public sealed class InfoToasterViewModel : ViewModel
    {
        /// <summary>
        /// Creates a new instance of <see cref="InfoToasterViewModel"/>.
        /// </summary>
        /// <param name="a_contactToast">The contact toast that should be presented.</param>
        public InfoToasterViewModel(XPContactToast a_contactToast)
        {
            Toast = a_contactToast;
        }

        /// <summary>
        /// Gets the contacttoast that should be presented.
        /// </summary>
        public XPContactToast Toast { get; }
    }
}
