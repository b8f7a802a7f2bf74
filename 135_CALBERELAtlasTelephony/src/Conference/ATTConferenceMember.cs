using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.User;
using JetBrains.Annotations;
using System.ServiceModel;
using System.Runtime.CompilerServices;
#pragma warning disable 1591
// ReSharper disable once CheckNamespace
namespace CALBEREL.Atlas.Telephony.Conference
{
      /// <summary>
      /// Represents a participant in a conference.
      /// </summary>
      public class ATTConferenceMember : ATPropertyChangedBase, IATExtensibleObject<ATTConferenceMember>, IExtensibleObject<ATTConferenceMember>
      {
            /// <summary>
            /// Raised when participant properties change.
            /// </summary>
            public event EventHandler<ATTConferenceMemberEventArgs> OnMemberChange;

            /// <summary>
            /// Gets the <see cref="ATTConferenceRoom"/> the participant is attending.
            /// </summary>
            public ATTConferenceRoom Room { get; private set; }

            /// <summary>
            /// Gets the technical handle of the participant.
            /// </summary>
            public int Handle { get; private set; }

            /// <summary>
            /// Gets the technical id of the participant.
            /// </summary>
            public ATGuid Guid { get; private set; }

            /// <summary>
            /// Gets whether the participant is the local user.
            /// </summary>
            public bool IsSelf { get { return Room.Self == this; } }

            /// <summary>
            /// Gets whether the participant has moderation rights.
            /// </summary>
            public bool IsModerator { get { return StateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_MODERATOR); } }

