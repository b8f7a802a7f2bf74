/*
 * Backs an accessibility settings panel: it loads the focus indicator, its color and the toast
 * auto-focus flag through AccessibilityHelper, tracks user edits, and writes them back when a save
 * is requested. Initialize must run before edits count: until it succeeds, setter writes neither
 * mark the view model dirty nor show the restart notice. Saving is driven by a bool message on the
 * Configuration token. A true payload with pending edits writes all three values. Any handled
 * request that does not fail then answers with this instance on the same token. Errors are logged
 * and forwarded as exceptions on the ErrorMessage token.
 */
using CALBEREL.XPhone.Model.Extensions;
using System;
using CALBEREL.Atlas;
using Atlas = CALBEREL.Atlas;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.ViewModels
{
    internal sealed class CtrlAccessibilityViewModel : ViewModelBase
    {
        #region === Fields ===

        /// <summary>
        /// Set only by the property setters once initialized, and cleared only after every helper
        /// write in SaveConfiguration has succeeded; it decides whether a save request persists
        /// anything.
        /// </summary>
        private bool m_isDirty;
        /// <summary>
        /// Becomes true only at the end of a successful Initialize, so values loaded there do not
        /// count as user edits.
        /// </summary>
        private bool m_isInitialized;
        private bool m_showFocusIndicator;
        private bool m_autoFocusToast;
        private bool m_isApplicationRestartMessageVisible;
        private FocusIndicatorColor m_selectedFocusIndicatorColor;

        #endregion

        #region === Constructor ===

        /// <summary>
        /// The registration routes every bool sent on the Configuration token to SaveConfiguration;
        /// Cleanup removes it.
        /// </summary>
        public CtrlAccessibilityViewModel()
        {            
            // Apply current focus indicator color at application start
            AccessibilityHelper.IsEnhancedAccessibilityActivated();
            
            // Register for save trigger
            Messenger.Default.Register<bool>(
                this,
                MessengerToken.Configuration,
                SaveConfiguration);
        }
        #endregion

        #region === Properties ===

        /// <summary>
        /// Gets or sets whether to show focus indicators
        /// </summary>
        public bool ShowFocusIndicator
        {
            get => m_showFocusIndicator;
            set
            {
                // Skipping unchanged values avoids a redundant notification and keeps a rebind
                // with the same value from marking the view model dirty.
                if (m_showFocusIndicator == value)
                {
                    return;
                }
                
                m_showFocusIndicator = value;
                RaisePropertyChanged(() => ShowFocusIndicator);

                // Only this setting raises the restart notice; color and toast changes only mark
                // the view model dirty.
                if (m_isInitialized)
                {
                    m_isDirty = true;
                    IsApplicationRestartMessageVisible = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether to auto-focus toast notifications
        /// </summary>
        public bool AutoFocusToast
        {
            get => m_autoFocusToast;
            set
            {
                if (m_autoFocusToast == value)
                {
                    return;
                }
                
                m_autoFocusToast = value;
                RaisePropertyChanged(() => AutoFocusToast);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected focus indicator color
        /// </summary>
        public FocusIndicatorColor SelectedFocusIndicatorColor
        {
            get => m_selectedFocusIndicatorColor;
            set
            {
                if (m_selectedFocusIndicatorColor == value)
                {
                    return;
                }
                
                // The color is applied before the initialization check, so the value loaded in
                // Initialize is applied too, and a preview stays applied even if it is never
                // saved.
                m_selectedFocusIndicatorColor = value;
                RaisePropertyChanged(() => SelectedFocusIndicatorColor);
                
                // Apply the color immediately for preview
                AccessibilityHelper.ApplyFocusIndicatorColor(value);

                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the application restart message should be visible
        /// </summary>
        public bool IsApplicationRestartMessageVisible
        {
            get => m_isApplicationRestartMessageVisible;
            set
            {
                // Only show restart message after initialization is complete and user has changed something
                if (m_isInitialized)
                {
                    // Before initialization every write is dropped, so the field stays false and
                    // loading ShowFocusIndicator in Initialize cannot show the notice.
                    if (m_isApplicationRestartMessageVisible == value)
                    {
                        return;
                    }
                    
                    m_isApplicationRestartMessageVisible = value;
                    RaisePropertyChanged(() => IsApplicationRestartMessageVisible);
                }
            }
        }

        #endregion


        #region === Methods ===

        /// <summary>
        /// Initializes the accessibility control with current configuration.
        /// </summary>
        public void Initialize()
        {
            // A successful call makes later calls no-ops; a failed call leaves the flag false, so
            // Initialize can be retried.
            if (m_isInitialized)
            {
                return;
            }

            try
            {
                // Make sure we have a valid configuration
                if (XPConfigModel.Instance is not null)
                {
                    // Ensure configuration is loaded
                    _ = XPConfigModel.Instance.GetComponent<Model.XPComponentConfiguration>();
                }

                // Load current values from persistent storage
                ShowFocusIndicator = AccessibilityHelper.IsEnhancedAccessibilityActivated();
                // These assignments run before m_isInitialized is set, so they update the bindings
                // without marking the view model dirty.
                SelectedFocusIndicatorColor = AccessibilityHelper.GetFocusIndicatorColor();
                AutoFocusToast = AccessibilityHelper.IsAutoFocusToastActivated();
                
                XPConfigLog.Main.TRACE("CtrlAccessibilityViewModel initialized");
                // Set last so that an exception in any load step leaves the view model
                // uninitialized.
                m_isInitialized = true;
            }
            catch (Atlas.Connection.ATConnectionException eConnEx)
            {
                XPConfigLog.Main.ERROR(eConnEx);
                // Connection failures get a fixed resource message and other failures the detailed
                // message; both carry the Configuration token as Source so receivers can tell
                // where they came from.
                Messenger.Default.Send<Exception>(
                        new Exception(Resource.Configuration_NoServerConnection)
                        { Source = MessengerToken.Configuration.ToString() },
                        MessengerToken.ErrorMessage);
            }
            catch (Exception eEx)
            {
                XPConfigLog.Main.ERROR(eEx);
                Messenger.Default.Send<Exception>(
                        new Exception(eEx.GetDetailedMessage(XPConfigLog.Main))
                        { Source = MessengerToken.Configuration.ToString() },
                        MessengerToken.ErrorMessage);
            }
        }
        
        /// <summary>
        /// Saves the accessibility configuration to persistent storage.
        /// </summary>
        /// <param name="a_o">Objects as used in events.</param>
        private void SaveConfiguration(bool a_o)
        {
            // With a false payload or no pending edits, nothing is written and the method goes
            // straight to the confirmation message.
            try
            {
                // Update model only in case of setting/data set changes
                if (a_o && m_isDirty)
                {
                    // Check connection status first
                    if (XPConfigModel.Instance.State != Model.XPClientState.OnlineAndRunning
                        && XPConfigModel.Instance.State != Model.XPClientState.Reconnected)
                    {
                        XPConfigLog.Main.WARNING("Model state is {0} - throwing ServerNotAvailable exception.", XPConfigModel.Instance.State);
                        // This throw is caught by the handler below, so the error is reported,
                        // m_isDirty stays true and no confirmation is sent.
                        throw Atlas.Connection.ATConnectionException.ServerNotAvailable();
                    }

                    // Save focus indicator setting
                    AccessibilityHelper.SetFocusIndicator(ShowFocusIndicator);
                    
                    // Save focus indicator color preference
                    AccessibilityHelper.SaveFocusIndicatorColor(m_selectedFocusIndicatorColor);

                    // The three writes run in sequence; if a later one throws, earlier ones are
                    // already stored and the dirty flag stays set for the next attempt.
                    AccessibilityHelper.SetAutoFocusToast(AutoFocusToast);
                    
                    // Hide restart message after successful save
                    IsApplicationRestartMessageVisible = false;

                    // Reset dirty flag after successful save
                    m_isDirty = false;
                }

                // Sent whenever no exception occurred, including when nothing was saved; the
                // payload is this view model rather than a bool, so it does not reach this
                // instance's own save handler.
                Messenger.Default.Send(this, MessengerToken.Configuration);
            }
            catch (Atlas.Connection.ATConnectionException eConnEx)
            {
                XPConfigLog.Main.ERROR(eConnEx);
                Messenger.Default.Send<Exception>(
                    new Exception(Resource.Configuration_NoServerConnection)
                        { Source = MessengerToken.Configuration.ToString() },
                    MessengerToken.ErrorMessage);
            }
            catch (Exception eEx)
            {
                XPConfigLog.Main.ERROR(eEx);
                Messenger.Default.Send<Exception>(
                    new Exception(eEx.GetDetailedMessage(XPConfigLog.Main))
                        { Source = MessengerToken.Configuration.ToString() },
                    MessengerToken.ErrorMessage);
            }
        }
        
        public override void Cleanup()
        {
            // Unregistering stops further save requests reaching this instance; the log call
            // tolerates a missing logger.
            Messenger.Default.Unregister<bool>(this, MessengerToken.Configuration);
            base.Cleanup();
            XPConfigLog.Main?.TRACE("CtrlAccessibilityViewModel cleaned up");
        }
        
        #endregion
    }
}
