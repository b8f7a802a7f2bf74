/*
 * Manages ad-hoc conferences for a conversation, picks the device a call belongs to, and keeps the
 * set of calls currently in progress. SetupConferenceAsync builds or updates an ATTSetupConference
 * from the conversation's members and submits it through ConferenceService. It then starts
 * SendConferenceEmailAsync without awaiting it, so invitation mails go out after a delay to XPhone
 * members who have not yet noticed the conference. AddConferenceMemberAsync sends a one-member
 * delta to an active room and awaits the same email step. ConferenceMemberPending Guids on members
 * link these steps. Call tracking keeps m_callsLookup, a set guarded by its own lock, in step with
 * the observable m_calls list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.Telephony.Fmc;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Model
{
	#region XPComponentTelephony

	public partial class XPComponentTelephony : XPComponent
	{
		#region CONFERENCE

		/// <summary>
		/// Only a moderator of an open room can add a member. Silent returns cover the cases where
		/// nothing can or needs to be done. Every exception inside the try, including a failed
		/// service call, is logged and not rethrown, so callers only see the ArgumentNullException
		/// for a missing conversation.
		/// </summary>
		internal async Task AddConferenceMemberAsync(XPConversation a_conversation, ATTConferenceRoom a_confRoom, XPCMember a_addMember, XPConversation.AddMemberFlags a_addMemberFlags)
		{
			if (a_conversation == null)
			{
				throw new System.ArgumentNullException(nameof(a_conversation));
			}

			// A conversation with a MeetingRoom is not handled here, and the local user (IsSelf)
			// is never added.
			if (a_confRoom == null || a_addMember == null || a_addMember.IsSelf || a_conversation.MeetingRoom != null)
			{
				return; // no action possible
			}

			try
			{
				if (a_confRoom.IsClosed || !a_confRoom.Self.IsModerator)
				{
					return; // no action permitted
				}

				if (a_addMember.HasMedia(XPCMediaType.Conference) || (a_addMemberFlags & XPConversation.AddMemberFlags.AddMemberMediaConference) == 0)
				{
					return; // conference not yet addressed
				}

				if (a_addMemberFlags.HasFlag(XPConversation.AddMemberFlags.AddByMedia))
				{
					// delay adding conference member after active IM chat, so the EMail timeout and Presence updates have a chance to happen
					await Task.Delay(Root.Main.ConversationManager.Caps.AddMeetingMemberDelay).ContinueWithThreadPool();
					// The member may have received conference media while the delay ran, so the
					// check is repeated to avoid adding it twice.
					if (a_addMember.HasMedia(XPCMediaType.Conference))
					{
						return;
					}
				}

				// setup delta
				var setup = new ATTSetupConference(ATTSetupConferenceSender.XPhoneClient, a_confRoom.DBGuid, null, a_confRoom.Guid)
				{
					Culture       = ConferenceService.UserLanguage,
					StartTime     = DateTime.MinValue,
					SendMailFlags = ATTSetupConferenceSendMail.All,
					IsActive      = (((int)a_confRoom.State & (int)(Atlas.Telephony.enumConferenceRoomStates.CFRS_ACTIVE | Atlas.Telephony.enumConferenceRoomStates.Scheduled | Atlas.Telephony.enumConferenceRoomStates.CFRS_IDLE)) == 0),
				};

				if (a_conversation.Flags.IsMeetingCti())
				{
					setup.GroupName = ATTSetupConference.GroupName_ConferenceCTI;
				}

				// add member
				var member = await a_addMember.SetupConferenceMemberAsync(true, GetDefaultDialParam()).ContinueWithThreadPool();
				// A null setup entry means the member cannot take part, so no delta is sent and no
				// mail goes out.
				if (member == null)
				{
					return;
				}

				setup.Members.Add(member);

				// execute update, including email notifications
				var setupResult = await ConferenceService.Interface.AddMemberToActiveConferenceAsync(setup).ContinueWithThreadPool();
				// The throw lands in the catch below, so the email step is skipped and the failure
				// is only logged.
				if (setupResult == null)
				{
					throw new XPException("AddMemberToActiveConferenceAsync failed");
				}

				// send delayed email
				await SendConferenceEmailAsync(a_conversation, setupResult).ContinueWithThreadPool();
			}
			catch (Exception ex)
			{
				XPLog.Telephony.ERROR("AddConferenceMemberAsync failed for {0}, {1}, {2}: {3}", new object[] { a_conversation, a_confRoom, a_addMember, ex });
			}
		}
		
		/// <summary>
		/// Wraps the bool overload: it returns the conversation on success, or always when
		/// a_returnConversationAlways is set, and otherwise null. The argument and state checks of
		/// the bool overload run before its try, so those exceptions reach the caller.
		/// </summary>
		internal async Task<XPConversation> SetupConferenceAsync(XPConversation a_conversation, bool a_activate, bool a_hideAudio, bool a_returnConversationAlways, bool a_verifyActivate = false)
		{
			var ok = await SetupConferenceAsync(a_conversation, a_activate, a_hideAudio, a_verifyActivate).ContinueWithThreadPool();
			if (a_returnConversationAlways || ok)
			{
				return a_conversation;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Has three paths: an update of a still-open room, a reactivation from a stored template,
		/// or a creation or close from a fresh template. Failures inside the try are logged and
		/// yield false. Only the precondition checks above the try throw to the caller.
		/// </summary>
		internal async Task<bool> SetupConferenceAsync(XPConversation a_conversation, bool a_activate, bool a_hideAudio, bool a_verifyActivate = false)
		{
			if (a_conversation == null)
			{
				throw new System.ArgumentNullException(nameof(a_conversation));
			}

			if (a_conversation.Flags.IsClosedOrScheduled())
			{
				throw new System.InvalidOperationException("Conversation closed");
			}

			if (a_conversation.Flags.AreMemberRolesDisabled())
			{
				throw new System.InvalidOperationException("MemberRoles disabled");
			}

			if ((!a_hideAudio) && (!ConfigTemplate.ConferencingEnabled))
			{
				throw new System.InvalidOperationException("Audio-Conference not enabled");
			}

			var resetConference = false;
			var ret = false;
			var timer = new ATInvokeTimer(t => XPLog.Telephony.TRACE(() => $"SetupConferenceAsync TIMING={t.ElapsedMilliseconds} ms"), 0);
			try
			{
				// A successful chat connect with createNotExists forces activation even if the
				// caller passed a_activate false.
				if (a_verifyActivate && await a_conversation.TryConnectChatAsync(/* createNotExists */ true))
				{
					a_activate = true;
				}

				var activeConferenceRoom = a_conversation.ConferenceRoom;
				if (activeConferenceRoom != null && !activeConferenceRoom.IsClosed)
				{
					// This throw is inside the try, so it is logged and the method returns false
					// rather than propagating.
					if (!a_activate || a_hideAudio)
					{
						throw new System.InvalidOperationException("Invalid state for update conference");
					}

					// An open room that is not CFRS_ACTIVE is left untouched and false is
					// returned; the finally still disposes the timer.
					if (activeConferenceRoom.State != Atlas.Telephony.enumConferenceRoomStates.CFRS_ACTIVE)
					{
						return false;
					}

					// setup update
					var updSetup = new ATTSetupConference(ATTSetupConferenceSender.XPhoneClient, activeConferenceRoom.DBGuid, activeConferenceRoom.Guid, null)
					{
						Flags = ATTSetupConferenceFlags.DontSetup,
						SendMailFlags = ATTSetupConferenceSendMail.Neither,
						IsActive = a_activate,
					};

					// This update delta only toggles IsActive: DontSetup and SendMail Neither keep
					// the room's setup and send no mail, and the CTI group is set only for CTI
					// meetings.
					if (a_conversation.Flags.IsMeetingCti())
					{
						updSetup.GroupName = ATTSetupConference.GroupName_ConferenceCTI;
					}

					// execute update
					await ConferenceService.Interface.UpdateActiveConferenceAsync(updSetup).ContinueWithThreadPool();
					return true;
				}

				ATTSetupConference template = null;
				if (a_activate)
				{
					// reactivate closed conference
					try
					{
						// returns the template and its members after a database search - or null if none is found
						var templateConf = await ConferenceService.Interface.TryGetConferenceAsync(a_conversation.MeetingGuid, true, false).ContinueWithThreadPool();
						// A null tuple or a null Item1 leaves template null, so the create path
						// below runs instead.
						template = templateConf?.Item1;

						// now add all missing conversation members to the conference template
						if (template != null)
						{
							// Template members with a valid UserId who are not yet in the
							// conversation are added as contacts. Their ConferenceMemberPending is
							// set to the stored member Guid so that SendConferenceEmailAsync can
							// match them later.
							foreach (var confMember in template.Members)
							{
								// add/update any existing non-self Member
								if (ATUri.IsUriValidAndNotEmpty(confMember.UserId) && !a_conversation.Members.Any(m=>m.UriEquals(confMember.UserId)))
								{
									var contact = XPContact.CreateFromConferenceMember(Root, confMember, false);
									a_conversation.AddOrUpdateMember(contact, XPConversation.AddMemberFlags.Default, null)
										.ConferenceMemberPending = confMember.Guid;
								}
							}
						}
					}
					catch (Exception ex)
					{
						// A failed lookup is only a warning; execution falls through to building a
						// new template.
						XPLog.Telephony.WARNING(ex);
					}
				}

				if (template == null)
				{
					template = new ATTSetupConference(ATTSetupConferenceSender.XPhoneClient, a_conversation.MeetingGuid);
					template.Culture = ConferenceService.UserLanguage;
					template.StartTime = DateTime.MinValue;
				}

				// These fields are overwritten on both the reactivated and the new template.
				// Unlike the update path, GroupName is always the CTI group here.
				template.Subject = a_conversation.Subject;
				template.Flags = ATTSetupConferenceFlags.InService;
				if (a_hideAudio)
				{
					template.Flags |= ATTSetupConferenceFlags.HideAudio;
				}
				template.SendMailFlags = ATTSetupConferenceSendMail.All;
				template.IsActive = a_activate;
				template.GroupName = ATTSetupConference.GroupName_ConferenceCTI;

				var selfMember = a_conversation.GetOrCreateSelfMember();
				if (selfMember == null)
				{
					throw new XPException("Failed creating Self-Member");
				}

				await a_conversation.GetOrCreateChatAsync().ContinueWithThreadPool();

				// add or update all conversation Members
				var organizer = a_conversation.Members.FirstOrDefault(m => m.Flags.IsOrganizer()) ?? selfMember;
				if (a_activate)
				{
					// in REACTIVATE case (template!=null), keep any existing conversation Members
					// in CREATE case (template==null), build ATTSetupConference anew
					var existing = template.Members.Where(m => ATUri.IsUriValidAndNotEmpty(m.UserId))
												   .ToDictionary(m => m.UserId);

					// The existing map keyed by UserId is taken before Clear so that
					// SetupConferenceMemberAsync can reuse stored entries. Two stored members with
					// the same UserId make ToDictionary throw, which ends in the catch and returns
					// false.
					template.Members.Clear();

					// Member setups run concurrently; null results are dropped before the list is
					// sorted with sort indexes.
					var members = await Task.WhenAll(a_conversation.Members.Select(m=>m.SetupConferenceMemberAsync(a_activate, GetDefaultDialParam(), organizer, existing))).ContinueWithThreadPool();
					template.Members.AddRange(members.Where(x => x != null));
					template.SortMembers(a_sortIndex: true);

					// mark when meeting invitation were sent
					a_conversation.ConferenceRoomPending = template.Guid;
					// When AutoAddOrUpdateSession reports true, submission waits IMToMeetingDelay
					// before the conference is sent.
					if (await a_conversation.AutoAddOrUpdateSession(XPCMediaType.Conference, false, false).ContinueWithThreadPool())
					{
						await Task.Delay(Root.Main.ConversationManager.Caps.IMToMeetingDelay).ContinueWithThreadPool();
					}
				}
				else
				{
					// close conference -> deactivate only the Organizer XPhone
					template.Members.Clear();
					template.Members.Add(await organizer.SetupConferenceMemberAsync(a_activate, GetDefaultDialParam(), organizer).ContinueWithThreadPool());
				}

				// execute update without email notifications
				resetConference = a_activate;
				// resetConference is true only while an activating SetConferenceAsync is
				// outstanding. If that call throws or returns null, the catch clears
				// ConferenceRoomPending and every member's ConferenceMemberPending so that no
				// stale pending markers remain.
				ATTSetupConference setupResult; 
				using (new ATInvokeTimer(t => XPLog.Telephony.TRACE(() => $"IConferenceContract.SetConferenceAsync TIMING={t.ElapsedMilliseconds} ms"), 0))
				{
					setupResult = await ConferenceService.Interface.SetConferenceAsync(template).ContinueWithThreadPool();
				}

				if (setupResult == null)
				{
					throw new XPException("SetupConference failed");
				}

				resetConference = false;
				ret = true;
				// Success flags the conversation as an ad-hoc meeting. MeetingInfo is refreshed
				// only when closing, from the server's result.
				a_conversation.SetFlags(XPCFlags.Meeting | XPCFlags.AdHocMeeting, true);
				if (!a_activate)
				{
					a_conversation.MeetingInfo = XPMeetingInfo.Create(Root, setupResult);
				}

				// send delayed email
				XPLog.Telephony.TRACE("SetupConference(Guid={2}, DBGuid={3}) succeeded for {0} members: {1}",
					new object[]
					{
						template.Members.Count,
						a_conversation,
						template.Guid,
						setupResult.DBGuid
					});
				// The email step is fire-and-forget here, so this method returns before the email
				// delay has passed.
				ATCSServices.Forget(SendConferenceEmailAsync(a_conversation, setupResult));
			}
			catch (Exception ex)
			{
				if (resetConference)
				{
					a_conversation.ConferenceRoomPending = ATGuid.Empty;
					a_conversation.Members.ForEach(m => m.ConferenceMemberPending = ATGuid.Empty);
				}
				XPLog.Telephony.ERROR("SetupConference failed for {0}: {1}", new object[] { a_conversation, ex });
			}
			finally
			{
				timer.Dispose();
			}

			return ret;
		}
		
		/// <summary>
		/// Waits for the configured delay, then emails only the regular XPhone members that have not
		/// noticed the conference by then. A zero delay or the NoSendEmail flag disables the email
		/// entirely.
		/// </summary>
		private async Task SendConferenceEmailAsync(XPConversation a_conversation, ATTSetupConference a_conference)
		{
			if (a_conference == null || ((a_conference.SendMailFlags & ATTSetupConferenceSendMail.NoSendEmail) != 0) || !a_conference.IsActive)
			{
				return;
			}

			// Only members of user type XPhone can receive this mail, so without any of them there
			// is nothing to do.
			if (!a_conference.Members.Any(m => m.User == ATTSetupConferenceUser.XPhone))
			{
				return;
			}

			try
			{
				var EMailDelay = Root.Main.ConversationManager.Caps.AdHocMeetingEMailDelay;
				var configComponent = Root.GetComponent<XPComponentConfiguration>();
				if (configComponent != null)
				{
					// The client template value under Telephony.ConferenceEMailDelay overrides the
					// caps default; a zero result disables mail.
					EMailDelay = configComponent.ClientTemplate.GetTimeSpan("Telephony.ConferenceEMailDelay", EMailDelay);
				}

				XPLog.Telephony.TRACE("SendConferenceEmailAsync: entering EMailDelay: {0}", new object[] { EMailDelay });

				if (EMailDelay == TimeSpan.Zero)
				{
					return;
				}

				// delay adding EMail invitation
				await Task.Delay(EMailDelay).ContinueWithThreadPool();

				var membersMax = a_conference.Members.Count;
				var members = a_conference.Members.Where(m => m.User == ATTSetupConferenceUser.XPhone).ToList();
				// The passed conference object is reused as the mail request: its Members list is
				// cleared and refilled with only the XPhone members still unnoticed.
				a_conference.Members.Clear();
				var membersUpdated = members.Count;
				// setup EMail delta
				var membersNoticed = 0;
				var membersSkipped = 0;
				foreach (var confmember in members)
				{
					// lookup all XPhones
					XPCMember member;
					// With a conversation, the match is searched only among its members; without
					// one, all conversations are searched by the pending Guid.
					if (a_conversation != null)
					{
						member = a_conversation.Members.FirstOrDefault(m => m.ConferenceMemberPending == confmember.Guid);
					}
					else
					{
						member = Root.Main.ConversationManager.FindMemberAll(null,
							m => m.ConferenceMemberPending == confmember.Guid).FirstOrDefault();
					}

					// Example: 5 members with 3 XPhone entries, of which 1 is noticed and 1 has no
					// conference media source. Mail then goes to 1 member, and the trace reads
					// members=5, xphone=3, sending mail=1, noticed=1, failed=1.
					if (member != null)
					{
						var source = member.FindMediaSource<ATTConferenceMember>();
						if (source != null)
						{
							if (source.IsNoticed)
							{
								// mark as already noticed
								membersNoticed++;
							}
							else
							{
								a_conference.Members.Add(confmember);
							}
						}
						else
						{
							membersSkipped++;
						}
					}
					else
					{
						membersSkipped++;
					}
				}
				XPLog.Telephony.TRACE("SetupConference: finished EMailDelay: members={0}, xphone={1}, sending mail={2}, noticed={3}, failed={4}",
					new object[] { membersMax, membersUpdated, a_conference.Members.Count, membersNoticed, membersSkipped });

				// execute update including email notifications
				if (a_conference.Members.Count > 0)
				{
					await ConferenceService.Interface.SendConferenceMemberEmailAsync(a_conference).ContinueWithThreadPool();
				}
			}
			catch (Exception ex)
			{
				XPLog.Telephony.ERROR("SendConferenceEmailAsync failed for {0}, {1}: {2}", new object[] { a_conversation, a_conference, ex });
			}
		}
		#endregion CONFERENCE

		#region DEVICES & CALLS

		protected override bool HasPropertyOverride => true;

		/// <summary>
		/// Records when ActiveDeviceProperty changes before handing the change to the base
		/// notification.
		/// </summary>
		protected override void OnPropertyChanged(ATPropertyInfo a_property, object a_oldValue, object a_newValue)
		{
			if (a_property == ActiveDeviceProperty)
			{
				LastActiveDeviceChange = DateTime.Now;
			}

			base.OnPropertyChanged(a_property, a_oldValue, a_newValue);
		}

		/// <summary>
		/// Read and written under the m_devices lock, the same object that guards the device list.
		/// </summary>
		private DateTime LastActiveDeviceChange
		{
			get { lock (m_devices) { return m_lastActiveDeviceChange; } }
			set { lock (m_devices) { m_lastActiveDeviceChange = value; } }
		}

		/// <summary>
		/// Chooses a device by the call's line kind. A conference line maps to the last conference
		/// device, even if it is out of service. A CTI line maps to the CTI device whose display
		/// number matches LineAddressNumber. Any exception is logged and yields null.
		/// </summary>
		internal XPDevice FindDevice(ATTCallSerial a_callInfo)
		{
			if (a_callInfo == null)
			{
				return null;
			}

			try
			{
				if (a_callInfo.IsConfernceLine())
				{
					// conference device
					var dev = GetConferenceDevice(false);
					if (dev != null)
					{
						return dev.Item1;
					}
				}
				else if (a_callInfo.IsFmcLine())
				{
					// FMC device (UMS call)
					var fmcDeviceType = a_callInfo.CallData?.FmcDeviceType ?? default(ATTFmcDeviceTypes);
					// HasFlag checks that the call's FMC device type contains the type configured
					// on each FMC device.
					if (fmcDeviceType != ATTFmcDeviceTypes.EMPTY)
					{
						// try to find fixed FMC type device first
						var mf = m_devices.FirstOrDefault(d => d.Type == XPDeviceType.FMC && fmcDeviceType.HasFlag(d.FmcDevice.Item1));
						if (mf != null) 
						{
							return mf;
						}
					}

					// no specific device, fallback to mobile, or first Software Phone
					if (ATTCallNumber.IsNullOrEmpty(a_callInfo.AssistedNumber))
					{
						return m_devices.FirstOrDefault(d => d.IsSoftphoneDevice());
					}
					else
					{
						return m_devices.FirstOrDefault(d =>
								d.Type == XPDeviceType.FMC && XPCallNumber.Convert(d.DisplayNumber).Equals(a_callInfo.AssistedNumber, d.Line));
					}
				}
				else if (a_callInfo.IsCTILine())
				{
					// CTI device
					return m_devices.FirstOrDefault(d =>
							d.Type == XPDeviceType.CTI && XPCallNumber.Convert(d.DisplayNumber).Equals(a_callInfo.LineAddressNumber, d.Line));
				}
			}
			catch (Exception ex)
			{
				XPLog.Telephony.ERROR(ex);
			}

			return null;
		}

		/// <summary>
		/// Event args are built now and the handler call is queued on m_eventQueue, so listeners
		/// run in queue order rather than inline.
		/// </summary>
		internal void RaiseCallChange(XPCMedia<XPCall> a_media)
		{
			if (a_media == null)
			{
				return;
			}

			var args = new XPCallChangeEventArgs(a_media);

			// finally raise event
			m_eventQueue.EnqueueAction(() => OnCallChange.SaveInvoke(this, args));
		}

		/// <summary>
		/// Uses the last conference device in the list. With a_forceInservice, a result comes only
		/// from an in-service ATTConferenceLine. Without it, a device whose Line is not an
		/// ATTConferenceLine is still returned, paired with a null line.
		/// </summary>
		internal Tuple<XPDevice, ATTConferenceLine> GetConferenceDevice(bool a_forceInservice = true)
		{
			var dev = m_devices.LastOrDefault(d => d.Type == XPDeviceType.Conference);
			if (dev == null)
			{
				return null;
			}

			if (dev.Line is ATTConferenceLine confLine)
			{
				if (!a_forceInservice || confLine.IsInService)
				{
					return Tuple.Create(dev, confLine);
				}
			}
			else if (!a_forceInservice)
			{
				return Tuple.Create(dev, (ATTConferenceLine)null);
			}

			return null;
		}

		#endregion DEVICES & CALLS

		#region CALLS

		internal ATReadOnlyObservableCollection<XPCall> Calls { get; }

		/// <summary>
		/// Returns whether the call is tracked after the update, or null for a null call. A call is
		/// tracked when it is active and not ringing. The set decides under lock whether anything
		/// changed, so m_calls is only touched by the caller that actually added or removed the
		/// entry. Example: a tracked call moving to CS_SIGNALLING is removed and false is returned;
		/// repeating the update also returns false, with no list change.
		/// </summary>
		internal bool? UpdateCalls(XPCall a_call)
		{
			if (a_call == null) return null;

			var state = a_call.State;
			var active = state != CALBEREL.Atlas.Telephony.enumCallStates.CS_IDLE && (state & (CALBEREL.Atlas.Telephony.enumCallStates.CS_IDLEC | CALBEREL.Atlas.Telephony.enumCallStates.CS_IDLED)) == 0;
			var ringing = a_call.State == CALBEREL.Atlas.Telephony.enumCallStates.CS_SIGNALLING;
			var trace = active && !ringing;

			lock (m_callsLookup)
			{
				if (trace)
				{
					if (!m_callsLookup.Add(a_call))
					{
						return true;
					}
				}
				else
				{
					if (!m_callsLookup.Remove(a_call))
					{
						return false;
					}
				}
			}

			if (trace)
			{
				m_calls.Add(a_call);
			}
			else
			{
				m_calls.Remove(a_call);
			}
			return trace;
		}

		#endregion CALLS
	}

	#endregion XPComponentTelephony
}
