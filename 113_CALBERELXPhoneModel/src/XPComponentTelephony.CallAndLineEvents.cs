using CALBEREL.Atlas;

using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Fmc;

using Microsoft.Win32;

using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;

using static System.Environment;


#pragma warning disable 0618 // Will be removed

namespace CALBEREL.XPhone.Model {
	/// <summary>
	/// Telephony (TAPI) component class.
	/// </summary>
	public partial class XPComponentTelephony : XPComponent {

		#region Call events

		private void m_client_OnCallChange(object sender, ATTClientCallEventArgs e) {
			var xpf = e.Call.Extensions.Find<XPCall>();
			if (xpf == null) {
				return;
			}
			// Idle and Unknown are only traced, so a finished call is never published or merged.
			if (e.NewState == enumCallStates.CS_IDLE || e.NewState == enumCallStates.CS_UNKNOWN) {
				XPLog.Telephony.TRACE(xpf);
				return;
			}
			XPLog.Telephony.TRACE(xpf);
			InitAgentONDCall(xpf);
			if (xpf.IsPublished == false) {
				if (e.Call.HasFlags(enumCallStateFlags.CSA_CONF_MASTER)) {
					// Handle CSA_CONF_MASTER - must be the first call of event CallListChanged with initial ClientEventType==Added.
					// The calls of a conference are added one by one via CallListChanged. 
					// The call list may not be complete when we receive the first call.
					// Wait until we will received the CSA_CONF_MASTER call.
					XPConversation conv;
					// The factory only builds media for the call that raised this event; the other
					// calls in the list get null and are skipped, so only this call is created
					// here. It becomes the self member of the new conference conversation.
					if ((conv = MergeCTIConference(e.Line, (ca, co) => ca == e.Call ? new XPCMedia<XPCall>(co.GetOrCreateSelfMember(media: XPCMediaType.CTI), xpf) : null)) != null) {
						xpf.IsPublished = true;
						return;
					}
					XPLog.Telephony.ERROR("Merge CSA_CONF_MASTER failed");
				} else if (e.Call.HasFlags(enumCallStateFlags.CSA_CONF_CHILD)) {
					// Handle CSA_CONF_CHILD
					// We create the media instantly, because we cannot afford to wait for the call list to be completed or the CSA_CONF_MASTER arriving. 
					// The full list of calls may never arrive, e.g. for conferences where one or more of the calls are not listed via HiPath ANSWER.
					XPConversation conv;
					// The child call gets its own member in the conference conversation instead of
					// the self member, so it is published without waiting for the master.
					if ((conv = MergeCTIConference(e.Line, (ca, co) => ca == e.Call ? new XPCMedia<XPCall>(new XPCMember(co), xpf) : null)) != null) {
						xpf.IsPublished = true;
						return;
					}
					XPLog.Telephony.ERROR("Merge CSA_CONF_CHILD failed");
				}

				// Try adding a new call.
				if (Root.Main.ConversationManager.AddOrCreate(xpf, e.Call.HasFlags(enumCallStateFlags.CSA_CONF_MASTER)) != null) {
					xpf.IsPublished = true;
				}
				return;
			}
			else {
				if (e.AddedStateFlags.HasFlag(enumCallStateFlags.CSA_CONF_CHILD)) {
					// Without a factory, existing media of the child calls can only be moved into
					// the master's conversation; no new media is created.
					MergeCTIConference(e.Line);
				}
				else if (e.RemovedStateFlags.HasFlag(enumCallStateFlags.CSA_CONF_CHILD)) {
					XPCMedia<XPCall> m;
					if ((m = FindMedia(e.Call)) != null) {
						Root.Main.ConversationManager.SplitOrCreate(m, XPCReason.Call);
					}
				}
			}
			// Reached only for calls that were already published and kept or changed their
			// conference role. The forwarding-override flag keeps the call out of the FS
			// conference even while connected.
			if (e.Call.State == enumCallStates.CS_CONNECTED && (e.Call.Line.LineFlags & enumLineFlags.SERV_BASIC_FORWARD_OVERRIDE) == 0) {
				AttachFsConference(xpf);
				return;
			}
			DetachFsConference(xpf);
		}

		private XPCMedia<XPCall> FindMedia(IATTCall a_call) {
			if (a_call == null) return null;
			var call = a_call.Extensions.Find<XPCall>();
			if (call == null) return null;
			return Root.Main.ConversationManager.FindMedia<XPCall>(call);
		}

