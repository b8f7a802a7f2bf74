/*
 * Models one conference room call on a conference line, reading its state from a phone snapshot
 * through a call handle and reading its details from the conference info string that snapshot
 * holds. FireOnCallChange is the entry point for updates: it drops stale cached values, marks the
 * room closed when it goes idle, refreshes the current speaker and raises property-change and
 * OnRoomChange events. Values parsed from the conference info are kept in two caches: one emptied
 * on every conference info change, and one kept until the session count "ICount" changes. Members
 * are tracked in a guid lookup plus a start-time-sorted list, both guarded by the sorted list's
 * lock; FindOrCreate and AddDelayedMembers fill them and Remove empties them. Room actions go
 * through BeginOperation/EndOperation, which send a capability bit and a target string to the
 * telephony client and are wrapped as Tasks.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.TPL;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Telephony.Conference
{
	/// <summary>
	/// Identity is Handle (the room's call handle inside ActiveSnapShot) and Guid; most properties
	/// are computed on each read from the snapshot or the caches, while IsClosed, CurrentSpeaker,
	/// Self and Moderator are stored through AutoGet/AutoSet so they raise property changes.
	/// </summary>
	public class ATTConferenceRoom : ATPropertyChangedBase
								   , IATExtensibleObject<ATTConferenceRoom>
	{
		/// <summary>
		/// Connection used for the call-state refresh, capability masking, the ACConference checks
		/// before actions, CNO service lookup and the telephony client that carries room
		/// operations.
		/// </summary>
		private   readonly IntCltConnection Root;
		/// <summary>
		/// Parsed conference info values keyed by info key, plus the raw info string itself under
		/// "CALLINFO_CONFERENCE"; ResetConferenceInfoCache empties it whole, so every value here is
		/// re-read after a conference info change.
		/// </summary>
		private   readonly ConcurrentDictionary<string, object> m_cacheConferenceInfo = new ConcurrentDictionary<string, object>();
		/// <summary>
		/// Values that are read once (Name, pins, Addresses, Language and others);
		/// ResetConferenceInfoCache clears this only when the "ICount" value differs before and
		/// after the main cache is emptied.
		/// </summary>
		private   readonly ConcurrentDictionary<string, object> m_cacheConferenceInfoInitOnce = new ConcurrentDictionary<string, object>();
		/// <summary>
		/// Maps a member call handle to the member guid read from its related call id; entries are
		/// added by MemberHandleToGuid and not removed in this class, so a handle keeps the first
		/// guid it resolved to.
		/// </summary>
		private   readonly ConcurrentDictionary<int, ATGuid>    m_membersHandleCache = new ConcurrentDictionary<int, ATGuid>();

		/// <summary>
		/// Holds every known member, both visible and delayed, so repeated FindOrCreate calls for
		/// one guid return one instance; it is a plain Dictionary and is only touched under the
		/// lock on m_membersSorted.
		/// </summary>
		private   readonly Dictionary<ATGuid, ATTConferenceMember> m_membersLookup        = new Dictionary<ATGuid, ATTConferenceMember>();
		/// <summary>
		/// Visible members in MemberComparer order (earliest start first, then guid text); Members,
		/// Count, the indexer and Find(int) read this list, and its lock also protects
		/// m_membersLookup.
		/// </summary>
		private   readonly ATThreadSafeList<ATTConferenceMember>   m_membersSorted        = new ATThreadSafeList<ATTConferenceMember>();
		/// <summary>
		/// Members created with a_addDelayed; they are in m_membersLookup but not in Members until
		/// AddDelayedMembers moves them across.
		/// </summary>
		private   readonly ATThreadSafeList<ATTConferenceMember>   m_membersAddDelayed    = new ATThreadSafeList<ATTConferenceMember>();
        /// <summary>
        /// Binary form of the UTC time the room went idle; 0 means not closed and TimeClosed turns
        /// it into DateTime.MinValue.
        /// </summary>
        private          long m_timeClosed                        = 0;
        /// <summary>
        /// Created on first use by Extensions.
        /// </summary>
        private          IExtensionCollection<ATTConferenceRoom> m_extensions = null;

		#region Events
		//-----------------------------------------------------------------------
		public event EventHandler<ATTConferenceRoomEventArgs> OnRoomChange;
		/// <summary>
		/// Raised once a member becomes visible in Members, after Self and Moderator have been
		/// updated from it.
		/// </summary>
		public event EventHandler<ATEventArg<ATTConferenceMember>> OnMemberAdd;
		#endregion

		//-----------------------------------------------------------------------
		private PhoneSnapShot ActiveSnapShot { get; set; }

		//-----------------------------------------------------------------------
		internal ATTConferenceRoom(IntCltConnection a_root, ATTConferenceLine a_line, PhoneSnapShot a_activeSnapShot, int a_hCall, ATGuid a_guid)
		{
			// Handle may later be replaced through SetHandle; StateValid needs both a snapshot and
			// a non-zero Handle.
			Root             = a_root;
			Line             = a_line;
			ActiveSnapShot   = a_activeSnapShot;
			Handle           = a_hCall;
			Guid             = a_guid;
			// Set through the AutoSet property so the stored value exists from the start.
			IsClosed         = false;
		}
		//-----------------------------------------------------------------------
		public ATTCallNumber GetAddressNumber(System.Globalization.CultureInfo a_culture = null)
		{
			// Wraps GetAddress, so it throws in the same case GetAddress does.
			return new ATTCallNumber(GetAddress(a_culture), this);
		}
		//-----------------------------------------------------------------------
		public string GetAddress(System.Globalization.CultureInfo a_culture = null)
		{
			// Addresses is read once so all three lookups below search the same list.
			var addresses = Addresses;
			if (addresses == null)
				throw new ApplicationException();
			if (a_culture == null)
				a_culture = ATResourceServices.CurrentResourceCultureInfo;

		    bool forceEnglish = a_culture.TwoLetterISOLanguageName.ToLower() != "en"
		                        && Language?.TwoLetterISOLanguageName.ToLower() != "en";

			// First choice: a number whose language matches the requested culture; with no match
			// FirstOrDefault yields a default tuple whose Item1 is null, which moves on to the
			// next step.
			var number = addresses.FirstOrDefault(x => x.Item2.TwoLetterISOLanguageName == a_culture.TwoLetterISOLanguageName);
			if (number.Item1 != null)
				return number.Item1;

			// Second choice: a number in the conference's own Language, which may be null, in
			// which case no entry matches. Example: entries ("123", de-DE) and ("456", en-US),
			// culture fr-FR, Language en → step one finds nothing, this step returns "456".
			number = addresses.FirstOrDefault(x => x.Item2.TwoLetterISOLanguageName == Language?.TwoLetterISOLanguageName);
			if (number.Item1 != null)
				return number.Item1;

			// Last choice: the first non-empty number in any language, or an empty string when the
			// list has none.
			var result = addresses.FirstOrDefault(x => !string.IsNullOrEmpty(x.Item1)); // For instance, address that is only usable inside /not/ in a certain language.
			return result.Item1 ?? string.Empty;
		}
		//-----------------------------------------------------------------------
		public override string ToString()
		{
            // State and StateFlags read the snapshot through Root and may throw; they start at 0
            // so a failing read still yields a description.
            enumConferenceRoomStates    eState  = 0;
            enumConferenceRoomStateFlags eFlags = 0;

            try
            {
                eState     = State;
                eFlags     = StateFlags;
            }
            catch {}

			// Shows guid, database guid, room handle, subject and group name, then closed flag,
			// state, flags and the visible member count.
			return string.Format("ATTConferenceRoom({0}/DBGuid={6}/RH{7}/{4}/[{8}], {1}, {2}, {3}, members={5})", Guid, IsClosed, ATTCltRoot.EnumToString(eState), ATTCltRoot.EnumToString(eFlags), Subject, Count, DBGuid, Handle, GroupName);
		}
		//-----------------------------------------------------------------------
		internal static void SetHandle(ATTConferenceRoom a_call, PhoneSnapShot a_activeSnapShot, int a_hCall)
		{
			// Rebinds the room to a new snapshot and handle without touching the caches or
			// members.
			a_call.Handle         = a_hCall;
			a_call.ActiveSnapShot = a_activeSnapShot;
        }
        //----------------------------------------------------------------------
        internal void RefreshCurrentSpeaker()
        {
            // Reads the speaker from conference info (none when closed), stores it, and re-fires
            // the affected members' own state and flags unchanged so their listeners re-read
            // speaker status.
            try
            {
                ATTConferenceMember currentSpeaker  = !IsClosed ? FindCurrentSpeaker() : null;
                ATTConferenceMember prevCurrentSpeaker = CurrentSpeaker;

                CurrentSpeaker = currentSpeaker;

                if (currentSpeaker != null)
                {
                    // First speaker after none: only the new speaker is notified.
                    if (prevCurrentSpeaker == null)
                        currentSpeaker.FireOnCallChange((enumCallStates)currentSpeaker.State, (enumCallStates)currentSpeaker.State, (enumCallStateFlags)currentSpeaker.StateFlags, (enumCallStateFlags)currentSpeaker.StateFlags, default(enumCallChange), enumCallNumbers.CN_UNKNOWN, enumCallInfo.CALLINFO_UNKNOWN);
                    else if (currentSpeaker != prevCurrentSpeaker)
                    {
                        // Speaker changed: both new and old are notified; an unchanged speaker
                        // notifies no one.
                        currentSpeaker.FireOnCallChange((enumCallStates)currentSpeaker.State, (enumCallStates)currentSpeaker.State, (enumCallStateFlags)currentSpeaker.StateFlags, (enumCallStateFlags)currentSpeaker.StateFlags, default(enumCallChange), enumCallNumbers.CN_UNKNOWN, enumCallInfo.CALLINFO_UNKNOWN);

                        // The old speaker is skipped if Remove has taken it out of the room
                        // meanwhile.
                        if (Members.Contains(prevCurrentSpeaker))
                            prevCurrentSpeaker.FireOnCallChange((enumCallStates)prevCurrentSpeaker.State, (enumCallStates)prevCurrentSpeaker.State, (enumCallStateFlags)prevCurrentSpeaker.StateFlags, (enumCallStateFlags)prevCurrentSpeaker.StateFlags, default(enumCallChange), enumCallNumbers.CN_UNKNOWN, enumCallInfo.CALLINFO_UNKNOWN);
                    }
                }
                else if (prevCurrentSpeaker != null && Members.Contains(prevCurrentSpeaker))
                    prevCurrentSpeaker.FireOnCallChange((enumCallStates)prevCurrentSpeaker.State, (enumCallStates)prevCurrentSpeaker.State, (enumCallStateFlags)prevCurrentSpeaker.StateFlags, (enumCallStateFlags)prevCurrentSpeaker.StateFlags, default(enumCallChange), enumCallNumbers.CN_UNKNOWN, enumCallInfo.CALLINFO_UNKNOWN);
            }
            catch (Exception ex)
            {
                // Errors are only logged, so FireOnCallChange, FindOrCreate and AddDelayedMembers
                // carry on.
                ATTCltRoot.Log.TRACE(ex);
            }
        }
		//-----------------------------------------------------------------------
		internal void FireOnCallChange(enumCallStates a_nNewState, enumCallStates a_nOldState, enumCallStateFlags a_nNewFlags, enumCallStateFlags a_nOldFlags, enumCallChange a_nCallChange, enumCallNumbers a_nChangedNumbers, enumCallInfo a_nChangedInfos)
		{
			// Once closed, every later notification is ignored, so the idle notification is the
			// last one this room processes.
			if (IsClosed)
				return;

            // Stale parsed values are dropped before RefreshCurrentSpeaker and StateFlags read
            // conference info below.
            if ((a_nChangedInfos & enumCallInfo.CALLINFO_CONFERENCE) != 0)
                ResetConferenceInfoCache();

            try
            {
                // Just to make sure the call has been cached...
				if (a_nNewState == enumCallStates.CS_IDLE)
				{
					// Stored as a long through ToBinary and turned back by TimeClosed.
					m_timeClosed = DateTime.UtcNow.ToBinary();
					IsClosed = true;

					var name = "hCall=" + Handle;
                    // The room then reads all state from the clone named "hCall=<Handle>" instead
                    // of the live snapshot.
                    var result = ActiveSnapShot.get_Clone(name);
					ActiveSnapShot = result;
				}

                RefreshCurrentSpeaker();
			}
			catch (Exception ex)
			{
                // Without a snapshot StateInvalid holds, so State reports CFRS_UNKNOWN, StateFlags
                // 0 and ConferenceInfo an empty string.
                ATTCltRoot.Log.TRACE(ex);

                ActiveSnapShot = null;				
			}
            
			// Call states are cast to room states by numeric value; no event when the state did
			// not change.
			if (a_nNewState != a_nOldState)
				RaisePropertyChanged(StateProperty, (enumConferenceRoomStates)a_nOldState, (enumConferenceRoomStates)a_nNewState);

			// The previous flags are not known here, so the change is reported with 0 as old value
			// and the freshly read flags as new.
			if ((a_nChangedInfos & enumCallInfo.CALLINFO_CONFERENCE) != 0)
				RaisePropertyChanged<enumConferenceRoomStateFlags>(StateFlagsProperty, 0, StateFlags);

			// Raised on every processed notification, including the one that closes the room; the
			// event args are built by the factory passed to SaveInvoke.
			ATCSServices.SaveInvoke(OnRoomChange, this, () => new ATTConferenceRoomEventArgs(this, (enumConferenceRoomStates)a_nNewState, (enumConferenceRoomStates)a_nOldState));
		}
		//-----------------------------------------------------------------------
		public ATTConferenceLine Line { get; private set; }
		/// <summary>
		/// 0 means no call handle yet; state reads then return defaults.
		/// </summary>
		public int               Handle { get; private set; }
		public ATGuid            Guid { get; private set; }
		//-----------------------------------------------------------------------
		[ATSupportPropertyChanged]
		public bool  IsClosed
		{
			// Reads false until set.
			get { return this.AutoGet(false); }
			private set { this.AutoSet(value); }
		}

        //-----------------------------------------------------------------------
        [ATSupportPropertyChanged]
        public ATTConferenceMember CurrentSpeaker
        {
            // Only RefreshCurrentSpeaker sets this.
            get { return this.AutoGet<ATTConferenceMember>(); }
            private set { this.AutoSet(value); }
        }

        //-----------------------------------------------------------------------
        [ATSupportPropertyChanged]
        public ATTConferenceMember Self
        {
            // Set once by InitSelf and not reset in this class.
            get { return this.AutoGet<ATTConferenceMember>(); }
            private set { this.AutoSet(value); }
        }

        //-----------------------------------------------------------------------
        public ATTConferenceMember GetSelf()
        {
            // Falls back to the authenticated user when Self was never set; the result is
            // returned, not stored in Self.
            if (Self != null)
                return Self;

            // Try to detect our self...if UI was restarted or session was recovered, for instance.
            var currentUser = (Line.VirtualLine.Connection as IntCltConnection)?.GetAuthenticatedUserGuid();
            // No authenticated user guid, or a connection that is not an IntCltConnection, gives
            // null.
            if (currentUser == null)
                return null;

            // Only members flagged as carrying a user guid are compared with the authenticated
            // user.
            return Members.FirstOrDefault(m => m.IsXPhoneUserGuid && Nullable.Equals(m.UserId, currentUser));
        }

        //-----------------------------------------------------------------------
        [ATSupportPropertyChanged]
        public ATTConferenceMember Moderator
        {
            // The first member seen with CFMA_MODERATOR when added; later flag changes do not move
            // it.
            get { return this.AutoGet<ATTConferenceMember>(); }
            private set { this.AutoSet(value); }
        }

        //-----------------------------------------------------------------------
        public object Tag { get; set; }

		//-----------------------------------------------------------------------
		private Boolean StateValid
		{
			// True only with both a snapshot and a non-zero handle.
			get { return ActiveSnapShot != null && Handle != 0; }
		}
		//-----------------------------------------------------------------------
		private Boolean StateInvalid
		{
			// Exact complement of StateValid.
			get { return ActiveSnapShot == null || Handle == 0; }
		}
		//-----------------------------------------------------------------------
		[ATSupportPropertyChanged]
		public enumConferenceRoomStates State
		{
			get 
			{
				// Called before the try, so anything it throws reaches the caller unwrapped, while
				// snapshot read failures below are wrapped in ATTCallException.
				Root.ACGetCallState(Line.VirtualLine.Guid, true);
				try
				{
					if (StateInvalid)
						return enumConferenceRoomStates.CFRS_UNKNOWN;

					// The snapshot's call state is cast to the room state enum by numeric value.
					return (enumConferenceRoomStates)ActiveSnapShot.get_CallState(Handle);
				}
				catch (Exception ex)
				{
					throw new ATTCallException(Services.CreateFormatString(ex.Message), ex);
				}
			}
		}
		//-----------------------------------------------------------------------
		public enumConferenceRoomStates StateHistory
		{
			get 
			{
				// Same pattern as State, but reads the state history from the snapshot.
				Root.ACGetCallState(Line.VirtualLine.Guid, true);
				try
				{
					if (StateInvalid)
						return enumConferenceRoomStates.CFRS_UNKNOWN;

					return (enumConferenceRoomStates)ActiveSnapShot.get_CallStateHistory(Handle);
				}
				catch (Exception ex)
				{
					throw new ATTCallException(Services.CreateFormatString(ex.Message), ex);
				}
			}
		}
		//-----------------------------------------------------------------------
		[ATSupportPropertyChanged]
		public enumConferenceRoomStateFlags StateFlags
		{
			get 
			{
				Root.ACGetCallState(Line.VirtualLine.Guid, true);
				// Unlike State, any failure here is swallowed and 0 is returned.
				enumConferenceRoomStateFlags result = 0;
				try
				{
					if (StateValid)
						result = ActiveSnapShot.GetCallInfo<enumConferenceRoomStateFlags>(Handle, enumCallInfo.CALLINFO_CONFERENCE, 0);
				}
				catch {}
				
				return result;
			}
		}
		//-----------------------------------------------------------------------
		public enumConferenceRoomCaps Caps
		{
			get 
			{
				try
				{
					// Capabilities are the snapshot's transfer modes for this handle, masked by
					// Root for this virtual line, line and room; any failure gives CFRC_UNKNOWN,
					// and every Can property tests its bit against this value.
					if (StateInvalid)
						return enumConferenceRoomCaps.CFRC_UNKNOWN;

					return (enumConferenceRoomCaps)Root.ACMaskConferenceCaps(Line.VirtualLine.Guid, Line.Guid, Guid, ActiveSnapShot.get_TransferModes(Handle));
				}
				catch
				{
					return enumConferenceRoomCaps.CFRC_UNKNOWN;
				}
			}
		}
		//-----------------------------------------------------------------------
		public Boolean IsVisible
		{
			// Runs the same Root check the actions use, but with TRANSFER_DEFAULT and false
			// instead of TRANSFER_CONFERENCE and true.
			get { return Root.ACConference(Line.VirtualLine.Guid, Line.Guid, Guid, enumTransferModes.TRANSFER_DEFAULT, false); }
		}
        //-----------------------------------------------------------------------
        public bool IsSelfModerator
        {
            get
            {
                // Self is read once so the null check and IsModerator see the same member.
                var self = Self;
                return self != null && self.IsModerator;
            }
        }
		//-----------------------------------------------------------------------
		private void ResetConferenceInfoCache()
		{
            // The count read before clearing may come from cache, while the one after is always
            // read fresh from the snapshot. Example: cached ICount 3, new info says 4 → read-once
            // values such as Name and Addresses are dropped too; still 3 → they are kept.
            var countOld = ConferenceInfoInitCount;
			m_cacheConferenceInfo.Clear();
            var countNew = ConferenceInfoInitCount;

		    if (countNew != countOld)
				m_cacheConferenceInfoInitOnce.Clear();
		}
		//-----------------------------------------------------------------------
		private Int32 ConferenceInfoInitCount
		{
			// Empty or missing gives 0; a parse failure is logged by GetConferenceInfo and its
			// default 0 is cached until the next reset.
			get { return GetConferenceInfo("ICount", 0, x => string.IsNullOrEmpty(x) ? 0 : int.Parse(x)); }
		}
		//-----------------------------------------------------------------------
		private T GetConferenceInfo<T>(String a_key, T a_default, Func<String, T> a_convertValue = null)
		{
			// Whatever the factory returns, the default after a failure included, stays cached
			// until the next reset; without a converter the raw string is returned, so T must
			// accept a string.
			return (T) m_cacheConferenceInfo.GetOrAdd(a_key, k =>
			{
				try
				{
					// ConferenceInfo is read here, so the raw info string gets cached too on first
					// use.
					var result = Services.ReadProfileString(ConferenceInfo, null, a_key, null);

					if (a_convertValue != null)
						return a_convertValue(result);

					return result;
				}
				catch(Exception ex)
				{
					ATTCltRoot.Log.ASSERT(ex);
				}

				return a_default;
			});
		}
		//-----------------------------------------------------------------------
		private T GetConferenceInfo<T>(String a_key, Func<String, Tuple<T, bool>> a_convertValue)
		{
			// The converter returns the value plus whether to cache it, or null for no value;
			// nothing is cached unless Item2 is true, so a miss is retried on the next call.
			if (a_convertValue == null)
				throw new ArgumentNullException(nameof(a_convertValue));

			object result;
			// A cached value wins without reading conference info again.
			if (m_cacheConferenceInfo.TryGetValue(a_key, out result))
			    return (T)result;

		    try
		    {
		        var source = Services.ReadProfileString(ConferenceInfo, null, a_key, null);

		        var value = a_convertValue(source);
		        if (value != null)
		        {
		            result = value.Item1;

		            if (value.Item2)
		                m_cacheConferenceInfo.AddOrUpdate(a_key, result, (k, o) => result);
		        }
		    }
		    catch (Exception ex)
		    {
		        ATTCltRoot.Log.ASSERT(ex);
		    }
		    
		    // When the converter returned null or failed, result is still null from TryGetValue.
		    return (T) result;
		}

		//-----------------------------------------------------------------------
		private T GetConferenceInfoInitOnce<T>(String a_key, T a_default, Func<String, T> a_convertValue = null)
		{
			// Values stay cached until ResetConferenceInfoCache sees the "ICount" value change.
			object result;
			if (m_cacheConferenceInfoInitOnce.TryGetValue(a_key, out result))
				return (T) result;

			var cInfo = ConferenceInfo;
			// This read is outside the try, so a failure in ReadProfileString reaches the caller.
			var cValue = Services.ReadProfileString(cInfo, null, a_key, null);

			// Before any conference info exists the default is returned uncached, so the value is
			// read once the info arrives. Example: a fresh room with empty info gives Name null
			// and keeps asking.
			if (cValue == null && string.IsNullOrEmpty(cInfo))
				return a_default;
			
			try
			{
				if (a_convertValue == null)
				{
					// Missing key with info present: the default is used if it is a string,
					// otherwise null; the result is cached.
					if (cValue == null)
						cValue = a_default as string;
					// TryAdd keeps the first stored value if two threads race, though each returns
					// its own.
					m_cacheConferenceInfoInitOnce.TryAdd(a_key, cValue);
					return (T) (object) cValue;
				}
				
				var conv = a_convertValue(cValue);
                // Converted values are cached, even null; a converter that throws is logged and
                // its default returned uncached.
                m_cacheConferenceInfoInitOnce.TryAdd(a_key, conv);
                return conv;

			}
			catch (Exception ex)
			{
				ATTCltRoot.Log.ASSERT(ex);
			}

			return a_default;
		}
		//-----------------------------------------------------------------------
		private String ConferenceInfo
		{
			get 
			{ 
				// Cached in m_cacheConferenceInfo, so every reset also drops the raw string and
				// the next read fetches it from the snapshot; without valid state the empty string
				// is not cached.
				if (StateValid)
					return (string) m_cacheConferenceInfo.GetOrAdd("CALLINFO_CONFERENCE", k => ActiveSnapShot.GetCallInfo<string>(Handle, enumCallInfo.CALLINFO_CONFERENCE, string.Empty));

				return string.Empty;
			}
		}
		//-----------------------------------------------------------------------
		public String Name
		{
			// Read-once; null when the key is missing.
			get { return GetConferenceInfoInitOnce<string>("Name", null, null); }
		}
		//-----------------------------------------------------------------------
		public String RecordPath
		{
			// Uses the resettable cache, so it is re-read after every conference info change.
			get { return GetConferenceInfo<string>("RecordPath", (string)(null), null); }
		}
		//----------------------------------------------------------------------
		//DAEMON->CLIENT(s) CURRENT MIXER STATUS OR ENERGY CHANGE (EX)
		//MIXSTATUS? <ENERGYLVL> <CONFNO> <PINNO> <ICOUNT@1> <LOCK> <RECORDSTATE> <BROADCAST> <HIDE> <NAME@2>
		//@1   	count of current sessions, including the new session
		//@2 	The name of conference
		//----------------------------------------------------------------------
		//Occurrence:
		//If earlier energy level is AUTO mode(1 or 2), the ENERGYLVL will be:""
		//----------------------------------------------------------------------
		public Int32 CurrentEnergyLvl
		{
			// Empty, missing or unparsable all give -1; parse failures cache that -1 until the
			// next reset.
			get { return GetConferenceInfo("CurrentEnergyLvl", -1, x => string.IsNullOrEmpty(x) ? -1 : int.Parse(x)); }
		}
        //----------------------------------------------------------------------
        [SuppressMessage("ReSharper", "ReturnValueOfPureMethodIsNotUsed")]
        private ATTConferenceMember FindCurrentSpeaker()
        {
            // Only a parsable, non-empty guid that matches a current member's guid is cached;
            // otherwise null is returned uncached, so a speaker whose member is added later is
            // found on the next refresh.
            return GetConferenceInfo("CurrentSpeaker", x =>
                {
					System.Guid guid;
                    if (System.Guid.TryParse(x, out guid) && guid != System.Guid.Empty)
                    {
                        foreach (var member in Members)
                            if (member.Guid.Guid == guid)
                                return Tuple.Create(member, true);
                    }

                    return null;
                });
        }
		//----------------------------------------------------------------------
		public ATGuid DBGuid
		{
			// Unparsable or missing values give ATGuid.Empty, which is cached.
			get { return GetConferenceInfoInitOnce("DBGuid", ATGuid.Empty, x => { ATGuid value; return !ATGuid.TryParse(x, out value) ? ATGuid.Empty : value; }); }
		}
		//----------------------------------------------------------------------
		public String ModeratorPin
		{
			get
			{
				// Only returned when Self is a moderator; otherwise null even if the info holds a
				// pin.
				if ((Self != null) && Self.IsModerator)
					return GetConferenceInfoInitOnce<string>("ModeratorPin", null, null); 

				return null;
			}
		}
		//----------------------------------------------------------------------
		public String MemberPin
		{
			// Read-once from the "Pin" key.
			get { return GetConferenceInfoInitOnce<string>("Pin", null, null); }
		}
		//----------------------------------------------------------------------
		internal CnoServiceClass CnoService
		{
			get
			{
                // An empty or unparsable id gives no service.
                var cnoServiceId = GetConferenceInfoInitOnce("CnoServiceId", ATGuid.Empty, x => { ATGuid value; return !ATGuid.TryParse(x, out value) ? ATGuid.Empty : value; });
                if (!cnoServiceId.IsEmptyGuid)
                    return Root.GetCnoService(cnoServiceId);

                return null;
			}
		}
		//----------------------------------------------------------------------
        //DAEMON->CLIENT(s) Attendee login number respond command (EX)
        //ACCESSNO? < CONFID > < PIN > < CALLINGPREFIX > < GatewayName > < LANGUAGE@1 > < PSTNNO@2 >
        //SERVER->RMS (EX)
        //ACCESSNO? < CONFID > < CONFPIN > < CALLINGPREFIX > < GatewayName >  < LANGUAGE@1 >< PSTNNO@2 >
        //@1  Language for login notification without “\” escape character "XX|CC|[0|1]" Where XX language code, CC country code, thus [XX][CC] is ISO culture code, and [0|1] hidden login permission switch
        //@2  Address of each switched PSTN with <LANGUAGE!> embedded
        //enumPhoneNumberType.PHONENUMBER_PSTN
        //----------------------------------------------------------------------
        public IReadOnlyList<(String, System.Globalization.CultureInfo, Boolean)> Addresses
		{
			get
			{
				// Entries are split on "||", fields on '|'. Example: "123|de-DE|1||456|en-US|0"
				// gives ("123", de-DE, true) and ("456", en-US, false). An unknown culture name
				// throws inside the converter, which is logged and the empty default returned
				// uncached.
				return GetConferenceInfoInitOnce("Addresses", m_emptyAddresses, x =>
					{
						if (string.IsNullOrEmpty(x))
							return m_emptyAddresses;

						List<(String, System.Globalization.CultureInfo, Boolean)> addresses = null;
						// Empty entries are dropped before fields are split.
						var atts = x.Split(m_splitAddressItems, StringSplitOptions.RemoveEmptyEntries).Select(address => address.Split(m_splitAddressItem)).ToList();

						// If any entry has three or more fields, only those entries are kept and
						// extra fields are ignored; otherwise two-field entries are used.
						if (atts.Any(address => address.Length >= 3))
						{
							addresses = atts.Where(address => address.Length >= 3).Select(address =>
							{
							    int attribute;
							    if (!int.TryParse(address[2], out attribute))
							        attribute = 0;

							    // A non-numeric third field counts as 0; only bit 1 sets the flag.
							    return new ValueTuple<string, System.Globalization.CultureInfo, bool>(address[0], new System.Globalization.CultureInfo(address[1]), ((1 & attribute) != 0));
							}).ToList();
						}
						else
						{
							// Two-field entries always get true. Example: "123|de-DE||456" gives
							// ("123", de-DE, true) and drops the one-field "456".
							addresses = atts.Where(address => address.Length == 2).Select(address => new ValueTuple<string, System.Globalization.CultureInfo, bool>(address[0], new System.Globalization.CultureInfo(address[1]), true)).ToList();
						}

						// Callers get a read-only view of the parsed list.
						return addresses.AsReadOnly();
					});
			}
		}
		//-----------------------------------------------------------------------
		public String CallingPrefix
		{
			// Read-once; null when missing.
			get { return GetConferenceInfoInitOnce<string>("CallingPrefix", null, null); }
		}
		//-----------------------------------------------------------------------
		public String GatewayName
		{
			// Read-once; null when missing.
			get { return GetConferenceInfoInitOnce<string>("GatewayName", null, null); }
		}
		//-----------------------------------------------------------------------
		public System.Globalization.CultureInfo Language
		{
			get
			{
				// Info present but key missing or empty gives a cached null, not the default; an
				// unknown culture name throws, is logged, and CurrentUICulture is returned
				// uncached.
				return GetConferenceInfoInitOnce("Language", System.Globalization.CultureInfo.CurrentUICulture, x =>
					{
						if (string.IsNullOrEmpty(x))
							return null;

						return System.Globalization.CultureInfo.GetCultureInfo(x);
					});
			}
		}
		//-----------------------------------------------------------------------
		public String Subject
		{
			// Read-once; null when missing.
			get { return GetConferenceInfoInitOnce<string>("Subject", null, null); }
		}
        //----------------------------------------------------------------------
        public string GroupName
        {
            // Read-once; null when missing.
            get { return GetConferenceInfoInitOnce<string>("GroupName", null, null); }
        }
		//-----------------------------------------------------------------------
		public DateTime TimeClosed
		{
			get
			{
				// 0 means FireOnCallChange never saw the room go idle.
				if (m_timeClosed == 0)
					return DateTime.MinValue;
				else
					return DateTime.FromBinary(m_timeClosed);
			}
		}
        //-----------------------------------------------------------------------
        public DateTime TimeStarted
		{
			get
			{
				try
				{
					// With valid state the snapshot time is tagged UTC without conversion; missing
					// info, invalid state or any failure gives today's local midnight converted to
					// UTC.
					if (StateValid)
					{
                        var info = ActiveSnapShot.TryGetCallInfo<DateTime>(Handle, enumCallInfo.CALLINFO_TIME_STARTED);
						return info.HasValue ? DateTime.SpecifyKind(info.Value, DateTimeKind.Utc) : DateTime.Today.ToUniversalTime();
					}
				}
				catch {}

				return DateTime.Today.ToUniversalTime();
			}
		}
        //-----------------------------------------------------------------------
        public DateTime TimeFinished
		{
			get
			{
				try
				{
					if (StateValid)
					{
                        // Same fallbacks as TimeStarted, for the finish time.
                        var info = ActiveSnapShot.TryGetCallInfo<DateTime>(Handle, enumCallInfo.CALLINFO_TIME_FINISHED);
						return info.HasValue ? DateTime.SpecifyKind(info.Value, DateTimeKind.Utc) : DateTime.Today.ToUniversalTime();
					}
				}
				catch {}

				return DateTime.Today.ToUniversalTime();
			}
		}
		//-----------------------------------------------------------------------
		internal ATGuid MemberHandleToGuid(int a_hCall)
		{
			// Handle 0 is rejected before any lookup.
			if (a_hCall == 0)
				throw new ArgumentOutOfRangeException("ATTConfernceRoom.MemberHandleToGuid: invalid member handle");
    
            // The guid comes from the member's related call id in the room's snapshot; an invalid
            // one throws inside the factory, so nothing is cached and the next call tries again.
            return m_membersHandleCache.GetOrAdd(a_hCall, hCall =>
            {
                var info = (string)ActiveSnapShot.get_CallInfo(a_hCall, enumCallInfo.CALLINFO_RELATEDCALLID);
                ATGuid result;
                if (!ATGuid.TryParse(info, out result) || result.IsEmptyGuid)
                    throw new ArgumentOutOfRangeException("ATTConfernceRoom.MemberHandleToGuid: invalid member guid");

                return result;
            });
		}
        //----------------------------------------------------------------------
        internal ATTConferenceMember FindOrCreate(PhoneSnapShot a_activeSnapShot, int a_hCall, ATGuid a_memberGuid, bool a_addDelayed = false)
        {
            // Lazy builds a member only when the guid is unknown; IsValueCreated later shows
            // whether this call created it.
            var create = new Lazy<ATTConferenceMember>(() => new ATTConferenceMember(Root, this, a_activeSnapShot, a_hCall, a_memberGuid));

            var result = null as ATTConferenceMember;
            // Lookup and insertion share one lock, so two callers with the same guid get the same
            // instance.
            using (new ATAutoLock(m_membersSorted))
            {
                if (!m_membersLookup.TryGetValue(a_memberGuid, out result))
                {
                    result = create.Value;
                    m_membersLookup[a_memberGuid] = result;

                    // A delayed member is findable through Find(ATGuid) right away but stays out
                    // of Members and Count.
                    if (a_addDelayed)
                        m_membersAddDelayed.TryAddSorted(result, ATTConferenceRoom.MemberComparer.Instance, null);
                    else
                        m_membersSorted.TryAddSorted(result, ATTConferenceRoom.MemberComparer.Instance, null);
                }
            }

            // A member first created without a handle is bound when a later call supplies one; the
            // ASSERT gets its state text and whether its state history is still unknown.
            if (result.Handle == 0 && a_hCall != 0)
            {
                ATTCltRoot.Log.ASSERT(result.State.ToString(), null, result.StateHistory == enumConferenceMemberStates.CFMS_UNKNOWN);
                ATTConferenceMember.SetHandle(result, a_activeSnapShot, a_hCall);
            }

            // Only a member created by this call with a non-zero handle and not delayed raises
            // OnMemberAdd; a member created with handle 0 raises none from this method, either now
            // or when a later call binds it.
            if ((a_hCall != 0) && create.IsValueCreated)
            {
                if (!a_addDelayed)
                {
                    // Self and Moderator are updated before OnMemberAdd so handlers see them.
                    InitSelf(result);
                    InitModerator(result);

                    ATCSServices.SaveInvoke(OnMemberAdd, this, () => new ATEventArg<ATTConferenceMember>(result));
                    // The new member may be the speaker a previous lookup could not match.
                    RefreshCurrentSpeaker();
                }
            }

            return result;
        }
        //----------------------------------------------------------------------
        internal void AddDelayedMembers()
        {
            // Counts members actually added so the speaker refresh runs once per batch.
            var fire = 0;

            foreach (var member in m_membersAddDelayed.Swap(null))
            {
                using (new ATAutoLock(m_membersSorted))
                { 
                    // Members removed by Remove while waiting are skipped. Example: three delayed,
                    // one removed → two OnMemberAdd events and one refresh.
                    if (!m_membersLookup.ContainsKey(member.Guid))
                        continue;

                    // Inserted in start-time order like any other member.
                    m_membersSorted.TryAddSorted(member, ATTConferenceRoom.MemberComparer.Instance, null);
                }
                
                // Runs outside the lock, as in FindOrCreate.
                InitSelf(member);
                InitModerator(member);

                ATCSServices.SaveInvoke(OnMemberAdd, this, () => new ATEventArg<ATTConferenceMember>(member));
                ++fire;
            }

            if (fire > 0)
                RefreshCurrentSpeaker();
        }
        //----------------------------------------------------------------------
        internal ATTConferenceMember Remove(ATGuid a_memberGuid)
        {
            // Removes from both lookup and sorted list under one lock and returns the member, or
            // null if unknown; a delayed member stays in the delayed list, which AddDelayedMembers
            // then skips.
            var result = null as ATTConferenceMember;
            using (new ATAutoLock(m_membersSorted))
            {
                if (m_membersLookup.TryGetValue(a_memberGuid, out result))
                {
                    m_membersLookup.Remove(a_memberGuid);
                    m_membersSorted.Remove(result);
                }
            }

            return result;
        }
        //----------------------------------------------------------------------
        private void InitSelf(ATTConferenceMember a_member)
        {
            // Only the first matching member becomes Self.
            if ((a_member == null) || (Self != null))
                return;

            if (a_member.IsXPhoneUserGuid)
            {
                // Compares with the virtual line's parent guid, whereas GetSelf compares with the
                // authenticated user guid.
                if (a_member.UserId.GetValueOrDefault(ATGuid.Empty) == Line.VirtualLine.Parent)
                    Self = a_member;
            }
        }
        //----------------------------------------------------------------------
        private void InitModerator(ATTConferenceMember a_member)
        {
            // Only the first member flagged as moderator when added becomes Moderator.
            if ((a_member == null) || (Moderator != null))
                return;

            if ((a_member.StateFlags & enumConferenceMemberStateFlags.CFMA_MODERATOR) != 0)
                Moderator = a_member;
        }
        //----------------------------------------------------------------------
        public int Count
		{
			// Delayed members are not counted.
			get { return m_membersSorted.Count; }
		}
		
		internal ATTConferenceMember Find(int a_hCall)
		{
			// Linear scan; the first member with that handle, or null.
			return m_membersSorted.FirstOrDefault(x => x.Handle == a_hCall);
		}
		
		public ATTConferenceMember this[int idx]
		{
			// Index is the position in start-time order, 0 being the earliest started member.
			get { return m_membersSorted.ElementAt(idx); }
		}
		//-------------------------------------------------------------------
		public ATTConferenceMember Find(ATGuid a_memberGuid)
		{
			// Also finds delayed members, since they are already in the lookup.
			using (new ATAutoLock(m_membersSorted, ATAutoLock.LockMode.Read))
			{
				ATTConferenceMember result;
				if (m_membersLookup.TryGetValue(a_memberGuid, out result))
					return result;
			}

			return null;
		}
		//-----------------------------------------------------------------------
		public ICollection<ATTConferenceMember> Members
		{
			// Returns the live sorted list itself, not a copy.
			get { return m_membersSorted; }
		}
		//-----------------------------------------------------------------------
		public Boolean CanAddMembers
		{
			// True only when the capability mask has the add-member bit.
			get { return 0 != (Caps & enumConferenceRoomCaps.CFRC_ADD_MEMBER); }
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///  Add new (currently idle) members to the conference.
		///  Also used for a setup conference. If no conference guid is passed, a new conference (with new members) is created.
		/// </summary>
		//-----------------------------------------------------------------------
		public Task AddIdleMembersAsync(List<ATTSetupConferenceMember> a_newMembers)
		{
			// Null and empty lists both throw ArgumentNullException.
			if (a_newMembers == null || a_newMembers.Count == 0)
				throw new ArgumentNullException();

			// Its return value is not used.
			Root.ACConference(Line.VirtualLine.Guid, Line.Guid, Guid, enumTransferModes.TRANSFER_CONFERENCE, true);

			var conference = new ATTSetupConference(Guid, a_newMembers);
			var options = string.Empty;
			// ADD_ONLY mode with this room's guid adds to this room.
			ATTCltRoot.AddOptionInt(ref options, "SetupConferenceMode", (int) enumSetupConferenceMode.SETUP_CONF_MODE_ADD_ONLY);

			// The task completes through EndSetupConferenceRoom with the room result, exposed only
			// as a Task.
			return Task.Factory.FromAsync<ATTSetupConference, ATGuid?, string, ATTConferenceRoom>(Line.BeginSetupConference, Line.EndSetupConferenceRoom, conference, Guid, options, null);
		}
        //----------------------------------------------------------------------
		/// <summary>
		/// An action member is the member we want to act upon, e.g. mute, replace, drop. The "destination" merely is the place where this member is reachable.
		/// Any member might not yet exist (in the sense of DB or any other guid, or - in fact - any other identifier). Only the destination is known for sure before our action has completed.
		/// If any returned member does not have the same guid as the action member, they should be considered the same anyway.
		/// </summary>
		/// <remarks>
		/// The UI code seems to have no interest on information about any newly created member, anyway.
		/// </remarks>
		public Task<ATTConferenceMember> AddOutcallMemberAsync(ATTSetupConferenceMember a_newMember, ATTCallNumber a_destination = null)
		{
			// Throws ArgumentNullException for a null member.
			if (a_newMember == null)
				throw new ArgumentNullException();

			var options = string.Empty;
			ATTCltRoot.AddOptionInt(ref options, "SetupConferenceMode", (int) enumSetupConferenceMode.SETUP_CONF_MODE_OUTCALL);

			if (a_destination == null)
				a_destination = a_newMember.PossibleFromNumbers.FirstOrDefault();
			if (a_destination == null)
				throw new ArgumentNullException(nameof(a_destination));

			// Only this one member is set up, in outcall mode for this room.
			var conference = new ATTSetupConference(Guid, null);
			conference.Members.Add(a_newMember);

			// We "don't have to" depend on good caps. But since the caps and operation are both masks, we can just as well add it. The other implementations could possibly do the same.
			Root.ACConference(Line.VirtualLine.Guid, Line.Guid, Guid, enumTransferModes.TRANSFER_CONFERENCE, true);

			// The destination passes through AutoUpdate with this room's CNO service, which may be
			// null, and is sent in dialable format.
			a_destination = ATTCallNumber.AutoUpdate(a_destination, CnoService);
			ATTCltRoot.AddOptionString(ref options, "SetupConferenceOutcall", a_destination.GetCallNumber(enumCallNumberFormat.CNFMT_DIALABLE));

			// The member's guid goes along so EndSetupConferenceMember can yield the member.
			return Task.Factory.FromAsync<ATTSetupConference, ATGuid?, string, ATTConferenceMember>(Line.BeginSetupConference, Line.EndSetupConferenceMember, conference, a_newMember.Guid, options, null);
		}
        //----------------------------------------------------------------------
        private IAsyncResult BeginOperation(enumConferenceRoomCaps a_operation, String a_target)
		{
            // The capability bit is cast to a transfer mode by value for the Root check.
            Root.ACConference(Line.VirtualLine.Guid, Line.Guid, Guid, (enumTransferModes)a_operation, true);

            var stCallState   = (int)enumCallStates.CS_IDLEC;
            var stCallHistory = (int)enumCallStates.CS_IDLEC;
            var stCallFlags   = enumCallStateFlags.CSF_EMPTY;

            if (StateValid)
            {
                stCallState   = (int)ActiveSnapShot.get_CallState(Handle);
                stCallHistory = (int)ActiveSnapShot.get_CallStateHistory(Handle);
                stCallFlags   = ActiveSnapShot.get_CallFlags(Handle);
            }

            // The operation name is both name and state; EndOperation checks the result against
            // that state text.
            var async   = new AsyncOperation(a_operation.ToString(), null, a_operation.ToString());

            try
            {
                Line.Log.TRACE("Room.BeginOperation: Operation {0}/{1}", a_operation, a_target);
                // Guids go as strings with the operation number and target; the async key lets the
                // completion find this operation.
                async.StartAsync(() =>
                {
                    Root.TelephonyClient.TransferToTarget(Line.VirtualLine.Guid.ToString(), Line.Guid.ToString(), Guid.ToString(),
                                                            (int) a_operation, a_target, null, async.AsyncKey);
                }, (Action)null);
            }
            catch (Exception ex)
            {	// No exception thrown here on UC4 server side, so we can safely reset...
                Line.Log.ERROR("Room.BeginOperation: Operation {0}/{1} failed: {2}", a_operation, a_target, ex);
                async.Reset();   // Action has been consumed here, so this call is idempotent ...
                throw new AggregateException(ex, new ATException(string.Format("{0} Operation ({1}/{2}) failed", this, a_operation, a_target)));
            }

            return async;
		}
		//-----------------------------------------------------------------------
		private void EndOperation(IAsyncResult a_result)
		{
            try
            {
                // EndInvoke surfaces the operation's failure; it is logged and rethrown with its
                // stack kept.
                AsyncOperation.ValidateEndFunction(a_result.AsyncState.ToString(), a_result).EndInvoke();
            }
            catch (Exception ex)
            {
                Line.Log.ERROR("Room.EndOperation: Operation {0} failed: {1}", a_result, ex);
                throw;
            }
		}
		// Implementaion of invite handled extern ...
		//-----------------------------------------------------------------------
		public enumConferenceMuteOnJoinFlags MuteOnJoin
		{
			// Resettable cache; empty gives 0, cast to the join flags.
			get { return (enumConferenceMuteOnJoinFlags) GetConferenceInfo("MuteOnJoin", 0, x => string.IsNullOrEmpty(x) ? 0 : int.Parse(x)); }
		}
		//-----------------------------------------------------------------------
		public Boolean CanSetModeratorMute
		{
			get
			{
				// Needs the MUTE_V10 bit and a stored Self that is a moderator; GetSelf is not
				// consulted.
				if ((Caps & enumConferenceRoomCaps.CFRC_MUTE_V10) == 0)
					return false;

				return Self?.IsModerator == true;
			}
		}
		//-----------------------------------------------------------------------
		public Task SetModeratorMuteAsync(enumConferenceMuteActions? a_actionModerator = null, enumConferenceMuteActions? a_actionInternal = null, enumConferenceMuteActions? a_actionExternal = null, enumConferenceMuteActions? a_actionUnknown = null, ValueTuple<enumConferenceMuteActions, ATTConferenceMember>[] a_actionMembers = null, enumConferenceMuteOnJoinFlags? a_onJoin = null, ATTConferenceMember a_calledFrom = null)
		{
			// All checks and BeginOperation run before the task exists, so failures throw from
			// this call, not through the returned Task.
			if ((Caps & enumConferenceRoomCaps.CFRC_MUTE_V10) == 0)
				throw new InvalidOperationException("Feature MUTE_V10 not enabled");
            // The moderator action must pass the check and may not be CFMT_ACTION_MODERATOR_MUTE.
            if (!a_actionModerator.ValidateModeratorAction(true) || a_actionModerator.GetValueOrDefault() == enumConferenceMuteActions.CFMT_ACTION_MODERATOR_MUTE)
				throw new ArgumentOutOfRangeException(nameof(a_actionModerator));
            if (!a_actionInternal.ValidateModeratorAction(true))
				throw new ArgumentOutOfRangeException(nameof(a_actionInternal));
            if (!a_actionExternal.ValidateModeratorAction(true))
				throw new ArgumentOutOfRangeException(nameof(a_actionExternal));
            if (!a_actionUnknown.ValidateModeratorAction(true))
				throw new ArgumentOutOfRangeException(nameof(a_actionUnknown));

			// Self is looked up once, with the authenticated-user fallback, for the member checks.
			var self = GetSelf();

			if (a_actionMembers != null)
			{
				a_actionMembers.ForEach(m =>
					{
                        // Each member must exist and belong to this room.
                        if ((m.Item2 == null)||(m.Item2.Room != this))
							throw new ArgumentNullException(nameof(a_actionMembers));
						if (!m.Item1.ValidateModeratorAction(true))
						{
							// An action that fails the check is allowed only for the caller's own
							// member.
							if ((self == null)||(self != m.Item2))
								throw new ArgumentNullException(nameof(a_actionMembers));
						}
						// A moderator can never be given CFMT_ACTION_MODERATOR_MUTE.
						if (m.Item2.IsModerator && (m.Item1 == enumConferenceMuteActions.CFMT_ACTION_MODERATOR_MUTE))
							throw new ArgumentNullException(nameof(a_actionMembers));
					});
			}

			// For callers != self  -- self.state / flags == inactive => exception ...
			if (a_calledFrom != null)
			{
                // The caller's member must be in this room.
                if (a_calledFrom.Room != this)
					throw new ArgumentOutOfRangeException(nameof(a_calledFrom));

				// A non-moderator caller passes only as an internal user while the room flags show
				// a moderator connected; otherwise ATTSecurityException.
				if (!a_calledFrom.IsModerator)
				{
					// check federated moderator in flags
					if (!a_calledFrom.IsInternalUser || ((StateFlags & enumConferenceRoomStateFlags.CFRA_MODERATOR_CONNECTED) == 0))
						throw new ATTSecurityException(ResX.Ids_Ex_sec_AuthenticationObj);
				}
			}

			var options = string.Empty;
			// Unset group actions are sent as the numeric value of the enum's default.
			ATTCltRoot.AddOptionInt   (ref options, "aMod"       , (int) a_actionModerator.GetValueOrDefault());
			ATTCltRoot.AddOptionInt   (ref options, "aInt"       , (int) a_actionInternal.GetValueOrDefault());
			ATTCltRoot.AddOptionInt   (ref options, "aExt"       , (int) a_actionExternal.GetValueOrDefault());
			ATTCltRoot.AddOptionInt   (ref options, "aUnk"       , (int) a_actionUnknown.GetValueOrDefault());
			if (a_onJoin != null)
				ATTCltRoot.AddOptionInt(ref options, "onJoin"     , (int) a_onJoin);
			// Falls back to the stored Self; if both are null, null is passed.
			ATTCltRoot.AddOptionString(ref options, "calledFrom" , (a_calledFrom ?? Self)?.Guid.ToString());

			if (a_actionMembers != null)
			{
				// Guid and action lists are joined in the same array order, so position n of
				// "mGuid" matches position n of "mA".
				ATTCltRoot.AddOptionString(ref options, "mGuid"  , String.Join("|", a_actionMembers.Select(m => m.Item2.Guid.ToString())));
				ATTCltRoot.AddOptionString(ref options, "mA"     , String.Join("|", a_actionMembers.Select(m => string.Format("{0}", (int)m.Item1))));
			}

			// BeginOperation runs now; FromAsync only wraps its result and EndOperation.
			return Task.Factory.FromAsync(BeginOperation(enumConferenceRoomCaps.CFRC_MUTE_V10, options), EndOperation, TaskCreationOptions.None);
		}
		//-----------------------------------------------------------------------
		public Boolean CanMuteAll
		{
			get 
			{ 
				// With MUTE_V10 the moderator rule decides; otherwise the toggle bit plus a member
				// that is neither muted nor moderator-locked.
				var caps = Caps;

                if ((caps & enumConferenceRoomCaps.CFRC_MUTE_V10) != 0)
                    return CanSetModeratorMute;

				if ((caps & enumConferenceRoomCaps.CFRC_TOGGLE_MUTE_ALL) == 0)
					return false;

				return Members.Any((member) => !member.StateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_MUTED) && !member.StateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_MUTED_LOCKED_BY_MODERATOR));
			}
		}
		//-----------------------------------------------------------------------
		public Boolean CanUnmuteAll
		{
			get 
			{ 
				var caps = Caps;

                if ((caps & enumConferenceRoomCaps.CFRC_MUTE_V10) != 0)
                    return CanSetModeratorMute;

				if ((caps & enumConferenceRoomCaps.CFRC_TOGGLE_MUTE_ALL) == 0)
					return false;

                // Without MUTE_V10: the toggle bit plus a member that is muted but not
                // moderator-locked.
                return Members.Any((member) => member.StateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_MUTED) && !(member.StateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_MUTED_LOCKED_BY_MODERATOR)));
			}
		}
		//-----------------------------------------------------------------------
		public Task MuteAllAsync()
		{
			// Moderator action stays unset, internal, external and unknown members get moderator
			// mute, new joiners of all three kinds start muted, sent as Self; without MUTE_V10 the
			// toggle target "#1" is used.
			if ((Caps & enumConferenceRoomCaps.CFRC_MUTE_V10) != 0)
				return SetModeratorMuteAsync(null, enumConferenceMuteActions.CFMT_ACTION_MODERATOR_MUTE, enumConferenceMuteActions.CFMT_ACTION_MODERATOR_MUTE, enumConferenceMuteActions.CFMT_ACTION_MODERATOR_MUTE, null, enumConferenceMuteOnJoinFlags.CFMT_ONJOIN_INTERNAL_MUTE | enumConferenceMuteOnJoinFlags.CFMT_ONJOIN_EXTERNAL_MUTE | enumConferenceMuteOnJoinFlags.CFMT_ONJOIN_UNKNOWN_MUTE, Self);

			return Task.Factory.FromAsync(BeginOperation(enumConferenceRoomCaps.CFRC_TOGGLE_MUTE_ALL, "#1"), EndOperation, TaskCreationOptions.None);
		}
		//-----------------------------------------------------------------------
		public Task UnmuteAllAsync()
		{
			// Unlocks all three groups and clears mute-on-join; without MUTE_V10 the toggle target
			// is "#0".
			if ((Caps & enumConferenceRoomCaps.CFRC_MUTE_V10) != 0)
				return SetModeratorMuteAsync(null, enumConferenceMuteActions.CFMT_ACTION_MODERATOR_UNLOCK, enumConferenceMuteActions.CFMT_ACTION_MODERATOR_UNLOCK, enumConferenceMuteActions.CFMT_ACTION_MODERATOR_UNLOCK, null, enumConferenceMuteOnJoinFlags.CFMT_ONJOIN_NONE, Self);

			return Task.Factory.FromAsync(BeginOperation(enumConferenceRoomCaps.CFRC_TOGGLE_MUTE_ALL, "#0"), EndOperation, TaskCreationOptions.None);
		}
		//-----------------------------------------------------------------------
		public Task DeafAllAsync()
		{
			// "#1" turns deafening on, "#0" in UndeafAllAsync turns it off.
			return Task.Factory.FromAsync(BeginOperation(enumConferenceRoomCaps.CFRC_TOGGLE_DEAF_ALL, "#1"), EndOperation, TaskCreationOptions.None);
		}
		//-----------------------------------------------------------------------
		public Task UndeafAllAsync()
		{
			return Task.Factory.FromAsync(BeginOperation(enumConferenceRoomCaps.CFRC_TOGGLE_DEAF_ALL, "#0"), EndOperation, TaskCreationOptions.None);
		}
		//-----------------------------------------------------------------------
		public Boolean CanChangeVolumeAll
		{
			// Needs the bit and an ACTIVE or IDLE state; the State read may throw
			// ATTCallException.
			get { return (Caps & enumConferenceRoomCaps.CFRC_CHANGE_VOLUME_ALL) != 0 && (State & (enumConferenceRoomStates.CFRS_ACTIVE | enumConferenceRoomStates.CFRS_IDLE)) != 0; }
		}
		//-----------------------------------------------------------------------
		public Task ChangeVolumeInAllAsync(Int32 a_volume)
		{
			// Target "in|<volume>", e.g. 80 gives "in|80".
			return Task.Factory.FromAsync(BeginOperation(enumConferenceRoomCaps.CFRC_CHANGE_VOLUME_ALL, string.Format("in|{0}", a_volume)), EndOperation, TaskCreationOptions.None);
		}
		//-----------------------------------------------------------------------
		public Task ChangeVolumeOutAllAsync(Int32 a_volume)
		{
			// Target "out|<volume>", e.g. 80 gives "out|80".
			return Task.Factory.FromAsync(BeginOperation(enumConferenceRoomCaps.CFRC_CHANGE_VOLUME_ALL, string.Format("out|{0}", a_volume)), EndOperation, TaskCreationOptions.None);
		}
		//-----------------------------------------------------------------------
		public Boolean CanChangeEnergyAll
		{
			// Same state rule as CanChangeVolumeAll.
			get { return (Caps & enumConferenceRoomCaps.CFRC_CHANGE_ENERGY_ALL) != 0 && (State & (enumConferenceRoomStates.CFRS_ACTIVE | enumConferenceRoomStates.CFRS_IDLE)) != 0; }
		}
		//-----------------------------------------------------------------------
		public Task ChangeEnergyAllAsync(Int32 a_energy)
		{
			// Target "#<energy>", e.g. 3 gives "#3".
			return Task.Factory.FromAsync(BeginOperation(enumConferenceRoomCaps.CFRC_CHANGE_ENERGY_ALL, string.Format("#{0}", a_energy)), EndOperation, TaskCreationOptions.None);
		}
		//-----------------------------------------------------------------------
		public Boolean CanToggleLock
		{
			// Same state rule as CanChangeVolumeAll.
			get { return (Caps & enumConferenceRoomCaps.CFRC_TOGGLE_LOCK) != 0 && (State & (enumConferenceRoomStates.CFRS_ACTIVE | enumConferenceRoomStates.CFRS_IDLE)) != 0; }
		}
		//-----------------------------------------------------------------------
		public Task LockAsync()
		{
			// "#1" locks, "#0" in UnlockAsync unlocks.
			return Task.Factory.FromAsync(BeginOperation(enumConferenceRoomCaps.CFRC_TOGGLE_LOCK, "#1"), EndOperation, TaskCreationOptions.None);
		}
		//-----------------------------------------------------------------------
		public Task UnlockAsync()
		{
			return Task.Factory.FromAsync(BeginOperation(enumConferenceRoomCaps.CFRC_TOGGLE_LOCK, "#0"), EndOperation, TaskCreationOptions.None);
		}
        //----------------------------------------------------------------------
        public Boolean CanChangeRecord
		{
			// Same state rule as CanChangeVolumeAll.
			get { return (Caps & enumConferenceRoomCaps.CFRC_CHANGE_RECORD) != 0 && (State & (enumConferenceRoomStates.CFRS_ACTIVE | enumConferenceRoomStates.CFRS_IDLE)) != 0; }
		}
		//-----------------------------------------------------------------------
		public Task StartRecordAsync()
		{
			// Record targets: start "#0", pause "#1", resume "#2", stop "#3".
			return Task.Factory.FromAsync(BeginOperation(enumConferenceRoomCaps.CFRC_CHANGE_RECORD, "#0"), EndOperation, TaskCreationOptions.None);
		}
		//-----------------------------------------------------------------------
		public Task StopRecordAsync()
		{
			return Task.Factory.FromAsync(BeginOperation(enumConferenceRoomCaps.CFRC_CHANGE_RECORD, "#3"), EndOperation, TaskCreationOptions.None);
		}
		//-----------------------------------------------------------------------
		public Task ResumeRecordAsync()
		{
			return Task.Factory.FromAsync(BeginOperation(enumConferenceRoomCaps.CFRC_CHANGE_RECORD, "#2"), EndOperation, TaskCreationOptions.None);
		}
		//-----------------------------------------------------------------------
		public Task PauseRecordAsync()
		{
			return Task.Factory.FromAsync(BeginOperation(enumConferenceRoomCaps.CFRC_CHANGE_RECORD, "#1"), EndOperation, TaskCreationOptions.None);
		}
		//-----------------------------------------------------------------------
		public Boolean CanClose
		{
			// True only when the capability mask has the close bit.
			get { return 0 != (Caps & enumConferenceRoomCaps.CFRC_CLOSE); }
		}
		//-----------------------------------------------------------------------
		public Task CloseAsync()
		{
			// Close sends no target.
			return Task.Factory.FromAsync(BeginOperation(enumConferenceRoomCaps.CFRC_CLOSE, null), EndOperation, TaskCreationOptions.None);
		}
		//-----------------------------------------------------------------------
		public async Task ClearAsync()
		{
			try
			{
				// No exception expected here at all time...
				await CloseAsync().ContinueWithThreadPool(false);
			}
			finally
			{
				// The finally runs even if closing fails, whose exception still reaches the caller
				// afterwards; members are copied first, then each is notified idle.
				foreach (var member in Members.ToList())
					member.FireOnCallChange(enumCallStates.CS_IDLE, default(enumCallStates), enumCallStateFlags.CSF_EMPTY, enumCallStateFlags.CSF_EMPTY, enumCallChange.CC_STATE, enumCallNumbers.CN_UNKNOWN, enumCallInfo.CALLINFO_UNKNOWN);

				// The room goes idle last: it becomes closed, clones its snapshot and ignores all
				// later notifications.
				FireOnCallChange(enumCallStates.CS_IDLE, default(enumCallStates), enumCallStateFlags.CSF_EMPTY, enumCallStateFlags.CSF_EMPTY, enumCallChange.CC_STATE, enumCallNumbers.CN_UNKNOWN, enumCallInfo.CALLINFO_UNKNOWN);
			}
		}
		//-----------------------------------------------------------------------
		public Boolean CanUnhide
		{
			// True only when the capability mask has the unhide bit.
			get { return 0 != (Caps & enumConferenceRoomCaps.CFRC_UNHIDE); }
		}
		//-----------------------------------------------------------------------
		public Task UnhideAsync()
		{
			return Task.Factory.FromAsync(BeginOperation(enumConferenceRoomCaps.CFRC_UNHIDE, "#0"), EndOperation, TaskCreationOptions.None);
		}
        //--------------------------------------------------------------
        private static readonly System.Collections.Generic.IReadOnlyList<(String, System.Globalization.CultureInfo, Boolean)> m_emptyAddresses = new System.Collections.Generic.List<(String, System.Globalization.CultureInfo, Boolean)>().AsReadOnly();
        /// <summary>
        /// Separates address entries.
        /// </summary>
        private static readonly string[] m_splitAddressItems = { "||" };
        /// <summary>
        /// Separates fields within one address entry.
        /// </summary>
        private static readonly char[] m_splitAddressItem = { '|' };

		//--------------------------------------------------------------
		#region IATExtensibleObject<ATTConferenceRoom> Members
		//--------------------------------------------------------------
		public IExtensionCollection<ATTConferenceRoom> Extensions
	    {
            get
            {
                // CompareExchange installs a collection only if the field is still null, so racing
                // threads all get the same one and a losing instance is discarded.
                if (m_extensions == null)
                    Interlocked.CompareExchange(ref m_extensions, new ExtensionCollection<ATTConferenceRoom>(this), null);

                return m_extensions;
            }
	    }

		//--------------------------------------------------------------
		public Boolean HasExtensions
		{
			// Never creates the collection.
			get { return (m_extensions != null) && (m_extensions.Count > 0); }
		}

		//--------------------------------------------------------------
		public void ClearExtensions()
		{
			// Clears without creating the collection.
			if (m_extensions != null)
				m_extensions.Clear();
		}
		#endregion

        #region Nested Types
        //--------------------------------------------------------------
        private class MemberComparer : IComparer<ATTConferenceMember>
        {
            /// <summary>
            /// Single shared comparer passed to every TryAddSorted call.
            /// </summary>
            public static readonly MemberComparer Instance = new MemberComparer();

            //--------------------------------------------------------------
            private MemberComparer()
            {  }
            //--------------------------------------------------------------
            public int Compare(ATTConferenceMember x, ATTConferenceMember y)
            {
                // Same instance compares equal; a null member sorts after any non-null one.
                if (ReferenceEquals(x, y))
                    return 0;
                if (x == null)
                    return 1;
                if (y == null)
                    return -1;

                // Earlier start time sorts first.
                var result = DateTime.Compare(x.TimeStarted, y.TimeStarted);

                if (result == 0) // We need to return a sort position that is unique.
                    result = string.Compare(x.Guid.ToString(), y.Guid.ToString());

                return result;
            }
        }
        #endregion

        #region Properties Meta
        //-----------------------------------------------------------------------
        public static readonly ATPropertyInfo IsClosedProperty       = ATPropertyInfo.Create<ATTConferenceRoom>(c => c.IsClosed, true);
		//-----------------------------------------------------------------------
		public static readonly ATPropertyInfo StateProperty          = ATPropertyInfo.Create<ATTConferenceRoom>(c => c.State, true);
		//-----------------------------------------------------------------------
		public static readonly ATPropertyInfo StateFlagsProperty     = ATPropertyInfo.Create<ATTConferenceRoom>(c => c.StateFlags, true);
		//-----------------------------------------------------------------------
        public static readonly ATPropertyInfo CurrentSpeakerProperty = ATPropertyInfo.Create<ATTConferenceRoom>(c => c.CurrentSpeaker, true);
        //-----------------------------------------------------------------------
        public static readonly ATPropertyInfo SelfProperty           = ATPropertyInfo.Create<ATTConferenceRoom>(c => c.Self, true);
        //-----------------------------------------------------------------------
        public static readonly ATPropertyInfo ModeratorProperty      = ATPropertyInfo.Create<ATTConferenceRoom>(c => c.Moderator, true);
        
        #endregion
    }
}
