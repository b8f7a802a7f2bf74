/*
 * Builds the device list shown to the user, where each softphone telephony device can be replaced
 * by entries for its audio devices, and sets up connectivity, presence and navigation state for
 * the principal view model. UpdateConsolidatedDeviceCollection debounces its callers, builds the
 * new list with CreateSoftphoneAudioDevices, swaps it into m_consolidateddevicecollection and then
 * calls SetConsolidatedDeviceSelection, which looks the selection up in that swapped collection.
 * The Init methods fill properties from the connection server, telephony and presence components,
 * and hand selection changes to the UI thread through DispatcherHelper. The remaining handlers
 * react to messenger messages and configuration changes, and log exceptions instead of letting
 * them escape.
 */
#region using

using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel.Classes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    public sealed partial class PrincipalViewModel : ViewModel
    {
        #region methods

        /// <summary>
        /// Debounces rebuilds. Each call takes a ticket from
        /// m_updateConsolidateDeviceCollectionCount and waits 1.1 seconds. It gives up if another
        /// call has taken a newer ticket in the meantime, so a burst of calls within that window
        /// yields one rebuild, by the last caller. a_memberName is filled in with the calling
        /// member's name through CallerMemberName and is only used in the trace.
        /// </summary>
        private async void UpdateConsolidatedDeviceCollection([CallerMemberName]string a_memberName = "")
        {
            // With no telephony devices there is nothing to consolidate, and no ticket is taken,
            // so this call does not cancel a rebuild that is already pending.
            if (Devices == null)
            {
                return;
            }

            // Interlocked keeps concurrent callers from getting the same ticket. Example: calls at
            // 0 ms and 500 ms get tickets 1 and 2. When the first wakes at 1100 ms the counter
            // reads 2, so it returns and only the second one rebuilds.
            int ownUpdateCount = Interlocked.Increment(ref m_updateConsolidateDeviceCollectionCount);
            await Task.Delay(1100);
            // if m_updateConsolidateDeviceCollectionCount has changed, we can stop
            if (ownUpdateCount != m_updateConsolidateDeviceCollectionCount)
            {
                return;
            }

            Logger.TRACE(() => "Called from " + a_memberName, ATLogEventType.Auto, ATLogLevel.DebugHigh);
            // Starts with one plain entry per telephony device, in Devices order; the softphone
            // entries may be replaced below.
            var list = Devices.Select(a_x => new ConsolidatedDevice(a_x)).ToList();
            // Read once, so the softphone check below works against one consistent value.
            var selectedTelephonyDevice = SelectedDevice;

            // The softphone devices with IDs 2004 and 2064 are tracked separately, because their
            // positions in Devices decide where their audio entries are inserted. IndexOf gives -1
            // for a device that was not found, but each index is only used when its device exists.
            var softphoneDesktopDevice = Devices.FirstOrDefault(d => d.IsSoftphoneDevice() && d.ID == 2004);
            var softphoneWebDevice = Devices.FirstOrDefault(d => d.IsSoftphoneDevice() && d.ID == 2064);
            var indexSoftphoneDesktop = Devices.IndexOf(softphoneDesktopDevice);
            var indexSoftphoneWeb = Devices.IndexOf(softphoneWebDevice);

            var softphoneDevices = Devices.Where(d => d.IsSoftphoneDevice());
            if (softphoneDevices != null && softphoneDevices.Any())
            {
                // Audio entries replace the softphones only while the selected device is a
                // softphone; otherwise each softphone keeps its single plain entry.
                if (selectedTelephonyDevice.IsSoftphoneDevice())
                {
                    // Replace the devices which represent the softphones with devices which represent the audio devices
                    if (m_softphoneConfig?.Devices != null)
                    {
                        // All softphone entries are removed first, so the insert positions below
                        // are original Devices indexes applied to a shorter list. Softphones with
                        // other IDs get no replacement entries.
                        list.RemoveAll(a_x => a_x.TelephonyDevice.IsSoftphoneDevice());
                        // These hold how many entries more than the one removed softphone entry
                        // were inserted for each tracked softphone, so that the second insertion
                        // can be shifted past the first.
                        var deviceCountWeb = 0;
                        var deviceCountDesktop = 0;

                        foreach (var softphoneDevice in softphoneDevices)
                        {
                            var newDevices = CreateSoftphoneAudioDevices(softphoneDevice);

                            if (newDevices != null)
                            {
                                // When only one of the two tracked softphones is present, its
                                // entries go at its original index.
                                if (softphoneDesktopDevice != null && softphoneWebDevice == null && softphoneDevice == softphoneDesktopDevice)
                                {
                                    list.InsertRange(indexSoftphoneDesktop, newDevices);
                                }

                                if (softphoneDesktopDevice == null && softphoneWebDevice != null && softphoneDevice == softphoneWebDevice)
                                {
                                    list.InsertRange(indexSoftphoneWeb, newDevices);
                                }

                                if (softphoneDesktopDevice != null && softphoneWebDevice != null)
                                {
                                    // When both are present, the foreach follows Devices order, so
                                    // the softphone with the lower index is inserted first and the
                                    // later one is shifted by the first's count minus one.
                                    // Example: Devices [A, web, B, desktop] with two configured
                                    // audio devices, giving three entries each. After removal the
                                    // list is [A, B]. The web entries go at 1, giving A,w,w,w,B,
                                    // and deviceCountWeb is 2. The desktop entries then go at
                                    // 3+2=5, right after B.
                                    if (indexSoftphoneDesktop > indexSoftphoneWeb)
                                    {
                                        if (softphoneDevice == softphoneWebDevice && newDevices.Count > 0)
                                        {
                                            deviceCountWeb = newDevices.Count - 1;
                                            list.InsertRange(indexSoftphoneWeb, newDevices);
                                        }

                                        if (softphoneDevice == softphoneDesktopDevice && newDevices.Count > 0)
                                        {
                                            deviceCountDesktop = newDevices.Count - 1;
                                            list.InsertRange(indexSoftphoneDesktop + deviceCountWeb, newDevices);
                                        }
                                    }
                                    else
                                    {
                                        // The same case mirrored, with the desktop softphone
                                        // earlier in Devices than the web one.
                                        if (softphoneDevice == softphoneDesktopDevice && newDevices.Count > 0)
                                        {
                                            deviceCountDesktop = newDevices.Count - 1;
                                            list.InsertRange(indexSoftphoneDesktop, newDevices);
                                        }

                                        if (softphoneDevice == softphoneWebDevice && newDevices.Count > 0)
                                        {
                                            deviceCountWeb = newDevices.Count - 1;
                                            list.InsertRange(indexSoftphoneWeb + deviceCountDesktop, newDevices);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // HasOnlySoftphoneDevice is true when the list holds a softphone entry and no visible
            // non-softphone entry, so hidden hardphones do not count.
            HasSoftphoneDesktopDevice = softphoneDesktopDevice != null;
            var hasHardphoneDevices = list.Any(a_x => a_x.TelephonyDevice.IsVisible && !a_x.TelephonyDevice.IsSoftphoneDevice());
            HasOnlySoftphoneDevice = list.Any(a_x => a_x.TelephonyDevice.IsSoftphoneDevice()) && !hasHardphoneDevices;

            // The selection is recomputed after the swap because it is looked up in the swapped
            // collection.
            m_consolidateddevicecollection.Swap(list);
            SetConsolidatedDeviceSelection();
        }

        /// <summary>
        /// Returns one entry per audio device in m_softphoneConfig, plus one leading entry built
        /// from the first audio device with both flags true. For the softphone with ID 2064 the
        /// per-device entries use false, false; for any other softphone they use false, true. Two
        /// configured audio devices give three entries and none gives an empty list. A missing
        /// config or device, or any exception, gives null, which the caller skips.
        /// </summary>
        private List<ConsolidatedDevice> CreateSoftphoneAudioDevices(IXPDevice a_softphoneDevice)
        {
            try
            {
                if (m_softphoneConfig?.Devices == null || a_softphoneDevice == null)
                {
                    return null;
                }

                var softphoneDesktopDevice = Devices.FirstOrDefault(d => d.IsSoftphoneDevice() && d.ID == 2004);

                var softphoneWebDevice = Devices.FirstOrDefault(d => d.IsSoftphoneDevice() && d.ID == 2064);

                // SoftphoneParallelRinging is refreshed each time entries are built, and falls
                // back to false when the model or the telephony component is absent.
                SoftphoneParallelRinging = Model?.GetComponent<XPComponentTelephony>()?.GetSoftphoneParallelRinging() ?? false;

                var isDefaultDeviceHandled = false;
                var consolidatedDevices = new List<ConsolidatedDevice>();

                foreach (var device in m_softphoneConfig.Devices)
                {
                    ViewModel.Logger.TRACE("Device DisplayName={0} RenderID={1} CaptureID={2} CaptureName={3}", new[] { device.DisplayName, device.RenderID, device.CaptureID, device.CaptureName });

                    if (!isDefaultDeviceHandled)
                    {
                        // The lambda reads m_softphone.AudioDevices only when it is invoked, so it
                        // sees the softphone's list as it is at that later time.
                        consolidatedDevices.Add(new ConsolidatedDevice(a_softphoneDevice, device, () => m_softphone.AudioDevices, true, true));
                    }

                    if (a_softphoneDevice == softphoneWebDevice)
                    {
                        consolidatedDevices.Add(new ConsolidatedDevice(a_softphoneDevice, device, () => m_softphone.AudioDevices, false, false));
                    }
                    else
                    {
                        consolidatedDevices.Add(new ConsolidatedDevice(a_softphoneDevice, device, () => m_softphone.AudioDevices, false, true));
                    }

                    isDefaultDeviceHandled = true;
                }

                return consolidatedDevices;
            }
            catch (Exception a_e)
            {
                ViewModel.Logger.ERROR(a_e);
            }

            return null;
        }

        /// <summary>
        /// Picks the entry shown as selected. For a softphone selection with a config, that is the
        /// entry whose telephony device equals SelectedDevice and whose audio device equals the
        /// config's selected audio device. Otherwise it is the first entry for SelectedDevice. When
        /// nothing matches, the selection becomes null.
        /// </summary>
        private void SetConsolidatedDeviceSelection()
        {
            var selectedTelephonyDevice = SelectedDevice;
            ConsolidatedDevice result = null;

            if (m_softphoneConfig != null && selectedTelephonyDevice.IsSoftphoneDevice())
            {
                result = m_consolidateddevicecollection.FirstOrDefault(a_cd => ((object)a_cd.TelephonyDevice).Equals(selectedTelephonyDevice) && a_cd.AudioDevice != null && a_cd.AudioDevice.Equals(m_softphoneConfig.SelectedDevice));
            }
            else
            {
                result = m_consolidateddevicecollection.FirstOrDefault(a_x => ((object)a_x.TelephonyDevice).Equals(selectedTelephonyDevice));
            }

            SelectedConsolidatedDevice = result;
        }

        #region InitViewModel

        /// <summary>
        /// Initializes the connectivity.
        /// </summary>
        private void InitConnectivity()
        {
            // Mirrors the server connection in IsConnected and ConnectivityErrorMessage. With no
            // server at all, the previous error message is left as it was.
            var server = ComponentServer;

            if (server != null)
            {
                if (server.ConnectionState != ATConnectionState.Connected)
                {
                    IsConnected = false;
                    ConnectivityErrorMessage = server.ConnectionStateDescription;
                    Logger.TRACE("Not connected: {0}", new object[] { ConnectivityErrorMessage });
                }
                else
                {
                    IsConnected = true;
                    ConnectivityErrorMessage = String.Empty;
                    Logger.TRACE("Connected");
                }
            }
            else
            {
                IsConnected = false;
                Logger.TRACE("Not connected");
            }


            RefreshTelephonyState();

            var telephony = ComponentTelephony;

            if (telephony != null)
            {
                // CheckBeginInvokeOnUI runs the action at once when already on the UI thread and
                // queues it otherwise, so the trace that follows may be logged before
                // SelectedDevice is actually set.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    SelectedDevice = telephony.ActiveDevice;
                });
                Logger.TRACE("InitConnectivity: set device {0}", new object[] { telephony.ActiveDevice });

                // Each forwarding is paired with an empty string to fit the tuple type of
                // ConsolidatedForwardingList; ActiveForwarding below uses the same pairing.
                var consolidatedList = new List<Tuple<XPForwarding, string>>();
                foreach (var forwarding in telephony.Forwarding)
                {
                    consolidatedList.Add(Tuple.Create(forwarding, ""));
                }

                // The collection captures the calling thread's SynchronizationContext, which is
                // null on a thread that has none.
                ConsolidatedForwardingList = new ATReadOnlyObservableCollectionVM<Tuple<XPForwarding, string>>(consolidatedList, SynchronizationContext.Current);

                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    ActiveForwarding = Tuple.Create(telephony.ActiveForwarding, "");
                });
                Logger.TRACE("InitConnectivity: set active forwarding {0}", new object[] { telephony.ActiveForwarding });
            }
            else
            {
                Logger.TRACE("Telephony not available");
            }

            // Presence state is set whether or not telephony is available.
            SetIsPresenceOnline();
        }

        /// <summary>
        /// A disabled presence counts as online, so offline is reported only for an enabled
        /// presence that is not online, or when there is no presence object.
        /// </summary>
        private void SetIsPresenceOnline()
        {
            var presence = MasterViewModel.Instance.Presence;
            IsPresenceOnline = presence != null && (presence.IsOnline || !presence.IsEnabled);
            Logger.TRACE("Presence is {0}", new object[] { IsPresenceOnline ? "online" : "offline" });
        }

        /// <summary>
        /// Initializes the initial presence setting
        /// </summary>
        private void InitPresence()
        {
            // Precondition: MasterViewModel.Instance.Presence and its UserPresence must already be
            // set, since both are dereferenced here.
            var presence = MasterViewModel.Instance.Presence.UserPresence;
            PresenceDisplayText = presence.TeamStatusText;
            PresenceDisplayTooltipText = presence.PeriodDisplay;
            Note = presence.CompanyStatusText;

            SetThumbButtonVisibility();
        }

        /// <summary>
        /// Fills the navigation with fixed sample items and counts. The conversation item is
        /// preselected and gets a bare Window as its view.
        /// </summary>
        private void InitNavigationItemsDesignMode()
        {
            var contacts = new RootNavigationItem("Contacts", this)
            {
                Entry = "Contacts",
                Icon = "SingleUserDrawingBrush",
                IconChecked = "SingleUserHoverDrawingBrush",
                HasCount = true,
                Count = 9
            };

            var journal = new RootNavigationItem("Journal", this)
            {
                Entry = "Journal",
                Icon = "JournalDrawingBrush",
                IconChecked = "JournalHoverDrawingBrush",
                HasCount = true,
                Count = 23
            };

            var conversations = new ConversationNavigationItem(Resource.Principal_PrepareGroupConversationText, "Max Sample", this)
            {
                Entry = "Max Sample",
                View = new Window(),
                Icon = "PhoneGreyDrawingBrush",
                IconChecked = "PhoneGreyHoverDrawingBrush"
            };

            var navigationItems = new ATObservableCollection<NavigationItem>(true)
            {
                contacts,
                journal,
                conversations
            };

            NavigationItems = navigationItems;
            SelectedItem = conversations;
        }

        #endregion



        /// <summary>
        /// Handles the selected consolidated device callback messages.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void HandleSelectedConsolidatedDeviceCallbackMessage(SelectedConsolidatedDeviceCallbackMessage args)
        {
            // Only GetSelectedDevice is answered, by passing the current selection, which may be
            // null, to the sender's callback; other states are ignored. A null message becomes an
            // exception that the catch below logs, so nothing propagates back to the messenger.
            try
            {
                if (args == null)
                {
                    throw new Exception("Null MessengerViewControllerState argument on HandleMessages(...) call.");
                }

                switch (args.State)
                {
                    case ViewControllerMessageState.GetSelectedDevice:
                        {
                            args.CallBack(SelectedConsolidatedDevice);
                        }
                        break;
                }
            }
            catch (Exception a_e)
            {
                Logger.ERROR(a_e);
            }
        }

        /// <summary>
        /// Handles the view controller messages.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void HandleViewControllerMessages(ViewControllerMessage args)
        {
            // HideMainWindow closes the window and OpenHelp opens the documentation URL from
            // MasterViewModel with the message's topic. Other states do nothing, and failures,
            // including a null message, are only logged.
            try
            {
                if (args == null)
                {
                    throw new Exception("Null MessengerViewControllerState argument on HandleMessages(...) call.");
                }

                switch (args.State)
                {
                    case ViewControllerMessageState.HideMainWindow:
                        {
                            CloseWindow();
                        }
                        break;

                    case ViewControllerMessageState.OpenHelp:
                        {
                            DocumentationHelper.Open(MasterViewModel.Instance.DocumentationUrl, args.HelpTopicID);
                        }
                        break;
                }
            }
            catch (Exception a_e)
            {
                Logger.ERROR(a_e);
            }
        }

        /// <summary>
        /// This function gets called by the model when a property of the configuration it listens to changes.
        /// The aim is, to check for the availability of the team functions when the user changes the workplace. If the team functions aren't available,
        /// they will be turned off automatically by calling the TeamPanelHelper.DisableAppBarModeOnExit function.
        /// </summary>
        /// <param name="a_configuration">The observed object.</param>
        /// <param name="args">The event arguments.</param>
        private static void WorkplaceChanged(XPComponentConfiguration a_configuration, PropertyChangedEventArgs args)
        {
            try
            {
                // The TeamList is a property which needs a workingplace as a prerequisite and uses a dedicated API route.
                // Since the availability of the team functions are checked there, we don't need to check them seperately.
                if (!MasterViewModel.Instance.Contacts.TeamList.IsAvailable())
                {
                    // Both steps run only when the team list is unavailable; an exception from
                    // either one is logged and swallowed.
                    TeamPanelHelper.DisableAppBarModeOnExit();
                    MasterViewModel.Instance.ApplicationController.Send(null, ApplicationControllerState.ExitTeamPanel, true);
                }
            }
            catch (Exception a_e)
            {
                Logger.ERROR(a_e);
            }
        }

        /// <summary>
        /// Data Roaming change has been raised.
        /// </summary>
        private void DataRoamingChanged()
        {
            try
            {
                PresenceExternalClientConnect.Instance.OnDataRoamingChanged();
            }
            catch (Exception a_e)
            {
                Logger.ERROR(a_e);
            }
        }

        private void ClientTemplateChanged()
        {
            try
            {

                // Hotkeys are re-registered on the UI thread, and only when HotkeyHandler.Target
                // is set. Unregistering first clears the registrations made before the template
                // change.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    if (HotkeyHandler.Target != null)
                    {
                        m_hotkeyManager.UnregisterHotkeys();
                        m_hotkeyManager.RegisterHotkeys();
                    }
                });

                PresenceExternalClientConnect.Instance.OnClientTemplateChanged();
                // Bindings to CanOpenDeviceManager are told to re-read it after the template
                // change.
                RaisePropertyChanged(() => CanOpenDeviceManager);
            }
            catch (Exception a_e)
            {
                Logger.ERROR(a_e);
            }
        }


        /// <summary>
        /// Builds the three root navigation items, contacts, appointments and journal in that
        /// order, and keeps their badge counts current.
        /// </summary>
        private void InitNavigationItems()
        {
            UserControl ctrlContacts = null;
            // Messenger.Default.Send delivers synchronously, so each callback has assigned its
            // control before the next line runs. If no recipient handles a message, the control
            // stays null and the item gets no view.
            Messenger.Default.Send(CreateUserControlCallbackMessage.CreateCtrlContacts(a_wnd => ctrlContacts = a_wnd));
            UserControl ctrlJournal = null;
            Messenger.Default.Send(CreateUserControlCallbackMessage.CreateCtrlJournal(a_wnd => ctrlJournal = a_wnd));
            UserControl ctrlAppointments = null;
            Messenger.Default.Send(CreateUserControlCallbackMessage.CreateCtrlAppointments(a_wnd => ctrlAppointments = a_wnd));

            m_contactsNavigationItem = new RootNavigationItem(Resource.Principal_Contacts, this)
            {
                Entry = Resource.Principal_Contacts,
                View = ctrlContacts,
                Icon = "SingleUserDrawingBrush",
                IconChecked = "SingleUserHoverDrawingBrush"
            };

            // The appointments count is computed once here and is kept current by the
            // PropertyChanged subscriptions at the end of this method.
            m_appointmentsNavigationItem = new RootNavigationItem(Resource.Principal_Appointments, this)
            {
                Entry = Resource.Principal_Appointments,
                View = ctrlAppointments,
                Icon = "AppointmentsDrawingBrush",
                IconChecked = "AppointmentsHoverDrawingBrush",
                Count = CalculateExpiredRemindersAndActiveMeetings()
            };

            m_journalNavigationItem = new RootNavigationItem(Resource.Principal_Journal, this)
            {
                Entry = Resource.Principal_Journal,
                View = ctrlJournal,
                Icon = "JournalDrawingBrush",
                IconChecked = "JournalHoverDrawingBrush"
            };

            var navigationItems = new ATObservableCollection<NavigationItem>(true)
            {
                m_contactsNavigationItem,
                m_appointmentsNavigationItem,
                m_journalNavigationItem
            };

            NavigationItems = navigationItems;

            // The bridges copy the journal's NewEntriesCount into the journal item's Count, and
            // the federation's NewSubscribeRequestsCount into the contacts item's Count. Both
            // bridges report to the same handler,
            // MissedCallsJournalBindingBridgeOnPropertyChanged.
            m_missedCallsJournalBindingBridge = new ManualOneWayBindingBridge(MasterViewModel.Instance.Journal.NewEntriesCounter,
                                                                                "NewEntriesCount",
                                                                            m_journalNavigationItem,
                                                                                "Count");
            m_missedCallsJournalBindingBridge.Start();
            m_missedCallsJournalBindingBridge.PropertyChanged += MissedCallsJournalBindingBridgeOnPropertyChanged;

            m_newFederationRequestBindingBridge = new ManualOneWayBindingBridge(MasterViewModel.Instance.Federation,
                                                                                "NewSubscribeRequestsCount",
                                                                                m_contactsNavigationItem,
                                                                                "Count");
            m_newFederationRequestBindingBridge.Start();
            m_newFederationRequestBindingBridge.PropertyChanged += MissedCallsJournalBindingBridgeOnPropertyChanged;

            //Subscribe the event-handler to the different properties for changes that affects the number of represented items in the appointments.
            MasterViewModel.Instance.Contacts.Reminder.PropertyChanged += ExpiredRemindersAndActiveMeetingsPropertyChanged;
            // Each call to this method adds these handlers again, so a second call makes every
            // change run the handler once per subscription.
            MasterViewModel.Instance.Journal.PropertyChanged += ExpiredRemindersAndActiveMeetingsPropertyChanged;
            MasterViewModel.Instance.Meeting.PropertyChanged += ExpiredRemindersAndActiveMeetingsPropertyChanged;
        }

        #endregion
    }
}