		private XPCMedia<XPCall> FindMedia(IEnumerable<IATTCall> a_calls) {
			if (a_calls == null) return null;
			foreach (var call in a_calls) {
				var media = FindMedia(call);
				if (media != null) {
					return media;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the conference conversation, or null if the line has no master call or no media
		/// for it exists or can be created. Only the first master found is used.
		/// </summary>
		private XPConversation MergeCTIConference(IATTLine a_line, Func<IATTCall, XPConversation, XPCMedia> a_createMedia = null) {
			// The line has an active conference if a call with the CSA_CONF_MASTER flag exists.
			var confMaster = a_line.CallList.Where(x => x.HasFlags(enumCallStateFlags.CSA_CONF_MASTER)).FirstOrDefault();
			if (confMaster == null) {
				return null;
			}
			// Note: CSA_CONF_MASTER and CSA_CONF_CHILDs are already in the call list.

			// Try to find an existing media for the master call.
			XPCMedia media = FindMedia(confMaster);
			XPConversation confConv = null;
			if (media == null) {
				// If no media exists, create the master media with a self media to attendant.
				if (a_createMedia != null) {
					// The master media is found again after creation, because the factory's result
					// is handed to the conversation manager and is not returned here.
					confConv = Root.Main.ConversationManager.CreateSelf(XPCReason.Call | XPCReason.Conference, (co) => a_createMedia(confMaster, co));
					if (confConv != null) {
						// Media for the conference master created
						media = FindMedia(confMaster);						
					}
				}
			}
			if (media == null) {
				XPLog.Telephony.INFO("MergeConference: media=null");
				// No merge possible
				return null;
			}
			if (confConv == null) {
				// Take the conversation of the existing media
				confConv = media.Member.Conversation;
			}
			// Process all child calls
			var calls = a_line.CallList.Where(x => x.HasFlags(enumCallStateFlags.CSA_CONF_CHILD));
			XPLog.Telephony.INFO("MergeConference: calls={0}", calls.Count());
			foreach (var call in calls) {
				// Find an existing media for the child call
				media = FindMedia(call);
				if (media == null && a_createMedia != null) {
					// Child doesn't exist. We can only create this child if we are the conference owner and have created the media for the master call.
					if ((media = a_createMedia(call, confConv)) != null) {
						// Create new child media
						confConv.AddOrUpdateMedia(media);
						XPLog.Telephony.INFO("MergeConference: media created: {0}", media);
					}
					else {
						XPLog.Telephony.ERROR("MergeConference: media create failed: {0}", call);
					}
				}
				// Media already in the conference conversation is skipped, so calling this again
				// for the same line is harmless.
				if (media == null || media.Member.Conversation == confConv) {
					// No media or media already part of the right conversation
					XPLog.Telephony.INFO("MergeConference: media skipped: {0}", media);
					continue;
				}
				// The second argument is passed as true only for media that belongs to another
				// conversation and is being moved in.
				confConv.AddOrUpdateMedia(media, true);
				XPLog.Telephony.INFO("MergeConference: media merged: {0}", media);
			}
			return confConv;
		}

		#endregion

		#region Device (line) events

		/// <summary>
		/// async void handler: every await is wrapped in try/catch because an exception escaping
		/// here cannot be observed by the caller. Steps run in order: service status, device list,
		/// dial parameters, forwarding, active device handling, online status.
		/// </summary>
		private async void m_client_OnLineChange(object sender, ATTClientLineEventArgs e) {
			if (State > XPComponentState.Stopping) return;
			// Update the line inservice and activestation flags
			UpdateServiceStatus(e.Line);
			// Check if the line has newly become inservice or out of service
			bool newInService = e.Line.IsInService && e.ChangedStateFlags.HasFlag(enumLineStates.LSA_INSERVICE);
			bool newOutOfService = !e.Line.IsInService && e.ChangedStateFlags.HasFlag(enumLineStates.LSA_INSERVICE);
			XPLog.Telephony.TRACE(e);
			if (e.Line.IsCTILine() || e.Line.IsFmcLine()) {
				// CTI lines are filtered from m_client_OnLineChange, 
				// but CTILINE_CHANGE_DSP_DEFINITION is sent by the sever when the user opens the device se section
				// Is line in service?
				if (newInService || e.Change.HasFlag(enumLineChange.LC_ATTRIBUTES)) {
					// The display definition flag is reported by HiPath If a user changes the dsp definition in the self adminstration, e.g. adds a second line
					UpdateDevices(Origin.Server);
				}
			}
			// Only the first virtual line syncs dial parameters, so a shared line does not sync
			// them more than once.
			if (newInService && e.Line.VirtualLine.ChildIndex == 0) {
				// Is line inservice but not a child line, e.g. a shariing line
				try {
					await SyncDialParam(e.Line, true).ContinueWithThreadPool();
				}
				catch (Exception x) {
					// On error log
					XPLog.Telephony.ERROR(() => $"DialParam-Sync failed: {x}");
				}
			}
			var activeDevice = false;
			var device = ActiveDevice;
			if (device != null) {
				activeDevice = device.LineGuid == e.Line.Guid;
				// Determine if an update of device forwarding is necessary
				bool updateForwarding = (activeDevice || device.Type == XPDeviceType.FMC) && 
					(newInService || newOutOfService || (e.ChangedFeatures & (enumFeatures.FEATURE_FORWARD | enumFeatures.FEATURE_MXP_FORWARD)) != 0);
				XPLog.Telephony.INFO("OnDeviceChange {0}, activeDevice={1}, updateForwarding={2}: {3}", device, activeDevice, updateForwarding, e);
				if (updateForwarding) {
					try {
						// Update forwarding if inservice changes or forwarding changes
						await Task.Run(() => UpdateForwarding()).ContinueWithThreadPool();
					}
					catch (Exception x) {
						XPLog.Telephony.ERROR(x);
					}
				}
				try {
					if (activeDevice) {
						// The device is the active one
						await m_taskQueue.EnqueueAction(() => HandleActiveDeviceChanged((XPDevice)device, e)).ContinueWithThreadPool();
					}
				}
				catch (Exception x) {
					XPLog.Telephony.ERROR(x);
				}
			}
			if (activeDevice) {
				// The device with the changed line is the active one
				if (newInService || (e.ChangedFeatures & enumFeatures.FEATURE_MXP_SERVICE) != 0) {
					// Line has become inservice or agent status has changed
					UpdateActiveDeviceAuthentication();
				}
			}
			if (!activeDevice) {
				// Device is not the active one
				try {
					// Update the device status for all devices using this line
					// ChildLines are removed in UpdateStatus. Do not filter from null here because null is used when the line has been closed.
					SetIsOnline(null, (e.ChangedStateFlags & (enumLineStates.LSA_INSERVICE | enumLineStates.LSA_OUTOFSERVICE)) != 0, m_devices.FirstOrDefault(d => d.Line == e.Line));
				}
				catch (Exception x) {
					XPLog.Telephony.ERROR(x);
				}
			}
		}

		#endregion

		#region Telephony events

		private async void OnMainLineChanged(CALBEREL.Atlas.Telephony.ATTClient a_source, System.ComponentModel.PropertyChangedEventArgs a_change) {
			// If mainline feature is not enabled, do nothing
			if (!Root.ComponentFlags.HasFlag(XPComponentFlags.EnableMainLineSync)) return;
			if (State > XPComponentState.Stopping) return;
			// Sample case: X-Press connect for a user with a FMC device is sent when the user does not select the external device dispite FollowMe==YES
			// Enqueue the mainline. We assume mainline changes are not so often that the queue is permanently filled with mainline changes.
			var mainLine = a_source.MainLine;
			try {
				if (mainLine != null) {
					if (mainLine.IsFmcLine()) {
						// According to x-press the user has selected a device type (native, fmc internal, fmc external, etc)
						var sel = a_source.FmcDevice;
						// A missing selection or an Unknown device type is not a valid selection,
						// so the active device is left unchanged.
						if (sel == null || sel.Item1 == ATTFmcDeviceTypes.EMPTY) {
							// There is no device selection. This is not a valid mainline change
							return;
						}
						// We assume that mainline changes are not so often that the queue is permanently filled with mainline changes.
						await m_taskQueue.EnqueueFunc(() => {
							// The device is looked up inside the queued action so it reflects the
							// device list at execution time, not at enqueue time.
							var dev = m_devices.FirstOrDefault(d => d.IsFmcDevice(sel.Item1));
							// Update the internals of the selected device.
							return SetActiveDeviceAsync(dev, Origin.Server);
						}).ContinueWithThreadPool();
						return;
					}
					// Not a fmc line. Select the real line.
					await m_taskQueue.EnqueueFunc(() => {
						var dev = m_devices.FirstOrDefault(d => d.LineGuid == mainLine.Guid);
						return SetActiveDeviceAsync(dev, Origin.Server);
					}).ContinueWithThreadPool();
				}
			}
			catch (Exception x) {
				XPLog.Telephony.ERROR(x);
			}
		}

		private async void OnFmcDeviceChanged(CALBEREL.Atlas.Telephony.ATTClient a_source, System.ComponentModel.PropertyChangedEventArgs a_change) {
			if (State > XPComponentState.Stopping) return;
			var device = ActiveDevice;
			// Ignore changes if we are not using MainLine API and the XPhone model doesn't has an external FMC device as active device
			if (Root.ComponentFlags.HasFlag(XPComponentFlags.EnableMainLineSync)) {
				if (!a_source.MainLine.IsFmcLine()) {
					return;
				}
			}
			else if (device == null || device.Type != XPDeviceType.FMC) {
				return;
			}
			// Only FMC device selection changes are handled; any other property change is ignored.
			var change = a_change.OfType<ATTClient.FmcDeviceSelection>();
			if (change == null) return;
			// Is the type property changed?
			try {
				// A type change, or an old or new value that is null, counts as a new device
				// selection. After it is queued, the method returns without checking forwarding.
				if (change.OldValue == null || change.NewValue == null || change.OldValue.Type != change.NewValue.Type) {
					// With main-line sync an Unknown type often comes just before the real
					// selection. The delay lets that selection arrive, and the queued action then
					// reads the current value.
					if (Root.ComponentFlags.HasFlag(XPComponentFlags.EnableMainLineSync) && change.NewValue.Type == ATTFmcDeviceTypes.EMPTY) {
						// Wait a moment. There may be more changes coming right behind this one
						await Task.Delay(MainLineEventTime).ContinueWithThreadPool();
					}
					// The component may have started closing during the delay.
					if (State <= XPComponentState.Stopping) {
						// We assume that mainline changes are not so often that the queue is permanently filled with mainline changes.
						await m_taskQueue.EnqueueFunc(() => {							
							var sel = a_source.FmcDevice;
							if (sel != null) {
								// Ignore changes if we are not using MainLine API and the current line is about to be changed away from FMC
								if (!Root.ComponentFlags.HasFlag(XPComponentFlags.EnableMainLineSync) || a_source.MainLine.IsFmcLine()) {
									device = m_devices.FirstOrDefault(d => d.IsFmcDevice(sel.Item1));
									// Update the internals of the selected device.
									return SetActiveDeviceAsync(device, Origin.Server);
								}
							}
							return Task.FromResult(false);
						}).ContinueWithThreadPool();
					}
					return;
				}
			}
			catch (Exception x) {
				XPLog.Telephony.ERROR(x);
			}
			try {
				// Check if forwarding related flags changed, see CTILINE_FORWARD_UNCOND
				if (change.OldValue != null && change.NewValue != null) {
					// A change in FollowMe or parallel ringing changes the effective forwarding,
					// even when the device type stays the same.
					if (change.OldValue.FollowMe != change.NewValue.FollowMe || change.OldValue.IsSoftponeParallelRinging != change.NewValue.IsSoftponeParallelRinging) {
						await Task.Run(() => UpdateForwarding()).ContinueWithThreadPool();
					}
				}
			}
			catch (Exception x) {
				XPLog.Telephony.ERROR(x);
			}
		}

		private void OnFmcDevicesChanged(CALBEREL.Atlas.Telephony.ATTClient a_source, System.ComponentModel.PropertyChangedEventArgs a_change) {
			if (State > XPComponentState.Stopping) return;
			// No need to check if FMC lines are to be...stop/started. Update devices checks that.
			UpdateDevices(Origin.Server);
		}

		private void OnConnectedChanged(CALBEREL.Atlas.Telephony.ATTClient a_source, System.ComponentModel.PropertyChangedEventArgs a_change) {
			if (State > XPComponentState.Stopping) return;
			// A lost connection marks all devices offline before the device list is rebuilt.
			if (!a_source.IsConnected) {
				SetIsOnline(false, false);
			}
			if (State <= XPComponentState.Stopping) {
				// Update device list
				UpdateDevices(Origin.Server);
			}
		}

		private async void OnLineCollectionChanged(CALBEREL.Atlas.Model.ATReadOnlyObservableCollection<CALBEREL.Atlas.Telephony.IATTLine> a_source, object a_collection, NotifyCollectionChangedEventArgs a_change) {
			if (State > XPComponentState.Stopping) return;
			// The task list is Lazy so that no list is allocated and nothing is awaited when every
			// line is already open.
			Lazy<List<Task>> tasks = new Lazy<List<Task>>();
			// ToList takes a snapshot, because opening lines can change the collection while it is
			// being iterated.
			foreach (var line in m_client.Lines.ToList()) {
				try {
					if (!line.IsOpen) {
						// Open lines that are not open yet
						tasks.Value.Add(line.OpenAsync(null, ATTAccessCode));
					}
				}
				catch (Exception x) {
					XPLog.Telephony.ERROR(x);
				}
			}
			// Wait until lines are open
			try {
				if (tasks.IsValueCreated) {
					await Task.WhenAll(tasks.Value).ContinueWithThreadPool();
				}
			}
			catch (Exception x) {
				XPLog.Telephony.ERROR(x);
			}
			// Update local devices
			UpdateDevices(Origin.Server);
		}

		#endregion
	}
	#pragma warning restore 0618
}
