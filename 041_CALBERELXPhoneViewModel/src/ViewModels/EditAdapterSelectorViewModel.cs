using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using CALBEREL.Atlas.VDir.Contacts;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using CALBEREL.Atlas.Log;
using System.Windows;
using System.Windows.Input;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    /// <summary>
    /// <c>EditAdapterSelectorViewModel</c> is the viewmodel for the adapter selection window.
    /// </summary>
    public sealed class EditAdapterSelectorViewModel : ViewModel
    {
        #region Attributes

        /// <summary>
        /// holds and returns the select adapter command
        /// </summary>
        private ICommand m_saveCommand;

        /// <summary>
        /// holds and returns the selected adapter
        /// </summary>
        private IVDCAdapter m_selectedAdapter;
        /// <summary>
        /// holds and returns the list of available adapters
        /// </summary>
        private IList<IVDCAdapter> m_adapters;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="EditAdapterSelectorViewModel"/> class.
        /// </summary>
        public EditAdapterSelectorViewModel()
            {
            Logger.TRACE(() => "EditAdapterSelectorViewModel constructed");
            }

        #region Properties

        public IVDCAdapter SelectedAdapter
        {
            get { return m_selectedAdapter; }
            set
            {
                // Skips the change notification when the same adapter is set again, so bindings
                // are not refreshed needlessly.
                if (m_selectedAdapter == value)
                    return;
                m_selectedAdapter = value;
                RaisePropertyChanged(() => SelectedAdapter);
            }
        }

        public IList<IVDCAdapter> Adapters
        {
            get { return m_adapters; }
            set
            {
                m_adapters = value;
                RaisePropertyChanged(() => Adapters);
                // A null list leaves the previous selection in place rather than clearing it.
                if (m_adapters != null)
                {
                    // Preselects the first entry so the save command can run without a user click;
                    // an empty list yields null, which keeps saving disabled until a selection is
                    // made.
                    SelectedAdapter = m_adapters.FirstOrDefault();
                }
            }
        }


        /// <summary>
        /// Gets the save command.  This is a relayed command, i.e.
        /// it calls a local method.
        /// </summary>
        /// <value>The command that confirms the selected adapter and closes the window.</value>
        public ICommand SaveCommand => m_saveCommand ?? ( m_saveCommand = new RelayCommand<Window>( Save, a_w => SelectedAdapter != null ) );
        #endregion

        /// <summary>
        /// Save the current selected value.
        /// </summary>
        private void Save(Window a_window)
            {
            // Without a window parameter the command does nothing.
            if( a_window != null )
                {
                // Setting DialogResult to true is what reports a positive result to the caller of
                // ShowDialog.
                a_window.DialogResult = true;
                a_window.Close();
                }
            }
        }
}
