using JetBrains.Annotations;
using CALBEREL.XPhone.Extensions;
using Resources = CALBEREL.XPhone.Properties.Resource;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using CALBEREL.XPhone.Model.Extensions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    /// <summary>
    /// Used by LabelCreatorView to create and name a new call label
    /// </summary>
    /// <seealso cref="ViewModel"/>
    /// <seealso cref="IDataErrorInfo"/>
    public sealed class LabelCreatorViewModel : ViewModel, IDataErrorInfo
    {
        /// <summary>
        /// The create command
        /// </summary>
        private ICommand m_createLabelCommand;
        /// <summary>
        /// The label name
        /// </summary>
        private string m_labelName;
        /// <summary>
        /// The error message
        /// </summary>
        private string m_errorMessage;

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelCreatorViewModel" /> class.
        /// </summary>
        public LabelCreatorViewModel()
        {
            Logger.TRACE(() => "LabelCreatorViewModel constructed");
        }

        /// <summary>
        /// Gets or sets the name of the label.
        /// </summary>
        /// <value>
        /// The name of the label.
        /// </value>
        [CanBeNull]
        public string LabelName
        {
            get { return m_labelName; }
            set
            {
                if (m_labelName == value)
                    return;

                m_labelName = value;
                RaisePropertyChanged(() => LabelName);
                // Editing the name clears any earlier error so a stale message does not remain
                // next to new input.
                ErrorMessage = null;
            }
        }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        public string ErrorMessage
        {
            get { return m_errorMessage; }
            private set
            {
                if (m_errorMessage == value)
                    return;

                m_errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        /// <summary>
        /// Gets the create label command.
        /// </summary>
        /// <value>
        /// The create label command.
        /// </value>
        public ICommand CreateLabelCommand => m_createLabelCommand ?? (m_createLabelCommand = new RelayCommand<Window>(CreateLabel, a_window => !string.IsNullOrWhiteSpace(LabelName)));

        /// <summary>
        /// Creates or renames a call label and closes the view.
        /// </summary>
        /// <param name="a_window">The get window.</param>
        private void CreateLabel([CanBeNull] Window a_window)
        {
            try
            {
                // The label is not created here; the name is passed back through the window's Tag
                // for the opener to read after Close.
                if (a_window != null)
                {
                    // The untrimmed name is handed over, and without a window nothing happens and
                    // no error is shown.
                    a_window.Tag = LabelName;
                    a_window.Close();
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.GetDetailedMessage(Logger);
            }
        }

        #region Implementation of IDataErrorInfo
        /// <summary>Gets an error message indicating what is wrong with this object.</summary>
        /// <returns>An error message indicating what is wrong with this object.The default is an empty string ("").</returns>
        public string Error => null;

        /// <summary>Gets the error message for the property with the given name.</summary>
        /// <returns>The error message for the property. The default is an empty string ("").</returns>
        /// <param name="a_columnName">The name of the property whose error message to get.</param>
        public string this[string a_columnName]
        {
            get
            {
                switch (a_columnName)
                {
                    case nameof(ErrorMessage):
                        return ErrorMessage;
                    default:
                        return null;
                }
            }
        }
        #endregion
    }
}
