/*
 * Keeps the telephony component's derived state in step with its devices, lines, forwarding,
 * authentication and call center. UpdateDialDevice picks the device and Dial command behind
 * CommandProvider.CmdDialDevice, and can reroute dialing to the primary CTI device.
 * UpdateForwarding and UpdateDeviceAuthentication rebuild m_forwarding and m_deviceAuthentication,
 * and SafeRecentForwarding writes a per-device forwarding history into client data.
 * UpdateCallCenter registers the call center with m_observer and sets the agent provider before
 * connecting, and UpdateCallCenterSelfAgent sets agent provider and state from whether a self
 * agent is found. GetDefaultDialParam caches its result in m_defaultDialParam.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Authentication;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Model.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Serialization;
using static CALBEREL.Atlas.Telephony.ATTExtensionMethods;

namespace CALBEREL.XPhone.Model
{
	public partial class XPComponentTelephony : XPComponent
	{
		private void TraceDeviceInfo(IXPDevice a_device = null)
		{
			try
			{
				// Without an argument the active device is traced, and if there is none nothing is
				// logged.
				if (a_device == null)
				{
					a_device = ActiveDevice;
				}

				if (a_device == null)
				{
					return;
				}

				string fmta = null;
				// Provider info is read only from in-service devices whose line is an IATTLine;
				// otherwise the trace shows the device with an empty second part.
				if (a_device.IsInService)
				{
					if (a_device.Line is IATTLine line)
					{
						fmta = string.Format("FTM={0}, MTA={1}", line.GetProviderInfoItem(100), line.GetProviderInfoItem(101));
					}
				}

				XPLog.Telephony.TRACE("{0}: {1}", new object[2]
				{
					a_device,
					fmta
				});
			}
			catch (Exception ex)
			{
				// Any failure while tracing is logged as a warning and not rethrown.
				XPLog.Telephony.WARNING("{0}: {1}", new object[2]
				{
					a_device,
					ex
				});
			}
		}

		private int AgentONDFlags
		{
			get
			{
				// Bitmask read from the client template; it is 0 when the configuration component
				// or template is missing.
				return Root.GetComponent<XPComponentConfiguration>()?.ClientTemplate?.GetInt("Telephony.AgentONDFlags", 0) ?? 0;
			}
		}

		private TimeSpan AgentONDRingDelay
		{
			get
			{
				// s_agentONDRingDelay is both the template default and the fallback when the
				// configuration chain yields null.
				TimeSpan? timeSpan = Root.GetComponent<XPComponentConfiguration>()?.ClientTemplate?.GetTimeSpan("Telephony.AgentONDRingDelay", s_agentONDRingDelay);
				return timeSpan ?? s_agentONDRingDelay;
			}
		}

		private IXPDevice UpdateDialDevice(IXPDevice a_device = null)
		{
			if (a_device == null)
			{
				a_device = ActiveDevice;
			}
			string agentONDTrace = null;
			// Dialing is rerouted only when the DIAL flag is set, the device is an any-device and
			// an AgentONDNumber exists, e.g. a softphone device gives the trace "Softphone->CTI".
			if ((AgentONDFlags & (int)enumXPONDFlags.XPONDF_DIAL) != 0 && a_device.IsAnyDevice() && !ATTCallNumber.IsNullOrEmpty(AgentONDNumber))
			{
				agentONDTrace = (a_device.IsSoftphoneDevice() ? "Softphone->" : "AnyDevice->");
				// If no primary CTI device exists, a_device becomes null, no Dial command is found
				// and the method returns null.
				a_device = Devices.FirstOrDefault((IXPDevice d) => d.IsPrimaryCTIDevice());
				agentONDTrace += ((a_device == null) ? "<null>" : "CTI");
			}
			ATCommand<ATTCallNumber> atCommand = null;
			// A device without an IATTLine, or whose line has no Dial command, leaves atCommand
			// null.
			if (a_device?.Line is IATTLine line)
			{
				atCommand = line.FindCommand(ATCommandId.Dial) as ATCommand<ATTCallNumber>;
			}
			// The delayed-ringing wrapper applies only when the reroute started from a softphone
			// and the DELAYRINGING flag is also set.
			if (atCommand != null && (AgentONDFlags & (int)enumXPONDFlags.XPONDF_DELAYRINGING) != 0 && (agentONDTrace?.StartsWith("Softphone") ?? false))
			{
				// The lambda must capture this copy: atCommand is reassigned to the wrapper, so
				// capturing it would make the wrapper call itself.
				ATCommand<ATTCallNumber> cmdDial0 = atCommand;
				atCommand = new ATCommand<ATTCallNumber>(atCommand, a_execute: delegate (ATTCallNumber c, IATCommandData cd)
				{
					TimeSpan delay = AgentONDRingDelay;
					// Before the real dial runs, the softphone connection gets the current time
					// and the delay under "DelayNextRinging"; receipients is null when there is no
					// connection or messenger.
					int? receipients = GetSoftphoneConnection()?.Messenger?.Send((DateTime.Now, AgentONDRingDelay), "DelayNextRinging");
					XPLog.Telephony.TRACE(() => string.Format("Sending DelayNextRinging {0} ms to Softphone (receipients={1})", (long)delay.TotalMilliseconds, receipients));
					return cmdDial0.Execute(c, cd);
				});
				agentONDTrace = agentONDTrace + string.Format(", delay={0} ms", (long)AgentONDRingDelay.TotalMilliseconds);
			}
			// Assigned even when null, which clears any earlier dial command.
			CommandProvider.CmdDialDevice = atCommand;
			// The device is returned only when it can dial.
			IXPDevice ret = atCommand != null ? a_device : null;
			XPLog.Telephony.TRACE(() => string.Format("DialDevice: {0}, AgentONDFlags={1}, AgentONDNumber={2}, AgentONDTrace={3}", ret, AgentONDFlags, AgentONDNumber, agentONDTrace));
			return ret;
		}

		private void UpdateForwarding()
		{
			List<XPForwarding> forwardings = GetForwarding(ActiveDevice, true);
			// The fetched list replaces the contents of m_forwarding; a null list leaves
			// ActiveForwarding null.
			m_forwarding.Swap(forwardings);
			XPForwarding activeForwarding = null;
			if (forwardings != null)
			{
				activeForwarding = forwardings.FirstOrDefault((XPForwarding f) => f.IsActive);
			}
			ActiveForwarding = activeForwarding;
			// The trace text is built inside the delegate, so the list is walked only when the
			// message is produced.
			XPLog.Telephony.TRACE(delegate
			{
				if (forwardings == null)
				{
					return "GetForwarding=<null>";
				}
				StringBuilder sb = new StringBuilder();
				forwardings.ForEach(delegate (XPForwarding f)
				{
					sb.AppendLine(f.ToString());
				});
				sb.AppendLine("Active:");
				sb.Append(activeForwarding);
				return sb.ToString();
			});
		}

		internal void SimulateDeviceAuthentication()
		{
			// The simulated entry starts Unauthenticated and, like real ones, is kept only while
			// its status counts as active unauthenticated.
			UpdateDeviceAuthentication(XPDeviceAuthentication.CreateSimulation(this, ATTAuthenticationStatus.Unauthenticated, 0));
		}

		internal void ResetDeviceAuthentication()
		{
			try
			{
				// The loop runs over a copy of the authentications, so it does not depend on the
				// collection staying unchanged while changes are started.
				List<ATTAuthentication> authentications = m_userService.Authentications.ToList();
				foreach (ATTAuthentication authentication in authentications)
				{
					if (authentication.Status == ATTAuthenticationStatus.Unauthenticated)
					{
						// The change is started but not awaited.
						m_userService.ChangeAuthentication(authentication, string.Empty, null, null).Forget();
					}
				}
			}
			catch (Exception error)
			{
				XPLog.Telephony.ERROR(error);
			}
		}

		private void UpdateDeviceAuthentication(XPDeviceAuthentication a_simulation = null)
		{
			try
			{
				// Simulated entries are set aside first, because the next step drops every entry
				// whose authentication is not in the user service's list.
				List<XPDeviceAuthentication> simulations = (from x in m_deviceAuthentication
					where x.IsSimulation
					select x).ToList();
				m_deviceAuthentication.RemoveAll(delegate (XPDeviceAuthentication x)
				{
					if (m_userService.Authentications.Contains(x.Authentication))
					{
						return !x.Authentication.Status.IsActiveUnauthenticated();
					}
					return true;
				});
				// CompareAuthenticationByObject matches new entries against existing ones, so each
				// active unauthenticated authentication is added once.
				m_deviceAuthentication.TryAddRange((from x in m_userService.Authentications
					where x.Status.IsActiveUnauthenticated()
					select x).Select((ATTAuthentication x) => new XPDeviceAuthentication(this, x)), XPDeviceAuthentication.CompareAuthenticationByObject);
				if (a_simulation != null)
				{
					simulations.Add(a_simulation);
				}
				// Old and new simulations survive only while their status is still active
				// unauthenticated; the active entry is then recomputed from the rebuilt list.
				simulations.RemoveAll((XPDeviceAuthentication x) => !x.Authentication.Status.IsActiveUnauthenticated());
				m_deviceAuthentication.AddRange(simulations);
				UpdateActiveDeviceAuthentication();
			}
			catch (Exception error)
			{
				XPLog.Telephony.ERROR(error);
			}
		}


		private void SafeRecentForwarding(XPForwarding a_newForwarding)
		{
			try
			{
				// Only non-empty forward numbers of type Any are recorded.
				if (a_newForwarding != null && !a_newForwarding.ForwardNumber.IsEmpty && a_newForwarding.ForwardNumber.Type == XPCallNumberType.Any)
				{
					XPComponentConfiguration component = Root.GetComponent<XPComponentConfiguration>();
					if (component != null)
					{
						List<CCCustomData> recentdata = component.ClientData.RecentForwarding.ToList();
						CCCustomData configData = a_newForwarding.GetConfigData();
						int fwdId = configData.Get("Device", 0);
						string number = configData.Get("ForwardNumber", string.Empty);
						ATTSimpleForwardMode mode = configData.Get("ForwardMode", ATTSimpleForwardMode.Unconditional);
						List<CCCustomData> deviceEntries = recentdata.Where((CCCustomData d) => d.Get("Device", 0) == fwdId).ToList();
						// If the device's newest stored entry already equals the new one, the
						// history is left untouched.
						if (!configData.Equals(deviceEntries.FirstOrDefault()))
						{
							// Older entries with the same number and mode are dropped, so the new
							// entry appears only once at the top.
							deviceEntries.Where((CCCustomData d) => string.Equals(d.Get("ForwardNumber", string.Empty), number) && d.Get("ForwardMode", ATTSimpleForwardMode.Unconditional) == mode).ToList().ForEach(delegate (CCCustomData d)
							{
								recentdata.Remove(d);
							});
							// Keeps at most 5 entries per device once the new one is inserted:
							// with 5 already stored, removeCount = 5 - 5 + 1 = 1, so one is removed; with
							// 2 stored, removeCount is negative and the loop does not run.
							int removeCount = deviceEntries.Count - ForwardingMaxHistory + 1;
							// Entries are inserted at index 0, so the list runs newest first and
							// reversing puts the device's oldest entry at First().
							deviceEntries.Reverse();
							for (int i = 0; i < removeCount; i++)
							{
								recentdata.Remove(deviceEntries.First());
							}
							recentdata.Insert(0, configData);
							// The updated list goes into a snapshot of client data, and its commit
							// is started without being awaited.
							CCServerSectionClientData snapshot = component.ClientData.GetSnapshot();
							snapshot.RecentForwarding = recentdata;
							snapshot.CommitChangesAsync(true);
						}
					}
				}
			}
			catch (Exception error)
			{
				XPLog.Telephony.ERROR(error);
			}
		}

		private void UpdateAgentProvider(ATCallCenterClientService a_callCenter = null, bool a_forcePropertyChange = false, bool a_allowReset = true)
		{
			// Priority order: a found self agent means TeamDesk, an enabled CTI agent means CTI,
			// any call center means TeamDesk, and otherwise Unknown, but only when a_allowReset is
			// true; if not, the provider stays as it is.
			if (a_callCenter.FindSelfAgent() != null)
			{
				SetAgentProvider(XPAgentProvider.TeamDesk, a_forcePropertyChange);
				return;
			}
			bool? isEnabled = Client.Agent?.IsEnabled;
			bool valueOrDefault = isEnabled.GetValueOrDefault();
			if (valueOrDefault)
			{
				SetAgentProvider(XPAgentProvider.CTI, a_forcePropertyChange);
			}
			else if (a_callCenter != null)
			{
				SetAgentProvider(XPAgentProvider.TeamDesk, a_forcePropertyChange);
			}
			else if (a_allowReset)
			{
				SetAgentProvider(XPAgentProvider.Unknown, a_forcePropertyChange);
			}
		}


		private void UpdateCallCenter(ATCallCenterClientService a_callCenter = null, bool? a_dispose = null, [CallerMemberName] string a_memberName = null)
		{
			try
			{
				// A call center that is not being disposed is started; a null one or a_dispose ==
				// true takes the reset path.
				if (a_callCenter != null && !a_dispose.GetValueOrDefault())
				{
					// A call center that already asked to connect is only traced, so Connect is
					// not called twice.
					if (a_callCenter.IsConnectRequested)
					{
						XPLog.Telephony.TRACE(() => "CallCenter already started, caller=" + a_memberName);
					}
					else
					{
						// Observer registration and the agent provider are set before Connect.
						m_observer.AddOrReplaceSource(a_callCenter);
						UpdateAgentProvider(a_callCenter);
						a_callCenter.Connect();
						XPLog.Telephony.INFO(() => "CallCenter starting..., caller=" + a_memberName);
					}
				}
				else
				{
					m_observer.RemoveSource(a_callCenter);
					// Passing null clears the self agent and sets the provider from the CallCenter
					// property.
					UpdateCallCenterSelfAgent(null);
					a_callCenter.SafeDispose();
					XPLog.Telephony.INFO(() => string.Format("CallCenter reset, stopped={0}, caller={1}", a_callCenter != null, a_memberName));
				}
			}
			catch (Exception error)
			{
				XPLog.Telephony.ERROR(error);
			}
		}

		internal void UpdateCallCenterSelfAgent()
		{
			UpdateCallCenterSelfAgent(CallCenter);
		}

		private void UpdateCallCenterSelfAgent(ATCallCenterClientService a_callCenter, [CallerMemberName] string a_memberName = null)
		{
			try
			{
				ATCallCenterAgent selfAgent = a_callCenter.FindSelfAgent();
				if (selfAgent != null)
				{
					m_observer.AddOrReplaceSource<ATCallCenterUser>(selfAgent.User);
					// The observer's return value is passed as a_forcePropertyChange to the
					// provider update.
					bool default_ = m_observer.AddOrReplaceSource(selfAgent);
					UpdateAgentProvider(a_callCenter, default_);
					// TeamDesk sets the agent state from the self agent's online state.
					SetAgentState(selfAgent.GetAgentStateOnline(true).ToAgentState(), XPAgentProvider.TeamDesk);
					XPLog.Telephony.INFO(() => string.Format("CallCenter SelfAgent found, selfUser={0}, AgentState={1}/{2}, caller={3}", selfAgent.User, AgentState, AgentProvider, a_memberName));
				}
				else
				{
					m_observer.RemoveSource<ATCallCenterUser>();
					// A property change is forced when at least one agent source was removed.
					bool default_ = m_observer.RemoveSource<ATCallCenterAgent>() > 0;
					UpdateAgentProvider(CallCenter, default_);
					// Without a self agent, the agent state falls back to the CTI client's state.
					SetAgentState(m_client.AgentState, XPAgentProvider.CTI);
					if (a_callCenter != null)
					{
						XPLog.Telephony.INFO(() => string.Format("CallCenter, SelfAgent not found, container={0}, selfUser={1}, AgentState={2}/{3}, caller={4}", a_callCenter.Container.Count, a_callCenter.Container.FirstOrDefault()?.SelfUser, AgentState, AgentProvider, a_memberName));
					}
					else
					{
						XPLog.Telephony.INFO(() => string.Format("CallCenter=null, AgentState={0}/{1}, caller={2}", AgentState, AgentProvider, a_memberName));
					}
				}
			}
			catch (Exception error)
			{
				XPLog.Telephony.ERROR(error);
			}
		}

		internal CnoServiceClass GetDefaultCnoService()
		{
			// Derived from the default dial parameter, which can be null when it cannot be found.
			return ATTCallNumber.GetCnoService(GetDefaultDialParam());
		}

		internal ATTCallNumber GetDefaultDialParam()
		{
			try
			{
				// A cached value is returned at once, and only non-empty results are cached, so a
				// failed lookup is tried again on the next call.
				ATTCallNumber defaultDialParam = m_defaultDialParam;
				if (defaultDialParam != null)
				{
					return defaultDialParam;
				}
				XPComponentConfiguration component = Root.GetComponent<XPComponentConfiguration>();
				if (component != null)
				{
					string dialParam = component.AppDataRoaming.DialParam;
					if (string.IsNullOrEmpty(dialParam))
					{
						// With no roaming DialParam, the first in-service non-conference line is
						// synced, blocking on the task result.
						IATTLine line = m_client.Lines.FirstOrDefault((IATTLine x) => x.IsInService && !x.IsConfernceLine());
						if (line != null)
						{
							dialParam = this.SyncDialParam(line, false).Result;
						}
					}
					if (!string.IsNullOrEmpty(dialParam))
					{
						defaultDialParam = new ATTCallNumber(string.Empty, dialParam);
						m_defaultDialParam = defaultDialParam;
						XPLog.Telephony.INFO(() => "DialParam initialized: " + dialParam);
						return defaultDialParam;
					}
					XPLog.Telephony.WARNING(() => "DialParam failed: AppDataRoaming.DialParam=null");
				}
				else
				{
					XPLog.Telephony.WARNING(() => "DialParam failed: XPComponentConfiguration=null");
				}
				return null;
			}
			catch (Exception ex)
			{
				// Exceptions from the lookup, including from the blocking sync, are logged and
				// give null.
				XPLog.Telephony.ERROR(() => string.Format("DialParam failed: {0}", ex));
				return null;
			}
		}
	}
}
