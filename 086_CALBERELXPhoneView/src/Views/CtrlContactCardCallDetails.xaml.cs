/*
 * Announces call-detail changes to screen readers when the control loads, and when it gets a
 * non-null data context. To do this it briefly swaps its UI Automation help text for a resource
 * message and raises a help-text property-changed event from its automation peer. A background
 * dispatcher callback then puts the previous help text back. Exceptions in these paths are logged
 * through the master view model's logger instead of being thrown. A custom automation peer
 * presents the control to UI Automation as a pane with its own class name.
 */
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModel;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CALBEREL.XPhone.View.Views
{
    public partial class CtrlContactCardCallDetails : UserControl
    {
        public CtrlContactCardCallDetails()
        {
            InitializeComponent();
            Loaded += CtrlContactCardCallDetails_Loaded;
            Unloaded += CtrlContactCardCallDetails_Unloaded;
            DataContextChanged += CtrlContactCardCallDetails_DataContextChanged;
        }

        /// <summary>
        /// Detaches the three handlers wired in the constructor. Nothing in this class attaches
        /// them again, so after the first unload the control makes no further announcements.
        /// </summary>
        private void CtrlContactCardCallDetails_Unloaded(object sender, RoutedEventArgs e)
        {
            Loaded -= CtrlContactCardCallDetails_Loaded;
            Unloaded -= CtrlContactCardCallDetails_Unloaded;
            DataContextChanged -= CtrlContactCardCallDetails_DataContextChanged;
        }

        private void CtrlContactCardCallDetails_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                AnnounceToScreenReader(Resource.ScreenReader_CallDetailsLoaded);
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Only a non-null new context is announced, so clearing the data context raises no
        /// announcement.
        /// </summary>
        private void CtrlContactCardCallDetails_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (e.NewValue != null)
                {
                    AnnounceToScreenReader(Resource.ScreenReader_CallDetailsContentUpdated);
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        private void AnnounceToScreenReader(string message)
        {
            try
            {
                if (string.IsNullOrEmpty(message))
                    return;

                // FromElement returns an existing peer. CreatePeerForElement builds one through
                // OnCreateAutomationPeer, so the peer is a
                // CtrlContactCardCallDetailsAutomationPeer.
                var peer = UIElementAutomationPeer.FromElement(this);
                if (peer == null)
                    peer = UIElementAutomationPeer.CreatePeerForElement(this);

                if (peer != null)
                {
                    // The old help text is captured before it is overwritten so the queued
                    // callback can restore it. The property-changed event carries both the old and
                    // the new value.
                    var oldHelpText = AutomationProperties.GetHelpText(this);
                    AutomationProperties.SetHelpText(this, message);
                    peer.RaisePropertyChangedEvent(AutomationElementIdentifiers.HelpTextProperty, oldHelpText, message);

                    // Background priority defers the restore until higher-priority dispatcher work
                    // has run, so the message stays set while the event is delivered.
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                        new Action(() =>
                        {
                            try
                            {
                                // Any error while restoring is swallowed so it cannot surface from
                                // the dispatcher queue.
                                AutomationProperties.SetHelpText(this, oldHelpText);
                            }
                            catch { }
                        }));
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Makes UI Automation use the custom peer below instead of the default one.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new CtrlContactCardCallDetailsAutomationPeer(this);
        }
    }

    /// <summary>
    /// Peer that reports the control as a Pane with class name "CallDetailsControl".
    /// </summary>
    internal class CtrlContactCardCallDetailsAutomationPeer : UserControlAutomationPeer
    {
        private readonly CtrlContactCardCallDetails _owner;

        public CtrlContactCardCallDetailsAutomationPeer(CtrlContactCardCallDetails owner)
            : base(owner)
        {
            _owner = owner;
        }

        protected override string GetClassNameCore()
        {
            return "CallDetailsControl";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Pane;
        }
    }
}
