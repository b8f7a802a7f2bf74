/*
 * Shows the log manager's categories for editing and writes their levels back when the
 * configuration dialog asks to save. Initialize fills the collection once, sorted by category, and
 * subscribes to each entry so the tri-state all-checked value is recomputed. The constructor
 * registers for the dialog's bool message, which runs SaveConfiguration; that method answers by
 * sending this instance back on the same token. Failures when opening the log folder or saving are
 * sent as error messages, not thrown. Cleanup has to run to drop the messenger registration and
 * the category handlers.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.ViewModels
{
    /// <summary>
    /// View model of the logging page: one entry per client log category, switched fully on or off,
    /// written to the log manager when the configuration dialog saves.
    /// </summary>
    internal sealed class CtrlLoggingViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Filled only by Initialize and never cleared; each entry stays subscribed to
        /// Category_PropertyChanged until Cleanup.
        /// </summary>
        private readonly ObservableCollection<LoggingCategoryData> m_categories = new ObservableCollection<LoggingCategoryData>();
        private ICommand m_openLogFolderCommand;
        private bool m_editable;
        /// <summary>
        /// Keeps Initialize from adding categories twice and SaveConfiguration from writing before
        /// they exist.
        /// </summary>
        private bool m_isInitialized;

        #endregion

        #region Construction

        public CtrlLoggingViewModel()
        {
            // A true message asks to save; false still gets the acknowledgement sent at the end of
            // SaveConfiguration.
            Messenger.Default.Register<bool>(this, MessengerToken.Configuration, SaveConfiguration);
        }

        #endregion

        #region Properties

        public ObservableCollection<LoggingCategoryData> Categories => m_categories;

        /// <summary>
        /// False when the log manager is read-only or the server does not let the user edit the log
        /// settings.
        /// </summary>
        public bool Editable
        {
            get => m_editable;
            private set
            {
                if (m_editable == value)
                {
                    return;
                }

                m_editable = value;
                RaisePropertyChanged(() => Editable);
            }
        }

        /// <summary>
        /// True if all categories log, false if none does, null if some do.
        /// </summary>
        public bool? AllCategoriesChecked
        {
            get
            {
                // On an empty collection All returns true, so with no categories the value is
                // true.
                if (m_categories.All(a_c => a_c.Enabled == true))
                {
                    return true;
                }

                // Example: Enabled values true, false, true fail both All checks and give null.
                return m_categories.All(a_c => a_c.Enabled == false) ? false : (bool?)null;
            }
            set
            {
                foreach (var category in m_categories)
                {
                    // Null from an indeterminate checkbox maps to false, so that click clears
                    // every category.
                    category.Enabled = value == true;
                }
            }
        }

        /// <summary>
        /// Created on first access and cached.
        /// </summary>
        public ICommand OpenLogFolderCommand => m_openLogFolderCommand ?? (m_openLogFolderCommand = new RelayCommand(OpenLogFolder));

        #endregion

        #region Methods

        /// <summary>
        /// Reads the current categories of the log manager.
        /// </summary>
        public void Initialize()
        {
            if (m_isInitialized)
            {
                return;
            }

            var logManager = ATLogManagerBase.Instance;
            var clientData = XPConfigModel.Instance?.GetComponent<XPComponentConfiguration>()?.ClientData;
            // Without client data the server is taken to allow editing; example: IsReadOnly false
            // and clientData null give true.
            Editable = !logManager.IsReadOnly && (clientData == null || clientData.AllowEditLogSettings);

            // Each entry copies Editable as it is now; the setter is only called above.
            foreach (var categoryInfo in logManager.GetConfiguration().Values.OrderBy(a_c => a_c.LogLevelCategory))
            {
                var category = new LoggingCategoryData(categoryInfo) { Editable = Editable };
                category.PropertyChanged += Category_PropertyChanged;
                m_categories.Add(category);
            }

            // Adding entries raises no Enabled change, so the all-checked value is refreshed once
            // here.
            RaisePropertyChanged(() => AllCategoriesChecked);
            m_isInitialized = true;
            XPConfigLog.Main.TRACE("CtrlLoggingViewModel initialized");
        }

        private void Category_PropertyChanged(object a_sender, PropertyChangedEventArgs a_e)
        {
            if (a_e.PropertyName == nameof(LoggingCategoryData.Enabled))
            {
                RaisePropertyChanged(() => AllCategoriesChecked);
            }
        }

        private void OpenLogFolder()
        {
            try
            {
                Process.Start(ATLogManagerBase.Instance.GetLogFolder());
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                // Source carries the configuration token's name so the receiver can tell where the
                // error came from.
                Messenger.Default.Send(new Exception(ex.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Answers the configuration dialog; on save the levels are written only if one changed.
        /// </summary>
        private async void SaveConfiguration(bool a_save)
        {
            try
            {
                // Cancel, an uninitialized page or a read-only state skip the write, but the
                // acknowledgement below is still sent.
                if (a_save && m_isInitialized && Editable)
                {
                    var logManager = ATLogManagerBase.Instance;
                    var stored = logManager.GetConfiguration();
                    // Writes only if a category's level differs from the stored one; example:
                    // stored Debug and edited Info. Categories missing from the stored set don't
                    // count.
                    if (m_categories.Any(a_c => stored.TryGetValue(a_c.CategoryInfos.LogLevelCategory, out var info) && info.LogLevel != a_c.CategoryInfos.LogLevel))
                    {
                        // The full set of categories is saved, not just the changed ones; a
                        // duplicate category key would make ToDictionary throw.
                        await logManager.SaveConfigurationAsync(m_categories.ToDictionary(a_c => a_c.CategoryInfos.LogLevelCategory, a_c => a_c.CategoryInfos)).ContinueWithThreadPool(false);
                    }
                }

                // Sent only when no exception occurred; on failure an error message goes out
                // instead.
                Messenger.Default.Send(this, MessengerToken.Configuration);
            }
            catch (ATConnectionException ex)
            {
                XPConfigLog.Main.ERROR(ex);
                // Connection failures get a fixed no-server text instead of the exception details.
                Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(new Exception(ex.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        public override void Cleanup()
        {
            // Without this the instance would keep answering the dialog's save messages.
            Messenger.Default.Unregister<bool>(this, MessengerToken.Configuration);
            foreach (var category in m_categories)
            {
                category.PropertyChanged -= Category_PropertyChanged;
            }

            base.Cleanup();
            XPConfigLog.Main?.TRACE("CtrlLoggingViewModel cleaned up");
        }

        #endregion
    }
}
