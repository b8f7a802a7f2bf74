using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.Telephony
{
	//=========================================================================
	/// <summary>
	/// The class <see cref="IntCall"/> is the server side implementation for the client side interface
	/// <see cref="IATTCall"/>.
	/// </summary>
	//=========================================================================
	public class IntCall : IATTCall, IATExtensibleObject<IATTCall>, IExtensibleObject<IATTCall>
	{
		//=====================================================================
		private readonly IntCltConnection m_root;
		private readonly IntLine m_line;

		private int m_hCall;
		private ATGuid m_guid;
		private string m_guidStr;

		private bool m_bIdle;

		private PhoneSnapShotClass m_activeSnapShot;

		internal readonly IATLog Log;

		private enumCallChange m_recChange;
		private enumCallNumbers m_recNumbers;
		private enumCallInfo m_recInfo;

		private PhoneSnapShotClass ActiveSnapShot { get { return m_activeSnapShot; } }

		private readonly ATThreadSafeList<Tuple<ATTCallNumber, bool?>> m_partnerNumberHistory = new ATThreadSafeList<Tuple<ATTCallNumber, bool?>>();
		private readonly ATThreadSafeList<ATTCallParty> m_partnerPartyHistory = new ATThreadSafeList<ATTCallParty>();

		private static readonly enumCallNumbers[] m_partys = new enumCallNumbers[]
		{
			enumCallNumbers.CN_LINE,
			enumCallNumbers.CN_PARTNER,
			enumCallNumbers.CN_REDIRECTING,
			enumCallNumbers.CN_REDIRECTION
		};

		#region Old Call.OnChange/Phone.OnError - Kompatibilität bleibt erhalten

		readonly object m_csPublishFlags = new object();

		[Flags]
		private enum PublishFlags
		{
			Empty = 0,
			///<summary>Anrufänderungen direkt nach der Änderung veröffentlichen? Hinweis: erst durch manuelle Veröffentlichung wird die Publish angefordert /
			/// wird die aktuelle Situation herausgegeben!</summary>
			EnableAutoPublish = 1,
			///<summary>Wird der Zustand schon veröffentlicht? 1=zustand derzeit nicht verändert (damit sind aktuelle Daten im Progointerface bekannt)</summary>
			Published = 2,
			AutoPublished = 4,
		}

		/// <summary>
		/// Hinweis zu den Anrufänderungsveröffentlichungen direkt nach der Änderung: wird diese Option einmal aktiviert bleibt sie auch danach aktiviert:
		/// Der Aufruf dieser Methode ist idempotent, d.h. auch das 100. mal bleibt sie aktiv.
		/// Wird die Option nach einem manuell herbeigeführten Publish (nach Abheben lokal initiiert) wieder aktiviert, dann wird direkt bei der ersten Informationsänderung
		/// der erste Publish durchgeführt!
		/// </summary>
		internal bool SetPublished(bool a_auto)
		{
			// All reads and writes of m_nPublishFlags go through this lock, so the test and the
			// set happen as one step.
			lock (m_csPublishFlags)
			{
				PublishFlags lFlags = m_nPublishFlags;
				// Publishing happens at most once; every later call returns false.
				if ((lFlags & PublishFlags.Published) != 0)
				{
					return false;
				}

				// An automatic publish is refused while auto-publish is off; only a manual call,
				// with a_auto false, can publish then.
				if (a_auto && ((lFlags & PublishFlags.EnableAutoPublish) == 0))
				{
					return false;
				}

				lFlags |= PublishFlags.Published;
				if (a_auto)
				{
					// Records whether the first publish was automatic, as opposed to manual.
					lFlags |= PublishFlags.AutoPublished;
				}

				m_nPublishFlags = lFlags;
				return true;
			}
		}

		/// <summary>
		/// Anrufänderungsveröffentlichungen direkt nach der Änderung erlauben oder nicht.
		/// Steht die Option auf an (Standardwert beim Anlegen des IntCall-Objekts) wird die Änderung eines Anrufzustands / Anrufinformation direkt
		/// allen Clients zur Verfügung gestellt (d.h. es tritt ein Progo-Ereignis auf). Wird die Option ausgeschaltet passiert dies nicht. Erst durch
		/// einen manuellen Aufruf von <see cref="IATTCall.Publish"/> wird dies nachgeholt.
		/// <para>Einschränkung: Standardmäßig steht die Option auf an; es gibt aber eine Situation in der dies unwirksam wird. Sobald z.B.
		/// Anrufnummern oder Anrufinformationen von relevanten Änderungen veröffentlicht werden (und nicht nur der Kurzstatus) wird diese
		/// Option wieder aktiviert und bei nächster Zustandsänderung wird verändert (da ja publiziert wird) das Event geworfen. Dadurch ist
		/// die Option bei Verwendung der alten Call/Phone-Schnittstelle wirkungslos.</para>
		/// <para>Wird die Option einmalig angeschaltet bleibt sie an.</para>
		/// </summary>
		internal bool AutoPublish
		{
			get	{ lock (m_csPublishFlags) { return (m_nPublishFlags & PublishFlags.EnableAutoPublish) != 0; } }
			set {
				// Clears only the enable bit; Published and AutoPublished are kept, so turning
				// auto-publish off after publishing does not unpublish the call.
				lock (m_csPublishFlags) {
					PublishFlags lFlags = m_nPublishFlags;
					if (value)	 { lFlags |= PublishFlags.EnableAutoPublish; }
					else		 { lFlags &= (~PublishFlags.EnableAutoPublish); }
					m_nPublishFlags = lFlags;
				} 
			}
		}

		/// <summary>
		/// New calls start with auto-publish on but not yet published.
		/// </summary>
		PublishFlags m_nPublishFlags = PublishFlags.EnableAutoPublish;

		#endregion

		//---------------------------------------------------------------------
		#region Konstruktor, Proxymethoden

		/// <summary>
		/// Initialisiert eine Instanz der Klasse <see cref="IntCall"/>, mit deren Hilfe auf
		/// XPhone-Leitungen auf Verkehrsdatenebene ausgewertet und manipuliert werden kann.
		/// </summary>
		/// <param name="a_root">Die Verbindung zum TelephonyServer.</param>
		/// <param name="a_line">Die Leitung zu der der Anruf gehört.</param>
		/// <param name="a_activeSnapShot">Der aktuelle Snapshot der Leitung.</param>
		/// <param name="a_hCall">Der Handle des Anrufs.</param>
		/// <param name="a_guid">Der Datenbankeindeutige Key des Anrufs.</param>
		internal IntCall(IntCltConnection a_root, IntLine a_line, PhoneSnapShotClass a_activeSnapShot, int a_hCall, ATGuid a_guid)
		{
			// The log is taken before any other field, because UpdateHistory below can already
			// write trace output.
			Log = ATLogVerifier.Verify<IATLog>(a_root == null? null : a_root.Log);
			m_root = a_root;
			m_line = a_line;
			m_hCall = a_hCall;
			m_guid = a_guid;
			m_guidStr = a_guid.ToString();
			m_activeSnapShot = a_activeSnapShot;
			// History and connect time are read from the first snapshot, so the snapshot must be
			// set before these calls.
			UpdateHistory();
			UpdateTimeConnected();
		}

		/// <summary>
		/// Rebinds the object to a new handle and snapshot; history is merged from the new data and
		/// the connect time is kept once it is set.
		/// </summary>
		internal static void SetHandle(IntCall a_call, PhoneSnapShotClass a_activeSnapShot, int a_hCall)
		{
			Debug.Assert(a_call != null);
			a_call.m_hCall = a_hCall;
			a_call.m_activeSnapShot = a_activeSnapShot;
			a_call.UpdateHistory();
			a_call.UpdateTimeConnected();
		}

		/// <summary>
		/// Gibt den Handle des Anrufs zurück.
		/// </summary>
		internal int hCall { get { return m_hCall; } }
		/// <summary>
		/// Gibt den Handle des Anrufs zurück.
		/// </summary>
		internal uint hCallUInt	{ get { return (uint)m_hCall; } }
		/// <summary>
		/// Gibt den Handle des Anrufs zurück.
		/// </summary>
		internal string hCallStr { get {	return string.Format("{0}/0x{1:x}", hCall, hCallUInt); } }
		/// <summary>
		/// Gibt die textuelle Darstellung des Guids zurück, die Abfrage einer Eigenschaft des Guids erzeugt eine weniger große Last.
		/// </summary>
		internal string GuidStr { get { return m_guidStr; } }

		/// <summary>
		/// Löst eine Ausnahme aus, wenn sich der Anruf im Nullzustand befindet oder nicht mehr zur Leitung gehört.
		/// </summary>
		internal void ThrowIdle()
		{
			// A call counts as gone when it is idle or no longer listed on its line, even if it is
			// not idle yet.
			if (m_bIdle || !m_line.Contains(this))
			{
				throw new ATTCallException(ResX.Ids_Ex_call_IdleObj);
			}
		}

		/// <summary>
		/// Der Schlüssel für asynchrone Aufrufe dieses Anrufs.
		/// </summary>
		internal string AsyncCallKey
		{
			get { return ATTCltRoot.AsyncCallKey + GuidStr; }
		}

		/// <summary>
		/// Merkt sich Änderungen des Anrufs für eine spätere Veröffentlichung.
		/// </summary>
		internal void PushCallChange(enumCallChange change, enumCallNumbers changedNumbers, enumCallInfo changedInfos)
		{
			m_recChange |= change;
			m_recNumbers |= changedNumbers;
			m_recInfo |= changedInfos;
		}

		/// <summary>
		/// Übernimmt die gemerkten Änderungen des Anrufs und setzt sie zurück.
		/// </summary>
		internal void PopCallChange(ref enumCallChange change, ref enumCallNumbers changedNumbers, ref enumCallInfo changedInfos)
		{
			change |= m_recChange;
			changedNumbers |= m_recNumbers;
			changedInfos |= m_recInfo;
			m_recChange = 0;
			m_recNumbers = 0;
			m_recInfo = 0;
		}

		/// <summary>
		/// Gibt an, ob die angegebene Anrufinformation verfügbar ist.
		/// </summary>
		internal bool HasInfo(enumCallInfo a_nType)
		{
			try
			{
				// Infos the line does not offer count as unavailable without touching the
				// snapshot.
				if ((Line.CallInfos & a_nType) != 0)
				{
					PhoneSnapShotClass lSnap = ActiveSnapShot;
					object lValue = lSnap == null ? null : lSnap.GetCallInfo<object>(m_hCall, a_nType);
					return lValue != null;
				}
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Gibt an, ob für die angegebene Anrufpartei eine Nummer vorhanden ist.
		/// </summary>
		internal bool HasNumber(enumCallNumbers a_nParty)
		{
			try
			{
				PhoneSnapShotClass lSnap = ActiveSnapShot;
				return !string.IsNullOrEmpty(lSnap == null ? null : lSnap.CallNumber[m_hCall, a_nParty]);
			}
			catch
			{
			}
			return false;
		}

		public override string ToString()
		{
			// hCallStr shows the handle both signed and as unsigned hex, e.g. -1 becomes
			// "-1/0xffffffff".
			return string.Format("ATTCall({0}, UTC {1})", hCallStr, TimeStarted);
		}

		/// <summary>
		/// Gibt einen Snapshot des Anrufs zurück.
		/// </summary>
		/// <param name="a_cnoFormat">Gewünschtes Rufnummernformat</param>
		/// <returns>Ein Snapshot des Anrufs.</returns>
		public ATTCallSerial SnapShot(enumCallNumberFormat a_cnoFormat = enumCallNumberFormat.CNFMT_UNKNOWN)
		{
			// Rights check before reading; the final true presumably makes it throw when access is
			// denied, and a denied snapshot then fails as a whole.
			m_root.ACGetCallState(m_line.VirtualLine.Guid, true);

			ATTCallSerial lSnap = new ATTCallSerial(a_cnoFormat);
			lSnap.Guid = m_guid;
			lSnap.LineName = this.m_line.Name;
			lSnap.LineAddress = this.m_line.Address;
			lSnap.LineAddressNumber = this.m_line.AddressNumber;
			lSnap.State = this.State;
			lSnap.Flags = this.Flags;
			lSnap.StateHistory = this.StateHistory;
			lSnap.FlagsHistory = this.FlagsHistory;
			lSnap.TransferModes = this.TransferModes;
			lSnap.CompleteModes = this.CompleteModes;

			lSnap.Infos = this.Infos;
			lSnap.InfosReadonly = this.InfosReadonly;

			lSnap.ProviderInfo = m_line.ProviderInfo;

			if (m_line.VirtualLine.ParentUser)
			{
				lSnap.User = m_line.VirtualLine.Parent;
			}

			// Each party is read on its own, so a failure on one party does not drop the others
			// from the snapshot.
			for (int i = 0; i < m_partys.Length; ++i)
			{
				try
				{
					if (HasNumber(m_partys[i]))
					{
						ATTCallParty lParty = GetCallParty(m_partys[i], true);
						lSnap.SetCallParty(lParty);
					}
				}
				catch
				{
				}
			}

			try
			{
				if (HasInfo(enumCallInfo.CALLINFO_TRANSFERS_NUMBER))
				{
					foreach (ATTCallParty lTransferParty in CallTransfers)
					{
						lSnap.SetCallParty(lTransferParty);
					}
				}

				if (!m_line.CapsPartnerNumberHistory && HasNumber(enumCallNumbers.CN_PARTNER))
				{
					ATTCallNumber[] lPartnerHist = this.PartnerNumberHistory;
					// Extra partner relations are only added when the history holds more than one
					// number; a single number is already covered by the partner party.
					if (lPartnerHist.Length > 1)
					{
						// dynamisch aufgelöste weitere Relationen
						int tByteOffset = 100;
						foreach (ATTCallNumber lNumber in lPartnerHist)
						{
							ATTCallParty lParty = GetPartnerPartyFromHistory(lNumber);
							if (lParty != null)
							{
								lParty = new ATTCallParty(ATTCallParty.MakeTransferParty(enumCallNumbers.CN_PARTNER, tByteOffset), lNumber, lParty.Name, lParty.Reason)
								{
									ExternalName = lParty.ExternalName
								};
							}
							else
							{
								lParty = new ATTCallParty(ATTCallParty.MakeTransferParty(enumCallNumbers.CN_PARTNER, tByteOffset), lNumber, null, (GetFlags(false) & (enumCallStateFlags.ddcCallStateFlag_ExternalName | enumCallStateFlags.ddcCallStateFlag_ExternalNameNotAvailable)));
							}
							lSnap.SetCallParty(lParty);
							// Checked before the increment, so index 239 is the last one written.
							if (tByteOffset == 239)
							{
								break;
							}
							++tByteOffset;
						}
					}
				}
			}
			catch
			{
			}

			object lValue;

			try
			{
				if (HasInfo(enumCallInfo.CALLINFO_USERUSER))
				{
					GetInfo(enumCallInfo.CALLINFO_USERUSER, out lValue);
					lSnap.UserUserInfo = (string)lValue;
				}
			}
			catch
			{
			}

			try
			{
				lSnap.TimeStarted = this.TimeStarted;
				lSnap.TimeFinished = this.TimeFinished;
				lSnap.TimeConnected = this.TimeConnected;
				lSnap.TimeSpanConnected = this.TimeSpanConnected;
			}
			catch
			{
			}

			// The blocks without try can throw out of SnapShot, while the guarded ones are skipped
			// silently.
			if (HasInfo(enumCallInfo.CALLINFO_CALLDATA))
			{
				lSnap.CallData = CallData;
			}

			if (HasInfo(enumCallInfo.CALLINFO_CALLID))
			{
				lSnap.CallID = CallID;
			}

			if (HasInfo(enumCallInfo.CALLINFO_TRUNKID))
			{
				lSnap.TrunkID = TrunkID;
			}

			try
			{
				if (HasInfo(enumCallInfo.CALLINFO_CONFERENCE))
				{
					lSnap.PartnerCalls = this.PartnerCalls;
				}
			}
			catch
			{
			}

			if (HasInfo(enumCallInfo.CALLINFO_ASSISTED_NUMBER))
			{
				// The assisted number is converted to the requested number format, like the other
				// numbers in the snapshot.
				lSnap.AssistedNumber = ATTCallNumber.AutoUpdate(AssistedNumber, a_cnoFormat, true);
			}

			if (HasInfo(enumCallInfo.CALLINFO_CSA2))
			{
				lSnap.Flags2 = Flags2;
			}

			try
			{
				if (HasInfo(enumCallInfo.CALLINFO_LAST_ERROR))
				{
					GetInfo(enumCallInfo.CALLINFO_LAST_ERROR, out lValue);
					lSnap.LastError = (enumTelErrors)lValue;
				}
			}
			catch
			{
			}

			return lSnap;
		}

		/// <summary>
		/// Gibt an, ob es sich um den Fallback-Guid handelt.
		/// </summary>
		internal bool IsInternalGuid { get { return m_guid != ATGuid.Parse(m_guidStr); } }
		#endregion
		//---------------------------------------------------------------------
		#region Eigenschaften IntCall.XXX

		/// <summary>
		/// Der interne Identifier des Anrufs. Ein neuer Wert wird beim nächsten SnapShot-Aufruf
		/// übernommen.
		/// </summary>
		public ATGuid Guid
		{
			get { return m_guid; }
			// The cached m_guidStr is not updated, so GuidStr and AsyncCallKey keep the old value.
			internal set { m_guid = value; }
		}

		/// <summary>
		/// Gibt die Leitung zurück, auf der der Anruf stattfindet.
		/// </summary>
		public IATTLine Line { get { return m_line; } }

		object m_tag;

		/// <summary>
		/// Ein Wert, der dazu dient, Referenzdaten zu dem Kommunikationsobjekt zu speichern. Der Standardwert ist NULL. Diese Eigenschaft wird zum Speichern
		/// von serialisierten Werten benutzt, um diesen Datentransfer bei einem Neustart einer Anwendung automatisch wiederherstellen zu können.
		/// </summary>
		public object Tag
		{
			get { return m_tag; }
			set { m_tag = value; }
		}

		/// <summary>
		/// Gibt den Zustand des Anrufs zum Zeitpunkt des Aufrufs der Eigenschaft zurück.
		/// </summary>
		public enumCallStates State
		{
			get
			{
				m_root.ACGetCallState(m_line.VirtualLine.Guid, true);
				try
				{
					if (m_activeSnapShot == null)
						return enumCallStates.CS_UNKNOWN;
					// An idle call always reports Idle, even when the cloned snapshot says
					// otherwise.
					return IsIdle ? enumCallStates.CS_IDLE : m_activeSnapShot.CallState[m_hCall];
				}
				catch (Exception lEx)
				{
					// After the call goes idle a failed read still gives Idle instead of throwing.
					if (IsIdle)
						return enumCallStates.CS_IDLE;

					throw new ATTCallException(Services.CreateFormatString(lEx.Message), lEx);
				}
			}
		}

		/// <summary>
		/// Gibt die Merkmale des Anrufs zurück.
		/// </summary>
		public enumCallStateFlags Flags
		{
			get
			{
				m_root.ACGetCallState(m_line.VirtualLine.Guid, true);
				try
				{
					if (m_activeSnapShot == null)
						return enumCallStateFlags.CSF_EMPTY;
					// Raw flags are masked by the client's rights for the virtual line before they
					// are returned.
					return m_root.ACMaskCallFlags(m_line.VirtualLine.Guid, m_activeSnapShot.CallFlags[m_hCall]);
				}
				catch (Exception lEx)
				{
					throw new ATTCallException(Services.CreateFormatString(lEx.Message), lEx);
				}
			}
		}

		/// <summary>
		/// Gibt die erweiterten Merkmale des Anrufs zurück.
		/// </summary>
		public enumCallStateFlags2 Flags2
		{
			get
			{
				m_root.ACGetCallState(m_line.VirtualLine.Guid, true);
				enumCallStateFlags2 lFlags2 = 0;
				try
				{
					PhoneSnapShotClass lSnap = ActiveSnapShot;
					if (lSnap != null)
					{
						// Flags2 defaults to 0 when the info is missing or unreadable; the mask is
						// still applied afterwards.
						lFlags2 = lSnap.GetCallInfo<enumCallStateFlags2>(m_hCall, enumCallInfo.CALLINFO_CSA2, 0);
					}
				}
				catch
				{
				}

				try
				{
					return m_root.ACMaskCallFlags2(m_line.VirtualLine.Guid, lFlags2);
				}
				catch (Exception lEx)
				{
					throw new ATTCallException(Services.CreateFormatString(lEx.Message), lEx);
				}
			}
		}

		/// <summary>
		/// Gibt die Zustandshistorie des Anrufs zurück.
		/// </summary>
		public enumCallStates StateHistory
		{
			get
			{
				m_root.ACGetCallState(m_line.VirtualLine.Guid, true);
				try
				{
					if (m_activeSnapShot == null)
						return enumCallStates.CS_UNKNOWN;
					return m_activeSnapShot.CallStateHistory[m_hCall];
				}
				catch (Exception lEx)
				{
					throw new ATTCallException(Services.CreateFormatString(lEx.Message), lEx);
				}
			}
		}

		/// <summary>
		/// Gibt die Merkmalshistorie des Anrufs zurück.
		/// </summary>
		public enumCallStateFlags FlagsHistory
		{
			get
			{
				m_root.ACGetCallState(m_line.VirtualLine.Guid, true);
				try
				{
					if (m_activeSnapShot == null)
						return enumCallStateFlags.CSF_EMPTY;
					return m_root.ACMaskCallFlags(m_line.VirtualLine.Guid, m_activeSnapShot.CallFlagsHistory[m_hCall]);
				}
				catch (Exception lEx)
				{
					throw new ATTCallException(Services.CreateFormatString(lEx.Message), lEx);
				}
			}
		}

		/// <summary>
		/// Gibt die derzeit möglichen Vermittlungsarten des Anrufs zurück.
		/// </summary>
		public enumTransferModes TransferModes
		{
			get
			{
				try
				{
					if (m_activeSnapShot == null)
						return 0;
					return m_root.ACMaskTransferModes(m_line.VirtualLine.Guid, m_activeSnapShot.TransferModes[m_hCall]);
				}
				catch
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Gibt die derzeit möglichen Partnerübergabearten des Anrufs zurück.
		/// </summary>
		public enumCompleteModes CompleteModes
		{
			get
			{
				try
				{
					if (m_activeSnapShot == null)
						return 0;
					// Complete modes apply only while the call carries CanComplete; the modes
					// themselves are a property of the line.
					if ((m_activeSnapShot.CallFlags[m_hCall] & enumCallStateFlags.CSC_COMPLETE) == 0)
						return 0;
					return m_root.ACMaskCompleteModes(m_line.VirtualLine.Guid, m_activeSnapShot.GetLineProperty<enumCompleteModes>("CompleteModes", 0));
				}
				catch
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Gibt den Zustand des Anrufs in Bitform zurück.
		/// </summary>
		internal enumCallStates GetState(bool a_bThrow)
		{
			try
			{
				if (m_activeSnapShot == null)
					return enumCallStates.CS_UNKNOWN;
				return m_activeSnapShot.CallState[m_hCall];
			}
			catch (Exception lEx)
			{
				if (a_bThrow)
				{
					throw new ATTCallException(Services.CreateFormatString(lEx.Message), lEx);
				}
			}
			// Empty (not Unknown) means the read failed, while Unknown means there is no snapshot
			// at all.
			return enumCallStates.ddcCallState_Empty;
		}

		/// <summary>
		/// Gibt die Zustandshistorie des Anrufs in Bitform zurück.
		/// </summary>
		internal enumCallStates GetStateHistory(bool a_bThrow)
		{
			try
			{
				if (m_activeSnapShot == null)
					return enumCallStates.CS_UNKNOWN;
				return m_activeSnapShot.CallStateHistory[m_hCall];
			}
			catch (Exception lEx)
			{
				if (a_bThrow)
				{
					throw new ATTCallException(Services.CreateFormatString(lEx.Message), lEx);
				}
			}
			return enumCallStates.ddcCallState_Empty;
		}

		/// <summary>
		/// Gibt die Merkmale des Anrufs in Bitform zurück.
		/// </summary>
		internal enumCallStateFlags GetFlags(bool a_bThrow)
		{
			try
			{
				if (m_activeSnapShot == null)
					return enumCallStateFlags.CSF_EMPTY;
				return m_activeSnapShot.CallFlags[m_hCall];
			}
			catch (Exception lEx)
			{
				if (a_bThrow)
				{
					throw new ATTCallException(Services.CreateFormatString(lEx.Message), lEx);
				}
			}
			return enumCallStateFlags.CSF_EMPTY;
		}

		/// <summary>
		/// Gibt die Partnernummer des Anrufs zurück.
		/// </summary>
		internal ATTCallNumber GetCallNumberPartner(bool a_bThrow, bool a_bThrowNull)
		{
			string tCallNumber = null;
			enumCallStateFlags tFlags = enumCallStateFlags.CSF_EMPTY;

			try
			{
				if (m_activeSnapShot != null)
				{
					tFlags = m_activeSnapShot.CallFlags[m_hCall];
					tCallNumber = m_activeSnapShot.CallNumber[m_hCall, enumCallNumbers.CN_PARTNER];
				}
			}
			catch(Exception lEx)
			{
				if (a_bThrow)
				{
					throw new ATTCallException(Services.CreateFormatString(lEx.Message), lEx);
				}
				// With a_bThrowNull, a failed read returns null; without it, a failed read gives
				// an empty number.
				if (a_bThrowNull)
				{
					return null;
				}
			}

			if (string.IsNullOrEmpty(tCallNumber)) {
				return ATTCallNumber.Empty;
			}

			return new ATTCallNumber(tCallNumber, m_line.CnoService, enumCallNumbers.CN_PARTNER, (tFlags & enumCallStateFlags.ddcCallStateFlag_International) != 0);
		}

		/// <summary>
		/// Gibt die Team-Nummern des Anrufs zurück.
		/// </summary>
		internal ATTCallNumber[] GetCallNumberTeamRelations(bool a_bThrow, bool a_bThrowNull)
		{
			ArrayList lNumbers = new ArrayList();

			try
			{
				if (m_activeSnapShot != null)
				{
					enumCallStateFlags tFlags = m_activeSnapShot.CallFlags[m_hCall];
					ATTCallNumber lNumber;

					lNumber = new ATTCallNumber(m_activeSnapShot.CallNumber[m_hCall, enumCallNumbers.CN_LINE], m_line.CnoService, enumCallNumbers.CN_LINE, (tFlags & enumCallStateFlags.ddcCallStateFlag_International) != 0);
					// The opposition number is skipped when it is this line's own address.
					if (lNumber.GetCallNumber().Length > 0 && lNumber != m_line.AddressNumber)
					{
						lNumbers.Add(lNumber);
					}
					lNumber = new ATTCallNumber(m_activeSnapShot.CallNumber[m_hCall, enumCallNumbers.CN_REDIRECTING], m_line.CnoService, enumCallNumbers.CN_REDIRECTING, (tFlags & enumCallStateFlags.ddcCallStateFlag_International) != 0);
					if (lNumber.GetCallNumber().Length > 0)
					{
						lNumbers.Add(lNumber);
					}
				}
			}
			catch(Exception lEx)
			{
				if (a_bThrow)
				{
					throw new ATTCallException(Services.CreateFormatString(lEx.Message), lEx);
				}
				if (a_bThrowNull)
				{
					return null;
				}
			}

			// An empty result is null, not an empty array.
			if (lNumbers.Count == 0)
			{
				return null;
			}
			return (ATTCallNumber[]) lNumbers.ToArray(typeof(ATTCallNumber));
		}

		/// <summary>
		/// Gets the partner number history of this call.
		/// </summary>
		public ATTCallNumber[] PartnerNumberHistory
		{
			get
			{
				// The owner check comes after CallNumber, so a non-owner still gets the current
				// partner number, as a one-element read-only array.
				ATTCallNumber tNumber = this.CallNumber(enumCallNumbers.CN_PARTNER);
				if (!m_root.ACOwner(m_line.VirtualLine.Guid, false))
				{
					if (tNumber == null)
					{
						tNumber = ATTCallNumber.Empty;
					}
					return new[] { ATTCallNumber.ReadOnly(tNumber) };
				}
				// Only the numbers are returned; the cached validity flags stay inside the
				// history.
				return (from x in m_partnerNumberHistory
						select x.Item1).ToArray();
			}
		}

		/// <summary>
		/// Get a number of this call (normally partnerer) that is valid where valid is what the supplied call number filter
		/// decides. Before a new methods was created that uses this functionality, this was a simple request of the 'SEL' column 
		/// in 'CLL' sendmessages. But theres a problem now with FMC: 'SEL' is still updated, but here the partnernumber is NOT an
		/// external call anymore and since the softphone came in service, we want to show external numbers.
		/// </summary>
		/// <param name="a_filter">Call number filter or null if no filter</param>
		/// <returns>The first number of call history with filter applied or "SEL" if not </returns>
		public async Task<ATTCallNumber> GetValidPartnerNumberFromHistoryAsync(ATTCallNumberFilter a_filter = null)
		{
			try
			{
				// An empty history goes straight to the filter fallback, with an empty number as
				// the default.
				if (m_partnerNumberHistory.Count == 0)
				{
					return ATTCallNumberFilter.FallbackOrDefault(a_filter, ATTCallNumber.Empty);
				}

				// A client that does not own the line has no history of its own and only validates
				// the current partner number.
				if (!m_root.ACOwner(m_line.VirtualLine.Guid, false))
				{
					return ATTCallNumberFilter.FallbackOrDefault(
						a_filter,
						await ATTCallNumberFilter.ValidOrDefault(a_filter, CallNumber(enumCallNumbers.CN_PARTNER)).ContinueWithThreadPool(false));
				}

				// if we have a filter, we take the first or the last part of the list without any caching allowed
				if (a_filter == null)
				{
					// we have stored an extended number search filter with the call history on sendmessage 'CLL', so we take this one
					a_filter = HasExtensions ? Extensions.Find<ATTCallNumberFilter>() : null;

					// With no filter given, a filter stored as an extension with the call is used
					// instead, and results already checked in the history are reused.
					IReadOnlyList<Tuple<ATTCallNumber, bool?>> lHistory = GetHistoryForSearch(a_filter);
					// A tuple with unknown validity counts as a candidate here, so the first entry
					// that is not known to be invalid is picked.
					Tuple<ATTCallNumber, bool?> lLastSolution = lHistory.FirstOrDefault(x => x.Item2.GetValueOrDefault(true));

					// if we have the last valid result, we are done (could also return a last result, if validity is empty (means valid), we want to safe cpu cycles)
					if (lLastSolution != null && lLastSolution.Item2.HasValue)
					{
						return lLastSolution.Item1;
					}

					if (a_filter == null)
					{
						// there's only a last known valid number, we take that one.
						if (lLastSolution != null)
						{
							return lLastSolution.Item1;
						}
					}
					else
					{
						// lets find a valid one in a backward or in a forward search
						foreach (Tuple<ATTCallNumber, bool?> lTuple in lHistory)
						{
							// Validity is checked lazily, and only for entries that have not yet
							// been judged.
							if (!lTuple.Item2.HasValue)
							{
								bool lValid = await a_filter.IsValid(lTuple.Item1).ContinueWithThreadPool(false);

								// we have found a new validity info, include in internal storage, if we have more than one number here!
								// race conditions could happen, we don't care about some lost results here
								m_partnerNumberHistory.Replace(lTuple, Tuple.Create(lTuple.Item1, (bool?)lValid));

								if (!lValid)
								{
									continue;
								}
								// validity check returned true, now return the valid result and cancel validity check for other numbers
								return lTuple.Item1;
							}

							if (lTuple.Item2.Value) {
								return lTuple.Item1;
							}
						}
					}
				}
				else
				{
					// An explicit filter re-checks every entry each time and ignores the cached
					// validity.
					foreach (Tuple<ATTCallNumber, bool?> lTuple in GetHistoryForSearch(a_filter))
					{
						bool lValid = await a_filter.IsValid(lTuple.Item1).ContinueWithThreadPool(false);
						if (lValid)
						{
							return lTuple.Item1;
						}
					}
				}

				// no valid result, return a last known (valid?) number
				Tuple<ATTCallNumber, bool?> tLastResult = GetHistoryForSearch(a_filter, true).FirstOrDefault();
				if (tLastResult != null)
				{
					return tLastResult.Item1;
				}
			}
			catch
			{
			}

			// Reached on exceptions and on an empty fallback result; the filter's fallback, or
			// null, decides what is returned.
			return ATTCallNumberFilter.FallbackOrDefault(a_filter, null);
		}

		static readonly char[] m_trimChars = new char[] { ' ', '0', '#', '*' };

		private List<Tuple<ATTCallNumber, bool?>> FilterForwardSearchHistory(List<Tuple<ATTCallNumber, bool?>> a_history)
		{
			// If we wanted to have forward search we now don't take any record, the last one was always returned and we takeover this professional knowledge
			if (a_history == null || a_history.Count <= 1)
			{
				return a_history;
			}

			// this is required to make the resolve transient and working, like done with WebRTC the softphone should work as well
			// even if these transient states inside the switch are not accessable from an external TAPI software
			int filtered = 0;
			// Collapses the front of the history until two neighbours differ in a non-prefix way.
			// Example: "0", "08", "0812" ends as "0812", because after trimming ' ', '0', '#', '*'
			// each number is a prefix of the next; "0812", "4711" stays unchanged.
			while (a_history.Count > 1)
			{
				// Identical neighbours are merged by dropping the later one, so the earlier entry
				// keeps its position and its stored validity.
				if (a_history[0].Item1.Equals(a_history[1].Item1))
				{
					a_history.RemoveAt(1);
					++filtered;
					continue;
				}

				// An empty or all-trim-character head is always removed, because an empty prefix
				// says nothing about the next number.
				string lNum = a_history[0].Item1.GetCallNumber().TrimStart(m_trimChars);
				if (!string.IsNullOrWhiteSpace(lNum))
				{
					string lNext = a_history[1].Item1.GetCallNumber().TrimStart(m_trimChars);
					// The loop stops at the first neighbour that is empty or does not extend the
					// head, so at least one entry always remains.
					if (string.IsNullOrWhiteSpace(lNext) || !lNext.StartsWith(lNum))
					{
						break;
					}
				}

				a_history.RemoveAt(0);
				++filtered;
			}

			if (filtered > 0)
			{
				// a_history[0] is valid here because the loop never shrinks the list below one
				// entry.
				Log.TRACE(()=> string.Format("Filtered {0} numbers, result: {1}", filtered, a_history[0]));
			}

			return a_history;
		}

		/// <summary>
		/// Shared read-only empty result; callers must never cast it back to List and add to it.
		/// </summary>
		private static readonly IReadOnlyList<Tuple<ATTCallNumber, bool?>> m_emptyResult = new List<Tuple<ATTCallNumber, bool?>>();

		private IReadOnlyList<Tuple<ATTCallNumber, bool?>> GetHistoryForSearch(ATTCallNumberFilter a_filter, bool a_fallback = false)
		{
			if (a_filter != null)
			{
				if (a_fallback)
				{
					switch (a_filter.Fallback)
					{
						// Fallback First and Last mirror the Forward and Backward search; any
						// other fallback value yields the shared empty list.
						case ATTCallNumberFilter.FallbackNumber.First: return FilterForwardSearchHistory(m_partnerNumberHistory.ToList());
						case ATTCallNumberFilter.FallbackNumber.Last: return m_partnerNumberHistory.Reverse().ToList();
					}
					return m_emptyResult;
				}

				switch (a_filter.Search)
				{
					case ATTCallNumberFilter.SearchMode.Forward: return FilterForwardSearchHistory(m_partnerNumberHistory.ToList());
					case ATTCallNumberFilter.SearchMode.Backward: return m_partnerNumberHistory.Reverse().ToList();
				}
			}

			if (a_fallback)
			{
				return FilterForwardSearchHistory(m_partnerNumberHistory.ToList());
			}

			// An established call that has never been connected searches the oldest entries first,
			// since digits are still being dialled; every other call searches newest first.
			return ((Flags & enumCallStateFlags.ddcCallStateFlag_Established) != 0) &&
				   ((StateHistory & enumCallStates.CS_CONNECTED) == 0)
				? FilterForwardSearchHistory(m_partnerNumberHistory.ToList())
				: m_partnerNumberHistory.Reverse().ToList();
		}

		// otherwise: returns current partner as a party if exact 'a_number == this.GetCallParty(enumCallNumbers.CN_PARTNER).Number'
		public ATTCallParty GetPartnerPartyFromHistory(ATTCallNumber a_number)
		{
			// A non-owner, or an empty number, always gets the current partner party, whatever
			// number was asked for.
			if (!m_root.ACOwner(m_line.VirtualLine.Guid, false) || ATTCallNumber.IsNullOrEmpty(a_number))
			{
				return CallParty(enumCallNumbers.CN_PARTNER);
			}

			ATTCallParty lParty = null;

			if (m_line.CapsPartnerNumberHistory)
			{
				lParty = CallTransfers.FirstOrDefault(p =>
					p.PartyType == enumCallNumbers.CN_PARTNER &&
					p.Number.Equals(a_number));

				if (lParty == null)
				{
					lParty = CallParty(enumCallNumbers.CN_PARTNER);
					if (lParty != null && !a_number.Equals(lParty.Number))
					{
						lParty = null;
					}
				}

				// This assignment overwrites the results of the transfer list and current partner
				// lookups above, so only the all-parties search decides the outcome.
				lParty = GetCallPartyAll(enumCallNumbers.CN_PARTNER).FirstOrDefault(p => p.Number.Equals(a_number));
			}
			else
			{
				lParty = m_partnerPartyHistory.FirstOrDefault(p => p.Number.Equals(a_number));
			}

			if (lParty == null)
			{
				// Last resort: builds a nameless party from a history number, keeping only the
				// external-name bits of the current flags as its reason.
				Tuple<ATTCallNumber, bool?> lTuple = m_partnerNumberHistory.FirstOrDefault(n => n.Item1.Equals(a_number));
				if (lTuple != null)
				{
					lParty = new ATTCallParty(enumCallNumbers.CN_PARTNER, lTuple.Item1, null, (GetFlags(false) & (enumCallStateFlags.ddcCallStateFlag_ExternalName | enumCallStateFlags.ddcCallStateFlag_ExternalNameNotAvailable)));
				}
			}

			return lParty;
		}

		/// <summary>
		/// Gibt die gewünschte Anrufnummer des Anrufs zurück.
		/// </summary>
		/// <param name="a_nType">Die Rolle der Anrufnummer.</param>
		/// <returns>Die angeforderte Anrufnummer.</returns>
		public ATTCallNumber CallNumber(enumCallNumbers a_nType)
		{
			// The rights check needs the current state, flags and numbers, so they are read before
			// it; the two throw flags are set so the check can still run after a failed read.
			ATTCallNumber lPartnerNumber = GetCallNumberPartner(false, true);
			m_root.ACGetCallNumber(m_line.VirtualLine.Guid, a_nType, GetState(true), GetStateHistory(true), GetFlags(true), lPartnerNumber, GetCallNumberTeamRelations(false, true), true);

			// The partner number is returned here without reading it a second time; it is null
			// only when the read failed.
			if (a_nType == enumCallNumbers.CN_PARTNER && lPartnerNumber != null)
			{
				return lPartnerNumber;
			}

			// Without a snapshot the number is built from the empty string.
			String lrawCallNumber = "";
			try
			{
				if (m_activeSnapShot != null)
				{
					lrawCallNumber = m_activeSnapShot.CallNumber[m_hCall, a_nType];
				}
			}
			catch(Exception lEx)
			{
				throw new ATTCallException(Services.CreateFormatString(lEx.Message), lEx);
			}

			return new ATTCallNumber(lrawCallNumber, m_line.CnoService, a_nType, (GetFlags(true) & enumCallStateFlags.ddcCallStateFlag_International) != 0);
		}

		/// <summary>
		/// Gibt die Eigenschaft RawCallNumber des Anrufs zurück.
		/// </summary>
		/// <param name="a_nType">Die Rolle der Anrufnummer.</param>
		/// <returns>Die Eigenschaft RawCallNumber</returns>
		public String RawCallNumber(enumCallNumbers a_nType)
		{
			ATTCallNumber lPartnerNumber = GetCallNumberPartner(false, true);
			m_root.ACGetCallNumber(m_line.VirtualLine.Guid, a_nType, GetState(true), GetStateHistory(true), GetFlags(true), lPartnerNumber, GetCallNumberTeamRelations(false, true), true);

			try
			{
				if (m_activeSnapShot == null)
				{
					return "";
				}
				return m_activeSnapShot.CallNumber[m_hCall, a_nType];
			}
			catch (Exception lEx)
			{
				throw new ATTCallException(Services.CreateFormatString(lEx.Message), lEx);
			}
		}

		/// <summary>
		/// Liefert die gewünschte Anrufpartei als ATTCallParty-Objekt zurück, die enthaltenen Informationen des
		/// Anrufpartei-Objekts können mit Information der ausgewählten Leitung ergänzt werden (Land/Stadt).
		/// </summary>
		/// <param name="a_nParty">Die Anrufpartei.</param>
		/// <returns>Die Anrufparteiinformationen.</returns>
		public ATTCallParty CallParty(enumCallNumbers a_nParty)
		{
			ATTCallNumber lPartnerNumber = GetCallNumberPartner(false, true);
			enumCallStateFlags lFlags = GetFlags(true);
			m_root.ACGetCallNumber(m_line.VirtualLine.Guid, a_nParty, GetState(true), GetStateHistory(true), lFlags, lPartnerNumber, GetCallNumberTeamRelations(false, true), true);

			// The rights check has already run, so the party is read without checking rights
			// again.
			return GetCallParty(a_nParty, false);
		}

		// Returns a party on success that may be null but may also have values for party number near to original a_nParty.
		// Returned party is always 'a_nParty', which means that for transfers the lowest number party can be returned for complete transfer 'a_nParty'.
		internal ATTCallParty GetCallParty(enumCallNumbers a_nParty, bool a_bThowNull)
		{
			string lCallNumber = "";
			enumCallStateFlags tFlags;
			try
			{
				tFlags = GetFlags(true);
				if (m_activeSnapShot != null)
				{
					lCallNumber = m_activeSnapShot.CallNumber[m_hCall, a_nParty];
				}
			}
			catch(Exception lEx)
			{
				// With a_bThowNull set, a failed read gives null; otherwise it is wrapped in
				// ATTCallException.
				if (a_bThowNull)
					return null;
				throw new ATTCallException(Services.CreateFormatString(lEx.Message), lEx);
			}

			string lName = null;
			enumCallStateFlags lReason = enumCallStateFlags.CSF_EMPTY;

			// A transfer party code splits into a base party and an index; for a plain party lSet
			// is null and the base party is the party itself.
			Tuple<enumCallNumbers, int> lSet = ATTCallParty.ParseTransferParty(a_nParty);
			enumCallNumbers tBaseParty = a_nParty;
			enumCallNumbers tResultParty = a_nParty;
			if (lSet != null)
			{
				tBaseParty = lSet.Item1;
			}

			if (m_activeSnapShot != null)
			{
				try
				{
					switch (a_nParty)
					{
						case enumCallNumbers.CN_LINE:
							lName = m_activeSnapShot.GetCallInfo<string>(m_hCall, enumCallInfo.CALLINFO_LINE_NAME);
							break;
						case enumCallNumbers.CN_PARTNER:
							lName = m_activeSnapShot.GetCallInfo<string>(m_hCall, enumCallInfo.CALLINFO_PARTNER_NAME);
							break;
						case enumCallNumbers.CN_REDIRECTING:
							lName = m_activeSnapShot.GetCallInfo<string>(m_hCall, enumCallInfo.CALLINFO_REDIRECTING_NAME);
							break;
						case enumCallNumbers.CN_REDIRECTION:
							lName = m_activeSnapShot.GetCallInfo<string>(m_hCall, enumCallInfo.CALLINFO_REDIRECTION_NAME);
							break;
						default:
							if (lSet != null)
							{
								string[] names = m_activeSnapShot.GetCallInfo<string[]>(m_hCall, enumCallInfo.CALLINFO_TRANSFERS_NAME);
								if (names != null)
								{
									// The generic transfer code selects the last array element,
									// while an indexed transfer selects its offset from the
									// array's lower bound.
									if (a_nParty == enumCallNumbers.CN_TRANSFER_MASK)
									{
										lName = names[names.GetUpperBound(0)];
									}
									else
									{
										lName = names[names.GetLowerBound(0) + lSet.Item2];
									}
								}
							}
							break;
					}
				}
				catch
				{
				}

				try
				{
					switch (a_nParty)
					{
						case enumCallNumbers.CN_PARTNER:
							lReason = GetFlags(true) & (enumCallStateFlags.ddcCallStateFlag_ExternalName | enumCallStateFlags.ddcCallStateFlag_ExternalNameNotAvailable);
							break;
						case enumCallNumbers.CN_REDIRECTING:
							lReason = m_activeSnapShot.GetCallInfo<enumCallStateFlags>(m_hCall, enumCallInfo.CALLINFO_REDIRECTING_REASON);
							break;
						case enumCallNumbers.CN_REDIRECTION:
							lReason = m_activeSnapShot.GetCallInfo<enumCallStateFlags>(m_hCall, enumCallInfo.CALLINFO_REDIRECTION_REASON);
							break;
						case enumCallNumbers.CN_LINE:
							break;
						default:
							if (lSet != null)
							{
								int[] cause = m_activeSnapShot.GetCallInfo<int[]>(m_hCall, enumCallInfo.CALLINFO_TRANSFERS_REASON);
								if (cause != null)
								{
									if (a_nParty == enumCallNumbers.CN_TRANSFER_MASK)
									{
										lReason = (enumCallStateFlags)cause[cause.GetUpperBound(0)];
									}
									else
									{
										lReason = (enumCallStateFlags)cause[cause.GetLowerBound(0) + lSet.Item2];
									}
								}
							}
							break;
					}
				}
				catch
				{
				}

				try
				{
					if (lSet != null && HasInfo(enumCallInfo.CALLINFO_TRANSFERS_TYPE))
					{
						int[] parties = m_activeSnapShot.GetCallInfo<int[]>(m_hCall, enumCallInfo.CALLINFO_TRANSFERS_TYPE);
						if (parties != null)
						{
							if (a_nParty == enumCallNumbers.CN_TRANSFER_MASK)
							{
								tBaseParty = (enumCallNumbers)parties[parties.GetUpperBound(0)];
								// The resulting party code is rebuilt from the server's party
								// type, so the returned PartyType can differ from the one
								// requested.
								tResultParty = ATTCallParty.MakeTransferParty(tBaseParty, parties.GetUpperBound(0) - parties.GetLowerBound(0));
							}
							else
							{
								tBaseParty = (enumCallNumbers)parties[parties.GetLowerBound(0) + lSet.Item2];
								tResultParty = (ATTCallParty.MakeTransferParty(tBaseParty, lSet.Item2));
							}
						}
					}
				}
				catch
				{
				}
			}

			// Numbers are marked read-only so callers cannot change the party they got back.
			ATTCallNumber lNumber = ATTCallNumber.ReadOnly(new ATTCallNumber(lCallNumber, m_line.CnoService, tBaseParty, (tFlags & enumCallStateFlags.ddcCallStateFlag_International) != 0));
			return new ATTCallParty(tResultParty, lNumber, lName, lReason);
		}

		/// <summary>
		/// Gibt die Liste der verfügbaren Informationen des Anrufs - unabhängig von der Berechtigung - zurück, es handelt sich um eine Teilmenge der Leitungsinformationen.
		/// </summary>
		public enumCallInfo Infos
		{
			get
			{
				if (m_activeSnapShot == null)
				{
					return enumCallInfo.CALLINFO_UNKNOWN;
				}

				try
				{
					// Asks for all infos in a single read first; the loop below is the slower way
					// used when that fails.
					object infos = m_activeSnapShot.CallInfo[m_hCall, enumCallInfo.CALLINFO_MASK];
					if (infos != null)
					{
						return (enumCallInfo)infos;
					}
				}
				catch
				{
					/* Because of the convention to return ddcCallInfos_Empty as a silent error case, we catch the
                     * (non-existent) "all informations" fetch error silently and try it in a loop later on. */
				}

				try
				{
					int tInfosLine = (int)m_line.CallInfos, tInfos = 0;
					// Only bits 0 to 30 are probed, so the int never reaches the sign bit.
					for (int i = 0; i < 31; ++i)
					{
						try
						{
							int tInfoValue = (1 << i);
							// Skips infos that the line does not offer.
							if ((tInfosLine & tInfoValue) == 0)
							{
								continue;
							}
							if (m_activeSnapShot.CallInfo[m_hCall, (enumCallInfo)tInfoValue] != null)
							{
								tInfos |= tInfoValue;
							}
						}
						catch
						{
							continue;
						}
					}
					return (enumCallInfo)tInfos;
				}
				catch
				{
				}

				return enumCallInfo.CALLINFO_UNKNOWN;
			}
		}

		/// <summary>
		/// Gibt die Liste der nur lesbaren Informationen des Anrufs zurück - unabhängig von der Berechtigung - , die Nummer muss als Teilmenge von <see cref="Infos"/> enthalten sein.
		/// </summary>
		public enumCallInfo InfosReadonly
		{
			get
			{
				try
				{
					return m_line.CallInfosReadonly & Infos;
				}
				catch
				{
				}
				return enumCallInfo.CALLINFO_UNKNOWN;
			}
		}

		/// <summary>
		/// Liest eine Anrufinformation mittels Anrufinformationsschlüsselwert (<see
		/// cref="CALBEREL.Atlas.Telephony.enumCallInfo"/>) aus der angegebenen Anrufinformationsquelle aus.
		/// </summary>
		/// <param name="a_nType">Die Art der gewünschten Anrufinformation.</param>
		/// <param name="a_value">
		/// Die ausgelesene Anrufinformation oder <b>null</b>, falls die angeforderte
		/// Anrufinformation nicht verfügbar sein sollte.
		///</param>
		/// <exception cref="CALBEREL.Atlas.Telephony.ATTCallException">
		/// Ist keine Anrufinformation von der angeforderten Quelle verfügbar
		/// oder ist die Anrufinformationsquelle nicht vorhanden, so wird eine Ausnahme ausgelöst.
		/// </exception>
		public void GetInfo(enumCallInfo a_nType, out object a_value)
		{
			try
			{
				a_value = null;
				m_root.ACGetCallInfo(m_line.VirtualLine.Guid, a_nType, GetState(false), GetStateHistory(false), GetFlags(false), GetCallNumberPartner(false, true), GetCallNumberTeamRelations(false, true), true);
				if (m_activeSnapShot != null)
				{
					a_value = m_activeSnapShot.CallInfo[m_hCall, a_nType];
					// Type.Missing is the snapshot's marker for an absent value and is passed on
					// to callers as null.
					if (a_value == System.Type.Missing)
					{
						a_value = null;
					}
				}
			}
			catch (Exception lEx)
			{
				throw new ATTCallException(Services.CreateFormatString(lEx.Message), lEx);
			}
		}

		/// <summary>
		/// Liest eine Anrufinformation mittels Anrufinformationsschlüsselwert (<see
		/// cref="CALBEREL.Atlas.Telephony.enumCallInfo"/>) aus der angegebenen Anrufinformationsquelle aus.
		/// </summary>
		/// <param name="a_nType">Die Art der gewünschten Anrufinformation.</param>
		/// <param name="a_value">
		/// Die ausgelesene Anrufinformation oder <b>null</b>, falls die angeforderte
		/// Anrufinformation nicht verfügbar sein sollte.
		///</param>
		/// <returns>
		/// Gibt true zurück, wenn der Wert abgerufen werden konnte, andernfalls wird false zurückgegeben.
		/// </returns>
		public bool GetInfoT<T>(enumCallInfo a_nType, out T a_value)
		{
			a_value = default(T);
			try
			{
				m_root.ACGetCallInfo(m_line.VirtualLine.Guid, a_nType, GetState(false), GetStateHistory(false), GetFlags(false), GetCallNumberPartner(false, true), GetCallNumberTeamRelations(false, true), true);
				if (m_activeSnapShot != null)
				{
					object lValue = m_activeSnapShot.CallInfo[m_hCall, a_nType];
					// Returns false for both a missing and a null value, so callers cannot tell
					// them apart.
					if (lValue == null || lValue == System.Type.Missing)
					{
						return false;
					}
					// A value of another type makes this cast throw, and the catch turns that into
					// false.
					a_value = (T)lValue;
					return true;
				}
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Ändert den Wert einer Anrufinformation ab.
		/// </summary>
		/// <param name="a_nType">
		/// Die Art der Anrufinformation die geändert werden soll.
		/// </param>
		/// <param name="a_newValue">Der neue Wert.</param>
		public void SetInfo(enumCallInfo a_nType, object a_newValue)
		{
			ThrowIdle();
			m_root.ACOwner(m_line.VirtualLine.Guid, true);
			// Values are sent as ToString(); a null a_newValue throws NullReferenceException here,
			// after the idle and owner checks.
			m_root.TelephonyClient.SetCallInfo(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, (int)a_nType, a_newValue.ToString(), AsyncCallKey);
		}

		/// <summary>
		/// Die anwenderdefinierten Anrufinformationen sind notwendig, um von außerhalb Daten übergeben zu können.
		/// </summary>
		public ATTCallData CallData
		{
			get
			{
				try
				{
					string tDeserializeHelp;

					if (!GetInfoT<string>(enumCallInfo.CALLINFO_CALLDATA, out tDeserializeHelp))
					{
						return null;
					}

					return new ATTCallData(tDeserializeHelp, m_line.CnoService);
				}
				catch
				{
					return null;
				}
			}
			set
			{
				// A null value is written as an empty string, which clears the stored data.
				string tSerializeHelp = "";
				if (value != null)
				{
					value.SerializeData(ref tSerializeHelp, m_line.CnoService);
				}

				SetInfo(enumCallInfo.CALLINFO_CALLDATA, tSerializeHelp);
			}
		}

		/// <summary>
		/// Die Informationen von einem Anruf zu einem anderen, zusätzlich besteht die Möglichkeit den anderen Anruf mit Informationen zu beschreiben.
		/// </summary>
		public ATTCallTracking CallTracking
		{
			get
			{
				try
				{
					string tDeserializeHelp;

					if (!GetInfoT<string>(enumCallInfo.CALLINFO_CALLTRACKING, out tDeserializeHelp))
					{
						return null;
					}

					return new ATTCallTracking(tDeserializeHelp);
				}
				catch
				{
					return null;
				}
			}
			set
			{
				string tSerializeHelp = "";
				if (value != null)
				{
					value.SerializeData(ref tSerializeHelp);
				}

				SetInfo(enumCallInfo.CALLINFO_CALLTRACKING, tSerializeHelp);
			}
		}

		/// <summary>
		/// Die technische ID des Anrufs als String bzw. null, wenn die ID nicht verfügbar ist.
		/// </summary>
		public string CallID
		{
			get
			{
				if (m_activeSnapShot != null)
				{
					try
					{
						object lDdcId = m_activeSnapShot.GetCallInfo<object>(m_hCall, enumCallInfo.CALLINFO_CALLID);

						// The ID can arrive as int or string; 0 and the empty string both mean no
						// ID.
						if (lDdcId is int)
						{
							if ((int)lDdcId != 0)
							{
								return ((int)lDdcId).ToString();
							}
						}
						else if (lDdcId is string)
						{
							if (!String.IsNullOrEmpty((string)lDdcId))
							{
								return (string)lDdcId;
							}
						}
					}
					catch
					{
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Die technische ID des von diesem Anruf abgeleiteten Anrufs als String bzw. null, wenn die ID nicht verfügbar ist.
		/// </summary>
		public string RelatedCallID
		{
			get
			{
				if (m_activeSnapShot != null)
				{
					try
					{
						object lDdcId = m_activeSnapShot.GetCallInfo<object>(m_hCall, enumCallInfo.CALLINFO_RELATEDCALLID);

						if (lDdcId is int)
						{
							if ((int)lDdcId != 0)
							{
								return ((int)lDdcId).ToString();
							}
						}
						else if (lDdcId is string)
						{
							if (!String.IsNullOrEmpty((string)lDdcId))
							{
								return (string)lDdcId;
							}
						}
					}
					catch
					{
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Die Nummer des Leitungsendpunkts (z.B. Amtsnummer) als String bzw. null, wenn keine bekannt ist
		/// </summary>
		public string TrunkID
		{
			get
			{
				if (m_activeSnapShot != null)
				{
					try
					{
						return m_activeSnapShot.GetCallInfo<string>(m_hCall, enumCallInfo.CALLINFO_TRUNKID);
					}
					catch
					{
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Das Leitungssystemziel, an dem das Objekt geparkt wurde, oder null, wenn das Objekt nicht geparkt ist.
		/// </summary>
		public string ParkAddress { get { return ""; } }

		/// <summary>
		/// Liefert die von diesem Anruf abgeleiteten Anrufe bzw. null, wenn keine Anrufe abgeleitet wurden.
		/// </summary>
		public ATTPartnerCallList PartnerCalls
		{
			get
			{
				object lCallsArray;
				GetInfo(enumCallInfo.CALLINFO_CONFERENCE, out lCallsArray);

				ATTPartnerCallList lPartnerCalls = null;

				try
				{
					if (lCallsArray != null && lCallsArray.GetType().IsArray)
					{
						System.Array lCallList = (System.Array)lCallsArray;
						// Only a two-dimensional array is read: column one holds the state and
						// column two the partner number.
						if (lCallList.Rank == 2)
						{
							for (int i = lCallList.GetLowerBound(0); i <= lCallList.GetUpperBound(0); ++i)
							{
								int lCdx = lCallList.GetLowerBound(1);

								enumCallStates lState = (enumCallStates)lCallList.GetValue(i, lCdx);
								ATTCallNumber lParty = new ATTCallNumber((string)lCallList.GetValue(i, lCdx + 1),
																	m_line.CnoService,
																	enumCallNumbers.CN_PARTNER,
																	true);

								if (lPartnerCalls == null)
								{
									lPartnerCalls = new ATTPartnerCallList();
								}

								lPartnerCalls.Add(new ATTPartnerCall(lState, lParty));
							}
						}
					}
				}
				catch
				{
				}

				// Stays null, not empty, when no partner call can be read.
				return lPartnerCalls;
			}
		}

		/// <summary>
		/// Der Anrufbeginn des Anrufs in UTC.
		/// </summary>
		public DateTime TimeStarted
		{
			get
			{
				if (m_hCall == 0 || !HasInfo(enumCallInfo.CALLINFO_TIME_STARTED))
				{
					// A missing start time falls back to today's local midnight converted to UTC,
					// not to DateTime.MinValue.
					return DateTime.Today.ToUniversalTime();
				}

				DateTime tReady;

				if (!GetInfoT<DateTime>(enumCallInfo.CALLINFO_TIME_STARTED, out tReady))
				{
					return DateTime.Today.ToUniversalTime();
				}

				// The stored value is taken to be UTC already; SpecifyKind only relabels it and
				// does not convert it.
				return DateTime.SpecifyKind(tReady, DateTimeKind.Utc);
			}
		}

		/// <summary>
		/// Das Anrufende des Anrufs in UTC.
		/// </summary>
		public DateTime TimeFinished
		{
			get
			{
				if (m_hCall == 0 || !HasInfo(enumCallInfo.CALLINFO_TIME_FINISHED))
				{
					return DateTime.MinValue;
				}

				DateTime tReady;

				if (!GetInfoT<DateTime>(enumCallInfo.CALLINFO_TIME_FINISHED, out tReady))
				{
					return DateTime.MinValue;
				}

				return DateTime.SpecifyKind(tReady, DateTimeKind.Utc);
			}
		}

		/// <summary>
		/// MinValue means the connect time is not known yet; UpdateTimeConnected sets it once and
		/// never again.
		/// </summary>
		DateTime m_dtConnected = DateTime.MinValue;

		/// <summary>
		/// Approximated answer time on this line instance for this call in UTC.<para>This is used for performance reasons,
		/// we don't like to write into fileserver databases every second to give the 'Connected' info. The 'Connected'
		/// info is now calculated on client side or is supported by SMS CLL connected records.</para>
		/// </summary>
		public DateTime TimeConnected
		{
			get
			{
				if (m_hCall == 0)
				{
					return DateTime.MinValue;
				}

				DateTime lResult;
				// A connect time supplied by the server takes precedence over the time recorded
				// locally.
				if (HasInfo(enumCallInfo.CALLINFO_DATETIME_CONNECTED) && GetInfoT<DateTime>(enumCallInfo.CALLINFO_DATETIME_CONNECTED, out lResult))
				{
					return DateTime.SpecifyKind(lResult, DateTimeKind.Utc);
				}

				// when the call changes to connected the first time from another client, a reconnect happens
				// here we take the SMS information, connect and establish always appear together so this value is
				// the same as if the switch would have sent us both messages, too
				return m_dtConnected;
			}
		}

		/// <summary>
		/// Die derzeit verstrichene Dauer des Anrufs.
		/// </summary>
		public TimeSpan TimeSpanConnected
		{
			get
			{
				if (m_hCall == 0 || !HasInfo(enumCallInfo.CALLINFO_TIME_CONNECTED))
				{
					return TimeSpan.Zero;
				}

				int tSeconds;
				if (!GetInfoT<int>(enumCallInfo.CALLINFO_TIME_CONNECTED, out tSeconds))
				{
					return TimeSpan.Zero;
				}

				// Duration is given in whole seconds.
				return new TimeSpan(0, 0, tSeconds);
			}
		}

		/// <summary>
		/// Liefert die von diesem Anruf abgeleiteten Anruftransfers bzw. eine leere Liste, wenn keine abgeleitet wurden.
		/// </summary>
		public ATTCallPartyList CallTransfers
		{
			get
			{
				ATTCallNumber lPartnerNumber = GetCallNumberPartner(false, true);
				enumCallStateFlags lFlags = GetFlags(true);
				m_root.ACGetCallNumber(m_line.VirtualLine.Guid, enumCallNumbers.CN_PARTNER, GetState(true), GetStateHistory(true), lFlags, lPartnerNumber, GetCallNumberTeamRelations(false, true), true);

				ATTCallPartyList lTransferParties = new ATTCallPartyList();
				if (m_activeSnapShot != null)
				{
					try
					{
						string[] lCallNumberArray = m_activeSnapShot.GetCallInfo<string[]>(m_hCall, enumCallInfo.CALLINFO_TRANSFERS_NUMBER);
						if (lCallNumberArray == null)
						{
							return lTransferParties;
						}

						string[] lCallNameArray = null;
						int[] lCallReasonArray = null;
						int[] lCallPartyConstArray = null;
						try
						{
							lCallNameArray = m_activeSnapShot.GetCallInfo<string[]>(m_hCall, enumCallInfo.CALLINFO_TRANSFERS_NAME);
						}
						catch
						{
						}
						try
						{
							lCallReasonArray = m_activeSnapShot.GetCallInfo<int[]>(m_hCall, enumCallInfo.CALLINFO_TRANSFERS_REASON);
						}
						catch
						{
						}
						try
						{
							lCallPartyConstArray = m_activeSnapShot.GetCallInfo<int[]>(m_hCall, enumCallInfo.CALLINFO_TRANSFERS_TYPE);
						}
						catch
						{
						}

						// The name, reason and party arrays are indexed with the bounds of the
						// number array, so they must have the same bounds; a mismatch clears the
						// whole list in the catch.
						for (int i = lCallNumberArray.GetLowerBound(0); i <= lCallNumberArray.GetUpperBound(0); ++i)
						{
							string lTransferName = null;
							if (lCallNameArray != null)
							{
								lTransferName = lCallNameArray[i];
							}
							enumCallStateFlags lTransferReason = enumCallStateFlags.CSF_EMPTY;
							if (lCallReasonArray != null)
							{
								lTransferReason = (enumCallStateFlags)lCallReasonArray[i];
							}
							enumCallNumbers lPartyType = 0;
							if (lCallPartyConstArray != null)
							{
								lPartyType = (enumCallNumbers)lCallPartyConstArray[i];
							}

							// The transfer index is zero based, measured from the lower bound of
							// the number array.
							enumCallNumbers lTransferParty = ATTCallParty.MakeTransferParty(lPartyType, (i - lCallNumberArray.GetLowerBound(0)));
							ATTCallNumber lTransferNumber = ATTCallNumber.ReadOnly(new ATTCallNumber(lCallNumberArray[i], m_line.CnoService, lPartyType, (lFlags & enumCallStateFlags.ddcCallStateFlag_International) != 0));

							lTransferParties.AddSorted(new ATTCallParty(lTransferParty, lTransferNumber, lTransferName, lTransferReason));
						}
					}
					catch
					{
						// Any failure gives an empty list rather than a partial one.
						lTransferParties.Clear();
					}
				}

				return lTransferParties;
			}
		}

		/// <summary>
		/// Die Liste der bekannten Partner dieses Anrufs inklusive aller Weiterleitungen.
		/// </summary>
		public ATTCallPartyList CallPartyList
		{
			get
			{
				ATTCallPartyList lParties = new ATTCallPartyList();
				foreach (enumCallNumbers tPartner in m_partys)
				{
					ATTCallParty lParty = GetCallParty(tPartner, true);
					if (lParty != null)
					{
						lParties.AddSorted(lParty);
					}
				}
				// Transfers are appended without sorting, after the sorted base parties.
				lParties.AddRange(CallTransfers);
				return lParties;
			}
		}

		/// <summary>
		/// Liefert die aufgelöste Liste aller Anrufparteien (Zeichenfolgen).
		/// </summary>
		/// <param name="a_nParty">Kombination von Parteiflags.</param>
		/// <returns>Eine Liste aller Partner.</returns>
		public ATTCallPartyList GetCallPartyAll(enumCallNumbers a_nParty = enumCallNumbers.CN_ALL_MASK)
		{
			var lAllParties = new ATTCallPartyList();
			lAllParties.AddRange(this.CallPartyList.Where(x => x != null && (a_nParty & x.PartyType) != 0 && !ATTCallNumber.IsNullOrEmpty(x.Number)));
			return lAllParties;
		}

		/// <summary>
		/// Liefert alle Teilnehmer dieses Telefonanlagenanrufs die sich in einer internen Konferenz befinden.
		/// </summary>
		///
		/// <returns>
		/// Die Liste der anderen Partner bzw. eine leere Liste, wenn der Partner nicht an einer internen Konferenz teilnimmt.
		/// </returns>
		public ATTCallList ConferenceCalls()
		{
			ThrowIdle();

			m_root.ACGetCallState(m_line.VirtualLine.Guid, true);
			if ((GetFlags(false) & (enumCallStateFlags.CSA_CONF_MASTER | enumCallStateFlags.CSA_CONF_CHILD)) != 0)
			{
				return m_line.Calls(enumSortMode.SORTEMODE_CONFERENCE, true);
			}

			return new ATTCallList(enumSortMode.SORTEMODE_CONFERENCE);
		}

		#endregion
		//---------------------------------------------------------------------
		/// <summary>
		/// Checks whether we have attached extended information to the call.
		/// </summary>
		public bool HasExtensions
		{
			// Reads the field directly, so checking does not create an empty collection.
			get { return m_extensions != null && m_extensions.Count > 0; }
		}

		private IExtensionCollection<IATTCall> m_extensions = null;

		/// <summary>
		/// Returns the object's extension collection.
		/// </summary>
		public IExtensionCollection<IATTCall> Extensions
		{
			get
			{
				if (m_extensions == null)
				{
					// Lazy creation without a lock: if two threads race, only the first instance
					// is stored and the other is dropped.
					Interlocked.CompareExchange(ref m_extensions, new ExtensionCollection<IATTCall>(this), null);
				}

				return m_extensions;
			}
		}

		/// <summary>
		/// Clears all extensions for this call, if there are any.
		/// </summary>
		public void ClearExtensions()
		{
			if (m_extensions != null)
			{
				m_extensions.Clear();
			}
		}

		#region IntCallEvent-KompatibilitätsABI
		/// <summary>
		/// Gibt an, das sich der Anruf im Nullzustand befindet.
		/// </summary>
		public bool IsIdle { get { return m_bIdle; } }

		/// <summary>
		/// Gibt an, das die Änderungen im Anruf direkt an die Clients propagiert werden.
		/// </summary>
		public bool IsPublished { get { lock (m_csPublishFlags) { return (m_nPublishFlags & PublishFlags.Published) != 0; } } }
		#endregion
		//---------------------------------------------------------------------
		#region Komplexere Eigenschaften

		/// <summary>
		/// Gibt an, dass ein neuer Rufaufbau auf dem Anruf derzeit möglich ist.
		/// </summary>
		public bool CanDial { get { return (Flags & enumCallStateFlags.CSC_DIAL) != 0; } }
		/// <summary>
		/// Gibt an, dass ein Anruf abgeworfen werden kann.
		/// </summary>
		public bool CanDrop { get { return (Flags & enumCallStateFlags.CSC_DROP) != 0; } }
		/// <summary>
		/// Gibt an, dass ein Anruf abgehoben werden kann.
		/// </summary>
		public bool CanPickup { get { return (Flags & enumCallStateFlags.CSC_PICKUP) != 0; } }
		/// <summary>
		/// Gibt an, dass ein verbundener Anruf in seinem derzeitigen Zustand gehalten werden kann.
		/// </summary>
		public bool CanHold { get { return (TransferModes & enumTransferModes.TRANSFER_HOLD) != 0; } }
		/// <summary>
		/// Gibt an, dass ein verbundener Ruf in seinem derzeitigen Zustand vertauscht werden kann.
		/// </summary>
		public bool CanSwapHold { get { return (TransferModes & enumTransferModes.TRANSFER_SWAPHOLD) != 0; } }
		/// <summary>
		/// Gibt an, dass ein verbundener Anruf in seinem derzeitigen Zustand direkt weitergeleitet werden kann.
		/// </summary>
		public bool CanTransferBlind { get { return (TransferModes & enumTransferModes.TRANSFER_BLIND) != 0; } }
		/// <summary>
		/// Gibt an, dass ein verbundener Anruf in seinem derzeitigen Zustand auf einem externen Ziel geparkt werden kann.
		/// </summary>
		public bool CanRedirect { get { return (TransferModes & enumTransferModes.TRANSFER_REDIRECT) != 0; } }
		/// <summary>
		/// Gibt an, dass ein verbundener Anruf in seinem derzeitigen Zustand für einen zweiten Anruf gehalten werden kann.
		/// </summary>
		public bool CanConsultationSetup
		{
			get
			{
				// Lazy reads make sure each branch fetches only the values it actually uses.
				Lazy<enumTransferModes> lTransferModes = new Lazy<enumTransferModes>(() => TransferModes);
				Lazy<enumCallStateFlags> lFlags = new Lazy<enumCallStateFlags>(() => Flags);

				switch (State)
				{
					case enumCallStates.CS_CONNECTED:
						return (lTransferModes.Value & enumTransferModes.TRANSFER_CONSULTATION) != 0;
					case enumCallStates.CS_ONHOLD:
						// With a hidden dialtone call present, a held call may start a
						// consultation unless it is in a conference, whatever the transfer modes
						// say.
						if (m_line.HideDialtoneCalls && m_line.FindHiddenDialtoneCall() != null)
						{
							return (lFlags.Value & (enumCallStateFlags.CSA_CONF_MASTER | enumCallStateFlags.CSA_CONF_CHILD)) == 0;
						}
						return ((lTransferModes.Value & enumTransferModes.TRANSFER_CONSULTATION) != 0) && (lFlags.Value & (enumCallStateFlags.CSA_CONSULTATION | enumCallStateFlags.CSA_CONF_MASTER | enumCallStateFlags.CSA_CONF_CHILD)) == 0;
				}

				return false;
			}
		}
		/// <summary>
		/// Gibt an, das zwei verbundene Anrufe verbunden werden können.
		/// </summary>
		public bool CanConsultationTransfer { get { return (TransferModes & enumTransferModes.TRANSFER_CONSULTATION) != 0 && (Flags & (enumCallStateFlags.CSA_CONSULTATION | enumCallStateFlags.CSA_CONSULTED)) != 0; } }
		/// <summary>
		/// Gibt an, dass ein neuer Anruf zu diesem Anruf aufgebaut werden kann.
		/// </summary>
		public bool CanConferenceSetup { get { return (TransferModes & enumTransferModes.TRANSFER_CONFERENCE) != 0; } }
		/// <summary>
		/// Gibt an, dass zwei verbundene Anrufe verbunden werden können.
		/// </summary>
		public bool CanConferenceConnect { get { return (TransferModes & enumTransferModes.TRANSFER_CONFERENCE) != 0 && (((IATTLineBase)Line).State & enumLineStates.LS_OFFHOOK) != 0 && ((Flags & (enumCallStateFlags.CSA_CONF_MASTER | enumCallStateFlags.CSA_CONF_CHILD)) == 0 || ((Flags & enumCallStateFlags.CSA_CONF_MASTER) != 0)); } }
		/// <summary>
		/// Gibt an, das der Anruf an das Leitungssystem übergeben werden kann.
		/// </summary>
		public bool CanPhoneHandover { get { return (TransferModes & enumTransferModes.TRANSFER_HANDOVER) != 0; } }
		#endregion
		//---------------------------------------------------------------------
		#region Methoden zur Steuerung des Anrufs - synchron/asynchron/async+await

		/// <summary>
		/// Startet einen Rufaufbau zu der angegebenen Zielrufnummer.
		/// </summary>
		/// <param name="a_number">Die Zielrufnummer des zu startenden Anrufs.</param>
		public void Dial(ATTCallNumber a_number)
		{
			ThrowIdle();
			// The number is normalised for the line before the rights check, so the check sees the
			// same number that is dialled.
			a_number = ATTCallNumber.AutoUpdate(a_number, m_line.CnoService);
			m_root.ACDial(m_line.VirtualLine.Guid, a_number, true);
			m_root.TelephonyClient.Dial(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, a_number.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE), AsyncCallKey);
		}

		/// <summary>
		/// Paired with <see cref="EndDial"/> implements the Task-based Asynchronous Pattern.
		/// </summary>
		/// <param name="a_number">The number to dial.</param>
		/// <param name="a_callback">The async callback.</param>
		/// <param name="a_state">The code defined object given to the callback.</param>
		/// <returns>An instance of <see cref="CALBEREL.Atlas.Telephony.AsyncOperation.AsyncOperation"/>.</returns>
		internal IAsyncResult BeginDial(ATTCallNumber a_number, AsyncCallback a_callback, object a_state)
		{
			ThrowIdle();
			a_number = ATTCallNumber.AutoUpdate(a_number, m_line.CnoService);
			m_root.ACDial(m_line.VirtualLine.Guid, a_number, true);

			AsyncOperation lOp = new AsyncOperation("Dial", a_callback, a_state);
			try
			{
				// lOp.AsyncKey replaces AsyncCallKey so the server's result can be matched to this
				// operation.
				lOp.StartAsync(() => m_root.TelephonyClient.Dial(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, a_number.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE), lOp.AsyncKey));
			}
			catch
			{
				// Reset undoes the operation's registration when the start throws, and the
				// exception is then rethrown.
				lOp.Reset();
				throw;
			}
			return lOp;
		}

		internal void EndDial(IAsyncResult a_result)
		{
			AsyncOperation lOp = AsyncOperation.ValidateEndFunction("Dial", a_result);
			lOp.EndInvoke();
		}

		/// <summary>
		/// Implements Task-based Asynchronous Pattern. Like <see cref="Dial"/>, but can be awaited.
		/// </summary>
		/// <param name="a_number">The number to dial.</param>
		/// <returns>The awaitable task with Done() result parameter if the operation completes successfully,
		/// or with Aborted(exception) result parameter if the operation fails.</returns>
		public Task DialAsync(ATTCallNumber a_number)
		{
			return Task.Factory.FromAsync<ATTCallNumber>(BeginDial, EndDial, a_number, null);
		}

		/// <summary>
		/// Erzeugt für den DTMF-Dialog DTMF-Signale
		/// </summary>
		/// <param name="a_sDigits">Die Ziffernfolge, zu der der DTMF-Folge erzeugt werden soll.</param>
		public void DialDigits(string a_sDigits)
		{
			ThrowIdle();
			// Digits count as a dial for the rights check, using an empty number.
			m_root.ACDial(m_line.VirtualLine.Guid, ATTCallNumber.Empty, true);
			m_root.TelephonyClient.GenerateDigits(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, a_sDigits, null, AsyncCallKey);
		}

		/// <summary>
		/// DTMF string dial implementing the Task-based Asynchronous Pattern.
		/// </summary>
		/// <param name="a_sDigits">Die Ziffernfolge, zu der der DTMF-Folge erzeugt werden soll.</param>
		/// <param name="a_callback">The async callback.</param>
		/// <param name="a_state">The code defined object given to the callback.</param>
		/// <returns>An instance of <see cref="CALBEREL.Atlas.Telephony.AsyncOperation.AsyncOperation"/>.</returns>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		internal IAsyncResult BeginDialDigits(string a_sDigits, AsyncCallback a_callback, object a_state)
		{
			ThrowIdle();
			m_root.ACDial(m_line.VirtualLine.Guid, ATTCallNumber.Empty, true);

			AsyncOperation lOp = new AsyncOperation("GenerateDigits", a_callback, a_state);
			try
			{
				lOp.StartAsync(() => m_root.TelephonyClient.GenerateDigits(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, a_sDigits, null, lOp.AsyncKey));
			}
			catch
			{
				lOp.Reset();
				throw;
			}
			return lOp;
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors"),
		 SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
			 MessageId = "0", Justification = "Argument is not used")]
		internal void EndDialDigits(IAsyncResult a_result)
		{
			AsyncOperation lOp = AsyncOperation.ValidateEndFunction("GenerateDigits", a_result);
			lOp.EndInvoke();
		}

		/// <summary>
		/// DTMF string dial implementing the Task-based Asynchronous Pattern. Like <see cref="DialDigits"/>, but can be awaited.
		/// </summary>
		/// <param name="a_sDigits">The DTMF string to dial.</param>
		/// <returns>The awaitable task with Done() result parameter if the operation completes successfully,
		/// or with Aborted(exception) result parameter if the operation fails.</returns>
		public Task DialDigitsAsync(string a_sDigits)
		{
			return Task.Factory.FromAsync<string>(BeginDialDigits, EndDialDigits, a_sDigits, null);
		}
		/// <summary>
		/// Wirft den Anruf ab.
		/// </summary>
		/// <param name="a_sUserUserInfo">Die Information, die dem Drop-Request hinzugefügt werden soll.</param>
		public void Drop(string a_sUserUserInfo = null)
		{
			ThrowIdle();
			m_root.ACDrop(m_line.VirtualLine.Guid, true);
			m_root.TelephonyClient.Drop(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, a_sUserUserInfo, AsyncCallKey);
		}

		/// <summary>
		/// Drops the call awaiting, so the call / all parties and their procedures may finish. After that timeout the local call object is destroyed, so don't rely on uninitialized
		/// events after the call: no call invariants are ensured then (eg. no more events and incomplete destructing). Sadly there was some strange issues in the past, where the event
		/// was never fired at all and this function hung and waited infinitely for disconnection, that's why we introduce this timeout.
		/// </summary>
		/// <param name="a_sUserUserInfo">A string to give the caller the chance to react to hangup softkeysignals.</param>
		public void ClearCall(string a_sUserUserInfo = null)
		{
			// An idle call, or one the client may not drop, is left alone; this method never
			// throws for either case.
			if (m_bIdle)
				return;

			if (!m_root.ACDrop(m_line.VirtualLine.Guid, false))
				return;

			// A failed server request is ignored; the local fallback below cleans up anyway.
			try
			{
				m_root.TelephonyClient.ClearCall(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, a_sUserUserInfo, null, AsyncCallKey);
			}
			catch
			{
			}

			// we give some time to the server to finish, but if it not happens locally we finish the call awaiting
			Task.Delay(200).ContinueWith(t =>
				{
					try
					{
						if (IsIdle) // when we are idle the call is completed on server side
							return;

						// Fires Idle with the current state as old state and the same flags on
						// both sides; after this m_bIdle is set and further events are muted.
						FireOnCallChange(enumCallStates.CS_IDLE, this.State, this.Flags, this.Flags, enumCallChange.CC_STATE, 0, 0);

						m_line.RemoveCall(this, false);
					}
					catch
					{
					}
				});
		}

		/// <summary>
		/// Paired with <see cref="EndDrop"/> implements the Task-based Asynchronous Pattern.
		/// </summary>
		/// <param name="a_sUserUserInfo">The string to drop with.</param>
		/// <param name="a_callback">The async callback.</param>
		/// <param name="a_state">The code defined object given to the callback.</param>
		/// <returns>An instance of <see cref="CALBEREL.Atlas.Telephony.AsyncOperation.AsyncOperation"/>.</returns>
		internal IAsyncResult BeginDrop(string a_sUserUserInfo, AsyncCallback a_callback, object a_state)
		{
			ThrowIdle();
			m_root.ACDrop(m_line.VirtualLine.Guid, true);

			AsyncOperation lOp = new AsyncOperation("Drop", a_callback, a_state);
			try
			{
				lOp.StartAsync(() => m_root.TelephonyClient.Drop(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, a_sUserUserInfo, lOp.AsyncKey));
			}
			catch
			{
				lOp.Reset();
				throw;
			}
			return lOp;
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors"),
		 SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
			 MessageId = "0", Justification = "Argument is not used")]
		internal void EndDrop(IAsyncResult a_result)
		{
			AsyncOperation lOp = AsyncOperation.ValidateEndFunction("Drop", a_result);
			lOp.EndInvoke();
		}

		/// <summary>
		/// Implements Task-based Asynchronous Pattern. Like <see cref="Drop" />, but can be awaited.
		/// </summary>
		/// <param name="a_sUserUserInfo">The string to drop with.</param>
		/// <returns>The awaitable task with Done() result parameter if the operation completes successfully,
		/// or with Aborted(exception) result parameter if the operation fails.</returns>
		public Task DropAsync(string a_sUserUserInfo)
		{
			return Task.Factory.FromAsync<string>(BeginDrop, EndDrop, a_sUserUserInfo, null);
		}

		/// <summary>
		/// Führt eine Partnerübergabe auf dem abgeworfenen Anruf aus.
		/// </summary>
		/// <param name="a_nMode">Gibt die Art der Partnerübergabe an.</param>
		///
		/// <exception cref="CALBEREL.Atlas.Telephony.ATTCallException">
		/// Ist dieser Anruf im Leerlauf, wird eine Ausnahme ausgelöst.
		/// </exception>
		public void Complete(enumCompleteModes a_nMode)
		{
			ThrowIdle();
			m_root.ACDrop(m_line.VirtualLine.Guid, true);
			m_root.TelephonyClient.Complete(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, (int)a_nMode, null, null, AsyncCallKey);
		}

		/// <summary>
		/// Führt eine Partnerübergabe auf dem abgeworfenen Anruf aus.
		/// </summary>
		/// <param name="a_nMode">Gibt die Art der Partnerübergabe an.</param>
		/// <param name="a_sUserUserInfo">Gibt weitere Informationen an,
		/// die der Partnerübergabe beigefügt werden muss.</param>
		///
		/// <exception cref="CALBEREL.Atlas.Telephony.ATTCallException">
		/// Ist dieser Anruf im Leerlauf, wird eine Ausnahme ausgelöst.
		/// </exception>
		public void Complete(enumCompleteModes a_nMode, string a_sUserUserInfo)
		{
			ThrowIdle();
			m_root.ACDrop(m_line.VirtualLine.Guid, true);
			m_root.TelephonyClient.Complete(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, (int)a_nMode, a_sUserUserInfo, null, AsyncCallKey);
		}

		/// <summary>
		/// Hebt einen ankommenden Ruf ab.
		/// </summary>
		///
		/// <exception cref="CALBEREL.Atlas.Telephony.ATTCallException">
		/// Ist dieser Anruf im Leerlauf, wird eine Ausnahme ausgelöst.
		/// </exception>
		public void Pickup()
		{
			ThrowIdle();
			m_root.ACPickup(m_line.VirtualLine.Guid, true);
			// Must run before the pickup request, because it checks for the Offering state that
			// the pickup will end.
			ReportAnswerToSoftphoneDiagnostics();
			m_root.TelephonyClient.Pickup(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, AsyncCallKey);
		}

		/// <summary>
		/// Paired with <see cref="EndPickup"/> implements the Task-based Asynchronous Pattern.
		/// </summary>
		/// <param name="a_callback">The async callback.</param>
		/// <param name="a_state">The code defined object given to the callback.</param>
		/// <returns>An instance of <see cref="CALBEREL.Atlas.Telephony.AsyncOperation.AsyncOperation"/>.</returns>
		internal IAsyncResult BeginPickup(AsyncCallback a_callback, object a_state)
		{
			ThrowIdle();
			m_root.ACPickup(m_line.VirtualLine.Guid, true);

			AsyncOperation lOp = new AsyncOperation("Pickup", a_callback, a_state);
			try
			{
				ReportAnswerToSoftphoneDiagnostics();
				lOp.StartAsync(() => m_root.TelephonyClient.Pickup(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, lOp.AsyncKey));
			}
			catch
			{
				lOp.Reset();
				throw;
			}
			return lOp;
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope",
			Justification = "Reference returned from method which should survive this scope"),
		SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
			Justification = "Attention may all exceptions be thrown")]
		private void ReportAnswerToSoftphoneDiagnostics()
		{
			try
			{
				// Only an offering call on an FMC line with a softphone in service tells the
				// softphone about the answer.
				if (State == enumCallStates.CS_SIGNALLING && Line.IsFmcLine())
				{
					IATTSoftphone lSoftphone = Line.Phone as IATTSoftphone;
					if (lSoftphone != null && lSoftphone.IsInService)
					{
						lSoftphone.Messenger.Send(Guid, "call.Answer");
					}
				}
			}
			catch
			{
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
			MessageId = "0", Justification = "Argument is not used")]
		internal void EndPickup(IAsyncResult a_result)
		{
			AsyncOperation lOp = AsyncOperation.ValidateEndFunction("Pickup", a_result);
			lOp.EndInvoke();
		}

		/// <summary>
		/// Implements Task-based Asynchronous Pattern. Like <see cref="Pickup" />, but can be awaited.
		/// </summary>
		/// <returns>The awaitable task with Done() result parameter if the operation completes successfully,
		/// or with Aborted(exception) result parameter if the operation fails.</returns>
		public Task PickupAsync()
		{
			return Task.Factory.FromAsync(BeginPickup, EndPickup, null);
		}

		/// <summary>
		/// Hält den Anruf.
		/// </summary>
		///
		/// <exception cref="CALBEREL.Atlas.Telephony.ATTCallException">
		/// Ist dieser Anruf im Leerlauf, wird eine Ausnahme ausgelöst.
		/// </exception>
		public void TransferHold()
		{
			ThrowIdle();
			m_root.ACTransfer(m_line.VirtualLine.Guid, enumTransferModes.TRANSFER_HOLD, GetState(false), GetStateHistory(false), GetFlags(false), true);
			m_root.TelephonyClient.Transfer(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, (int)enumTransferModes.TRANSFER_HOLD, null, AsyncCallKey);
		}

		/// <summary>
		/// Paired with <see cref="EndHold"/> implements the Task-based Asynchronous Pattern.
		/// </summary>
		/// <param name="a_callback">The async callback.</param>
		/// <param name="a_state">The code defined object given to the callback.</param>
		/// <returns>An instance of <see cref="CALBEREL.Atlas.Telephony.AsyncOperation.AsyncOperation"/>.</returns>
		internal IAsyncResult BeginHold(AsyncCallback a_callback, object a_state)
		{
			ThrowIdle();
			m_root.ACTransfer(m_line.VirtualLine.Guid, enumTransferModes.TRANSFER_HOLD, GetState(false), GetStateHistory(false), GetFlags(false), true);

			AsyncOperation lOp = new AsyncOperation("Hold", a_callback, a_state);
			try
			{
				lOp.StartAsync(() => m_root.TelephonyClient.Transfer(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, (int)enumTransferModes.TRANSFER_HOLD, null, lOp.AsyncKey));
			}
			catch
			{
				lOp.Reset();
				throw;
			}
			return lOp;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
			MessageId = "0", Justification = "Argument is not used")]
		internal void EndHold(IAsyncResult a_result)
		{
			AsyncOperation lOp = AsyncOperation.ValidateEndFunction("Hold", a_result);
			lOp.EndInvoke();
		}

		/// <summary>
		/// Implements Task-based Asynchronous Pattern. Like <see cref="TransferHold" />, but can be awaited.
		/// </summary>
		/// <returns>The awaitable task with Done() result parameter if the operation completes successfully,
		/// or with Aborted(exception) result parameter if the operation fails.</returns>
		public Task HoldAsync()
		{
			return Task.Factory.FromAsync(BeginHold, EndHold, null);
		}

		/// <summary>
		/// Tauscht verbundene Anrufe miteinander. Die beteiligten Anrufe behalten ihre Anrufstati bei und der jeweils andere Anrufpartner wird mit dem neuen Anrufpartner verbunden.
		/// </summary>
		/// <param name="a_otherConsultationCall">Der weitere Anruf in die Vermittlung stattfindet</param>
		/// <exception cref="CALBEREL.Atlas.Telephony.ATTCallException">
		/// Ist dieser Anruf im Leerlauf, wird eine Ausnahme ausgelöst.
		/// </exception>
		public void TransferSwapHold(IATTCall a_otherConsultationCall)
		{
			IntCall lOtherCall = a_otherConsultationCall as IntCall;
			if (lOtherCall == null)
			{
				// A foreign IATTCall implementation is also rejected, with the same
				// ArgumentNullException as null.
				throw new ArgumentNullException("a_otherConsultationCall", "IntCall.TransferSwapHold");
			}

			ThrowIdle();
			lOtherCall.ThrowIdle();

			m_root.ACTransfer(m_line.VirtualLine.Guid, enumTransferModes.TRANSFER_SWAPHOLD, GetState(false), GetStateHistory(false), GetFlags(false), true);
			// The held call is passed as the source and the other call as the target; if neither
			// call is on hold, nothing is sent and an exception is thrown.
			if (State == enumCallStates.CS_ONHOLD)
			{
				m_root.TelephonyClient.TransferToCall(m_line.GuidStrVirtualLine, m_line.GuidStr, lOtherCall.GuidStr, null, null, (int)enumTransferModes.TRANSFER_SWAPHOLD, GuidStr, null, null, AsyncCallKey);
			}
			else if (lOtherCall.State == enumCallStates.CS_ONHOLD)
			{
				m_root.TelephonyClient.TransferToCall(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, null, null, (int)enumTransferModes.TRANSFER_SWAPHOLD, lOtherCall.GuidStr, null, null, AsyncCallKey);
			}
			else
			{
				throw new ATTCallException(ResX.Ids_Ex_call_InvalidStateObj);
			}
		}

		/// <summary>
		/// Paired with <see cref="EndSwapHold"/> implements the Task-based Asynchronous Pattern.
		/// </summary>
		/// <param name="a_otherConsultationCall">The call to swap with.</param>
		/// <param name="a_callback">The async callback.</param>
		/// <param name="a_state">The code defined object given to the callback.</param>
		/// <returns>An instance of <see cref="CALBEREL.Atlas.Telephony.AsyncOperation.AsyncOperation"/>.</returns>
		internal IAsyncResult BeginSwapHold(IATTCall a_otherConsultationCall, AsyncCallback a_callback, object a_state)
		{
			IntCall lOtherCall = a_otherConsultationCall as IntCall;
			if (lOtherCall == null)
			{
				throw new ArgumentNullException("a_otherConsultationCall", "IntCall.BeginSwapHold");
			}

			ThrowIdle();
			lOtherCall.ThrowIdle();

			m_root.ACTransfer(m_line.VirtualLine.Guid, enumTransferModes.TRANSFER_SWAPHOLD, GetState(false), GetStateHistory(false), GetFlags(false), true);

			AsyncOperation lOp = new AsyncOperation("SwapHold", a_callback, a_state);
			try
			{
				lOp.StartAsync(() =>
				{
					// The hold state is read again when the async work runs, which can be later
					// than this check.
					if (State == enumCallStates.CS_ONHOLD)
					{
						m_root.TelephonyClient.TransferToCall(m_line.GuidStrVirtualLine, m_line.GuidStr, lOtherCall.GuidStr, null, null, (int)enumTransferModes.TRANSFER_SWAPHOLD, GuidStr, null, null, lOp.AsyncKey);
					}
					else if (lOtherCall.State == enumCallStates.CS_ONHOLD)
					{
						m_root.TelephonyClient.TransferToCall(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, null, null, (int)enumTransferModes.TRANSFER_SWAPHOLD, lOtherCall.GuidStr, null, null, lOp.AsyncKey);
					}
					else
					{
						throw new ATTCallException(ResX.Ids_Ex_call_InvalidStateObj);
					}
				});
			}
			catch
			{
				lOp.Reset();
				throw;
			}
			return lOp;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
			MessageId = "0", Justification = "Argument is not used")]
		internal void EndSwapHold(IAsyncResult a_result)
		{
			AsyncOperation lOp = AsyncOperation.ValidateEndFunction("SwapHold", a_result);
			lOp.EndInvoke();
		}

		/// <summary>
		/// Implements Task-based Asynchronous Pattern. Like <see cref="TransferSwapHold"/>, but can be awaited.
		/// </summary>
		/// <param name="a_otherConsultationCall">The call to swap with.</param>
		/// <returns>The awaitable task with Done() result parameter if the operation completes successfully,
		/// or with Aborted(exception) result parameter if the operation fails.</returns>
		public Task SwapHoldAsync(IATTCall a_otherConsultationCall)
		{
			return Task.Factory.FromAsync<IATTCall>(BeginSwapHold, EndSwapHold, a_otherConsultationCall, null);
		}

		/// <summary>
		/// Reserved for accessing a service that automates parkplatz handling.
		/// </summary>
		/// <param name="a_sAddress">Not supported.</param>
		/// <param name="a_bUseAddress">Not supported.</param>
		public void TransferPark(ref string a_sAddress, bool a_bUseAddress)
		{
			throw new NotImplementedException("CALBEREL.Atlas.Telephony.IntCall.TransferPark");
		}

		/// <summary>
		/// Stellt den Anruf blind durch.
		/// </summary>
		/// <param name="a_number">Die Rufnummer an die der Anruf durchgestellt werden soll.</param>
		/// <param name="a_makeCallParams">Zusätzliche Parameter die der Verbindung mitgegeben werden können.</param>
		///
		/// <exception cref="CALBEREL.Atlas.Telephony.ATTCallException">
		/// Ist dieser Anruf im Leerlauf oder ist der Anruf nicht im Halte-Zustand, wird eine Ausnahme ausgelöst.
		/// </exception>
		public void TransferBlind(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams)
		{
			ThrowIdle();
			a_number = ATTCallNumber.AutoUpdate(a_number, m_line.CnoService);
			m_root.ACTransfer(m_line.VirtualLine.Guid, enumTransferModes.TRANSFER_BLIND, GetState(false), GetStateHistory(false), GetFlags(false), a_number, true);
			m_root.TelephonyClient.TransferToNumber(
				m_line.GuidStrVirtualLine,
				m_line.GuidStr,
				GuidStr,
				null, // newCallGuid not allowed, because of the transfer -> result of create conference and transfer is independend of cti impact (we don't have to check it even)
				null,
				(int)enumTransferModes.TRANSFER_BLIND,
				a_number.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE),
				a_makeCallParams.Incognito(),
				a_makeCallParams.UserUserInfo(),
				a_makeCallParams.CallDataSerialize(m_line.CnoService),
				null,
				AsyncCallKey);
		}

		/// <summary>
		/// Paired with <see cref="EndTransferBlind"/> implements the Task-based Asynchronous Pattern.
		/// </summary>
		/// <param name="a_number">The number to transfer the call to.</param>
		/// <param name="a_makeCallParams">Additional informations about the new call.</param>
		/// <param name="a_callback">The async callback.</param>
		/// <param name="a_state">The code defined object given to the callback.</param>
		/// <returns>An instance of <see cref="CALBEREL.Atlas.Telephony.AsyncOperation.AsyncOperation"/>.</returns>
		internal IAsyncResult BeginTransferBlind(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams, AsyncCallback a_callback, object a_state)
		{
			ThrowIdle();
			a_number = ATTCallNumber.AutoUpdate(a_number, m_line.CnoService);
			m_root.ACTransfer(m_line.VirtualLine.Guid, enumTransferModes.TRANSFER_BLIND, GetState(false), GetStateHistory(false), GetFlags(false), a_number, true);

			AsyncOperation lOp = new AsyncOperation("TransferBlind", a_callback, a_state);
			try
			{
				lOp.StartAsync(() => m_root.TelephonyClient.TransferToNumber(
										m_line.GuidStrVirtualLine,
										m_line.GuidStr,
										GuidStr,
										null, // newCallGuid not allowed, because of the transfer -> result of create conference and transfer is independend of cti impact (we don't have to check it even)
										null,
										(int)enumTransferModes.TRANSFER_BLIND,
										a_number.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE),
										a_makeCallParams.Incognito(),
										a_makeCallParams.UserUserInfo(),
										a_makeCallParams.CallDataSerialize(m_line.CnoService),
										null,
										lOp.AsyncKey));
			}
			catch
			{
				lOp.Reset();
				throw;
			}
			return lOp;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
			MessageId = "0", Justification = "Argument is not used")]
		internal void EndTransferBlind(IAsyncResult a_result)
		{
			AsyncOperation lOp = AsyncOperation.ValidateEndFunction("TransferBlind", a_result);
			lOp.EndInvoke();
		}

		/// <summary>
		/// Implements Task-based Asynchronous Pattern. Like <see cref="TransferBlind"/>, but can be awaited.
		/// </summary>
		/// <param name="a_number">The number to transfer the call to.</param>
		/// <param name="a_makeCallParams">Additional informations about the new call.</param>
		/// <returns>The awaitable task with Done() result parameter if the operation completes successfully,
		/// or with Aborted(exception) result parameter if the operation fails.</returns>
		public Task TransferBlindAsync(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams)
		{
			return Task.Factory.FromAsync<ATTCallNumber, ATTMakeCallParams>(BeginTransferBlind, EndTransferBlind, a_number, a_makeCallParams, null);
		}

		/// <summary>
		/// Übergibt den Anruf an den angegebenen Partner.
		/// </summary>
		/// <param name="a_number">Die Rufnummer an die der Anruf umgeleitet / geparkt wird.</param>
		/// <param name="a_makeCallParams">Zusätzliche Parameter die der Verbindung mitgegeben werden können.</param>
		/// <exception cref="CALBEREL.Atlas.Telephony.ATTCallException">
		/// Ist dieser Anruf im Leerlauf oder ist der Anruf nicht im Halte-Zustand, wird eine Ausnahme ausgelöst.
		/// </exception>
		public void TransferRedirect(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams)
		{
			ThrowIdle();
			a_number = ATTCallNumber.AutoUpdate(a_number, m_line.CnoService);
			m_root.ACTransfer(m_line.VirtualLine.Guid, enumTransferModes.TRANSFER_REDIRECT, GetState(false), GetStateHistory(false), GetFlags(false), a_number, true);
			m_root.TelephonyClient.TransferToNumber(
				m_line.GuidStrVirtualLine,
				m_line.GuidStr,
				GuidStr,
				null, // newCallGuid not allowed, because of the transfer -> result of create conference and transfer is independend of cti impact (we don't have to check it even)
				null,
				(int)enumTransferModes.TRANSFER_REDIRECT,
				a_number.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE),
				a_makeCallParams.Incognito(),
				a_makeCallParams.UserUserInfo(),
				a_makeCallParams.CallDataSerialize(m_line.CnoService),
				null,
				AsyncCallKey);
		}

		/// <summary>
		/// Paired with <see cref="EndRedirect"/> implements the Task-based Asynchronous Pattern.
		/// </summary>
		/// <param name="a_number">The number to transfer the call to.</param>
		/// <param name="a_makeCallParams">Additional informations about the new call.</param>
		/// <param name="a_callback">The async callback.</param>
		/// <param name="a_state">The code defined object given to the callback.</param>
		/// <returns>An instance of <see cref="CALBEREL.Atlas.Telephony.AsyncOperation.AsyncOperation"/>.</returns>
		internal IAsyncResult BeginRedirect(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams, AsyncCallback a_callback, object a_state)
		{
			ThrowIdle();
			a_number = ATTCallNumber.AutoUpdate(a_number, m_line.CnoService);
			m_root.ACTransfer(m_line.VirtualLine.Guid, enumTransferModes.TRANSFER_REDIRECT, GetState(false), GetStateHistory(false), GetFlags(false), a_number, true);

			AsyncOperation lOp = new AsyncOperation("Redirect", a_callback, a_state);
			try
			{
				lOp.StartAsync(() => m_root.TelephonyClient.TransferToNumber(
										m_line.GuidStrVirtualLine,
										m_line.GuidStr,
										GuidStr,
										null, // newCallGuid not allowed, because of the transfer -> result of create conference and transfer is independend of cti impact (we don't have to check it even)
										null,
										(int)enumTransferModes.TRANSFER_REDIRECT,
										a_number.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE),
										a_makeCallParams.Incognito(),
										a_makeCallParams.UserUserInfo(),
										a_makeCallParams.CallDataSerialize(m_line.CnoService),
										null,
										lOp.AsyncKey));
			}
			catch
			{
				lOp.Reset();
				throw;
			}
			return lOp;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
			MessageId = "0", Justification = "Argument is not used")]
		internal void EndRedirect(IAsyncResult a_result)
		{
			AsyncOperation lOp = AsyncOperation.ValidateEndFunction("Redirect", a_result);
			lOp.EndInvoke();
		}

		/// <summary>
		/// Implements Task-based Asynchronous Pattern. Like <see cref="TransferRedirect"/>, but can be awaited.
		/// </summary>
		/// <param name="a_number">The number to transfer the call to.</param>
		/// <param name="a_makeCallParams">Additional informations about the new call.</param>
		/// <returns>The awaitable task with Done() result parameter if the operation completes successfully,
		/// or with Aborted(exception) result parameter if the operation fails.</returns>
		public Task RedirectAsync(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams)
		{
			return Task.Factory.FromAsync<ATTCallNumber, ATTMakeCallParams>(BeginRedirect, EndRedirect, a_number, a_makeCallParams, null);
		}

		/// <summary>
		/// Übergibt den Anruf an den angegebenen Partner.
		/// </summary>
		/// <param name="a_number">Die Rufnummer an die der Anruf umgeleitet / geparkt wird.</param>
		/// <param name="a_makeCallParams">Zusätzliche Parameter die der Verbindung mitgegeben werden können.</param>
		/// <param name="a_bRedirectFromTrunk">Gibt an, ob vom Amt aus umgeleitet werden soll.</param>
		/// <param name="a_sNewCallerAddress">Die neue Anruferadresse.</param>
		/// <exception cref="CALBEREL.Atlas.Telephony.ATTCallException">
		/// Ist dieser Anruf im Leerlauf oder ist der Anruf nicht im Halte-Zustand, wird eine Ausnahme ausgelöst.
		/// </exception>
		public void TransferRedirect(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams, bool a_bRedirectFromTrunk, string a_sNewCallerAddress)
		{
			ThrowIdle();

			String lCallInfo = "";
			ATTCltRoot.AddOptionBool(ref lCallInfo, "RedirectFromTrunk", a_bRedirectFromTrunk);
			ATTCltRoot.AddOptionString(ref lCallInfo, "NewCallerAddress", a_sNewCallerAddress);

			a_number = ATTCallNumber.AutoUpdate(a_number, m_line.CnoService);
			m_root.ACTransfer(m_line.VirtualLine.Guid, enumTransferModes.TRANSFER_REDIRECT, GetState(false), GetStateHistory(false), GetFlags(false), a_number, true);
			m_root.TelephonyClient.TransferToNumber(
				m_line.GuidStrVirtualLine,
				m_line.GuidStr,
				GuidStr,
				null, // newCallGuid not allowed, because of the transfer -> result of create conference and transfer is independend of cti impact (we don't have to check it even)
				null,
				(int)enumTransferModes.TRANSFER_REDIRECT,
				a_number.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE),
				a_makeCallParams.Incognito(),
				a_makeCallParams.UserUserInfo(),
				a_makeCallParams.CallDataSerialize(m_line.CnoService),
				lCallInfo,
				AsyncCallKey);
		}

		/// <summary>
		/// Der Anruf wird für einen neuen Anruf auf dieser Leitung im Voll-Halte-Zustand gelegt.
		/// </summary>
		/// <param name="a_newCallGuid">Der neue Guid des in der Konsultation entstehende neuen Anrufs.</param>
		/// <param name="a_number">Die Empfängerrufnummer des Anrufs.</param>
		/// <param name="a_makeCallParams">Additional informations of the consultation call setup.</param>
		/// <exception cref="CALBEREL.Atlas.Telephony.ATTCallException">
		/// Ist dieser Anruf im Leerlauf oder ist der Anruf nicht im Halte-Zustand, wird eine Ausnahme ausgelöst.
		/// Außerdem wird eine Ausnahme ausgelöst, wenn auf den die Leitung schon einen anderen Anruf in einem kritischen Anrufzustand gibt.
		/// </exception>
		public void TransferConsultationSetup(ATGuid a_newCallGuid, ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams)
		{
			ThrowIdle();
			a_number = ATTCallNumber.AutoUpdate(a_number, m_line.CnoService);
			m_root.ACTransfer(m_line.VirtualLine.Guid, enumTransferModes.TRANSFER_CONSULTATION, GetState(false), GetStateHistory(false), GetFlags(false), a_number, true);

			// here it seems like we have to check on (hidden!) dialtone, because of the grandstream which deletes their dialtone stub after digit input!
			// become hidden dialtone call, if present
			IntCall lHiddenDialTone = m_line.FindHiddenDialtoneCall();
			if (lHiddenDialTone != null)
			{
				if (!a_newCallGuid.IsEmptyGuid)
				{
					lHiddenDialTone.Guid = a_newCallGuid;
				}
				// Fire and forget: the callback gets the hidden call as state, and no request is
				// sent for this call.
				lHiddenDialTone.BeginDial(a_number, m_line.MakeCallToBeginDialCallback, lHiddenDialTone);
				return;
			}

			// creates unpublished call object
			a_newCallGuid = a_makeCallParams.NewCallGuid(0, a_newCallGuid);

			m_root.TelephonyClient.TransferToNumber(
				m_line.GuidStrVirtualLine,
				m_line.GuidStr,
				GuidStr,
				a_newCallGuid.ToString(),
				null,
				(int)enumTransferModes.TRANSFER_CONSULTATION,
				a_number.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE),
				a_makeCallParams.Incognito(),
				a_makeCallParams.UserUserInfo(),
				a_makeCallParams.CallDataSerialize(m_line.CnoService),
				null,
				AsyncCallKey);
		}

		/// <summary>
		/// Paired with <see cref="EndConsultationSetup"/> implements the Task-based Asynchronous Pattern.
		/// </summary>
		/// <param name="a_number">The consultation partner number.</param>
		/// <param name="a_makeCallParams">The consultation call parameters.</param>
		/// <param name="a_callback">The async callback.</param>
		/// <param name="a_state">The code defined object given to the callback.</param>
		/// <returns>An instance of <see cref="CALBEREL.Atlas.Telephony.AsyncOperation.AsyncOperation"/>.</returns>
		internal IAsyncResult BeginConsultationSetup(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams, AsyncCallback a_callback, object a_state)
		{
			ThrowIdle();
			a_number = ATTCallNumber.AutoUpdate(a_number, m_line.CnoService);
			m_root.ACTransfer(m_line.VirtualLine.Guid, enumTransferModes.TRANSFER_CONSULTATION, GetState(false), GetStateHistory(false), GetFlags(false), a_number, true);

			AsyncNewCallOperation lOp = new AsyncNewCallOperation("ConsultationSetup", a_callback, a_state, 1, a_makeCallParams);

			// here it seems like we have to check on (hidden!) dialtone, because of the grandstream which deletes their dialtone stub after digit input!
			// become hidden dialtone call, if present
			IntCall lHiddenDialTone = m_line.FindHiddenDialtoneCall();
			if (lHiddenDialTone != null)
			{
				lOp.CallGuids[0] = lHiddenDialTone.Guid;
				lOp.Calls[0] = lHiddenDialTone;
				// The auto-publish setting of the parameters is copied onto the reused hidden
				// call, and the catch puts it back to on if the dial throws.
				lHiddenDialTone.AutoPublish = a_makeCallParams.GetAutoPublish(false);
				a_makeCallParams.FireOnPreCallPublish(lHiddenDialTone, 0);
				try
				{
					lHiddenDialTone.BeginDial(a_number, m_line.BeginMakeCallToBeginDialCallback, lOp);
				}
				catch
				{
					lHiddenDialTone.AutoPublish = true;
					throw;
				}
				return lOp;
			}

			// to get the unpublished call object when the grandstream doesn't use a hidden dialtone call (would else be broadcasted to string cache clients without the first informations)
			if (a_makeCallParams.GetCreateAsyncCalls(true))
			{
				lOp.Calls[0] = m_line.CreateNewCall(lOp.CallGuids[0], a_makeCallParams.GetAutoPublish(false));
				a_makeCallParams.FireOnPreCallPublish(lOp.Calls[0], 0);
			}

			try
			{
				lOp.StartAsync(() => m_root.TelephonyClient.TransferToNumber(
										m_line.GuidStrVirtualLine,
										m_line.GuidStr,
										GuidStr,
										lOp.CallGuids[0].ToString(),
										null,
										(int)enumTransferModes.TRANSFER_CONSULTATION,
										a_number.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE),
										a_makeCallParams.Incognito(),
										a_makeCallParams.UserUserInfo(),
										a_makeCallParams.CallDataSerialize(m_line.CnoService),
										null,
										lOp.AsyncKey),
					() => { m_line.RemoveCall(lOp.Calls[0], true); });
			}
			catch
			{
				m_line.RemoveCall(lOp.Calls[0], true);
				lOp.Reset();
				throw;
			}
			return lOp;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
			MessageId = "0", Justification = "Argument is not used")]
		internal IATTCall EndConsultationSetup(IAsyncResult a_result)
		{
			AsyncNewCallOperation lOp = AsyncNewCallOperation.ValidateEndFunction("ConsultationSetup", a_result);
			try
			{
				lOp.EndInvoke();
				// Publishing happens only after success; on failure the call created ahead of time
				// is removed and the error is rethrown.
				m_line.PublishNewCall(lOp.Calls[0]);
			}
			catch
			{
				m_line.RemoveCall(lOp.Calls[0], true);
				throw;
			}
			// No call was created ahead of time, so the call is looked up on the line by the Guid
			// reserved for it.
			if (lOp.Calls[0] == null)
			{
				return m_line.FindCall(lOp.CallGuids[0]);
			}
			return lOp.Calls[0];
		}

		/// <summary>
		/// Implements Task-based Asynchronous Pattern. Like <see cref="TransferConsultationSetup" />, but can be awaited.
		/// </summary>
		/// <param name="a_number">The number to transfer the call to.</param>
		/// <param name="a_makeCallParams">Additional informations.</param>
		/// <returns>The awaitable task with Done() result parameter if the call interception completes successfully,
		/// or with Aborted(exception) result parameter if the call interception fails.</returns>
		public Task<IATTCall> ConsultationSetupAsync(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams)
		{
			return Task.Factory.FromAsync<ATTCallNumber, ATTMakeCallParams, IATTCall>(BeginConsultationSetup, EndConsultationSetup, a_number, a_makeCallParams, null);
		}

		/// <summary>
		/// Tauscht verbundene Anrufe miteinander. Die beteiligten Anrufe behalten ihre Anrufstati bei und der jeweils andere Anrufpartner wird mit dem neuen Anrufpartner verbunden.
		/// </summary>
		/// <param name="a_otherConsultationCall">Der zweite Konsultationsanruf.</param>
		/// <exception cref="CALBEREL.Atlas.Telephony.ATTCallException">
		/// Ist dieser Anruf im Leerlauf oder ist der Anruf nicht Aufbaugehalten oder verbunden, wird eine Ausnahme ausgelöst.
		/// </exception>
		public void TransferConsultationComplete(IATTCall a_otherConsultationCall)
		{
			IntCall lOtherCall = a_otherConsultationCall as IntCall;
			if (lOtherCall == null)
			{
				throw new ArgumentNullException("a_otherConsultationCall", "IntCall.TransferConsultationComplete");
			}

			ThrowIdle();
			lOtherCall.ThrowIdle();

			m_root.ACTransfer(m_line.VirtualLine.Guid, enumTransferModes.TRANSFER_CONSULTATION, GetState(false), GetStateHistory(false), GetFlags(false), true);
			if (State == enumCallStates.CS_ONHOLD)
			{
				m_root.TelephonyClient.TransferToCall(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, null, null, (int)enumTransferModes.TRANSFER_CONSULTATION, lOtherCall.GuidStr, null, null, AsyncCallKey);
			}
			else if (lOtherCall.State == enumCallStates.CS_ONHOLD)
			{
				m_root.TelephonyClient.TransferToCall(m_line.GuidStrVirtualLine, m_line.GuidStr, lOtherCall.GuidStr, null, null, (int)enumTransferModes.TRANSFER_CONSULTATION, GuidStr, null, null, AsyncCallKey);
			}
			else
			{
				throw new ATTCallException(ResX.Ids_Ex_call_InvalidStateObj);
			}
		}

		/// <summary>
		/// Paired with <see cref="EndConsultationTransfer"/> implements the Task-based Asynchronous Pattern.
		/// </summary>
		/// <param name="a_otherConsultationCall">The call to transfer with.</param>
		/// <param name="a_callback">The async callback.</param>
		/// <param name="a_state">The code defined object given to the callback.</param>
		/// <returns>An instance of <see cref="CALBEREL.Atlas.Telephony.AsyncOperation.AsyncOperation"/>.</returns>
		internal IAsyncResult BeginConsultationTransfer(IATTCall a_otherConsultationCall, AsyncCallback a_callback, object a_state)
		{
			IntCall lOtherCall = a_otherConsultationCall as IntCall;
			if (lOtherCall == null)
			{
				throw new ArgumentNullException("a_otherConsultationCall", "IntCall.BeginConsultationTransfer");
			}

			ThrowIdle();
			lOtherCall.ThrowIdle();

			m_root.ACTransfer(m_line.VirtualLine.Guid, enumTransferModes.TRANSFER_CONSULTATION, GetState(false), GetStateHistory(false), GetFlags(false), true);

			AsyncOperation lOp = new AsyncOperation("ConsultationTransfer", a_callback, a_state);
			try
			{
				lOp.StartAsync(() =>
				{
					if (State == enumCallStates.CS_ONHOLD)
					{
						m_root.TelephonyClient.TransferToCall(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, null, null, (int)enumTransferModes.TRANSFER_CONSULTATION, lOtherCall.GuidStr, null, null, lOp.AsyncKey);
					}
					else if (lOtherCall.State == enumCallStates.CS_ONHOLD)
					{
						m_root.TelephonyClient.TransferToCall(m_line.GuidStrVirtualLine, m_line.GuidStr, lOtherCall.GuidStr, null, null, (int)enumTransferModes.TRANSFER_CONSULTATION, GuidStr, null, null, lOp.AsyncKey);
					}
					else
					{
						throw new ATTCallException(ResX.Ids_Ex_call_InvalidStateObj);
					}
				});
			}
			catch
			{
				lOp.Reset();
				throw;
			}
			return lOp;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
			MessageId = "0", Justification = "Argument is not used")]
		internal void EndConsultationTransfer(IAsyncResult a_result)
		{
			AsyncOperation lOp = AsyncOperation.ValidateEndFunction("ConsultationTransfer", a_result);
			lOp.EndInvoke();
		}

		/// <summary>
		/// Implements Task-based Asynchronous Pattern. Like <see cref="TransferConsultationComplete" />, but can be awaited.
		/// </summary>
		/// <param name="a_otherConsultationCall">The call to transfer with.</param>
		/// <returns>The awaitable task with Done() result parameter if the operation completes successfully,
		/// or with Aborted(exception) result parameter if the operation fails.</returns>
		public Task ConsultationTransferAsync(IATTCall a_otherConsultationCall)
		{
			return Task.Factory.FromAsync<IATTCall>(BeginConsultationTransfer, EndConsultationTransfer, a_otherConsultationCall, null);
		}

		/// <summary>
		/// Der Anruf wird für einen neuen Anruf auf dieser Leitung in einen Konferenzplatz im Halte-Zustand gelegt.
		/// Wird der Anruf normal weitergestellt, so wird der konferierte Anruf direkt mit dem angerufenen Partner
		/// verbunden.
		/// </summary>
		/// <param name="a_newCallGuidConfMaster">Der neue Guid des auf Master-Konferenzseite entstehenden neuen Anrufs.</param>
		/// <param name="a_newCallGuidConfChild">Der neue Guid des auf Child-Konferenzseite entstehenden neuen Anrufs.</param>
		/// <param name="a_number">Die Empfängerrufnummer des Anrufs.</param>
		/// <param name="a_makeCallParams">Zusätzliche Parameter die der Verbindung mitgegeben werden können.</param>
		/// <param name="a_bAutoConnect">Gibt an, ob der Anruf direkt durchgestellt werden soll oder hinter einem Halteanruftaster am Apparat anklingeln soll.</param>
		/// <exception cref="CALBEREL.Atlas.Telephony.ATTCallException">
		/// Ist dieser Anruf im Leerlauf oder ist der Anruf nicht im Halte-Zustand, wird eine Ausnahme ausgelöst.
		/// Außerdem wird eine Ausnahme ausgelöst, wenn auf den die Leitung schon einen anderen Anruf in einem kritischen Anrufzustand gibt.
		/// </exception>
		public void TransferConferenceSetup(ATGuid a_newCallGuidConfMaster, ATGuid a_newCallGuidConfChild, ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams, bool a_bAutoConnect)
		{
			ThrowIdle();
			a_number = ATTCallNumber.AutoUpdate(a_number, m_line.CnoService);
			enumTransferModes lMode = a_bAutoConnect ? enumTransferModes.TRANSFER_CONFERENCE_AUTO : enumTransferModes.TRANSFER_CONFERENCE;
			m_root.ACTransfer(m_line.VirtualLine.Guid, lMode, GetState(false), GetStateHistory(false), GetFlags(false), a_number, true);

			// creates unpublished call object
			a_newCallGuidConfChild = a_makeCallParams.NewCallGuid(0, a_newCallGuidConfChild);
			a_newCallGuidConfMaster = a_makeCallParams.NewCallGuid(1, a_newCallGuidConfMaster);

			m_root.TelephonyClient.TransferToNumber(
				m_line.GuidStrVirtualLine,
				m_line.GuidStr,
				GuidStr,
				a_newCallGuidConfChild.ToString(),
				a_newCallGuidConfMaster.ToString(),
				(int)lMode,
				a_number.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE),
				a_makeCallParams.Incognito(),
				a_makeCallParams.UserUserInfo(),
				a_makeCallParams.CallDataSerialize(m_line.CnoService),
				null,
				AsyncCallKey);
		}

		/// <summary>
		/// Setzt zwei verbundene Gespräche zu einer internen Konferenz zusammen.
		/// </summary>
		/// <param name="a_newCallGuidConfMaster">Der neue Guid des auf Master-Konferenzseite entstehenden neuen Anrufs.</param>
		/// <param name="a_otherConsultationCall">Der zweite Konsultationsanruf.</param>
		/// <exception cref="CALBEREL.Atlas.Telephony.ATTCallException">
		/// Ist dieser Anruf im Leerlauf oder ist der Anruf nicht Aufbaugehalten oder verbunden, wird eine Ausnahme ausgelöst.
		/// </exception>
		public void TransferConferenceSetup(ATGuid a_newCallGuidConfMaster, IATTCall a_otherConsultationCall)
		{
			IntCall lOtherCall = a_otherConsultationCall as IntCall;
			if (lOtherCall == null)
			{
				throw new ArgumentNullException("a_otherConsultationCall", "IntCall.TransferConferenceSetup");
			}

			ThrowIdle();
			lOtherCall.ThrowIdle();

			m_root.ACTransfer(m_line.VirtualLine.Guid, enumTransferModes.TRANSFER_CONFERENCE, GetState(false), GetStateHistory(false), GetFlags(false), true);

			// An empty master Guid is replaced with a fresh one, so the server always gets a
			// master Guid.
			if (a_newCallGuidConfMaster.IsEmptyGuid)
			{
				a_newCallGuidConfMaster = ATGuid.NewGuid();
			}

			if (State == enumCallStates.CS_ONHOLD)
			{
				m_root.TelephonyClient.TransferToCall(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, null, a_newCallGuidConfMaster.ToString(), (int)enumTransferModes.TRANSFER_CONFERENCE, lOtherCall.GuidStr, null, null, AsyncCallKey);
			}
			else if (lOtherCall.State == enumCallStates.CS_ONHOLD)
			{
				m_root.TelephonyClient.TransferToCall(m_line.GuidStrVirtualLine, m_line.GuidStr, lOtherCall.GuidStr, null, a_newCallGuidConfMaster.ToString(), (int)enumTransferModes.TRANSFER_CONFERENCE, GuidStr, null, null, AsyncCallKey);
			}
			else
			{
				throw new ATTCallException(ResX.Ids_Ex_call_InvalidStateObj);
			}
		}

		/// <summary>
		/// Die Partei des Halteanrufs wird zur Konferenz hinzugefügt.
		/// </summary>
		/// <param name="a_newCall">Der neue Anruf zur Konferenz.</param>
		/// <param name="a_number">Die Empfängerrufnummer des Anrufs.</param>
		/// <param name="a_makeCallParams">Zusätzliche Parameter die der Verbindung mitgegeben werden können.</param>
		/// <param name="a_bAutoConnect">Gibt an, ob der Anruf direkt durchgestellt werden soll oder hinter einem Halteanruftaster am Apparat anklingeln soll.</param>
		/// <exception cref="CALBEREL.Atlas.Telephony.ATTCallException">
		/// Ist dieser Anruf im Leerlauf oder ist der Anruf nicht im Halte-Zustand, wird eine Ausnahme ausgelöst.
		/// </exception>
		public void TransferConferenceAddNew(ATGuid a_newCall, ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams, bool a_bAutoConnect)
		{
			ThrowIdle();
			a_number = ATTCallNumber.AutoUpdate(a_number, m_line.CnoService);
			enumTransferModes lMode = a_bAutoConnect ? enumTransferModes.TRANSFER_CONFERENCE_AUTO : enumTransferModes.TRANSFER_CONFERENCE;
			m_root.ACTransfer(m_line.VirtualLine.Guid, lMode, GetState(false), GetStateHistory(false), GetFlags(false), a_number, true);

			// creates unpublished call object
			a_newCall = a_makeCallParams.NewCallGuid(0, a_newCall);

			m_root.TelephonyClient.TransferToNumber(
				m_line.GuidStrVirtualLine,
				m_line.GuidStr,
				GuidStr,
				a_newCall.ToString(),
				null,
				(int)lMode,
				a_number.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE),
				a_makeCallParams.Incognito(),
				a_makeCallParams.UserUserInfo(),
				a_makeCallParams.CallDataSerialize(m_line.CnoService),
				null,
				AsyncCallKey);
		}

		/// <summary>
		/// Die Partei des Halteanrufs wird zur Konferenz hinzugefügt.
		/// </summary>
		/// <param name="a_otherCall">An optional other call to perform the conference setup with.</param>
		/// <exception cref="CALBEREL.Atlas.Telephony.ATTCallException">
		/// Ist dieser Anruf im Leerlauf oder ist der Anruf nicht im Halte-Zustand, wird eine Ausnahme ausgelöst.
		/// </exception>
		public void TransferConferenceConnect(IATTCall a_otherCall)
		{
			IntCall lOtherCall = a_otherCall as IntCall;
			if (lOtherCall == null)
			{
				throw new ArgumentNullException("a_otherCall", "IntCall.TransferConferenceConnect");
			}

			// No idle check here, unlike the other two-call methods; the conference master of the
			// two calls is sent as the target.
			m_root.ACTransfer(m_line.VirtualLine.Guid, enumTransferModes.TRANSFER_CONFERENCE, GetState(false), GetStateHistory(false), GetFlags(false), true);

			if ((GetFlags(true) & enumCallStateFlags.CSA_CONF_MASTER) != 0)
			{
				m_root.TelephonyClient.TransferToCall(m_line.GuidStrVirtualLine, m_line.GuidStr, lOtherCall.GuidStr, null, null, (int)enumTransferModes.TRANSFER_CONFERENCE, GuidStr, null, null, AsyncCallKey);
			}
			else if ((lOtherCall.GetFlags(true) & enumCallStateFlags.CSA_CONF_MASTER) != 0)
			{
				m_root.TelephonyClient.TransferToCall(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, null, null, (int)enumTransferModes.TRANSFER_CONFERENCE, lOtherCall.GuidStr, null, null, AsyncCallKey);
			}
			else
			{
				throw new ATTCallException(ResX.Ids_Ex_call_InvalidStateObj);
			}
		}

		/// <summary>
		/// Paired with <see cref="EndConferenceSetup(System.IAsyncResult, out IATTCall)"/> implements the Task-based Asynchronous Pattern.
		/// </summary>
		/// <param name="a_number">The number for the conference participant.</param>
		/// <param name="a_makeCallParams">The conference call parameters.</param>
		/// <param name="a_bAutoConnect">Gibt an, ob der Anruf direkt durchgestellt werden soll oder hinter einem Halteanruftaster am Apparat anklingeln soll.</param>
		/// <param name="a_callback">The async callback.</param>
		/// <param name="a_state">The code defined object given to the callback.</param>
		/// <returns>An instance of <see cref="CALBEREL.Atlas.Telephony.AsyncOperation.AsyncOperation"/>.</returns>
		internal IAsyncResult BeginConferenceSetup(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams, bool a_bAutoConnect, AsyncCallback a_callback, object a_state)
		{
			ThrowIdle();
			a_number = ATTCallNumber.AutoUpdate(a_number, m_line.CnoService);
			enumTransferModes lMode = a_bAutoConnect ? enumTransferModes.TRANSFER_CONFERENCE_AUTO : enumTransferModes.TRANSFER_CONFERENCE;
			m_root.ACTransfer(m_line.VirtualLine.Guid, lMode, GetState(false), GetStateHistory(false), GetFlags(false), a_number, true);

			AsyncNewCallOperation lOp = null;
			// If this call is already the conference master, only a child call is created;
			// otherwise a master and a child are created.
			if ((GetFlags(true) & enumCallStateFlags.CSA_CONF_MASTER) != 0)
			{
				lOp = new AsyncNewCallOperation("ConferenceSetup", a_callback, a_state, 1, a_makeCallParams);
				lOp.ConfChildIndex = 0;
				if (a_makeCallParams.GetCreateAsyncCalls(true))
				{
					lOp.Calls[0] = m_line.CreateNewCall(lOp.CallGuids[0], a_makeCallParams.GetAutoPublish(false));
					a_makeCallParams.FireOnPreCallPublish(lOp.Calls[0], 0);
				}
			}
			else
			{
				lOp = new AsyncNewCallOperation("ConferenceSetup", a_callback, a_state, 2, a_makeCallParams);
				lOp.ConfChildIndex = 0;
				// Index 1 holds the new master and index 0 the child.
				lOp.ConfMasterIndex = 1; // we have to send another variable value to produce correct calls

				if (a_makeCallParams.GetCreateAsyncCalls(true))
				{
					lOp.Calls[0] = m_line.CreateNewCall(lOp.CallGuids[0], a_makeCallParams.GetAutoPublish(false));
					a_makeCallParams.FireOnPreCallPublish(lOp.Calls[0], 0);
				}
				if (a_makeCallParams.GetCreateAsyncCalls(true, true))
				{
					lOp.Calls[1] = m_line.CreateNewCall(lOp.CallGuids[1], a_makeCallParams.GetAutoPublish(false));
					a_makeCallParams.FireOnPreCallPublish(lOp.Calls[1], 1);
				}
			}

			try
			{
				lOp.StartAsync(() => m_root.TelephonyClient.TransferToNumber(
										m_line.GuidStrVirtualLine,
										m_line.GuidStr,
										GuidStr,
										lOp.ConfChildGuidString,
										lOp.ConfMasterGuidString,
										(int)lMode,
										a_number.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE),
										a_makeCallParams.Incognito(),
										a_makeCallParams.UserUserInfo(),
										a_makeCallParams.CallDataSerialize(m_line.CnoService),
										null,
										lOp.AsyncKey), () =>
										{
											if (lOp.ConfMaster != null) { m_line.RemoveCall(lOp.ConfMaster, true); }
											if (lOp.ConfChild != null) { m_line.RemoveCall(lOp.ConfChild, true); }
										});
			}
			catch
			{
				if (lOp.ConfMaster != null) { m_line.RemoveCall(lOp.ConfMaster, true); }
				if (lOp.ConfChild != null) { m_line.RemoveCall(lOp.ConfChild, true); }
				lOp.Reset();
				throw;
			}
			return lOp;
		}

		/// <summary>
		/// Paired with <see cref="EndConferenceSetup(System.IAsyncResult, out IATTCall)"/> implements the Task-based Asynchronous Pattern.
		/// </summary>
		/// <param name="a_otherConsultationCall">The call to transfer with.</param>
		/// <param name="a_makeCallParams">The conference call parameters.</param>
		/// <param name="a_callback">The async callback.</param>
		/// <param name="a_state">The code defined object given to the callback.</param>
		/// <returns>An instance of <see cref="CALBEREL.Atlas.Telephony.AsyncOperation.AsyncOperation"/>.</returns>
		internal IAsyncResult BeginConferenceSetup(IATTCall a_otherConsultationCall, ATTMakeCallParams a_makeCallParams, AsyncCallback a_callback, object a_state)
		{
			IntCall lOtherCall = a_otherConsultationCall as IntCall;
			if (lOtherCall == null)
			{
				throw new ArgumentNullException("a_otherConsultationCall", "IntCall.BeginConferenceSetup");
			}

			ThrowIdle();
			lOtherCall.ThrowIdle();

			m_root.ACTransfer(m_line.VirtualLine.Guid, enumTransferModes.TRANSFER_CONFERENCE, GetState(false), GetStateHistory(false), GetFlags(false), true);

			AsyncNewCallOperation lOp = new AsyncNewCallOperation("ConferenceSetup", a_callback, a_state, 1, a_makeCallParams);

			// Here index 0 holds the master call, not the child.
			lOp.ConfMasterIndex = 0;
			if (a_makeCallParams.GetCreateAsyncCalls(true, true))
			{
				lOp.Calls[0] = m_line.CreateNewCall(lOp.CallGuids[0], a_makeCallParams.GetAutoPublish(false));
				a_makeCallParams.FireOnPreCallPublish(lOp.Calls[0], 0);
			}

			try
			{
				lOp.StartAsync(() =>
				{
					if (State == enumCallStates.CS_ONHOLD)
					{
						m_root.TelephonyClient.TransferToCall(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, null, lOp.ConfMasterGuidString, (int)enumTransferModes.TRANSFER_CONFERENCE, lOtherCall.GuidStr, null, null, lOp.AsyncKey);
					}
					else if (lOtherCall.State == enumCallStates.CS_ONHOLD)
					{
						m_root.TelephonyClient.TransferToCall(m_line.GuidStrVirtualLine, m_line.GuidStr, lOtherCall.GuidStr, null, lOp.ConfMasterGuidString, (int)enumTransferModes.TRANSFER_CONFERENCE, GuidStr, null, null, lOp.AsyncKey);
					}
					else
					{
						throw new ATTCallException(ResX.Ids_Ex_call_InvalidStateObj);
					}
				},
				() =>
				{
					// Calls[0] may be null when no call was created ahead of time, and RemoveCall
					// is passed that null.
					if (lOp.Calls.Length > 0) { m_line.RemoveCall(lOp.Calls[0], true); }
				});
			}
			catch
			{
				if (lOp.Calls.Length > 0) { m_line.RemoveCall(lOp.Calls[0], true); }
				lOp.Reset();
				throw;
			}
			return lOp;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
			MessageId = "0", Justification = "Argument is not used")]
		internal IATTCall EndConferenceSetup(IAsyncResult a_result, out IATTCall a_confMasterCall)
		{
			AsyncNewCallOperation lOp = AsyncNewCallOperation.ValidateEndFunction("ConferenceSetup", a_result);
			a_confMasterCall = null;
			try
			{
				lOp.EndInvoke();
				// Both calls are published only after the server has confirmed; failure removes
				// them and rethrows.
				m_line.PublishNewCall(lOp.ConfMaster);
				m_line.PublishNewCall(lOp.ConfChild);
			}
			catch
			{
				m_line.RemoveCall(lOp.ConfMaster, true);
				m_line.RemoveCall(lOp.ConfChild, true);
				throw;
			}
			a_confMasterCall = lOp.ConfMaster;
			if (a_confMasterCall == null)
			{
				a_confMasterCall = m_line.FindCall(lOp.ConfMasterGuid);
			}
			IntCall lChild = lOp.ConfChild;
			if (lChild == null)
			{
				lChild = m_line.FindCall(lOp.ConfChildGuid);
			}
			return lChild;
		}

		private IATTCall[] EndConferenceSetup2(IAsyncResult a_result)
		{
			IATTCall[] lCalls = new IATTCall[2];
			// Result order: the child in slot 0, the master in slot 1.
			lCalls[0] = this.EndConferenceSetup(a_result, out lCalls[1]);
			return lCalls;
		}

		private IATTCall EndConferenceSetup1(IAsyncResult a_result)
		{
			IATTCall lCall;
			this.EndConferenceSetup(a_result, out lCall);
			return lCall;
		}

		/// <summary>
		/// Implements Task-based Asynchronous Pattern. Like <see cref="TransferBlind" />, but can be awaited.
		/// </summary>
		/// <param name="a_number">The number to make the new call to.</param>
		/// <param name="a_makeCallParams">The conference call parameters.</param>
		/// <param name="a_bAutoConnect">Gibt an, ob der Anruf direkt durchgestellt werden soll oder hinter einem Halteanruftaster am Apparat anklingeln soll.</param>
		/// <returns>The awaitable task with Done() result parameter if the operation completes successfully,
		/// or with Aborted(exception) result parameter if the operation fails. Guaranteed are non-null! values contained in the first item
		/// if Done is returned.</returns>
		public Task<IATTCall[]> ConferenceSetupAsync(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams, bool a_bAutoConnect)
		{
			return Task.Factory.FromAsync<ATTCallNumber, ATTMakeCallParams, bool, IATTCall[]>(BeginConferenceSetup, EndConferenceSetup2, a_number, a_makeCallParams, a_bAutoConnect, null);
		}

		/// <summary>
		/// Implements Task-based Asynchronous Pattern. Like <see cref="TransferBlind" />, but can be awaited.
		/// </summary>
		/// <param name="a_otherConsultationCall">The call to conference with.</param>
		/// <param name="a_makeCallParams">The conference call parameters.</param>
		/// <returns>The awaitable task with Done() result parameter if the operation completes successfully,
		/// or with Aborted(exception) result parameter if the operation fails.</returns>
		public Task<IATTCall> ConferenceSetupAsync(IATTCall a_otherConsultationCall, ATTMakeCallParams a_makeCallParams)
		{
			return Task.Factory.FromAsync<IATTCall, ATTMakeCallParams, IATTCall>(BeginConferenceSetup, EndConferenceSetup1, a_otherConsultationCall, a_makeCallParams, null);
		}

		/// <summary>
		/// Paired with <see cref="EndConferenceConnect"/> implements the Task-based Asynchronous Pattern.
		/// </summary>
		/// <param name="a_otherCall">A second call that holds the second conference party to be joined.</param>
		/// <param name="a_callback">The async callback.</param>
		/// <param name="a_state">The code defined object given to the callback.</param>
		/// <returns>An instance of <see cref="CALBEREL.Atlas.Telephony.AsyncOperation.AsyncOperation"/>.</returns>
		internal IAsyncResult BeginConferenceConnect(IATTCall a_otherCall, AsyncCallback a_callback, object a_state)
		{
			IntCall lOtherCall = a_otherCall as IntCall;
			if (lOtherCall == null)
			{
				throw new ArgumentNullException("a_otherCall", "IntCall.BeginConferenceConnect");
			}

			m_root.ACTransfer(m_line.VirtualLine.Guid, enumTransferModes.TRANSFER_CONFERENCE, GetState(false), GetStateHistory(false), GetFlags(false), true);

			AsyncOperation lOp = new AsyncOperation("ConferenceConnect", a_callback, a_state);
			try
			{
				lOp.StartAsync(() =>
				{
					if ((GetFlags(true) & enumCallStateFlags.CSA_CONF_MASTER) != 0)
					{
						m_root.TelephonyClient.TransferToCall(m_line.GuidStrVirtualLine, m_line.GuidStr, lOtherCall.GuidStr, null, null, (int)enumTransferModes.TRANSFER_CONFERENCE, GuidStr, null, null, lOp.AsyncKey);
					}
					else if ((lOtherCall.GetFlags(true) & enumCallStateFlags.CSA_CONF_MASTER) != 0)
					{
						m_root.TelephonyClient.TransferToCall(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, null, null, (int)enumTransferModes.TRANSFER_CONFERENCE, lOtherCall.GuidStr, null, null, lOp.AsyncKey);
					}
					else
					{
						throw new ATTCallException(ResX.Ids_Ex_call_InvalidStateObj);
					}
				});
			}
			catch
			{
				lOp.Reset();
				throw;
			}
			return lOp;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
			MessageId = "0", Justification = "Argument is not used")]
		internal void EndConferenceConnect(IAsyncResult a_result)
		{
			AsyncOperation lOp = AsyncOperation.ValidateEndFunction("ConferenceConnect", a_result);
			lOp.EndInvoke();
		}

		/// <summary>
		/// Implements Task-based Asynchronous Pattern. Like <see cref="TransferConferenceConnect" />, but can be awaited.
		/// </summary>
		/// <param name="a_otherCall">A second call that holds the second conference party to be joined with this one.</param>
		/// <returns>The awaitable task with Done() result parameter if the operation completes successfully,
		/// or with Aborted(exception) result parameter if the operation fails.</returns>
		public Task ConferenceConnectAsync(IATTCall a_otherCall)
		{
			return Task.Factory.FromAsync<IATTCall>(BeginConferenceConnect, EndConferenceConnect, a_otherCall, null);
		}

		/// <summary>
		/// Paired with <see cref="EndPhoneHandover"/> implements the Task-based Asynchronous Pattern.
		/// </summary>
		/// <param name="a_destination">The destination of the 'phone handover'; either an PBX paging extension member number or
		/// a predefined extension member number.</param>
		/// <param name="a_callback">The async callback.</param>
		/// <param name="a_state">The code defined object given to the callback.</param>
		/// <returns>An instance of <see cref="CALBEREL.Atlas.Telephony.AsyncOperation.AsyncOperation"/>.</returns>
		internal IAsyncResult BeginPhoneHandover(string a_destination, AsyncCallback a_callback, object a_state)
		{
			// The rights check uses the blind transfer mode, but the request is sent as a phone
			// handover.
			m_root.ACTransfer(m_line.VirtualLine.Guid, enumTransferModes.TRANSFER_BLIND, GetState(false), GetStateHistory(false), GetFlags(false), true);

			AsyncOperation lOp = new AsyncOperation("PhoneHandover", a_callback, a_state);
			try
			{
				lOp.StartAsync(() => m_root.TelephonyClient.TransferToTarget(m_line.GuidStrVirtualLine, m_line.GuidStr, GuidStr, (int)enumTransferModes.TRANSFER_HANDOVER, a_destination, null, lOp.AsyncKey));
			}
			catch
			{
				lOp.Reset();
				throw;
			}
			return lOp;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
			MessageId = "0", Justification = "Argument is not used")]
		internal void EndPhoneHandover(IAsyncResult a_result)
		{
			AsyncOperation lOp = AsyncOperation.ValidateEndFunction("PhoneHandover", a_result);
			lOp.EndInvoke();
		}

		/// <summary>
		/// Implements Task-based Asynchronous Pattern, but can be awaited.
		/// </summary>
		/// <param name="a_destination">The destination of the 'phone handover'; either an PBX paging extension member number or
		/// a predefined extension member number.</param>
		/// <returns>The awaitable task with Done() result parameter if the operation completes successfully,
		/// or with Aborted(exception) result parameter if the operation fails.</returns>
		public Task PhoneHandoverAsync(string a_destination = null)
		{
			return Task.Factory.FromAsync<string>(BeginPhoneHandover, EndPhoneHandover, a_destination, null);
		}

		#endregion
		//---------------------------------------------------------------------
		#region Events

		/// <summary>
		/// Tritt auf, wenn die Informationen des Anrufs sich ändern.
		/// </summary>
		public event ATTOnCallChangeEventHandler OnCallChange;

		/// <summary>
		/// Tritt auf, wenn ein Systemfehler im Zusammenhang mit diesem Anruf auftritt.
		/// </summary>
		public event ATTOnCallErrorEventHandler OnCallError;
		#endregion

		//---------------------------------------------------------------------
		internal void UpdateHistory(enumCallNumbers a_nChangedNumbers = enumCallNumbers.CN_ALL_MASK, enumCallInfo a_nChangedInfos = enumCallInfo.CALLINFO_MASK)
		{
			try
			{
				// Two ways to keep history: with the capability flag the line's transfer list is
				// the source, otherwise every new partner number is appended locally.
				if (m_line.CapsPartnerNumberHistory)
				{
					var lActNumber = GetCallNumberPartner(false, true);
					// With the capability flag, the current partner seeds the history only while
					// it is empty; later entries come from the transfer list.
					if ((a_nChangedNumbers & enumCallNumbers.CN_PARTNER) != 0 &&
						m_partnerNumberHistory.Count == 0 &&
						!ATTCallNumber.IsNullOrEmpty(lActNumber))
					{
						m_partnerNumberHistory.Add(Tuple.Create(ATTCallNumber.ReadOnly(lActNumber), (bool?)null));
					}

					if ((a_nChangedInfos & enumCallInfo.CALLINFO_TRANSFERS_NUMBER) != 0)
					{
						var tTransfers = CallTransfers.Where(p =>
							p.PartyType == enumCallNumbers.CN_PARTNER &&
							!ATTCallNumber.IsNullOrEmpty(p.Number));

						var lResultList = new List<Tuple<ATTCallNumber, bool?>>();
						foreach (var lParty in tTransfers)
						{
							// Keeps the tuple that already carries a validity verdict, so the
							// filter is not run again for known numbers.
							var tExist = m_partnerNumberHistory.FirstOrDefault(x => x.Item1.Equals(lParty.Number) && x.Item2.HasValue);
							if (tExist != null)
							{
								lResultList.Add(tExist);
							}
							else
							{
								lResultList.Add(Tuple.Create(ATTCallNumber.ReadOnly(lParty.Number), (bool?)null));
							}
						}

						// When the current partner is empty but transfers exist, an empty entry is
						// appended so the newest position shows that no partner is current.
						if (lResultList.Count > 0 && lActNumber != null && lActNumber.IsEmpty)
						{
							lResultList.Add(Tuple.Create(ATTCallNumber.ReadOnly(ATTCallNumber.Empty), (bool?)null));
						}

						Log.TRACE(() => string.Format("CALLINFO_TRANSFERS_NUMBER: cnt={0}, first={1}, last={2}",
							lResultList.Count,
							lResultList.FirstOrDefault(),
							lResultList.LastOrDefault()));

						// An empty transfer result leaves the old history alone and never replaces
						// it with nothing.
						if (lResultList.Count > 0)
						{
							m_partnerNumberHistory.Swap(lResultList);
						}
					}
				}
				else
				{
					if ((a_nChangedNumbers & enumCallNumbers.CN_PARTNER) != 0)
					{
						var lActNumber = GetCallNumberPartner(false, true);
						if (lActNumber != null)
						{
							var lLastNumber = m_partnerNumberHistory.LastOrDefault();
							// Without the capability flag a number is appended only when it
							// differs from the last entry; an empty number never starts the
							// history.
							if (lLastNumber == null && !lActNumber.IsEmpty ||
								lLastNumber != null && lLastNumber.Item1?.Equals(lActNumber) == false)
							{
								m_partnerNumberHistory.Add(Tuple.Create(ATTCallNumber.ReadOnly(lActNumber), (bool?)null));
							}
						}
					}

					if ((a_nChangedInfos & enumCallInfo.CALLINFO_PARTNER_NAME) != 0)
					{
						var lActParty = GetCallParty(enumCallNumbers.CN_PARTNER, true);
						if (lActParty != null && !ATTCallNumber.IsNullOrEmpty(lActParty.Number) && !string.IsNullOrWhiteSpace(lActParty.Name))
						{
							// The party history is searched by number, but a changed name is
							// inserted at the front, so the newest party for a number is found
							// first.
							var lLastParty = m_partnerPartyHistory.FirstOrDefault(p => p.Number.Equals(lActParty.Number));
							if (lLastParty == null || !lLastParty.Equals(lActParty))
							{
								// Older parties with the same number remain behind it and are
								// shadowed by FirstOrDefault.
								m_partnerPartyHistory.Insert(0, lActParty);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntCall.UpdateHistory", e);
			}
		}

		internal void UpdateTimeConnected(enumCallStates? a_nNewState = null)
		{
			try
			{
				// if we was connected already do nothing
				if (m_dtConnected != DateTime.MinValue)
				{
					return;
				}

				if (a_nNewState != null)
				{
					if (a_nNewState.Value != enumCallStates.CS_CONNECTED)
					{
						return;
					}
					// A live change to Connected stores the local receive time.
					m_dtConnected = DateTime.UtcNow;
				}
				else
				{
					// be prepared if the call changes to connected after this client was forming out (like when an call reconnection happens because of
					// roundtrip from this client)

					if (m_activeSnapShot != null &&
						(m_activeSnapShot.CallStateHistory[m_hCall] & enumCallStates.CS_CONNECTED) != 0)
					{
						m_dtConnected = TimeStarted;
					}
				}
			}
			catch (Exception e)
			{
				ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntCall.UpdateTimeConnected", e);
			}
		}

		/// <summary>
		/// Feuert das OnCallChange-Ereignis des Anrufs.
		/// </summary>
		internal void FireOnCallChange(enumCallStates a_nNewState, enumCallStates a_nOldState, enumCallStateFlags a_nNewFlags, enumCallStateFlags a_nOldFlags, enumCallChange a_nCallChange, enumCallNumbers a_nChangedNumbers, enumCallInfo a_nChangedInfos)
		{
			// Once the call is idle it fires nothing more, including the Idle change itself a
			// second time.
			if (m_bIdle)
				return; // shuts up local errors after Drop

			UpdateTimeConnected(a_nNewState);

			try
			{
				// NO destructing order here: if OnCallChange handler reads informations it expectes given data (handover for example in delete event)

				if (a_nNewState == enumCallStates.CS_IDLE)
				{
					// The idle flag is set before handlers run, so handlers see IsIdle, while
					// State still resolves to Idle through IsIdle.
					m_bIdle = true; // must be released by snapshothandling, although here will be created new snapshots all the time
					string lStr = "hCall=" + m_hCall;
					if (m_activeSnapShot != null)
					{
						// Detaches a private clone of the snapshot for this call, so handlers can
						// still read its last data after the line drops it.
						var lSnap = m_activeSnapShot.Clone[lStr];
						m_activeSnapShot = lSnap as PhoneSnapShotClass;
					}
				}
			}
			catch (Exception e)
			{
				ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntCall.FireOnCallChange", e);
				// If cloning fails, the snapshot is dropped and readers then get Unknown or Empty
				// values.
				m_activeSnapShot = null;
			}

			// State and time updates happen even when the call is not published, but handlers are
			// notified only for published calls.
			if (!IsPublished)
				return;

			try
			{
				if (OnCallChange != null)
				{
					// Handler exceptions are logged and swallowed, so one failing subscriber
					// cannot break event delivery.
					OnCallChange(this, a_nNewState, a_nOldState, a_nNewFlags, a_nOldFlags, a_nCallChange, a_nChangedNumbers, a_nChangedInfos);
				}
			}
			catch (Exception lEx)
			{
				ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntCall.FireOnCallChange", "OnCallChange failed: {0}", lEx);
			}
		}

		/// <summary>
		/// Feuert das OnCallError-Ereignis des Anrufs.
		/// </summary>
		internal void FireOnError(enumTelErrors a_nError, String a_sText)
		{
			// Errors reported after the call goes idle are dropped.
			if (m_bIdle)
				return; // shuts up local errors after Drop

			try
			{
				if (OnCallError != null)
				{
					OnCallError(this, a_nError, Services.ParseAndLocalizeError(a_nError, a_sText).Item1);
				}
			}
			catch(Exception lEx)
			{
				ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntCall.FireOnError",
					"OnCallError failed: {0}", lEx);
			}
		}

		//---------------------------------------------------------------------
		#region IATTCallEvents Members

		/// <summary>
		/// Gibt die letzte Fehlerinformation des Anrufs zurück.
		/// </summary>
		public enumTelErrors LastError
		{
			get
			{
				try
				{
					enumTelErrors lErrorInfo;
					if (GetInfoT<enumTelErrors>(enumCallInfo.CALLINFO_LAST_ERROR, out lErrorInfo))
					{
						return lErrorInfo;
					}
				}
				catch
				{
				}
				return (enumTelErrors)0;
			}
		}

		/// <summary>
		/// Gibt die Rufnummer des Begleitanrufs zurück.
		/// </summary>
		public ATTCallNumber AssistedNumber
		{
			get
			{
				try
				{
					string lValue;
					if (GetInfoT<string>(enumCallInfo.CALLINFO_ASSISTED_NUMBER, out lValue))
					{
						return new ATTCallNumber(lValue, m_line.CnoService, enumCallNumbers.CN_PARTNER, false);
					}
				}
				catch
				{
				}
				return null;
			}
		}

		/// <summary>
		/// Gibt eine Standardanrufhistorie als formatierte Zeichenfolge zurück.
		/// </summary>
		/// <returns>Eine formatierte Zeichenfolge der Anrufhistorie.</returns>
		public string FormatCallHistory()
		{
			return ATTCltRoot.FormatCallHistory(this, true, null, false);
		}
		#endregion
	}
}