            /// <summary>
            /// Gets whether the participant is the organizer of the room.
            /// </summary>
            public bool IsOrganizer { get { return StateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_ORGANIZER); } }
            
            /// <summary>
            /// Creator is the moderator of the conference.
            /// </summary>
            public bool IsCreator { get { return StateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_CREATOR); } }

            /// <summary>
            /// Gets whether the participant has initiated the conference
            /// </summary>
            public bool IsActivator { get { return StateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_ACTIVATOR); } }

            /// <summary>
            /// Gets or sets whether the participant is idle.
            /// </summary>
            [ATSupportPropertyChanged]
            public bool IsIdle
            {
                  get { return this.AutoGet(false); }
                  private set { this.AutoSet(value); }
            }

            public static readonly ATPropertyInfo IsIdleProperty = ATPropertyInfo.Create<ATTConferenceMember>(c => c.IsIdle, true, false);
            public static readonly ATPropertyInfo StateProperty = ATPropertyInfo.Create<ATTConferenceMember>(c => c.State, true, false);

            /// <summary>
            /// Gets or sets custom user data object.
            /// </summary>
            public object Tag { get; set; }

            /// <summary>
            /// A handle of 0 counts as "no call". Readers return 0 or their defaults in that case
            /// instead of indexing the snapshot.
            /// </summary>
            private bool StateValid { get { return ActiveSnapShot != null && Handle != 0; } }
            private bool StateInvalid { get { return ActiveSnapShot == null || Handle == 0; } }

            private PhoneSnapShot ActiveSnapShot { get; set; }

            /// <summary>
            /// Gets the state of the participant.
            /// </summary>
            /// <remarks>
            /// In a conference the members have special states. The properties SENDER and RECEIVER, that apply for an ordinary call are used to indicate that a party is talking respectively listening.
            /// This may be helpful for conference-hosts, to evaluate the talking activities of a party.
            /// 
            /// The state is not available, if the local client is not member of the conference.
            /// </remarks>
            [ATSupportPropertyChanged]
            public enumConferenceMemberStates State
            {
                  get
                  {
                        // The call-state query runs before any snapshot is read. Its result is not
                        // used here.
                        Root.ACGetCallState(Room.Line.VirtualLine.Guid);
                        try
                        {
                              if (StateInvalid) return 0;

                              return (enumConferenceMemberStates)ActiveSnapShot.get_CallState(Handle);
                        } catch (Exception e)
                        {
                              // Read errors are wrapped as ATTCallException. StateFlags, by
                              // contrast, swallows them.
                              throw new ATTCallException(Services.CreateFormatString(e.Message), e);
                        }

                  }
            }
            
            /// <summary>
            /// Gets the state history of the call.
            /// </summary>
            /// <remarks>This is for informational uses the last call state for team calls is not supported</remarks> 
            public enumConferenceMemberStates StateHistory
            {
                  get
                  {
                        Root.ACGetCallState(Room.Line.VirtualLine.Guid);
                        try
                        {
                              if (StateInvalid) return 0;

                              return (enumConferenceMemberStates)ActiveSnapShot.get_CallStateHistory(Handle);
                        } catch (Exception e)
                        {
                              throw new ATTCallException(Services.CreateFormatString(e.Message), e);
                        }

                  }
            }
            
            /// <summary>
            /// Gets the current flags of the local call state.
            /// </summary>
            /// <remarks>Important : The local CallFlags are <b>not</b> published to the remote side. 
            /// The local flags reflect the remote flags modified by the local context.
            /// To archive this the flags values are passed up with the call indication event.
            /// </remarks> 
            public enumConferenceMemberStateFlags StateFlags
            {
                  get
                  {
                        Root.ACGetCallState(Room.Line.VirtualLine.Guid);
                        enumConferenceMemberStateFlags flags = 0;
                        try
                        {
                              if (StateValid) flags = ActiveSnapShot.GetCallInfo(Handle, enumCallInfo.CALLINFO_CONFERENCE, enumConferenceMemberStateFlags.CFMA_EMPTY);
                        } catch
                        {
                              // ignored
                        }
                        // A local hide override wins over the server flag. For example, server
                        // flags with IsHidden set and OverrideHidden false give flags without
                        // IsHidden. A null override leaves the server value unchanged.
                        var overrideHidden = this.OverrideHidden;
                        if (overrideHidden != null)
                              if (overrideHidden.Value)
                                    flags |= enumConferenceMemberStateFlags.CFMA_HIDDEN;
                              else
                                    flags &= ~enumConferenceMemberStateFlags.CFMA_HIDDEN;
                        return flags;
                  }
            }

            /// <summary>
            /// Gets the call capabilities for the local client for the call.
            /// </summary>
            /// <remarks>The call capabilities are provide the operation that are possible on a call object for the local client.</remarks> 
            public enumConferenceMemberCaps Caps
            {
                  get
                  {
                        try
                        {
                              if (StateInvalid) return 0;

                              // The capabilities come from the server mask applied to this
                              // member's transfer modes. Any failure gives no capabilities, so
                              // every Can* property then reports false.
                              return (enumConferenceMemberCaps)Root.ACMaskConferenceCaps(Room.Line.VirtualLine.Guid, Room.Line.Guid, Guid, ActiveSnapShot.get_TransferModes(Handle));
                        } catch
                        {
                              return 0;   
                        }
                       
                  }
            }

            /// <summary>
            /// Gets whether the participant is hidden, i.e. the phone does not notice the participant entering and leaving.
            /// </summary>
            /// <remarks>Use this function to hide and show remote parties in conference calls. 
            /// The two party is then hidden from the remote phone.
            /// </remarks>
            /// <example>
            /// Although this is a technical function, it can be mapped/visualized to a simple toggle button. 
            /// </example>
            public bool IsHidden
            {
                  get { return StateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_HIDDEN); }
            }
            
            /// <summary>
            /// Gets or sets - mask overriding value
            /// </summary>
            private bool? OverrideHidden { get { return m_hidden; } set
            {
                  bool? oldValue = m_hidden; 
                  if (value == oldValue) return;
                  // The flags are sampled before and after m_hidden changes. The XOR of the two
                  // shows whether the override really changed the visible result. If the server
                  // already reports the forced value, no event is raised.
                  enumConferenceMemberStateFlags oldFlags = StateFlags;
                  m_hidden = value;
                  enumConferenceMemberStateFlags newFlags = StateFlags;
                  if ((newFlags ^ oldFlags).HasFlag(enumConferenceMemberStateFlags.CFMA_HIDDEN))
                  {
                        // The state is unchanged by a hide override, so the current state is
                        // passed as both the new and the old state.
                        enumConferenceMemberStates state = State;
                        ATCSServices.SaveInvoke(OnMemberChange, this, () => new ATTConferenceMemberEventArgs(this, state, state, newFlags, oldFlags));
                  }
            } }
            /// <summary>
            /// Gets a value indicating whether the participant is visible to the local client. 
            /// The client must be member of the conference to see the particpant.
            /// </summary>
            public bool IsVisible { get { return Root.ACConference(Room.Line.VirtualLine.Guid, Room.Line.Guid, Guid, enumTransferModes.TRANSFER_UNKNOWN, false); } }

            /// <summary>
            /// Gets a value indicating whether the participant is the current speaker (talkative participant) of the room.
            /// </summary>
            public bool IsCurrentSpeaker { get { return Room.CurrentSpeaker == this; } }

            /// <summary>
            /// Gets the time passed since the participant has entered the conference.
            /// </summary>
            public TimeSpan ParticipationPeriod
            {
                  get
                  {
                        var lSecs = 0;
                        try
                        {
                              if (StateValid)
                              {
                                    // A missing value gives a zero-second duration.
                                    object oSecs = ActiveSnapShot.GetCallInfo<object>(Handle, enumCallInfo.CALLINFO_TIME_CONNECTED, null);
                                    if (oSecs != null) lSecs = (int)oSecs;
                              }
                        } catch
                        {
                              // ignored
                        }

                        return TimeSpan.FromSeconds(lSecs);
                  }
            }

            private readonly ConcurrentDictionary<string, object> m_cacheConferenceInfo = new ConcurrentDictionary<string, object>();

            // this dictionary caches values that are read only once per conference info initialization
            private readonly ConcurrentDictionary<string, object> m_cacheConferenceInfoInitOnce = new ConcurrentDictionary<string, object>();

            /// <summary>
            /// Clears the per-read cache. The init-once cache is cleared only when the ICount value
            /// changes across this reset. ICount is itself cached in m_cacheConferenceInfo, so the
            /// first read comes from the old cache and the second from the new conference info.
            /// </summary>
            void ResetConferenceInfoCache()
            {
                  // This read must come before Clear. Once the cache is cleared, the next read
                  // returns the new count.
                  int lInitCount = this.ConferenceInfoInitCount;
                  m_cacheConferenceInfo.Clear();
                  if (this.ConferenceInfoInitCount != lInitCount) m_cacheConferenceInfoInitOnce.Clear();
            }

            /// <summary>
            /// Reads one key from the conference info profile string and caches it until the next
            /// ResetConferenceInfoCache. a_keyCache lets two properties read the same profile key
            /// with different converters without clashing in the cache. On any error the default is
            /// cached, so a failing parse is not retried until the next reset.
            /// </summary>
            T GetConferenceInfo<T>(string a_key, T a_default, Func<string, T> a_convertValue = null, string a_keyCache = null)
            {
                  // GetOrAdd may run the factory more than once under concurrency. The factory
                  // only reads data, so a duplicate run is harmless.
                  return (T)m_cacheConferenceInfo.GetOrAdd(a_keyCache ?? a_key, k =>
                  {
                        try
                        {
                              var lVal = Services.ReadProfileString(ConferenceInfo, null, a_key);
                              if (a_convertValue !=null) return a_convertValue(lVal);
                              // With no converter, the raw string is stored. The cast to T on
                              // return only works when T is string or object.
                              return lVal;
                        } catch (Exception e)
                        {
                              ATTCltRoot.Log.ASSERT(e);
                        }

                        return a_default;
                  });
            }

            /// <summary>
            /// Values cached here survive normal resets. They are cleared only when the server
            /// bumps ICount, so identity fields such as Name and UserId are re-parsed only on
            /// reinitialisation.
            /// </summary>
            T GetConferenceInfoInitOnce<T>(string a_key, T a_default, Func<string, T> a_convertValue = null, string a_keyCache = null)
            {
                  if (m_cacheConferenceInfoInitOnce.TryGetValue(a_keyCache ?? a_key, out var lVal)) return (T)lVal;

                  var lInit = ConferenceInfo;
                  var lKeyValue = Services.ReadProfileString(lInit, null, a_key);
                  // A missing key with empty conference info returns the default without caching
                  // it. The value can then be picked up once the info arrives.
                  if (lKeyValue == null && string.IsNullOrEmpty(lInit)) return a_default;
                  try
                  {
                        // With a converter, the converted value is cached even when the key is
                        // missing. The converter must handle null input, as the Guid, bool and
                        // list converters here do.
                        if (a_convertValue != null)
                        {
                              T lResult = a_convertValue(lKeyValue);
                              m_cacheConferenceInfoInitOnce.TryAdd(a_keyCache ?? a_key, lResult);
                              return lResult;
                        }
                        // A missing key falls back to the default only when the default is a
                        // string. For other T without a converter, the null string would be cached
                        // and cast.
                        if (lKeyValue == null) lKeyValue = a_default as string;
                        m_cacheConferenceInfoInitOnce.TryAdd(a_keyCache ?? a_key, lKeyValue);
                        return (T)((object)lKeyValue);
                  }
                  catch (Exception e)
                  {
                        ATTCltRoot.Log.ASSERT(e);
                  }

                  return a_default;
            }

            /// <summary>
            /// This is the raw conference info string from the snapshot. It is cached under
            /// "CALLINFO_CONFERENCE" in the resettable cache, so ResetConferenceInfoCache forces a
            /// fresh read. With no snapshot it is an empty string and is not cached.
            /// </summary>
            string ConferenceInfo
            {
                  get
                  {
                        if (ActiveSnapShot != null)
                              // ReSharper disable once InvokeAsExtensionMethod
                              return (string)m_cacheConferenceInfo.GetOrAdd("CALLINFO_CONFERENCE", k => (string) ActiveSnapShot.GetCallInfo(Handle, enumCallInfo.CALLINFO_CONFERENCE, string.Empty));
                        return string.Empty;
                  }
            }
            
            /// <summary>
            /// NAME: This string should be used to display the name of the sender or recipient. This string might be empty.
            /// </summary>
            public string Name { get { return GetConferenceInfoInitOnce<string>("DisplayName", null); } }
            
            /// <summary>
            /// DNREF: This string holds a permanent reference to a the corresponding telephoneNumber in the X500-Entry of the local user, of the caller or of the callee.
            /// </summary>
            public string DnReference {get { return GetConferenceInfoInitOnce<string>("DnReference", null); } }

            /// <summary>
            /// DBGUID: This string holds the corresponding caller’s, callee’s or the local user’s XPhone user global unique identifier.
            /// </summary>
            public ATGuid DBGuid { get { return GetConferenceInfoInitOnce<ATGuid>("DBGuid", ATGuid.Empty, x => { var val = default(ATGuid); return ATGuid.TryParse(x, ref val) ? val : ATGuid.Empty; }); } }

            /// <summary>
            /// USERID: This string holds the corresponding caller’s, callee’s or the local user’s XPhone user global unique identifier.
            /// </summary>
            public ATGuid? UserId { get { return GetConferenceInfoInitOnce<ATGuid?>("UserId", null, x => { var val = default(ATGuid); return ATGuid.TryParse(x, ref val) ? (ATGuid?)val : null; }); } }

            /// <summary>
            /// Gets the XMPP identifier of the member or #unregistered if not available
            /// </summary>
            public ATUri UserXmpp { get { return GetConferenceInfoInitOnce("UserXmpp", ATUri.Empty, x => ATUri.TryParse(x, ATUri.UriKind.XMPP, out var a) ? a : ATUri.Empty); } }
            
            /// <summary>
            /// Gets whether  the participant is a user of XPhone.
            /// </summary>
            public bool IsXPhoneUserGuid { get { return GetConferenceInfoInitOnce<bool>("IsXPUser", false, x => bool.TryParse(x, out var val) ? val : false); } }

            /// <summary>
            /// Gets whether  the participant is a internal user.
            /// </summary>
            public bool IsInternalUser
            {
                  get
                  {
                        // The organizer, and any member whose XMPP id the user services recognise
                        // as a user, counts as internal without reading the profile key.
                        if (IsOrganizer || ATUserCltServices.IsXPhoneUserConstXmpp(UserXmpp, false)) return true;
                        return GetConferenceInfoInitOnce<bool>("IsInternalUser", false, x => bool.TryParse(x, out var val) ? val : false);
                  }
            }
            
            /// <summary>
            /// -1 means "not reported". An empty value gives -1. A non-numeric value makes
            /// int.Parse throw inside GetConferenceInfo, which logs and caches -1.
            /// </summary>
            public int VolumeIn { get { return GetConferenceInfo<int>("VolumeIn", -1, x => string.IsNullOrEmpty(x) ? -1 : int.Parse(x)); } }

            public int VolumeOut { get { return GetConferenceInfo<int>("VolumeOut", -1, x => string.IsNullOrEmpty(x) ? -1 : int.Parse(x)); } }

            public int EnergyLvl { get { return GetConferenceInfo<int>("EnergyLvl", -1, x => string.IsNullOrEmpty(x) ? -1 : int.Parse(x)); } }

            public int CurrentEnergyLvl { get { return GetConferenceInfo<int>("CurrentEnergyLvl", -1, x => string.IsNullOrEmpty(x) ? -1 : int.Parse(x)); } }
            
            /// <summary>
            /// CHANNELUUID: This string holds a persistent uuid for use by the IVR application.
            /// </summary>
            public string ChannelUuid { get { return GetConferenceInfo<string>("ChannelUuid", null); } }

            /// <summary>
            /// FSMEMBERID: This is the technical id used by the videoserver to identify the member in the conference.
            /// </summary>
            public string FsMemberId { get { return GetConferenceInfo<string>("FsMemberId", null); } }

            private static readonly IReadOnlyList<ATTCallNumber> m_emptyStoredFromNumbers = new List<ATTCallNumber>().AsReadOnly();

            /// <summary>
            /// NUMBER: This string holds the destination phone number of the telephony call associated with the conference member - may have multiple numbers
            /// </summary>
            public IReadOnlyList<ATTCallNumber> StoredFromNumbers
            {
                  get
                  {
                        return GetConferenceInfoInitOnce<IReadOnlyList<ATTCallNumber>>("StoredFromNumbers", m_emptyStoredFromNumbers, x =>
                        {
                              if (string.IsNullOrEmpty(x)) return m_emptyStoredFromNumbers;
                              // The numbers are stored '|'-separated. For example, "100|200"
                              // yields two read-only ATTCallNumber entries.
                              return x.Split('|').Select((Func<string, ATTCallNumber>)(n => ATTCallNumber.ReadOnly(new ATTCallNumber(n, Room.CnoService)))).ToList().AsReadOnly();
                        });
                  }
            }
            
            private static readonly IReadOnlyList<ATGuid> m_emptyDependCallGuids = new List<ATGuid>().AsReadOnly();

            /// <summary>
            /// Guid: This string holds the GUIDs of a dependant telephony call associated with the conference member. This member will be deleted automatically, if the corresponding call is released.
            /// </summary>
            public IReadOnlyList<ATGuid> DependCallGuids
            {
                  get
                  {
                        return GetConferenceInfoInitOnce<IReadOnlyList<ATGuid>>("DependCallGuids", m_emptyDependCallGuids, x =>
                        {
                              // Entries that fail to parse as a Guid are skipped. For example,
                              // "x|<guid>" yields one entry.
                              if (string.IsNullOrEmpty(x)) return m_emptyDependCallGuids;
                              var lList = new List<ATGuid>();
                              // A single variable is reused for parsing. This works because
                              // ATGuid.TryParse writes into it by ref and the value is copied into
                              // the list on Add.
                              var guid = default(ATGuid);
                              foreach (var str in x.Split('|'))
                              {
                                    if (ATGuid.TryParse(str, ref guid))
                                          lList.Add(guid);
                              }
                              return lList.AsReadOnly();
                        });
                  }
            }

            /// <summary>
            /// Gets whether the participant has joined the bridge a computer audio
            /// </summary>
            public bool CallerFromComputerAudio { get { return GetConferenceInfo<bool>("CallerFromNumber", false, IsComputerAudioCallerFromNumber, "CallerFromComputerAudio"); } }

            /// <summary>
            /// Gets the number the participant has called in from.
            /// </summary>
            public ATTCallNumber CallerFromNumber { get { return GetConferenceInfo<ATTCallNumber>("CallerFromNumber", ATTCallNumber.Empty, x => !string.IsNullOrEmpty(x) && !IsComputerAudioCallerFromNumber(x) ? ATTCallNumber.ReadOnly(new ATTCallNumber(x, Room.CnoService, enumCallNumbers.CN_PARTNER, true)) : ATTCallNumber.Empty); } }

            /// <summary>
            /// Treats the value as computer audio when its last 36 characters, after any closing
            /// braces are trimmed, parse as a Guid. For example, "{8509d08e-9688-453b-9816-6adec10ef641}"
            /// has 38 characters, and the 36 before its closing brace are checked. Values shorter
            /// than 36 characters always count as a phone number.
            /// </summary>
            private static bool IsComputerAudioCallerFromNumber(string a_number)
            {
                  if (string.IsNullOrEmpty(a_number) || a_number.Length < 36) return false;

                  // check for pattern {8509d08e-9688-453b-9816-6adec10ef641}
                  var guid = default(ATGuid);
                  var lValue = a_number.TrimEnd('}');
                  if (lValue.Length < 36) return false;
                  return ATGuid.TryParse(lValue.Substring(lValue.Length - 36), ref guid);
            }
            
            /// <summary>
            /// PIN: This string is available for legacy clients only and isn't supported.
            /// </summary>
            public string Pin {get { return GetConferenceInfoInitOnce<string>("Pin", null); } }
            
            /// <summary>
            /// DIALINID: This string holds the dial-in ID used for phone conferencing and is available for legacy clients only.
            /// </summary>
            public string DialInId {get { return GetConferenceInfoInitOnce<string>("DialInId", null); } }

            private static readonly IReadOnlyList<ATUri> m_emptyEmailAddresses = new List<ATUri>().AsReadOnly();

            /// <summary>
            /// INSTANT: This string possibly holds more than one sip-address of the caller or callee that should be used to establish an instant messaging session - may have multiple instances
            /// </summary>
            public IReadOnlyList<ATUri> EmailAddresses
            {
                  get
                  {
                        return GetConferenceInfoInitOnce<IReadOnlyList<ATUri>>("EmailAddresses", m_emptyEmailAddresses, x =>
                        {
                              if (string.IsNullOrEmpty(x)) return m_emptyEmailAddresses;
                              // Each entry must be an absolute URI. A malformed entry can make the
                              // constructor throw, in which case GetConferenceInfoInitOnce logs
                              // and returns the empty list without caching.
                              return x.Split('|').Select((Func<string, ATUri>)(n => new ATUri(n, ATUri.UriKind.Mailto))).ToList().AsReadOnly();
                        });
                  }
            }

            private int ConferenceInfoInitCount
            {
                  get
                  {
                        // ICount is the reinitialisation counter. A missing value counts as 0.
                        return GetConferenceInfo<int>("ICount", 0, x => string.IsNullOrEmpty(x) ? 0 : int.Parse(x));
                  }
            }
            
            public DateTime TimeStarted
            {
                  get
                  {
                        try
                        {
                              if (StateValid)
                              {
                                    var utcCallStart = ActiveSnapShot.TryGetCallInfo<DateTime>(Handle, enumCallInfo.CALLINFO_TIME_STARTED);
                                    // If no start time is reported, midnight of the local date
                                    // converted to UTC is returned. The same fallback is used when
                                    // the snapshot is invalid.
                                    return utcCallStart.HasValue ? DateTime.SpecifyKind(utcCallStart.Value, DateTimeKind.Utc) : DateTime.Today.ToUniversalTime();
                              }
                        }
                        catch
                        {
                              // ignored
                        }

                        return DateTime.Today.ToUniversalTime();
                  }
            }

            /// <summary>
            /// Sends one conference operation to the server and returns an IAsyncResult for
            /// FromAsync. ACConference is called first with its last argument set to true. The
            /// snapshot values read afterwards are assigned to locals that are not used later.
            /// </summary>
            private IAsyncResult BeginOperation(enumConferenceMemberCaps a_operation, string a_target)
            {
                  Root.ACConference(Room.Line.VirtualLine.Guid, Room.Line.Guid, Guid, (enumTransferModes)a_operation, true);

                  var nCallState = enumCallStates.CS_UNKNOWN;
                  var nPrevCallState = enumCallStates.CS_UNKNOWN;
                  enumCallStateFlags ncallStateFlags = 0;
                  if (ActiveSnapShot != null)
                  {
                        nCallState = ActiveSnapShot.get_CallState(Handle);
                        nPrevCallState = ActiveSnapShot.get_CallStateHistory(Handle);
                        ncallStateFlags = ActiveSnapShot.get_CallFlags(Handle);
                  }

                  var asyncOp = new AsyncOperation(a_operation.ToString(), null, a_operation.ToString());
                  try
                  {
                        Room.Line.Log.TRACE("Member.BeginOperation: Operation {0}/{1}", new object[] { a_operation, a_target });
                        // AsyncKey links the server reply to this operation. The target string
                        // encodes the operation parameter, e.g. "#1" or "in|50".
                        asyncOp.StartAsync(() => Root.TelephonyClient.TransferToTarget(Room.Line.VirtualLine.Guid.ToString(), Room.Line.Guid.ToString(), Guid.ToString(), (int) a_operation, a_target, null, asyncOp.AsyncKey), null);
                  }
                  catch (Exception e)
                  {
                        Room.Line.Log.ERROR("Member.BeginOperation: Operation {0}/{1} failed: {2}", new object[] { a_operation, a_target, e });

                        // Resets the operation on a failed start, then throws an
                        // AggregateException carrying both the original error and a description of
                        // the member.
                        asyncOp.Reset();

                        throw new AggregateException(e, new ATException($"{this} Operation ({a_operation}/{a_target}) failed"));
                  }

                  return asyncOp;
            }

            private void EndOperation(IAsyncResult a_result)
            {
                  try
                  {
                        // The operation name stored in AsyncState is checked against the result
                        // before EndInvoke. This way the result of a different operation cannot be
                        // ended here.
                        AsyncOperation.ValidateEndFunction(a_result.AsyncState.ToString(), a_result).EndInvoke();
                  }
                  catch (Exception e)
                  {
                        Room.Line.Log.ERROR("Member.BeginOperation: Operation {0} failed: {1}", new object[] { a_result, e });
                        throw;
                  }
            }

            /// <summary>
            /// Gets whether the local client can mute another conference member 
            /// </summary>
            public bool CanSetModeratorMute { get {
                  if (!Caps.HasFlag(enumConferenceMemberCaps.CFMC_MUTE_V10)) return false;
                  if (!IsSelf && Room.Self?.IsModerator == true) return true;
                  return false;
            } }

            /// <summary>
            /// Mute/Unmute another conference member
            /// </summary>
            public Task SetModeratorMuteAsync(enumConferenceMuteActions a_action = enumConferenceMuteActions.CFMT_ACTION_MODERATOR_MUTE, ATTConferenceMember a_calledFrom = null)
            {
                  if (!Caps.HasFlag(enumConferenceMemberCaps.CFMC_MUTE_V10))
                        throw new InvalidOperationException("Feature MUTE_V10 not enabled");
                  // Besides the moderator actions, SUPPORT_MUTE is also accepted here. CLEAR is
                  // rejected when the target is itself a moderator.
                  if (!a_action.ValidateModeratorAction() && a_action != enumConferenceMuteActions.CFMT_ACTION_MEMBER_MUTE || IsModerator && a_action == enumConferenceMuteActions.CFMT_ACTION_MODERATOR_UNLOCK)
                        throw new ArgumentOutOfRangeException("a_action");
                  if (a_calledFrom != null)
                  {
                        if (a_calledFrom.Room != Room) throw new ArgumentOutOfRangeException("a_calledFrom");
                        // A caller other than a moderator may only request SUPPORT_MUTE.
                        if (!a_calledFrom.IsModerator && a_action != enumConferenceMuteActions.CFMT_ACTION_MEMBER_MUTE)
                              throw new ATTSecurityException(ResX.Ids_Ex_sec_AuthenticationObj);
                  }

                  // The target is "<action>|<caller guid>". The caller defaults to the local
                  // member, and an empty guid is sent if Room.Self is null.
                  return Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_MUTE_V10, $"{(int)a_action}|{(a_calledFrom ?? Room.Self)?.Guid}"), EndOperation,
                        TaskCreationOptions.None);
            }

            /// <summary>
            /// Toggle Local Suppress Mute
            /// </summary>
            public Task SetMemberMuteAsync(enumConferenceMuteActions a_action = enumConferenceMuteActions.CFMT_ACTION_MEMBER_MUTE, ATTConferenceMember a_calledFrom = null)
            {
                  if (!Caps.HasFlag(enumConferenceMemberCaps.CFMC_MUTE_V10))
                        throw new InvalidOperationException("Feature MUTE_V10 not enabled");
                  // Members who are not moderators are limited to member actions.
                  if (!IsModerator && !a_action.ValidateMemberAction())
                        throw new ArgumentOutOfRangeException("a_action");
                  if (a_calledFrom != null)
                  {
                        if (a_calledFrom.Room != Room) throw new ArgumentOutOfRangeException("a_calledFrom");
                        // Only the member itself may toggle its own local suppress mute.
                        if (a_calledFrom != this) throw new ATTSecurityException(ResX.Ids_Ex_sec_AuthenticationObj);
                  }

                  return Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_MUTE_V10, $"{(int)a_action}|{(a_calledFrom ?? Room.Self)?.Guid}"), EndOperation,
                        TaskCreationOptions.None);
            }

            /// <summary>
            /// Gets whether the local client is allowed to toggle the mute status of the participant.
            /// </summary>
            public bool CanToggleMute { get {
                  // With moderator mute support, only the local member may toggle, and only while
                  // a moderator has not muted it. The older TOGGLEMUTE path lets a moderator
                  // toggle other members who are not moderators.
                  if (Caps.HasFlag(enumConferenceMemberCaps.CFMC_MUTE_V10))
                        return IsSelf && !StateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_MUTED_BY_MODERATOR);
                  if (Caps.HasFlag(enumConferenceMemberCaps.CFMC_TOGGLE_MUTE)
                      && !IsSelf
                      && !IsModerator
                      && Room.Self?.IsModerator==true)
                        return true;
                  return false;
            } }

            /// <summary>
            /// Mutes the participant.
            /// </summary>
            public Task MuteAsync()
            {
                  // This prefers the moderator-mute protocol when offered, and otherwise falls
                  // back to the TOGGLEMUTE target "#1".
                  return Caps.HasFlag(enumConferenceMemberCaps.CFMC_MUTE_V10)
                              ? Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_MUTE_V10, $"{(int)enumConferenceMuteActions.CFMT_ACTION_MEMBER_MUTE}|{Room.Self?.Guid}"), EndOperation, TaskCreationOptions.None)
                              : Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_TOGGLE_MUTE, "#1"), EndOperation, TaskCreationOptions.None);
            }

            /// <summary>
            /// Unmutes the participant.
            /// </summary>
            public Task UnmuteAsync()
            {
                  return Caps.HasFlag(enumConferenceMemberCaps.CFMC_MUTE_V10)
                              ? Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_MUTE_V10, $"{(int)enumConferenceMuteActions.CFMT_ACTION_MEMBER_UNMUTE}|{Room.Self?.Guid}"), EndOperation, TaskCreationOptions.None)
                              : Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_TOGGLE_MUTE, "#0"), EndOperation, TaskCreationOptions.None);
            }

            /// <summary>
            /// Gets whether the talking devices of the particpant should have been muted after dialling.
            /// </summary>
            public bool IsMuteOnJoinActive { get { return StateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_MUTE_ONJOIN_ACTIVE); } }
            
            /// <summary>
            /// Gets whether the local client is allowed to initiate the mute on join protocol.
            /// </summary>
            public bool CanSetMuteOnJoin { get {
                  return Caps.HasFlag(enumConferenceMemberCaps.CFMC_SET_MUTE_ONJOIN) && IsSelf;
            } }

            /// <summary>
            /// Initiates the mute on join protocol.
            /// </summary>
            /// <param name="a_muteOnJoin">Pass <see langword="true"/> to activate mute on join and <see langword="false"/> to deactivate.</param>
            public Task SetMuteOnJoinAsync(bool a_muteOnJoin)
            {
                  return Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_SET_MUTE_ONJOIN, a_muteOnJoin ? "#1" : "#0"), EndOperation, TaskCreationOptions.None);
            }

            /// <summary>
            /// Gets whether the local client is allowed to toggle the deaf status of the participant.
            /// </summary>
            public bool CanToggleDeaf { get { return Caps.HasFlag(enumConferenceMemberCaps.CFMC_TOGGLE_DEAF); } }

            /// <summary>
            /// Deaf the participant.
            /// </summary>
            public Task DeafAsync()
            {
                  return Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_TOGGLE_DEAF, "#1"), EndOperation, TaskCreationOptions.None);
            }

            /// <summary>
            /// Undeaf the participant.
            /// </summary>
            public Task UndeafAsync()
            {
                  return Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_TOGGLE_DEAF, "#0"), EndOperation, TaskCreationOptions.None);
            }

            /// <summary>
            /// Gets whether the local client is allowed to toggle the hide status of the participant.
            /// </summary>
            public bool CanToggleHide { get { return Caps.HasFlag(enumConferenceMemberCaps.CFMC_TOGGLE_HIDE); } }

            private bool? m_hidden;

            /// <summary>
            /// Hides the participant.
            /// </summary>
            public Task HideAsync(bool a_force = false)
            {
                  // Without force, the call is a no-op returning false when hiding is not allowed
                  // or the member is already hidden. Force skips these checks and pins the local
                  // override to hidden. A call without force clears any earlier override.
                  if (!a_force)
                        if (!CanToggleHide || IsHidden)
                              return Task.FromResult(false);
                  if (a_force)
                        OverrideHidden = true;
                  else
                        OverrideHidden = null;

                  return Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_TOGGLE_HIDE, "#1"), EndOperation, TaskCreationOptions.None);
            }

            /// <summary>
            /// Unhides the participant.
            /// </summary>
            public Task UnhideAsync(bool a_force = false)
            {
                  // This mirrors HideAsync. Force pins the override to visible, and a call without
                  // force clears the override.
                  if (!a_force)
                        if (!CanToggleHide || !IsHidden)
                              return Task.FromResult(false);
                  if (a_force)
                        OverrideHidden = false;
                  else
                        OverrideHidden = null;

                  return Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_TOGGLE_HIDE, "#0"), EndOperation, TaskCreationOptions.None);
            }

            /// <summary>
            /// Gets whether the local client is allowed to start a volume change request for the participant.
            /// </summary>
            public bool CanChangeVolume { get { return Caps.HasFlag(enumConferenceMemberCaps.CFMC_CHANGE_VOLUME); } }

           
            /// <summary>
            /// Gets whether the local client has been accepted as conference member by host.
            /// </summary>
            /// <remarks>
            /// Only participants with the member state "Created (3)" are allowed to accept the local member.
            /// </remarks>
            public bool IsAccepted { get { return StateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_ACCEPTED); } }

            /// <summary>
            /// Gets whether the local client can accept on member after a conference room has been created
            /// </summary>
            public bool CanAccept { get { return Caps.HasFlag(enumConferenceMemberCaps.CFMC_ACCEPT); } }

            /// <summary>
            /// Accepts to start the conference
            /// </summary>
            public Task AcceptAsync()
            {
                  return Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_ACCEPT, null), EndOperation, TaskCreationOptions.None);
            }

            /// <summary>
            /// Gets whether the current speaker has already taken notice that the local client is a member of the conference.
            /// </summary>
            /// <remarks>
            /// In a conference room the speaker is participant with highest volume value. The speaker should have taken notice of the new member by calling 
            /// 'ATCMember.TakeNotice()' to assure that the new member is not muted by default.
            /// </remarks>
            public bool IsNoticed
            {
                  get
                  {
                        // Once noticed, the member stays noticed. This avoids re-reading the call
                        // state.
                        if (m_noticed) return true;
                        // ReSharper disable once InconsistentNaming
                        bool result = StateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_NOTICED);
                        if (result)
                              m_noticed = true; // to avoid unnecessary callstate event handling for consequent calls
                        return result;
                  }
            }

            /// <summary>
            /// Gets whether the local client is allowed to take notice on the local member in a conference room.
            /// </summary>
            public bool CanTakeNotice { get { return Caps.HasFlag(enumConferenceMemberCaps.CFMC_NOTICE); } }
            
            private long m_lastTakeNoticeCall;
            private static readonly TimeSpan TakeNoticeMinFrequency = TimeSpan.FromSeconds(2);

            /// <summary>
            /// Take notice 
            /// </summary>
            public Task TakeNoticeAsync(bool a_force = false)
            {
                  // Idle members, members already noticed (unless forced) and members without the
                  // capability are skipped.
                  if (IsIdle || (!a_force && this.IsNoticed) || !CanTakeNotice)
                        return Task.FromResult(false);

                  DateTime lNow = DateTime.UtcNow;
                  // The calls are throttled to at most one per 2 seconds. The timestamp is kept as
                  // DateTime binary, with 0 meaning "never called".
                  if (m_lastTakeNoticeCall != 0 && lNow - DateTime.FromBinary(m_lastTakeNoticeCall) < TakeNoticeMinFrequency) 
                        return Task.FromResult(false);

                  // The timestamp is stored before the request is sent, so a failing request still
                  // counts toward the throttle.
                  m_lastTakeNoticeCall = lNow.ToBinary();
                  return Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_NOTICE, null), EndOperation, TaskCreationOptions.None);
            }

            /// <summary>
            /// Sets the client tag of the participant.
            /// </summary>
            /// <remarks>
            /// The client tag shows additional information about the current state of the participants phone. 
            /// It contains the state values that must not go to the central connectivity driver, because the latter works independent of the client configuration.
            /// This tag should indicate user state ("available..."), telephony state ("on the phone"), meeting state ("in a meeting"), email state (in "withlocal mail client").
            /// <note>The value is propagated via telephony signalling so lenghts is limited. In the multistate context only 8 bits of the bitfield are supported.
            /// We prefer to use digit strings as value because the value has to be interpreted by all types of clients at different locations.
            /// (Usually) we will use strings only (to be expanded by language abbreviation commands); symbols may be mapped on server side to come close to the 8 bit restriction.
            /// The telephony server must have a module that validates incoming strings. If the string is known  it is set to the terminal equipments else ignored. The handling should be configurable.</note>
            /// </remarks>
            [Obsolete]
            public Task SetClientTagAsync(string a_tag)
            {
                  return Task.FromException(new NotImplementedException("The feature ClientTag has been deprecated"));
            }
            
            /// <summary>
            /// Gets the client tag of the participant.
            /// </summary>
            /// <remarks>
            /// The client tag shows additional information about the current state of the participants phone. 
            /// It contains the state values that must not go to the central connectivity driver, because the latter works independent of the client configuration.
            /// This tag should indicate user state ("available..."), telephony state ("on the phone"), meeting state ("in a meeting"), email state (in "withlocal mail client").
            /// <note>The value is propagated via telephony signalling so lenghts is limited. In the multistate context only 8 bits of the bitfield are supported.
            /// We prefer to use digit strings as value because the value has to be interpreted by all types of clients at different locations.
            /// (Usually) we will use strings only (to be expanded by language abbreviation commands); symbols may be mapped on server side to come close to the 8 bit restriction.
            /// The telephony server must have a module that validates incoming strings. If the string is known  it is set to the terminal equipments else ignored. The handling should be configurable.</note>
            /// </remarks>
            [Obsolete]
            public string ClientTag
            {
                  get { return string.Empty; }
            }

            /// <summary>
            /// Gets whether the local client is allowed to set the client state of the participant.
            /// </summary>
            public bool CanSetClientState { get { return this.Caps.HasFlag(enumConferenceMemberCaps.CFMC_SET_CLIENT_TAG); } }

            /// <summary>
            /// Sets the client state of the participant.
            /// </summary>
            /// <remarks>
            /// The client tag shows additional information about the current state of the participants phone. 
            /// It contains the state values that must not go to the central connectivity driver, because the latter works independent of the client configuration.
            /// This tag should indicate user state ("available..."), telephony state ("on the phone"), meeting state ("in a meeting"), email state (in "withlocal mail client").
            /// <note>The value is propagated via telephony signalling so lenghts is limited. In the multistate context only 8 bits of the bitfield are supported.
            /// We prefer to use digit strings as value because the value has to be interpreted by all types of clients at different locations.
            /// (Usually) we will use strings only (to be expanded by language abbreviation commands); symbols may be mapped on server side to come close to the 8 bit restriction.
            /// The telephony server must have a module that validates incoming strings. If the string is known  it is set to the terminal equipments else ignored. The handling should be configurable.</note>
            /// </remarks>
            public Task SetClientStateAsync(int a_state)
            {
                  return Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_SET_CLIENT_TAG, $"#{a_state}"), EndOperation, TaskCreationOptions.None);
            }

            /// <summary>
            /// Gets the client state of the participant.
            /// </summary>
            /// <remarks>
            /// The meeting state might be useful at the xphone level to show, that the client is currently in a meeting. This state is handed to the conference participants. Know side effects of the various states have to be implemented outside of the telephony servers.
            /// 
            /// ECS/CSSMCS: 
            /// <list>
            /// <item>Dark(100)</item>
            /// <item>Available(101)</item>
            /// <item>Away(102)</item>
            /// <item>theMasks(103)</item>
            /// <item>Busy(104)</item>
            /// <item>AnnounceAudio(105)</item>
            /// <item>OnPhone(106)</item>
            /// <item>AnnounceVideo(107)</item>
            /// <item>BusinessCall(108)</item>
            /// <item>PrivateCall(109)</item>
            /// <item>InMeeting(110)</item>
            /// <item>InVideoconf(111)</item>
            /// <item>Webmeeting" 112)</item>
            /// </list>
            /// Outlook:
            /// <list>
            /// <item>Dark(200)</item>
            /// <item>Available(201)</item>
            /// <item>Away(202)</item>
            /// <item>theMasks(203)</item>
            /// <item>Busy(204)</item>
            /// <item>AnnounceAudio(205)</item>
            /// <item>OnPhone(206)</item>
            /// <item>AnnounceVideo(207)</item>
            /// <item>BusinessCall(208)</item>
            /// <item>PrivateCall(209)</item>
            /// <item>InMeeting(210)</item>
            /// <item>InVideoconf(211)</item>
            /// <item>Webmeeting" 212)</item>
            /// <item>Free/Busy</item>
            /// </list>
            /// </remarks>
            public int ClientState { get { return GetConferenceInfo<int>("ClientTag", 0, x => int.TryParse(x, out var val) ? val : 0); } }

            public Task ChangeVolumeInAsync(int a_volume)
            {
                  // The target is "in|<volume>", e.g. "in|50". ChangeVolumeOutAsync uses
                  // "out|<volume>".
                  return Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_CHANGE_VOLUME, $"in|{a_volume}"), EndOperation, TaskCreationOptions.None);
            }

            public Task ChangeVolumeOutAsync(int a_volume)
            {
                  return Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_CHANGE_VOLUME, $"out|{a_volume}"), EndOperation, TaskCreationOptions.None);
            }

            /// <summary>
            /// Gets whether the local client is allowed to start an energy change request for the participant.
            /// </summary>
            public bool CanChangeEnergy { get { return Caps.HasFlag(enumConferenceMemberCaps.CFMC_CHANGE_ENERGY); } }
            
            public Task ChangeEnergyAsync(int a_energy)
            {
                  return Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_CHANGE_ENERGY, $"#{a_energy}"), EndOperation, TaskCreationOptions.None);
            }

            /// <summary>
            /// Gets whether the local client is allowed to hang up the participant.
            /// </summary>
            public bool CanHangup { get { return Caps.HasFlag(enumConferenceMemberCaps.CFMC_HANGUP); } }

            /// <summary>
            /// Hang up the participant.
            /// </summary>
            public Task HangupAsync()
            {
                  return Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_HANGUP, null), EndOperation, TaskCreationOptions.None);
            }

            /// <summary>
            /// Gets whether the local client is allowed to kick the participant.
            /// </summary>
            public bool CanKick { get { return Caps.HasFlag(enumConferenceMemberCaps.CFMC_KICK) && !StateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_ORGANIZER); } }

            /// <summary>
            /// Kicks the participant.
            /// </summary>
            public Task KickAsync()
            {
                  return Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_KICK, null), EndOperation, TaskCreationOptions.None);
            }
            
            /// <summary>
            /// Gets whether the local client is allowed to initiate a call transfer from the conference.
            /// </summary>
            public bool CanOutcall { get { return Caps.HasFlag(enumConferenceMemberCaps.CFMC_OUTCALL); } }

            /// <summary>
            /// Starts a call transfer from the conference to an external destination.
            /// </summary>
            /// <param name="a_destination">Passes the destination <see cref="ATTCallNumber">ATTCallNumber</see> instance of the call transfer destination.</param>
            public Task OutcallAsync(ATTCallNumber a_destination)
            {
                  // The destination is normalised against the room's number service before it is
                  // formatted for the server.
                  if (a_destination == null) throw new ArgumentNullException();
                  a_destination = ATTCallNumber.AutoUpdate(a_destination, Room.CnoService);

                  return Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_OUTCALL, a_destination.GetCallNumber(enumCallNumberFormat.CNFMT_DIALABLE)), EndOperation, TaskCreationOptions.None);
            }

            /// <summary>
            /// Gets whether the local client is allowed to change the role of the participant.
            /// </summary>
            public bool CanChangeRole { get { return Caps.HasFlag(enumConferenceMemberCaps.CFMC_CHANGE_ROLE); } }

            /// <summary>
            /// Initiate a role change assignment for the participant.
            /// </summary>
            /// <param name="a_role">This parameter specifies the new 
            /// conference role which will be assigned to participant, 
            /// e.g.: &lt;MODERATOR/&gt;</param>
            public Task ChangeRoleAsync(string a_role)
            {
                  return Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_CHANGE_ROLE, a_role), EndOperation, TaskCreationOptions.None);
            }

            /// <summary>
            /// Gets whether the local client is allowed to drop the connecting conference channel of the participant.
            /// </summary>
            public bool CanDropChannel { get { return Caps.HasFlag(enumConferenceMemberCaps.CFMC_DROP_CHANNEL); } }

            /// <summary>
            /// Drop the participant's connection channel to the conference.
            /// </summary>
            public Task DropChannelAsync()
            {
                  return Task.Factory.FromAsync(BeginOperation(enumConferenceMemberCaps.CFMC_DROP_CHANNEL, null), EndOperation, TaskCreationOptions.None);
            }



            /// <summary>
            /// Represents the extension collection of the class.
            /// </summary>
            public IExtensionCollection<ATTConferenceMember> Extensions
            {
                  get
                  {
                        // The collection is created lazily. CompareExchange ensures that
                        // concurrent first reads all see the same instance.
                        if (m_extensions == null)
                              Interlocked.CompareExchange(ref m_extensions, new ExtensionCollection<ATTConferenceMember>(this), null);
                        return m_extensions;
                  }
            }
            /// <summary>
            /// Gets whether there are extensions in the current instance.
            /// </summary>
            public bool HasExtensions
            {
                  get
                  {
                        return m_extensions != null && m_extensions.Count > 0;
                  }
            }
            /// <summary>
            /// Clears all extensions.
            /// </summary>
            public void ClearExtensions()
            {
                  if (m_extensions != null)
                        m_extensions.Clear();
            }

            [NonSerialized, NotNull]
            private IExtensionCollection<ATTConferenceMember> m_extensions;
            [Obsolete] public bool CanSetClientTag;

            internal ATTConferenceMember(IntCltConnection a_root, ATTConferenceRoom a_room, PhoneSnapShot a_activeSnapShot, int a_hCall, ATGuid a_guid)
            {
                  Root = a_root;
                  Room = a_room;
                  ActiveSnapShot = a_activeSnapShot;
                  Handle = a_hCall;
                  Guid = a_guid;
            }
            
            /// <summary>
            /// Returns a diagnostic description of the participant.
            /// </summary>
            public override string ToString()
            {
                  enumConferenceMemberStates state = default;
                  enumConferenceMemberStateFlags flags = default;
                  try
                  {
                        state = State;
                        flags = StateFlags;
                  }
                  catch
                  {
                        // ignored
                  }
                  // The argument indices are out of order on purpose to match the format
                  // placeholders. {10} is Name and {0} is Guid.
                  return string.Format("ATTConferenceMember({10}/{0}/DBGuid={8}/RH{9}, Self={6}, Idle={1}, Hidden={2}, {3}, {4}): {5} StateHistory={7:F} Caps:{11:F} IsMuteOnJoinActive:{12}", Guid, IsIdle, IsHidden, ATTCltRoot.EnumToString(state), ATTCltRoot.EnumToString(flags), Room, IsSelf, StateHistory, DBGuid, Room?.Handle, Name, Caps, IsMuteOnJoinActive);
            }

            private readonly IntCltConnection Root;
            private bool m_noticed;

            /// <summary>
            /// internal use only
            /// </summary>
            /// <param name="a_call"></param>
            /// <param name="a_activeSnapShot"></param>
            /// <param name="a_hCall"></param>
            internal static void SetHandle(ATTConferenceMember a_call, PhoneSnapShot a_activeSnapShot, int a_hCall)
            {
                  // This rebinds the member to a new handle and snapshot without raising events.
                  a_call.Handle = a_hCall;
                  a_call.ActiveSnapShot = a_activeSnapShot;
            }

            /// <summary>
            /// Applies one call-state notification from the telephony server to this member. The
            /// order matters: the cached conference info is reset first, then the idle and snapshot
            /// handling runs, then StateProperty is raised, and OnMemberChange is raised last. That
            /// way every handler reads values that already match the new state.
            /// </summary>
            internal void FireOnCallChange(enumCallStates a_nNewState, enumCallStates a_nOldState, enumCallStateFlags a_nNewFlags, enumCallStateFlags a_nOldFlags, enumCallChange a_nCallChange, enumCallNumbers a_nChangedNumbers, enumCallInfo a_nChangedInfos)
            {
                  // ignore any change while idle
                  if (IsIdle) return;

                  // These three stay null unless the conference info changed and the value really
                  // differs from before. The event args can then use null to mean "unchanged" for
                  // the user identity fields.
                  bool? oldIsXPhoneUserGuid = null;
                  ATGuid? oldUserId = null;
                  ATUri oldUserXmpp = null;
                  if (a_nChangedInfos.HasFlag(enumCallInfo.CALLINFO_CONFERENCE))
                  {
                        // The old identity values are read before ResetConferenceInfoCache.
                        // Reading them afterwards would re-read the new profile string and return
                        // the new values.
                        oldIsXPhoneUserGuid = IsXPhoneUserGuid;
                        // A missing UserId is normalised to ATGuid.Empty before comparing.
                        // Otherwise a null-to-Empty change would count as a change.
                        oldUserId = UserId ?? ATGuid.Empty;
                        oldUserXmpp = UserXmpp ?? ATUri.Empty;

                        ResetConferenceInfoCache();

                        // After the reset, each property is read again from the new conference
                        // info. Any value that compares equal to its old value is dropped back to
                        // null.
                        if (oldIsXPhoneUserGuid == IsXPhoneUserGuid) oldIsXPhoneUserGuid = null;
                        if (oldUserId == (UserId ?? ATGuid.Empty)) oldUserId = null;
                        if (object.Equals(oldUserXmpp, UserXmpp ?? ATUri.Empty)) oldUserXmpp = null;
                  }

                  try
                  {
                        if (a_nNewState == enumCallStates.CS_IDLED)
                        {
                              // Once the member is Disconnected it goes idle for good. No shown
                              // code sets IsIdle back to false, and FireOnCallChange then ignores
                              // all further notifications.
                              IsIdle = true;

                              var s = "hCall=" + Handle;
                              // The member keeps its own clone of the snapshot, selected by
                              // "hCall=<Handle>". State, flags and profile data stay readable
                              // after the live call is gone, e.g. "hCall=17" for Handle 17.
                              ActiveSnapShot = ActiveSnapShot.get_Clone(s);

                              // A member that has left cannot stay the current speaker. The room
                              // re-evaluates the speaker only when this member held that role.
                              if (Room.CurrentSpeaker == this)
                                    Room.RefreshCurrentSpeaker();
                        }
                  }
                  catch (Exception e)
                  {
                        ATTCltRoot.Log.TRACE(e);
                        // If cloning fails, the snapshot is dropped. StateInvalid is then true,
                        // and State, Caps and StateFlags fall back to 0 instead of reading a stale
                        // snapshot.
                        ActiveSnapShot = null;
                  }

                  // The raw call states are cast straight to enumConferenceMemberStates. This
                  // assumes the numeric values of the two enums line up.
                  if (a_nNewState != a_nOldState)
                        RaisePropertyChanged(StateProperty, (enumConferenceMemberStates)a_nOldState, (enumConferenceMemberStates)a_nNewState);

                  enumConferenceMemberStateFlags newFlags = 0, oldFlags = newFlags;

                  // Flags are only computed when ACGetCallState reports success. Otherwise
                  // newFlags and oldFlags both stay 0, and the event reports no flag change.
                  if (Root.ACGetCallState(Room.Line.VirtualLine.Guid, false))
                  {
                        newFlags = StateFlags;
                        // By default oldFlags equals newFlags, meaning "no flag change". Real old
                        // flags are taken only when the member-flags info is part of this
                        // notification.
                        oldFlags = newFlags;

                        if (a_nChangedInfos.HasFlag(enumCallInfo.CALLINFO_CONFERENCE))
                        {
                              try
                              {
                                    // The previous snapshot is only trusted when a prior state
                                    // existed. On the first notification (old state StateUnset)
                                    // oldFlags stays equal to newFlags.
                                    if (ActiveSnapShot != null && ActiveSnapShot.Old != null && a_nOldState != enumCallStates.CS_UNKNOWN)
                                          // ReSharper disable once PossibleInvalidOperationException
                                          oldFlags = ActiveSnapShot.Old.GetCallInfo(Handle, enumCallInfo.CALLINFO_CONFERENCE, enumConferenceMemberStateFlags.CFMA_EMPTY);
                              }
                              catch
                              {
                                    // If the old snapshot cannot be read, oldFlags becomes None.
                                    // Every currently set flag then appears as newly set.
                                    oldFlags = enumConferenceMemberStateFlags.CFMA_EMPTY;
                              }
                        }
                  }

                  // The args are built lazily inside SaveInvoke. newFlags and oldFlags are
                  // captured as they stand at this point.
                  ATCSServices.SaveInvoke(OnMemberChange, this, () => new ATTConferenceMemberEventArgs(this, (enumConferenceMemberStates)a_nNewState, (enumConferenceMemberStates)a_nOldState, newFlags, oldFlags, oldIsXPhoneUserGuid, oldUserId, oldUserXmpp));
            }
      }
}
