namespace CALBEREL.XPhone.Views
{
    using CALBEREL.Atlas.Log;
    using CALBEREL.XPhone.Properties;
    using System;
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;
    using System.Windows.Threading;

    /// <summary>
    /// Custom automation peer for CtrlSms control that overrides the automation name provider
    /// to prevent the parent tab from overriding the control's accessible name.
    /// </summary>
    internal class CtrlSmsAutomationPeer : UserControlAutomationPeer
    {
        /// <summary>
        /// Kept so the names and help text read from and written to the owner's attached automation
        /// properties stay in step.
        /// </summary>
        private readonly CtrlSms _owner;

        public CtrlSmsAutomationPeer(CtrlSms owner) : base(owner)
        {
            this._owner = owner;
        }

        /// <summary>
        /// Gets the class name for the automation peer.
        /// </summary>
        protected override string GetClassNameCore()
        {
            return nameof(CtrlSms);
        }

        /// <summary>
        /// Gets the automation control type for this control.
        /// Pane is appropriate for configuration controls that group related settings.
        /// </summary>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Pane;
        }

        /// <summary>
        /// Override the automation name to prevent parent tab from overriding it.
        /// </summary>
        protected override string GetNameCore()
        {
            // A name set on the owner wins, which keeps an enclosing tab from supplying the name.
            var name = AutomationProperties.GetName(this._owner);
            if (!string.IsNullOrEmpty(name))
            {
                return name;
            }

            // Fallback to resource if no name is set
            try
            {
                // If the resource lookup throws, the literal name below is returned instead, so
                // the pane never has an empty name.
                return Resource.ScreenReader_SmsConfigurationControl;
            }
            catch
            {
                return "SMS Configuration";
            }
        }

        /// <summary>
        /// Gets the help text for screen readers.
        /// </summary>
        protected override string GetHelpTextCore()
        {
            // Help text set by SetControlDescriptionForScreenReader takes precedence over the
            // resource fallback.
            var helpText = AutomationProperties.GetHelpText(this._owner);
            if (!string.IsNullOrEmpty(helpText))
            {
                return helpText;
            }

            // Fallback to resource if no help text is set
            try
            {
                return Resource.ScreenReader_SmsConfigurationControlHelp;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Triggers screen reader announcement for important state changes.
        /// Uses a temporary help text change to trigger the announcement.
        /// </summary>
        public void RaiseAutomationNotification(string message, string activityId = "")
        {
            try
            {
                // Empty messages are skipped, which avoids a help text change that would announce
                // nothing.
                if (string.IsNullOrEmpty(message)) return;

                // Store original help text
                var originalHelpText = AutomationProperties.GetHelpText(this._owner);
                
                // Temporarily set help text to the message to trigger change event
                AutomationProperties.SetHelpText(this._owner, message);
                
                // Raise the change event for help text
                this.RaisePropertyChangedEvent(AutomationElementIdentifiers.HelpTextProperty, originalHelpText, message);
                
                // Restore original help text after a brief delay
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    try
                    {
                        // Runs at Background priority, after the change event has been handled. If
                        // another notification arrives before this runs, its captured "original"
                        // is the previous message, so help text may not return to the first value.
                        AutomationProperties.SetHelpText(this._owner, originalHelpText);
                    }
                    catch
                    {
                        // Ignore errors when restoring
                    }
                }));
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
        }
    }
}
