/*
 * Wraps the telephony server's conference service for the add-in. Each public method first makes
 * sure a server connection exists, builds a fresh TelephonyConferenceModule, and then reads or
 * writes one conference setup record. Creation builds a new setup from the caller's
 * ConferenceData, while the update and remove methods fetch the stored setup, change fields or
 * members on that fetched object and send the same object back. Most methods report through a
 * ConferenceProxyResult whose State starts as Success and is switched to Error with a message when
 * a step fails. Log messages from the static ConferenceProxyLog are forwarded through this
 * instance's two events.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.AddIn.Outlook.Model;
using CALBEREL.Component.contracts.Conference;
using CALBEREL.GetUMSettings.Atlas;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace AddinOutlookApp.Conference
{
	/// <summary>
	/// Instances hold no connection or module state of their own; every method reads the shared
	/// ClientConnection and AddinModule.CurrentInstance settings, so the connected user's identity
	/// decides ownership checks and inviter data.
	/// </summary>
	public class ConferenceProxy : IConferenceProxy
	{
		/// <summary>
		/// Raised with each error message that ConferenceProxyLog reports while this instance is
		/// subscribed; nothing happens when no handler is attached.
		/// </summary>
		public event Action<string> OutLogError;
		/// <summary>
		/// Debug counterpart of OutLogError, fed by In_Log_Debug.
		/// </summary>
		public event Action<string> OutLogDebug;
		/// <summary>
		/// Prefix for error log lines, combined with the method name and exception text in the form
		/// "ConferenceProxy.Method exception".
		/// </summary>
		private string _moduleName = "ConferenceProxy";

		/// <summary>
		/// Subscribes to the static log events, so every proxy constructed so far receives each
		/// message, and the static events keep a reference to every such instance; nothing
		/// unsubscribes here.
		/// </summary>
		public ConferenceProxy()
		{
			try
			{
				ConferenceProxyLog.OutLogDebug += In_Log_Debug;
				ConferenceProxyLog.OutLogError += In_Log_Error;
			}
			catch (Exception ex)
			{
				ConferenceProxyLog.Log_On_Error(string.Format("{0}.{1} {2}", _moduleName, MethodBase.GetCurrentMethod().Name, ex));
			}
		}

		/// <summary>
		/// Returns true when the shared client connection can be used. On the older-client path
		/// that needs creation to finish successfully within the wait; on the newer path it holds
		/// whenever reconnecting did not throw. Exceptions are logged and give false.
		/// </summary>
		private async Task<bool> ConnectTelephony()
		{
			bool retValue = false;
			try
			{
				// Clients at or below Version_10 build the connection through
				// TelephonyConnection.CreateAsync. Newer clients reuse the shared ClientConnector.
				if (ClientConnection.ClientVersion <= ATClientVersionInfo.Version_10)
				{
					// The delay only bounds how long this method waits and does not cancel
					// CreateAsync; a creation still unfinished when its status is read ends in the
					// "running" branch and gives false.
					Task timeOutTask = Task.Delay(TimeSpan.FromSeconds(10));
					Task<ATClientConnector> connTask = TelephonyConnection.CreateAsync();

					// Logs the exception of a failed creation even when the timeout has already
					// won, which also reads the task's fault; successful or canceled creations
					// skip this continuation.
					connTask.ContinueWith(
					  (a_t) => {
						  var e = a_t.Exception;
						  Exception innerEx = e?.InnerException;
						  ConferenceProxyLog.Log_On_Debug("m_btnAsyncCallTimeout_Click Exception in CreateAsync: " + (e == null ? "<no exception>" : e.Message) + " inner exception " + (innerEx == null ? "<no inner exception>" : innerEx.Message));
					  },
					  CancellationToken.None,
					  TaskContinuationOptions.OnlyOnFaulted,
					  TaskScheduler.Current
					  );

					// WhenAny completes with whichever task finishes first, and comparing it with
					// timeOutTask tells a timeout from a finished creation; for example, a
					// creation taking 12 s loses to the 10 s delay.
					if (await Task.WhenAny(connTask, timeOutTask) == timeOutTask)
					{
						ConferenceProxyLog.Log_On_Debug("CreateAsync TimeOut");
					}

					// TaskStatus values are not bit flags (RanToCompletion 5, Canceled 6, Faulted
					// 7), so HasFlag(Canceled) and HasFlag(RanToCompletion) are also true for
					// Faulted. Checking Faulted first makes each branch match exactly one status.
					var status = connTask.Status;
					if (status.HasFlag(TaskStatus.Faulted))
					{
						ConferenceProxyLog.Log_On_Debug("CreateAsync failed");
					}
					else if (status.HasFlag(TaskStatus.Canceled))
					{
						ConferenceProxyLog.Log_On_Debug("CreateAsync canceled");
					}
					else if (status.HasFlag(TaskStatus.RanToCompletion))
					{
						ConferenceProxyLog.Log_On_Debug("CreateAsync completed");
						retValue = true;
					}
					else
					{
						ConferenceProxyLog.Log_On_Debug("CreateAsync running");
					}
				}
				else
				{
					// Reconnects only when there is no connector or it is not Connected; an
					// existing connected connector is reused as is.
					if ((ClientConnection.ClientConnector == null) || (ClientConnection.ClientConnector.State != ATConnectionState.Connected))
					{
						await ClientConnection.CreateWithNoParentAsync().ContinueWithThreadPool();
					}
					// Set after the await whether or not the new connection ended up Connected;
					// only an exception from CreateWithNoParentAsync leads to false.
					retValue = true;
				}
			}
			catch (Exception ex)
			{
				ConferenceProxyLog.Log_On_Error(string.Format("{0}.{1} {2}", _moduleName, MethodBase.GetCurrentMethod().Name, ex));
			}
			return retValue;
		}

		/// <summary>
		/// Builds a new conference on the server from a_confereceObject, with the connected user as
		/// owner and, when a_principalModerator is given, one extra moderator addressed by mail. On
		/// success the same ConferenceData instance comes back in Data, filled with the server's
		/// meeting id, dial-in data, PINs, members and the connected user's inviter details.
		/// </summary>
		public async Task<ConferenceProxyResult> CreateConferenceAsync(ConferenceData a_confereceObject, string a_principalModerator = null)
		{
			ConferenceProxyResult conference = new ConferenceProxyResult();
			try
			{
				conference.State = enConferenceState.Success;
				conference.StateMessage = "";

				// Result blocks the calling thread until the connection attempt ends, which on the
				// older-client path can take up to the 10-second wait.
				bool connected = ConnectTelephony().Result;
				if (!connected)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = AddInOutlookApp.ResX.Err_Technical_NoServerConnection1;
					return conference;
				}
				// Create reports problems as an error text rather than an exception; a null or
				// empty string means the module is ready. A new module is built on every call.
				TelephonyConferenceModule conferenceModule = new TelephonyConferenceModule();
				string errMsg = conferenceModule.Create();
				if (!string.IsNullOrEmpty(errMsg))
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = errMsg;
					return conference;
				}
				conference.Data = a_confereceObject;
				if (conference.State != enConferenceState.Success)
				{
					return conference;
				}

				// The owner is identified by the connected user's UC user name as an XMPP URI, not
				// by a mail address.
				ATUri member_userId = new ATUri(
					ClientConnection.ClientConnector.ConnectionStateInfo.UserInfo.UcUsername,
					ATUri.UriKind.XMPP);
				ATTSetupConferenceMember ownerMember = new ATTSetupConferenceMember(null, member_userId, ATTSetupConferenceUser.XPhoneOwner);
				// Offers the owner's mobile, phone, home and home-office numbers, in that order,
				// as possible calling numbers; all four are added unconditionally.
				ownerMember.PossibleFromNumbers.Add(new ATTCallNumber(AddinModule.CurrentInstance.UserUMSettings.PersonalSettings.MobileNumber));
				ownerMember.PossibleFromNumbers.Add(new ATTCallNumber(AddinModule.CurrentInstance.UserUMSettings.PersonalSettings.PhoneNumber));
				ownerMember.PossibleFromNumbers.Add(new ATTCallNumber(AddinModule.CurrentInstance.UserUMSettings.PersonalSettings.HomeNumber));
				ownerMember.PossibleFromNumbers.Add(new ATTCallNumber(AddinModule.CurrentInstance.UserUMSettings.PersonalSettings.HomeOfficeNumber));

				// Marks the setup as sent by the mail client and requests mail to the owner only.
				ATTSetupConference setupConference = new ATTSetupConference(null, null);
				setupConference.Sender = ATTSetupConferenceSender.EmailClient;
				setupConference.SendMailFlags = ATTSetupConferenceSendMail.Owner;
				setupConference.StartTime = conference.Data.StartTime;
				setupConference.ExpectedEndTime = conference.Data.ExpectedEndTime;
				setupConference.Culture = conference.Data.Culture;
				setupConference.Subject = conference.Data.Subject;
				setupConference.EntryID = conference.Data.EntryId;
				setupConference.Members.Add(ownerMember);

				// A null or empty a_principalModerator adds no moderator, leaving the owner as the
				// only member sent.
				if (!string.IsNullOrEmpty(a_principalModerator))
				{
					ATUri moderator_userId = new ATUri(a_principalModerator, ATUri.UriKind.Mailto);
					ATTSetupConferenceMember moderatorMember = new ATTSetupConferenceMember(null, moderator_userId, ATTSetupConferenceUser.XPhoneModerator);
					setupConference.Members.Add(moderatorMember);
				}

				// The Recurring bit is set or cleared explicitly, so it reflects IsRecurring
				// whatever Flags held before; for example, a non-recurring meeting clears it with
				// Flags & ~Recurring.
				if (conference.Data.IsRecurring)
				{
					setupConference.Flags = setupConference.Flags | ATTSetupConferenceFlags.Recurring;
				}
				else
				{ 
					setupConference.Flags = setupConference.Flags & ~ATTSetupConferenceFlags.Recurring;
				}

				// A null ATTSetupConference in the reply signals failure, and its ErrorMessage
				// becomes the StateMessage.
				var result = await conferenceModule.SetConferenceAsync(setupConference).ContinueWithThreadPool();
				if (result.ATTSetupConference == null)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = result.ErrorMessage;
					return conference;
				}
				conference.Data.MeetingId = result.ATTSetupConference.DBGuid;
				// Dial-in data comes from the first returned member, preferring its alternative
				// dial-in data when that is not null. With no members, DialInData and Members keep
				// the caller's values.
				if (result.ATTSetupConference.Members.Count > 0)
				{
					conference.Data.DialInData = result.ATTSetupConference.Members[0].AlternativeDialInData ?? result.ATTSetupConference.Members[0].DialInData;
					conference.Data.Members = result.ATTSetupConference.Members;
				}
				conference.Data.Sender = ATTSetupConferenceSender.EmailClient;
				conference.Data.ActivationDeltaPre = result.ATTSetupConference.ActivationDeltaPre;
				conference.Data.PIN = result.ATTSetupConference.Password;
				conference.Data.MasterPIN = result.ATTSetupConference.ModeratorPassword;
				conference.Data.InviterData = new ConferenceInviterData();
				// Address and inviter details come from the connected user and the local personal
				// settings, not from the server reply.
				conference.Data.XMPPAddress = ClientConnection.ClientConnector.ConnectionStateInfo.UserInfo.UcUsername;
				conference.Data.InviterData.Guid = ClientConnection.ClientConnector.ConnectionStateInfo.UserInfo.Guid;
				conference.Data.InviterData.Title = AddinModule.CurrentInstance.UserUMSettings.PersonalSettings.Title;
				conference.Data.InviterData.Firstname = AddinModule.CurrentInstance.UserUMSettings.PersonalSettings.FirstName;
				conference.Data.InviterData.Lastname = AddinModule.CurrentInstance.UserUMSettings.PersonalSettings.LastName;
				conference.Data.InviterData.Company = AddinModule.CurrentInstance.UserUMSettings.PersonalSettings.Company;
				conference.Data.GatewayName = result.ATTSetupConference.GatewayName;

				return conference;
			}
			catch (Exception ex)
			{
				// Any exception yields an Error result whose message is the full exception text,
				// stack trace included.
				ConferenceProxyLog.Log_On_Error(string.Format("{0}.{1} {2}", _moduleName, MethodBase.GetCurrentMethod().Name, ex));
				conference.State = enConferenceState.Error;
				conference.StateMessage = ex.ToString();

			}
			return conference;
		}

		/// <summary>
		/// Rewrites a stored conference. Only the connected user recorded as inviter may change it,
		/// the id must not be empty, and a started conference is refused. Fetched fields are
		/// overwritten from the caller's data, the member list is replaced by the merged recipient
		/// list, and the modified server object is written back. With a_setActive true IsActive is
		/// set; with false the stored value stays.
		/// </summary>
		public async Task<ConferenceProxyResult> UpdateConferenceAsync(ConferenceData a_confereceObject, bool a_setActive = true)
		{
			ConferenceProxyResult conference = new ConferenceProxyResult();
			try
			{
				conference.Data = a_confereceObject;
				conference.State = enConferenceState.Success;
				conference.StateMessage = "";
				
				// Ownership is checked before connecting, using the connector already in
				// ClientConnection; if none exists yet, the resulting exception reaches the catch
				// below and returns an Error result.
				if (conference.Data.InviterData.Guid != ClientConnection.ClientConnector.ConnectionStateInfo.UserInfo.Guid)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = ResX.ErrNoOwnerRights;
					return conference;
				}
				if (conference.Data.MeetingId == ATGuid.EmptyGuid())
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = ResX.ErrInvalidConferenceGUID;
					return conference;
				}
				bool connected = ConnectTelephony().Result;
				if (!connected)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = AddInOutlookApp.ResX.Err_Technical_NoServerConnection1;
					return conference;
				}
				TelephonyConferenceModule conferenceModule = new TelephonyConferenceModule();
				string errMsg = conferenceModule.Create();
				if (!string.IsNullOrEmpty(errMsg))
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = errMsg;
					return conference;
				}
				// The merge runs before this fetch and itself connects and reads the same
				// conference through GetMembers, so the server is queried twice per update.
				List<ATTSetupConferenceMember> mergedMembers = MergeRecipientsWithMembers(conference.Data.Receipients, conference.Data.MeetingId);
				var result = await conferenceModule.GetConferenceAsync(conference.Data.MeetingId).ContinueWithThreadPool();
				if (result == null)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = "Conference not found.";
					return conference;
				}
				// A started conference cannot be edited, and the stored setup is left untouched.
				if (result.ATTSetupConference.Started)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = ResX.MeetingAlreadyStarted;
					return conference;
				}
				// Edits go onto the fetched server object, so fields not set here, such as
				// passwords and gateway name, keep their stored values when it is sent back.
				result.ATTSetupConference.SendMailFlags = ATTSetupConferenceSendMail.Owner;
				result.ATTSetupConference.Sender = conference.Data.Sender;
				result.ATTSetupConference.Culture = conference.Data.Culture;
				result.ATTSetupConference.ExpectedEndTime = conference.Data.ExpectedEndTime;
				result.ATTSetupConference.StartTime = conference.Data.StartTime;
				result.ATTSetupConference.Subject = conference.Data.Subject;
				result.ATTSetupConference.EntryID = conference.Data.EntryId;

				if (conference.Data.IsRecurring)
				{
					// Same explicit set-or-clear of the Recurring bit as in creation.
					result.ATTSetupConference.Flags = result.ATTSetupConference.Flags | ATTSetupConferenceFlags.Recurring;
				}
				else
				{
					result.ATTSetupConference.Flags = result.ATTSetupConference.Flags & ~ATTSetupConferenceFlags.Recurring;
				}
				// Clear followed by Add replaces every stored member with the merged list, whose
				// roles come from matching server entries.
				result.ATTSetupConference.Members.Clear();
				foreach (var member in mergedMembers)
				{
					result.ATTSetupConference.Members.Add(member);
				}
				if (a_setActive) { result.ATTSetupConference.IsActive = true; }

				// Only a null ATTSetupConference in the reply counts as failure. On success Data
				// is returned as passed in, without server values copied back.
				var updateResult = await conferenceModule.SetConferenceAsync(result.ATTSetupConference).ContinueWithThreadPool();
				if (updateResult.ATTSetupConference == null)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = updateResult.ErrorMessage;
					return conference;
				}

				return conference;
			}
			catch (Exception ex)
			{
				ConferenceProxyLog.Log_On_Error(string.Format("{0}.{1} {2}", _moduleName, MethodBase.GetCurrentMethod().Name, ex));
				conference.State = enConferenceState.Error;
				conference.StateMessage = ex.ToString();
			}
			return conference;
		}

		/// <summary>
		/// Same guards and field updates as UpdateConferenceAsync, but the member list is rebuilt
		/// so that owner entries stay, recipients are added once, and moderators already stored or
		/// flagged in Data.Members keep the moderator role. EntryID and IsActive are not touched
		/// here.
		/// </summary>
		public async Task<ConferenceProxyResult> UpdateConferenceMembersAsync(ConferenceData a_confereceObject)
		{
			ConferenceProxyResult conference = new ConferenceProxyResult();
			try
			{
				conference.Data = a_confereceObject;
				conference.State = enConferenceState.Success;
				conference.StateMessage = "";

				if (conference.Data.InviterData.Guid != ClientConnection.ClientConnector.ConnectionStateInfo.UserInfo.Guid)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = ResX.ErrNoOwnerRights;
					return conference;
				}

				if (conference.Data.MeetingId == ATGuid.EmptyGuid())
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = ResX.ErrInvalidConferenceGUID;
					return conference;
				}

				bool connected = ConnectTelephony().Result;
				if (!connected)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = AddInOutlookApp.ResX.Err_Technical_NoServerConnection1;
					return conference;
				}

				TelephonyConferenceModule conferenceModule = new TelephonyConferenceModule();
				string errMsg = conferenceModule.Create();
				if (!string.IsNullOrEmpty(errMsg))
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = errMsg;
					return conference;
				}

				var result = await conferenceModule.GetConferenceAsync(conference.Data.MeetingId).ContinueWithThreadPool();
				if (result == null)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = "Conference not found.";
					return conference;
				}
				
				if (result.ATTSetupConference.Started)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = ResX.MeetingAlreadyStarted;
					return conference;
				}

				result.ATTSetupConference.SendMailFlags = ATTSetupConferenceSendMail.Owner;
				result.ATTSetupConference.Sender = conference.Data.Sender;
				result.ATTSetupConference.Culture = conference.Data.Culture;
				result.ATTSetupConference.ExpectedEndTime = conference.Data.ExpectedEndTime;
				result.ATTSetupConference.StartTime = conference.Data.StartTime;
				result.ATTSetupConference.Subject = conference.Data.Subject;

				if (conference.Data.IsRecurring)
				{
					result.ATTSetupConference.Flags = result.ATTSetupConference.Flags | ATTSetupConferenceFlags.Recurring;
				}
				else
				{
					result.ATTSetupConference.Flags = result.ATTSetupConference.Flags & ~ATTSetupConferenceFlags.Recurring;
				}

				// Snapshot of the stored members taken before the pruning below, so former
				// moderators can still be looked up after the live list is reduced to owner
				// entries.
				List<ATTSetupConferenceMember> conferenceMembers = new List<ATTSetupConferenceMember>(result.ATTSetupConference.Members);

				result.ATTSetupConference.Members.RemoveAll(a_x => a_x.User != ATTSetupConferenceUser.XPhoneOwner);

				// Example: stored owner, a@x as moderator and c@x as plain member, with recipients
				// a@x and b@x. After pruning only the owner remains, a@x is re-added as its stored
				// moderator entry, b@x is added as a new plain entry, and c@x is dropped.
				foreach(var member in CreateConferenceMembersFromRecipients(conference.Data.Receipients))
				{
					// A recipient is skipped when the list already holds an equal entry or one
					// with the same UserId, so duplicates and the owner's own id are not added
					// twice.
					if(!result.ATTSetupConference.Members.Contains(member) && result.ATTSetupConference.Members.Find(a_x => a_x.UserId.Equals(member.UserId)) == null)
					{
						var cm = conferenceMembers.Find(a_x => a_x.UserId.Equals(member.UserId));
						if(cm != null && cm.User == ATTSetupConferenceUser.XPhoneModerator)
						{
							ConferenceProxyLog.Log_On_Debug(string.Format("{0}.UpdateConferenceAsync - Keeping conference member at conference.member collection: {1}", _moduleName, cm.UserId));
							result.ATTSetupConference.Members.Add(cm);
						}
						else
						{ 
							ConferenceProxyLog.Log_On_Debug(string.Format("{0}.UpdateConferenceAsync - Adding conference member to conference.member collection: {1}", _moduleName, member.UserId));
							result.ATTSetupConference.Members.Add(member);
						}
					}
				}

				// Second pass: each member the caller marks as moderator has its matching entry in
				// the rebuilt list promoted to moderator.
				foreach (var member in conference.Data.Members)
				{
					try
					{
						if (member.User == ATTSetupConferenceUser.XPhoneModerator && member.User != ATTSetupConferenceUser.XPhoneOwner)
						{
							try
							{
								// First throws when no rebuilt entry has that UserId, for example
								// a moderator who is no longer a recipient. The inner catch
								// records Error, but the loop and the final save still run, so
								// State can read Error even after the save succeeds.
								System.Linq.Enumerable.First(result.ATTSetupConference.Members.Select(a_y => a_y).Where(a_x => a_x.UserId.Equals(member.UserId))).User = ATTSetupConferenceUser.XPhoneModerator;
							}
							catch (Exception ex)
							{
								ConferenceProxyLog.Log_On_Error(string.Format("{0}.{1} {2}", _moduleName, MethodBase.GetCurrentMethod().Name, ex));
								conference.State = enConferenceState.Error;
								conference.StateMessage = ex.ToString();
							}
						}
					}
					catch (Exception ex)
					{
						ConferenceProxyLog.Log_On_Error(string.Format("{0}.{1} {2}", _moduleName, MethodBase.GetCurrentMethod().Name, ex));
						conference.State = enConferenceState.Error;
						conference.StateMessage = ex.ToString();
					}
				}

				// Sends the rebuilt setup; a null ATTSetupConference in the reply overrides State
				// with the server's error message.
				var updateResult = await conferenceModule.SetConferenceAsync(result.ATTSetupConference).ContinueWithThreadPool();
				if (updateResult.ATTSetupConference == null)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = updateResult.ErrorMessage;
					return conference;
				}
				return conference;
			}
			catch (Exception ex)
			{
				ConferenceProxyLog.Log_On_Error(string.Format("{0}.{1} {2}", _moduleName, MethodBase.GetCurrentMethod().Name, ex));
				conference.State = enConferenceState.Error;
				conference.StateMessage = ex.ToString();
			}
			return conference;
		}

		/// <summary>
		/// Loads a conference and fills the caller's ConferenceData in place with server values and
		/// the connected user's role. When the server reply has no setup record this returns null
		/// rather than an Error result; other failures return an Error result.
		/// </summary>
		public async Task<ConferenceProxyResult> GetConferenceAsync(ConferenceData a_confereceObject)
		{
			ConferenceProxyResult conference = new ConferenceProxyResult();
			try
			{
				conference.State = enConferenceState.Success;
				conference.StateMessage = "";

				bool connected = ConnectTelephony().Result;
				if (!connected)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = AddInOutlookApp.ResX.Err_Technical_NoServerConnection1;
					return conference;
				}

				TelephonyConferenceModule conferenceModule = new TelephonyConferenceModule();
				string errMsg = conferenceModule.Create();
				if (!string.IsNullOrEmpty(errMsg))
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = errMsg;
					return conference;
				}
				conference.Data = a_confereceObject;
				var result = await conferenceModule.GetConferenceAsync(a_confereceObject.MeetingId).ContinueWithThreadPool();
				if (result.ATTSetupConference == null)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = result.ErrorMessage;
					return null;
				}

				// Fetches members again through GetMembers to merge them with the recipients; the
				// merged entries are appended to Data.Members further down.
				List<ATTSetupConferenceMember> mergedMembers = MergeRecipientsWithMembers(a_confereceObject.Receipients, a_confereceObject.MeetingId);
				conference.Data.MeetingId = result.ATTSetupConference.DBGuid;

				if (result.ATTSetupConference.Members.Count > 0)
				{
					conference.Data.DialInData = result.ATTSetupConference.Members[0].AlternativeDialInData ?? result.ATTSetupConference.Members[0].DialInData;
				}
				conference.Data.ActivationDeltaPre = result.ATTSetupConference.ActivationDeltaPre;
				conference.Data.PIN = result.ATTSetupConference.Password;
				// The user counts as organizer only when OwnerGuid is set and equals the connected
				// user's Guid, and only then is the moderator PIN copied.
				if (!a_confereceObject.OwnerGuid.IsEmptyGuid && a_confereceObject.OwnerGuid.Equals( ClientConnection.ClientConnector.ConnectionStateInfo.UserInfo.Guid))
				{
					conference.Data.IsOrganizer = true;
					conference.Data.MasterPIN = result.ATTSetupConference.ModeratorPassword;
				}
				else
				{
					conference.Data.IsOrganizer = false;
				}

				// After this line, only Myself and ExternalModer entries remain, so the moderator
				// check below looks only at those.
				result.ATTSetupConference.Members.RemoveAll((a_x) => a_x.User != ATTSetupConferenceUser.XPhoneOwner && a_x.User != ATTSetupConferenceUser.XPhoneModerator);

				//Check if I am moderator
				foreach (var thisMember in result.ATTSetupConference.Members) {
					// An entry matches when either the user's XMPP address or UC user name equals
					// its XpXmppAddress. If several entries match, the last one decides DialInId
					// and IsModerator; with no match both keep their previous values.
					if (ClientConnection.ClientConnector.ConnectionStateInfo.UserInfo.UserXmpp.Equals(thisMember.XpXmppAddress) ||
						ClientConnection.ClientConnector.ConnectionStateInfo.UserInfo.UcUsername.Equals(thisMember.XpXmppAddress)) {
						conference.Data.DialInId = thisMember.DialInId;

						if (thisMember.User == ATTSetupConferenceUser.XPhoneModerator) {
							conference.Data.IsModerator = true;
						} else {
							conference.Data.IsModerator = false;
						}
					}
				}
				 
				// Appends rather than replaces: members already in Data.Members remain, so calling
				// this twice on the same object lists the merged entries twice.
				foreach (var member in mergedMembers) {
					conference.Data.Members.Add(member);
				}

				// A new ConferenceInviterData is built from the connected user and local settings,
				// replacing whatever inviter the caller passed.
				conference.Data.InviterData = new ConferenceInviterData();
				conference.Data.Sender = result.ATTSetupConference.Sender;
				conference.Data.XMPPAddress = ClientConnection.ClientConnector.ConnectionStateInfo.UserInfo.UcUsername;
				conference.Data.InviterData.Guid = ClientConnection.ClientConnector.ConnectionStateInfo.UserInfo.Guid;
				conference.Data.InviterData.Title = AddinModule.CurrentInstance.UserUMSettings.PersonalSettings.Title;
				conference.Data.InviterData.Firstname = AddinModule.CurrentInstance.UserUMSettings.PersonalSettings.FirstName;
				conference.Data.InviterData.Lastname = AddinModule.CurrentInstance.UserUMSettings.PersonalSettings.LastName;
				conference.Data.InviterData.Company = AddinModule.CurrentInstance.UserUMSettings.PersonalSettings.Company;
				conference.Data.GatewayName = result.ATTSetupConference.GatewayName;
				conference.Data.Culture = result.ATTSetupConference.Culture;
				conference.Data.IsStarted = result.ATTSetupConference.Started;
				conference.Data.IsActive = result.ATTSetupConference.IsActive;

				return conference;
			}
			catch (Exception ex)
			{
				ConferenceProxyLog.Log_On_Error(string.Format("{0}.{1} {2}", _moduleName, MethodBase.GetCurrentMethod().Name, ex));
				conference.State = enConferenceState.Error;
				conference.StateMessage = ex.ToString();
			}
			return conference;
		}

		/// <summary>
		/// Asks the server to delete a conference when a_ownerGuid equals the connected user's
		/// Guid. Guard failures return silently, and exceptions are only logged.
		/// </summary>
		public void DeleteConference(ATGuid a_conferenceGuid, ATGuid a_ownerGuid)
		{
			ConferenceProxyResult conference = new ConferenceProxyResult();
			try
			{
				if (a_ownerGuid != ClientConnection.ClientConnector.ConnectionStateInfo.UserInfo.Guid)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = ResX.ErrNoOwnerRights;
					return;
				}
				conference.State = enConferenceState.Success;

				bool connected = ConnectTelephony().Result;
				if (!connected)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = AddInOutlookApp.ResX.Err_Technical_NoServerConnection1;
					return;
				}

				TelephonyConferenceModule conferenceModule = new TelephonyConferenceModule();
				string errMsg = conferenceModule.Create();
				if (!string.IsNullOrEmpty(errMsg))
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = errMsg;
					return;
				}

				// The returned task is not awaited, so this method returns as soon as the delete
				// request has been started, and its outcome is not checked here.
				conferenceModule.DeleteConferenceAsync(a_conferenceGuid);
			}
			catch (Exception ex)
			{
				ConferenceProxyLog.Log_On_Error(string.Format("{0}.{1} {2}", _moduleName, MethodBase.GetCurrentMethod().Name, ex));
			}
		}

		/// <summary>
		/// Removes every member whose mail addresses contain a_memberEmailaddress as a mailto URI
		/// from a conference that has not started, then saves it. An address that matches nobody
		/// still triggers a save of the unchanged setup.
		/// </summary>
		public async Task<ConferenceProxyResult> RemoveMemberFromConference(ATGuid a_conferenceGuid, string a_memberEmailaddress)
		{
			ConferenceProxyResult conference = new ConferenceProxyResult();
			try
			{
				conference.State = enConferenceState.Success;
				conference.StateMessage = "";

				bool connected = ConnectTelephony().Result;
				if (!connected)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = AddInOutlookApp.ResX.Err_Technical_NoServerConnection1;
					return conference;
				}

				TelephonyConferenceModule conferenceModule = new TelephonyConferenceModule();
				string errMsg = conferenceModule.Create();
				if (!string.IsNullOrEmpty(errMsg))
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = errMsg;
					return conference;
				}
				var result = await conferenceModule.GetConferenceAsync(a_conferenceGuid).ContinueWithThreadPool();
				if (result == null)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = "Conference not found.";
					return conference;
				}
				if (result.ATTSetupConference.Started)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = ResX.MeetingAlreadyStarted;
					return conference;
				}
				
				// Matching relies on ATUri equality inside each member's EmailAddresses, and
				// RemoveAll drops every match, not just the first.
				result.ATTSetupConference.Members.RemoveAll((a_x) => a_x.EmailAddresses.Contains(new ATUri(a_memberEmailaddress, ATUri.UriKind.Mailto)));

				var updateResult = await conferenceModule.SetConferenceAsync(result.ATTSetupConference).ContinueWithThreadPool();
				if (updateResult.ATTSetupConference == null)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = updateResult.ErrorMessage;
					return conference;
				}
			}
			catch (Exception ex)
			{
				// An exception here is only logged, and the result keeps the State it had when the
				// exception was thrown.
				ConferenceProxyLog.Log_On_Error(string.Format("{0}.{1} {2}", _moduleName, MethodBase.GetCurrentMethod().Name, ex));
			}
			return conference;
		}

		/// <summary>
		/// Turns each recipient string into a plain-role member with a mailto UserId and the raw
		/// string as DisplayName, dropping duplicates. For example, recipients a@x, a@x, b@x give
		/// two members. Returns null if any step throws.
		/// </summary>
		private List<ATTSetupConferenceMember> CreateConferenceMembersFromRecipients(ATArrayList a_recipients) {
			try
			{
				List<ATTSetupConferenceMember> members = new List<ATTSetupConferenceMember>();
				foreach (string item in a_recipients)
				{
					ATUri uri = new CALBEREL.Atlas.ATUri(item, ATUri.UriKind.Mailto);
					ATTSetupConferenceMember member = new ATTSetupConferenceMember(null, uri, ATTSetupConferenceUser.XPhone)
					{
						DisplayName = item
					};
					ConferenceProxyLog.Log_On_Debug(_moduleName + ".CreateConferenceMembersFromRecipients - Create conference member from outlook receipient: " + item);

					// An entry is added only if neither an equal member nor one with the same
					// UserId is already listed, so the first occurrence of a recipient wins.
					if (!members.Contains(member))
					{
						if (members.Find(a_x => a_x.UserId.Equals(member.UserId)) == null)
						{
							members.Add(member);
						}
					}
				}
				
				return members;
			}
			catch (Exception ex)
			{
				ConferenceProxyLog.Log_On_Error(string.Format("{0}.{1} {2}", _moduleName, MethodBase.GetCurrentMethod().Name, ex));
			}
			return null;
		}

		/// <summary>
		/// Builds a plain-role member for each recipient, then overlays display name and role from
		/// the server's stored members, matching a stored member whose mail addresses contain the
		/// recipient's mailto URI. The server's owner entry is appended so the owner survives a
		/// member-list replacement. Recipients are not deduplicated here, and on exception the
		/// partly built list is returned.
		/// </summary>
		internal List<ATTSetupConferenceMember> MergeRecipientsWithMembers(ATArrayList a_recipients, ATGuid a_conferenceGuid)
		{
			List<ATTSetupConferenceMember> members = new List<ATTSetupConferenceMember>();
			try
			{
				foreach (string item in a_recipients)
				{
					ATTSetupConferenceMember conferenceMember = new ATTSetupConferenceMember(null, null, ATTSetupConferenceUser.XPhone)
					{
						DisplayName = item,
						UserId = new ATUri(item, ATUri.UriKind.Mailto)
					};
					members.Add(conferenceMember);
				}

				// Result blocks until GetMembers has connected and fetched. A null result (any
				// failure) or an empty list returns the recipient entries unchanged, without an
				// owner entry.
				List<ATTSetupConferenceMember> serverMembers = GetMembers(a_conferenceGuid).Result;
				if (serverMembers == null || serverMembers.Count == 0) { return members; }

				//myself
				var myselfMember = serverMembers.Find((a_x) => a_x.User == ATTSetupConferenceUser.XPhoneOwner);
				// Only the first owner entry found is appended, and it is the server's own member
				// object.
				if (myselfMember != null) members.Add(myselfMember);

				foreach (var member in members)
				{
					// Example: recipient a@x stored on the server as moderator with display name D
					// becomes a moderator entry named D, while a recipient not found on the server
					// keeps the plain role and the raw address as its name.
					var serverMember = serverMembers.Find(a_x => a_x.EmailAddresses.Contains(member.UserId));

					if (serverMember != null)
					{
						member.DisplayName = serverMember.DisplayName;
						member.User = serverMember.User;
					}
				}
			}
			catch (Exception ex)
			{
				ConferenceProxyLog.Log_On_Error(string.Format("{0}.{1} {2}", _moduleName, MethodBase.GetCurrentMethod().Name, ex));
			}
			return members;
		}
		
		/// <summary>
		/// Runs its own connection check and module creation, then returns the live member list of
		/// the fetched setup. It returns null when there is no connection, a module error, a
		/// missing setup or an exception. The local result object carries state only inside this
		/// method.
		/// </summary>
		private async Task<List<ATTSetupConferenceMember>> GetMembers(ATGuid a_conferenceGuid)
		{
			ConferenceProxyResult conference = new ConferenceProxyResult();
			try
			{
				conference.State = enConferenceState.Success;
				conference.StateMessage = "";

				bool connected = ConnectTelephony().Result;
				if (!connected)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = AddInOutlookApp.ResX.Err_Technical_NoServerConnection1;
					return null;
				}
				
				TelephonyConferenceModule conferenceModule = new TelephonyConferenceModule();
				string errMsg = conferenceModule.Create();
				if (!string.IsNullOrEmpty(errMsg))
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = errMsg;
					return null;
				}

				var result = await conferenceModule.GetConferenceAsync(a_conferenceGuid).ContinueWithThreadPool();
				if (result.ATTSetupConference == null)
				{
					conference.State = enConferenceState.Error;
					conference.StateMessage = result.ErrorMessage;
					return null;
				}
				return result.ATTSetupConference.Members;
			}
			catch (Exception ex)
			{
				ConferenceProxyLog.Log_On_Error(string.Format("{0}.{1} {2}", _moduleName, MethodBase.GetCurrentMethod().Name, ex));
				conference.State = enConferenceState.Error;
				conference.StateMessage = ex.ToString();
			}
			return null;
		}
		
		#region Logging events

		/// <summary>
		/// Handlers registered in the constructor relay messages from the static log to this
		/// instance's subscribers.
		/// </summary>
		private void In_Log_Debug(string a_msg)
		{
			if (OutLogDebug != null) OutLogDebug(a_msg);
		}

		/// <summary>
		/// Error-side relay, raising OutLogError only when a handler is attached.
		/// </summary>
		private void In_Log_Error(string a_msg)
		{
			if (OutLogError != null) OutLogError(a_msg);
		}
		#endregion
	}
}
