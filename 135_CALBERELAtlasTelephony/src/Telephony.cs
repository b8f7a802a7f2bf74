using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// Delegat Callback für Event 'OnDisconnect'.
    /// </summary>
    /// <param name="a_connection">Betroffene Connection.</param>
    /// <param name="a_nServiceChangeReason">Grund der Service Statusänderung.</param>
    public delegate void ATTOnDisconnectEventHandler(
        IATTConnection a_connection,
        enumServiceChangeReason a_nServiceChangeReason);

    /// <summary>
    /// Delegat Callback für Event 'OnLineAdd'.
    /// </summary>
    /// <param name="a_virtualLine">Betroffene virtualLine.</param>
    /// <param name="a_line">Hinzugefügte Line.</param>
    /// <param name="a_nServiceChangeReason">Grund der Service Statusänderung.</param>
    public delegate void ATTOnLineAddEventHandler(
        IATTVirtualLine a_virtualLine,
        IATTLine a_line,
        enumServiceChangeReason a_nServiceChangeReason);

    /// <summary>
    /// Delegat Callback für Event 'OnLineChange'.
    /// </summary>
    /// <param name="a_line">Betroffene Line.</param>
    /// <param name="a_nNewState">Neuer Zustand.</param>
    /// <param name="a_nOldState">Alter Zustand.</param>
    /// <param name="a_nLineChange">Art der Änderung.</param>
    /// <param name="a_nChangedFeatures">Mit der Änderung betroffene Features.</param>
    public delegate void ATTOnLineChangeEventHandler(
        IATTLine a_line,
        enumLineStates a_nNewState,
        enumLineStates a_nOldState,
        enumLineChange a_nLineChange,
        enumFeatures a_nChangedFeatures);

    /// <summary>
    /// Delegat Callback für Event 'OnLineClose.
    /// </summary>
    /// <param name="a_line">Betroffene Line.</param>
    /// <param name="a_nError">Fehler Code für nicht ordnungsgemäßen Abbau.</param>
    /// <param name="a_sText">Dazugehöriger Fehlertext.</param>
    /// <param name="a_nServiceChangeReason">Grund der Service Statusänderung.</param>
    public delegate void ATTOnLineCloseEventHandler(
        IATTLine a_line,
        enumTelErrors a_nError,
        string a_sText,
        enumServiceChangeReason a_nServiceChangeReason);

    /// <summary>
    /// Delegat Callback für Event 'OnLineError'.
    /// </summary>
    /// <param name="a_line">Betroffene Line.</param>
    /// <param name="a_nError">Fehler.</param>
    /// <param name="a_sText">Dazugehöriger Fehlertext.</param>
    public delegate void ATTOnLineErrorEventHandler(
        IATTLine a_line,
        enumTelErrors a_nError,
        string a_sText);

    /// <summary>
    /// Delegat Callback für Event 'OnLineRemove'.
    /// </summary>
    /// <param name="a_virtualLine">Betroffene virtualLine.</param>
    /// <param name="a_line">Entfernte Line.</param>
    /// <param name="a_nServiceChangeReason">Grund der Service Statusänderung.</param>
    public delegate void ATTOnLineRemoveEventHandler(
        IATTVirtualLine a_virtualLine,
        IATTLine a_line,
        enumServiceChangeReason a_nServiceChangeReason);

    /// <summary>
    /// Delegat Callback für Event 'OnPBXLineChange'.
    /// </summary>
    /// <param name="a_line">Betroffene Line.</param>
    /// <param name="a_nServiceChangeReason">Grund der Service Statusänderung.</param>
    /// <param name="a_bAutoReopen">Get/Set. Ob ein Refresh der Line automatisch ausgeführt werden soll.</param>
    public delegate void ATTOnPBXLineChangeEventHandler(
        IATTLine a_line,
        enumServiceChangeReason a_nServiceChangeReason,
        ref bool a_bAutoReopen);

    /// <summary>
    /// Delegat Callback für Event 'OnPhoneError'.
    /// </summary>
    /// <param name="a_phone">Betroffenes Phone.</param>
    /// <param name="a_nError">Fehler.</param>
    /// <param name="a_sText">Dazugehöriger Fehlertext.</param>
    public delegate void ATTOnPhoneErrorEventHandler(
        IATTPhone a_phone,
        enumTelErrors a_nError,
        string a_sText);

    /// <summary>
    /// Delegat Callback für Event 'OnQueryConfig'.
    /// </summary>
    /// <param name="a_virtualLine">Betroffene virtualLine.</param>
    /// <param name="nConfigChangeReason">Grund der Konfigurationsänderung.</param>
    /// <param name="a_nConfigChangeMode">Get. Wie eine Konfigurationsänderung gehandhabt werden soll.</param>
    /// <param name="a_sAddress">Optional gesetzt falls anderer Nebenstellenuser gewusnscht ist.</param>
    public delegate void ATTOnQueryConfigEventHandler(
        IATTVirtualLine a_virtualLine,
        enumConfigChangeReason nConfigChangeReason,
        out enumConfigChangeMode a_nConfigChangeMode,
        out string a_sAddress);

    /// <summary>
    /// Delegat Callback für Event 'OnQueryConfigSelect'.
    /// </summary>
    /// <param name="a_virtualLine">Betroffene virtualLine.</param>
    /// <param name="nConfigChangeReason">Grund der Konfigurationsänderung.</param>
    /// <param name="a_PBXLines">Verfügbare PBX Lines.</param>
    /// <param name="a_nConfigChangeMode">Get. Wie eine Konfigurationsänderung gehandhabt werden soll.</param>
    /// <param name="a_PBXLineGuid">Get. Guid einer PBX Line.</param>
    public delegate void ATTOnQueryConfigSelectEventHandler(
        IATTVirtualLine a_virtualLine,
        enumConfigChangeReason nConfigChangeReason,
        ATTLineInfoList a_PBXLines,
        out enumConfigChangeMode a_nConfigChangeMode,
        out CALBEREL.Atlas.ATGuid a_PBXLineGuid);

    /// <summary>
    /// Delegat Callback für Event 'OnVirtualLineAdd'.
    /// </summary>
    /// <param name="a_connection">Betroffene Connection.</param>
    /// <param name="a_virtualLine">Hinzugefügte virtualLine.</param>
    /// <param name="a_nServiceChangeReason">Grund der Service Statusänderung.</param>
    public delegate void ATTOnVirtualLineAddEventHandler(
        IATTConnection a_connection,
        IATTVirtualLine a_virtualLine,
        enumServiceChangeReason a_nServiceChangeReason);

    /// <summary>
    /// Delegat Callback für Event 'OnVirtualLineChange'.
    /// </summary>
    /// <param name="a_virtualLine">Betroffene virtualLine.</param>
    /// <param name="a_nVirtualLineChange">Grund der Änderung.</param>
    public delegate void ATTOnVirtualLineChangeEventHandler(
        IATTVirtualLine a_virtualLine,
        enumVirtualLineChange a_nVirtualLineChange);

    /// <summary>
    /// Delegat Callback für Event 'OnVirtualLineDeinit'.
    /// </summary>
    /// <param name="a_virtualLine">Betroffene virtualLine.</param>
    /// <param name="a_nServiceChangeReason">Grund der Service Statusänderung.</param>
    public delegate void ATTOnVirtualLineDeinitEventHandler(
        IATTVirtualLine a_virtualLine,
        enumServiceChangeReason a_nServiceChangeReason);

    /// <summary>
    /// Delegat Callback für Event 'OnVirtualLineRemove'.
    /// </summary>
    /// <param name="a_connection">Betroffene Connection.</param>
    /// <param name="a_virtualLine">Entfernte virtualLine.</param>
    /// <param name="a_nServiceChangeReason">Grund der Service Statusänderung.</param>
    public delegate void ATTOnVirtualLineRemoveEventHandler(
        IATTConnection a_connection,
        IATTVirtualLine a_virtualLine,
        enumServiceChangeReason a_nServiceChangeReason);

    /// <summary>
    /// Agent Interface.
    /// </summary>
    public interface IATTAgent : CALBEREL.Atlas.Model.IATExtensibleObject<IATTAgent>
    {
        /// <summary>Agent Zustand geändert.</summary>
        event ATTOnAgentChangeEventHandler OnAgentChange;

        /// <summary>Agent Fehler.</summary>
        event ATTOnAgentErrorEventHandler OnAgentError;

        /// <summary>Benutzerdefinierte Daten.</summary>
        object Tag { get; set; }

        /// <summary>Zugehörige Line.</summary>
        IATTLine Line { get; }

        /// <summary>Gültige Zustände.</summary>
        enumAgentStates ValidStates { get; }

        /// <summary>Gültige neue Zustände.</summary>
        enumAgentStates ValidNewStates { get; }

        /// <summary>Ob aktiviert.</summary>
        bool IsEnabled { get; }

        /// <summary>Ob in Service.</summary>
        bool IsInService { get; }

        /// <summary>Aktivität.</summary>
        string Activity { get; }

        /// <summary>Anmelden.</summary>
        /// <param name="a_sAgentID">Agent ID.</param>
        /// <param name="a_sAgentPIN">Agent PIN.</param>
        void Login(string a_sAgentID, string a_sAgentPIN);

        /// <summary>Abmelden.</summary>
        void Logoff();

        /// <summary>Zustand.</summary>
        enumAgentStates State { get; set; }

        /// <summary>Ob Anmelden möglich ist.</summary>
        bool CanLogin { get; }

        /// <summary>Anmelden asynchron.</summary>
        /// <param name="a_sAgentID">Agent ID.</param>
        /// <param name="a_sAgentPIN">Agent PIN.</param>
        /// <returns>Task.</returns>
        Task LoginAsync(string a_sAgentID, string a_sAgentPIN);

        /// <summary>Ob Abmelden möglich ist.</summary>
        bool CanLogoff { get; }

        /// <summary>Abmelden asynchron.</summary>
        /// <returns>Task.</returns>
        Task LogoffAsync();

        /// <summary>Ob Zustand gesetzt werden kann.</summary>
        bool CanSetState { get; }

        /// <summary>Zustand asynchron setzen.</summary>
        /// <param name="a_state">Neuer Zustand.</param>
        /// <returns>Task.</returns>
        Task SetStateAsync(enumAgentStates a_state);
    }

    /// <summary>
    /// Merge Funktionen für AuxSrvEventsBatch.
    /// </summary>
    public interface IATTAuxSrvEventsBatchDataMerge
    {
        /// <summary>
        /// Merge Funktion.
        /// </summary>
        /// <param name="a_key">Aktueller Key.</param>
        /// <param name="a_batchData">Aktuelles Info aus Stapel.</param>
        /// <param name="a_newData">Neues Info das verarbeitet werden soll.</param>
        /// <returns>BatchData oder NewData falls bereits in Stapel vorhanden.</returns>
        object MergeKeyData(string a_key, object a_batchData, object a_newData);
    }

    /// <summary>
    /// Call Interface.
    /// </summary>
    public interface IATTCall : CALBEREL.Atlas.Model.IATExtensibleObject<IATTCall>
    {
        /// <summary>Call geändert.</summary>
        event ATTOnCallChangeEventHandler OnCallChange;

        /// <summary>Call Fehler.</summary>
        event ATTOnCallErrorEventHandler OnCallError;

        /// <summary>Momentaufnahme des Calls.</summary>
        /// <param name="a_cnoFormat">Format der Rufnummern.</param>
        /// <returns>Serialisierte Daten.</returns>
        ATTCallSerial SnapShot(enumCallNumberFormat a_cnoFormat = default(enumCallNumberFormat));

        /// <summary>Guid.</summary>
        ATGuid Guid { get; }

        /// <summary>Benutzerdefinierte Daten.</summary>
        object Tag { get; set; }

        /// <summary>Zugehörige Line.</summary>
        IATTLine Line { get; }

        /// <summary>Zustand.</summary>
        enumCallStates State { get; }

        /// <summary>Flags.</summary>
        enumCallStateFlags Flags { get; }

        /// <summary>Weitere Flags.</summary>
        enumCallStateFlags2 Flags2 { get; }

        /// <summary>Bisherige Zustände.</summary>
        enumCallStates StateHistory { get; }

        /// <summary>Bisherige Flags.</summary>
        enumCallStateFlags FlagsHistory { get; }

        /// <summary>Transfer Modi.</summary>
        enumTransferModes TransferModes { get; }

        /// <summary>Complete Modi.</summary>
        enumCompleteModes CompleteModes { get; }

        /// <summary>Ob Idle.</summary>
        bool IsIdle { get; }

        /// <summary>Ob veröffentlicht.</summary>
        bool IsPublished { get; }

        /// <summary>Formatiert die Call Historie.</summary>
        /// <returns>Text.</returns>
        string FormatCallHistory();

        /// <summary>Rufnummer.</summary>
        /// <param name="a_nType">Typ.</param>
        /// <returns>Rufnummer.</returns>
        ATTCallNumber CallNumber(enumCallNumbers a_nType);

        /// <summary>Teilnehmer.</summary>
        /// <param name="a_nParty">Teilnehmer Typ.</param>
        /// <returns>Teilnehmer.</returns>
        ATTCallParty CallParty(enumCallNumbers a_nParty);

        /// <summary>Unformatierte Rufnummer.</summary>
        /// <param name="a_nType">Typ.</param>
        /// <returns>Rufnummer.</returns>
        string RawCallNumber(enumCallNumbers a_nType);

        /// <summary>Historie der Partnerrufnummern.</summary>
        ATTCallNumber[] PartnerNumberHistory { get; }

        /// <summary>Gültige Partnerrufnummer aus Historie.</summary>
        /// <param name="a_filter">Filter.</param>
        /// <returns>Rufnummer.</returns>
        Task<ATTCallNumber> GetValidPartnerNumberFromHistoryAsync(ATTCallNumberFilter a_filter = null);

        /// <summary>Partner aus Historie.</summary>
        /// <param name="a_number">Rufnummer.</param>
        /// <returns>Teilnehmer.</returns>
        ATTCallParty GetPartnerPartyFromHistory(ATTCallNumber a_number);

        /// <summary>Infos.</summary>
        enumCallInfo Infos { get; }

        /// <summary>Nur lesbare Infos.</summary>
        enumCallInfo InfosReadonly { get; }

        /// <summary>Info lesen.</summary>
        /// <param name="a_nType">Typ.</param>
        /// <param name="a_value">Wert.</param>
        void GetInfo(enumCallInfo a_nType, out object a_value);

        /// <summary>Info setzen.</summary>
        /// <param name="a_nType">Typ.</param>
        /// <param name="a_newValue">Neuer Wert.</param>
        void SetInfo(enumCallInfo a_nType, object a_newValue);

        /// <summary>Startzeit.</summary>
        DateTime TimeStarted { get; }

        /// <summary>Endzeit.</summary>
        DateTime TimeFinished { get; }

        /// <summary>Verbindungszeit.</summary>
        DateTime TimeConnected { get; }

        /// <summary>Verbindungsdauer.</summary>
        TimeSpan TimeSpanConnected { get; }

        /// <summary>Call Daten.</summary>
        ATTCallData CallData { get; set; }

        /// <summary>Transfers.</summary>
        ATTCallPartyList CallTransfers { get; }

        /// <summary>Teilnehmerliste.</summary>
        ATTCallPartyList CallPartyList { get; }

        /// <summary>Alle Teilnehmer.</summary>
        /// <param name="a_nParty">Teilnehmer Typ.</param>
        /// <returns>Teilnehmerliste.</returns>
        ATTCallPartyList GetCallPartyAll(enumCallNumbers a_nParty = enumCallNumbers.CN_ALL_MASK);

        /// <summary>Call ID.</summary>
        string CallID { get; }

        /// <summary>Zugehörige Call ID.</summary>
        string RelatedCallID { get; }

        /// <summary>Park Adresse.</summary>
        string ParkAddress { get; }

        /// <summary>Partner Calls.</summary>
        ATTPartnerCallList PartnerCalls { get; }

        /// <summary>Trunk ID.</summary>
        string TrunkID { get; }

        /// <summary>Letzter Fehler.</summary>
        enumTelErrors LastError { get; }

        /// <summary>Assisted Rufnummer.</summary>
        ATTCallNumber AssistedNumber { get; }

        /// <summary>Call Tracking.</summary>
        ATTCallTracking CallTracking { get; set; }

        /// <summary>Konferenz Calls.</summary>
        /// <returns>Callliste.</returns>
        ATTCallList ConferenceCalls();

        /// <summary>Ob Wählen möglich ist.</summary>
        bool CanDial { get; }

        /// <summary>Wählen.</summary>
        /// <param name="a_number">Rufnummer.</param>
        void Dial(ATTCallNumber a_number);

        /// <summary>Ziffern wählen.</summary>
        /// <param name="a_sDigits">Ziffern.</param>
        void DialDigits(string a_sDigits);

        /// <summary>Ziffern wählen asynchron.</summary>
        /// <param name="a_sDigits">Ziffern.</param>
        /// <returns>Task.</returns>
        Task DialDigitsAsync(string a_sDigits);

        /// <summary>Wählen asynchron.</summary>
        /// <param name="a_number">Rufnummer.</param>
        /// <returns>Task.</returns>
        Task DialAsync(ATTCallNumber a_number);

        /// <summary>Ob Auflegen möglich ist.</summary>
        bool CanDrop { get; }

        /// <summary>Auflegen.</summary>
        /// <param name="a_sUserUserInfo">User-User Info.</param>
        void Drop(string a_sUserUserInfo = null);

        /// <summary>Auflegen asynchron.</summary>
        /// <param name="a_sUserUserInfo">User-User Info.</param>
        /// <returns>Task.</returns>
        Task DropAsync(string a_sUserUserInfo = null);

        /// <summary>Call beenden.</summary>
        /// <param name="a_sUserUserInfo">User-User Info.</param>
        void ClearCall(string a_sUserUserInfo = null);

        /// <summary>Complete.</summary>
        /// <param name="a_nMode">Modus.</param>
        /// <param name="a_sUserUserInfo">User-User Info.</param>
        void Complete(enumCompleteModes a_nMode, string a_sUserUserInfo = null);

        /// <summary>Ob Pickup möglich ist.</summary>
        bool CanPickup { get; }

        /// <summary>Pickup.</summary>
        void Pickup();

        /// <summary>Pickup asynchron.</summary>
        /// <returns>Task.</returns>
        Task PickupAsync();

        /// <summary>Ob Halten möglich ist.</summary>
        bool CanHold { get; }

        /// <summary>Halten.</summary>
        void TransferHold();

        /// <summary>Halten asynchron.</summary>
        /// <returns>Task.</returns>
        Task HoldAsync();

        /// <summary>Ob Makeln möglich ist.</summary>
        bool CanSwapHold { get; }

        /// <summary>Makeln.</summary>
        /// <param name="a_otherConsultationCall">Anderer Rückfrage Call.</param>
        void TransferSwapHold(IATTCall a_otherConsultationCall);

        /// <summary>Makeln asynchron.</summary>
        /// <param name="a_otherConsultationCall">Anderer Rückfrage Call.</param>
        /// <returns>Task.</returns>
        Task SwapHoldAsync(IATTCall a_otherConsultationCall);

        /// <summary>Parken.</summary>
        /// <param name="a_sAddress">Park Adresse.</param>
        /// <param name="a_bUseAddress">Adresse verwenden.</param>
        void TransferPark(ref string a_sAddress, bool a_bUseAddress);

        /// <summary>Ob Blind Transfer möglich ist.</summary>
        bool CanTransferBlind { get; }

        /// <summary>Blind Transfer.</summary>
        /// <param name="a_number">Rufnummer.</param>
        /// <param name="a_makeCallParams">Parameter.</param>
        void TransferBlind(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams = null);

        /// <summary>Blind Transfer asynchron.</summary>
        /// <param name="a_number">Rufnummer.</param>
        /// <param name="a_makeCallParams">Parameter.</param>
        /// <returns>Task.</returns>
        Task TransferBlindAsync(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams = null);

        /// <summary>Ob Umleiten möglich ist.</summary>
        bool CanRedirect { get; }

        /// <summary>Umleiten.</summary>
        /// <param name="a_number">Rufnummer.</param>
        /// <param name="a_makeCallParams">Parameter.</param>
        void TransferRedirect(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams = null);

        /// <summary>Umleiten.</summary>
        /// <param name="a_number">Rufnummer.</param>
        /// <param name="a_makeCallParams">Parameter.</param>
        /// <param name="a_bRedirectFromTrunk">Umleiten vom Trunk.</param>
        /// <param name="a_sNewCallerAddress">Neue Anruferadresse.</param>
        void TransferRedirect(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams, bool a_bRedirectFromTrunk, string a_sNewCallerAddress);

        /// <summary>Umleiten asynchron.</summary>
        /// <param name="a_number">Rufnummer.</param>
        /// <param name="a_makeCallParams">Parameter.</param>
        /// <returns>Task.</returns>
        Task RedirectAsync(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams = null);

        /// <summary>Ob Rückfrage möglich ist.</summary>
        bool CanConsultationSetup { get; }

        /// <summary>Rückfrage.</summary>
        /// <param name="a_newCallGuid">Guid des neuen Calls.</param>
        /// <param name="a_number">Rufnummer.</param>
        /// <param name="a_makeCallParams">Parameter.</param>
        void TransferConsultationSetup(ATGuid a_newCallGuid, ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams = null);

        /// <summary>Rückfrage asynchron.</summary>
        /// <param name="a_number">Rufnummer.</param>
        /// <param name="a_makeCallParams">Parameter.</param>
        /// <returns>Neuer Call.</returns>
        Task<IATTCall> ConsultationSetupAsync(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams = null);

        /// <summary>Ob Verbinden nach Rückfrage möglich ist.</summary>
        bool CanConsultationTransfer { get; }

        /// <summary>Verbinden nach Rückfrage.</summary>
        /// <param name="a_otherConsultationCall">Anderer Rückfrage Call.</param>
        void TransferConsultationComplete(IATTCall a_otherConsultationCall);

        /// <summary>Verbinden nach Rückfrage asynchron.</summary>
        /// <param name="a_otherConsultationCall">Anderer Rückfrage Call.</param>
        /// <returns>Task.</returns>
        Task ConsultationTransferAsync(IATTCall a_otherConsultationCall);

        /// <summary>Ob Konferenz möglich ist.</summary>
        bool CanConferenceSetup { get; }

        /// <summary>Konferenz aufbauen.</summary>
        /// <param name="a_newCallGuidConfMaster">Guid des Konferenz Masters.</param>
        /// <param name="a_newCallGuidConfChild">Guid des Konferenz Teilnehmers.</param>
        /// <param name="a_number">Rufnummer.</param>
        /// <param name="a_makeCallParams">Parameter.</param>
        /// <param name="a_bAutoConnect">Automatisch verbinden.</param>
        void TransferConferenceSetup(ATGuid a_newCallGuidConfMaster, ATGuid a_newCallGuidConfChild, ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams = null, bool a_bAutoConnect = false);

        /// <summary>Konferenz aufbauen.</summary>
        /// <param name="a_newCallGuidConfMaster">Guid des Konferenz Masters.</param>
        /// <param name="a_otherConsultationCall">Anderer Rückfrage Call.</param>
        void TransferConferenceSetup(ATGuid a_newCallGuidConfMaster, IATTCall a_otherConsultationCall);

        /// <summary>Teilnehmer zur Konferenz hinzufügen.</summary>
        /// <param name="a_newCall">Guid des neuen Calls.</param>
        /// <param name="a_number">Rufnummer.</param>
        /// <param name="a_makeCallParams">Parameter.</param>
        /// <param name="a_bAutoConnect">Automatisch verbinden.</param>
        void TransferConferenceAddNew(ATGuid a_newCall, ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams = null, bool a_bAutoConnect = false);

        /// <summary>Konferenz aufbauen asynchron.</summary>
        /// <param name="a_number">Rufnummer.</param>
        /// <param name="a_makeCallParams">Parameter.</param>
        /// <param name="a_bAutoConnect">Automatisch verbinden.</param>
        /// <returns>Neue Calls.</returns>
        Task<IATTCall[]> ConferenceSetupAsync(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams = null, bool a_bAutoConnect = false);

        /// <summary>Konferenz aufbauen asynchron.</summary>
        /// <param name="a_otherConsultationCall">Anderer Rückfrage Call.</param>
        /// <param name="a_makeCallParams">Parameter.</param>
        /// <returns>Neuer Call.</returns>
        Task<IATTCall> ConferenceSetupAsync(IATTCall a_otherConsultationCall, ATTMakeCallParams a_makeCallParams = null);

        /// <summary>Ob Konferenz verbinden möglich ist.</summary>
        bool CanConferenceConnect { get; }

        /// <summary>Konferenz verbinden.</summary>
        /// <param name="a_otherCall">Anderer Call.</param>
        void TransferConferenceConnect(IATTCall a_otherCall);

        /// <summary>Konferenz verbinden asynchron.</summary>
        /// <param name="a_otherCall">Anderer Call.</param>
        /// <returns>Task.</returns>
        Task ConferenceConnectAsync(IATTCall a_otherCall);

        /// <summary>Ob Übergabe an anderes Gerät möglich ist.</summary>
        bool CanPhoneHandover { get; }

        /// <summary>Übergabe an anderes Gerät asynchron.</summary>
        /// <param name="a_destination">Ziel.</param>
        /// <returns>Task.</returns>
        Task PhoneHandoverAsync(string a_destination = null);
    }

    /// <summary>
    /// Connection Interface.
    /// </summary>
    public interface IATTConnection
    {
        /// <summary>VirtualLine entfernt.</summary>
        event ATTOnVirtualLineRemoveEventHandler OnVirtualLineRemove;

        /// <summary>VirtualLine hinzugefügt.</summary>
        event ATTOnVirtualLineAddEventHandler OnVirtualLineAdd;

        /// <summary>Verbindung getrennt.</summary>
        event ATTOnDisconnectEventHandler OnDisconnect;

        /// <summary>Verbindung hergestellt.</summary>
        event ATTOnConnectEventHandler OnConnect;

        /// <summary>Guid.</summary>
        ATGuid Guid { get; }

        /// <summary>Ob Client Connection.</summary>
        bool IsCltConnection { get; }

        /// <summary>Sammelzeit für Events.</summary>
        TimeSpan EventCollectTime { get; set; }

        /// <summary>Lizenz.</summary>
        ATTLicense License { set; }

        /// <summary>Nur ein Hintergrundthread.</summary>
        bool OneBackgroundThread { get; set; }

        /// <summary>Benutzerdefinierte Daten.</summary>
        object Tag { get; set; }

        /// <summary>Verbinden.</summary>
        /// <param name="a_accessCode">Optionaler Zugangscode.</param>
        void Connect(string a_accessCode = null);

        /// <summary>Verbinden asynchron.</summary>
        /// <param name="a_accessCode">Optionaler Zugangscode.</param>
        void ConnectAsync(string a_accessCode = null);

        /// <summary>Trennen.</summary>
        /// <param name="a_accessCode">Optionaler Zugangscode.</param>
        void Disconnect(string a_accessCode = null);

        /// <summary>Ob verbunden.</summary>
        bool IsConnected { get; }

        /// <summary>Zugriff sperren.</summary>
        /// <param name="a_lock">Sperren.</param>
        /// <param name="a_access">Zugriff.</param>
        /// <param name="a_accessCode">Zugangscode.</param>
        /// <returns>Erfolg.</returns>
        bool LockAccess(bool a_lock, ATTIAccess a_access, string a_accessCode);

        /// <summary>Zugriff prüfen.</summary>
        /// <param name="a_access">Zugriff.</param>
        /// <param name="a_accessCode">Zugangscode.</param>
        /// <returns>Erfolg.</returns>
        bool TryAccess(ATTIAccess a_access, string a_accessCode);

        /// <summary>Anzahl VirtualLines.</summary>
        int Count { get; }

        /// <summary>VirtualLine per Index.</summary>
        /// <param name="a_idx">Index.</param>
        /// <returns>VirtualLine.</returns>
        IATTVirtualLine this[int a_idx] { get; }

        /// <summary>VirtualLine suchen.</summary>
        /// <param name="a_guid">Guid.</param>
        /// <returns>VirtualLine.</returns>
        IATTVirtualLine Find(ATGuid a_guid);

        /// <summary>VirtualLines abfragen.</summary>
        ArrayList Query(bool a_bRightInitOwner, bool a_bRightInitMonitor, enumVirtualLineType a_typeMask);

        /// <summary>VirtualLines abfragen.</summary>
        ArrayList Query(ATGuid a_guidParent, enumVirtualLineType a_typeMask);

        /// <summary>VirtualLines abfragen.</summary>
        ArrayList Query(string a_LineAddress, enumVirtualLineType a_typeMask);

        /// <summary>VirtualLines abfragen.</summary>
        ArrayList Query(ATTCallNumber a_number, bool a_bCompareEnd, enumVirtualLineType a_typeMask);

        /// <summary>VirtualLines abfragen.</summary>
        ArrayList Query(string a_provider, ATGuid? a_guidParent);

        /// <summary>VirtualLines abfragen.</summary>
        List<IATTVirtualLine> QueryEx(bool a_bRightInitOwner, bool a_bRightInitMonitor, ATTQueryFilter a_filter);

        /// <summary>VirtualLines abfragen.</summary>
        List<IATTVirtualLine> QueryEx(ATGuid a_guidParent, ATTQueryFilter a_filter);

        /// <summary>VirtualLines abfragen.</summary>
        List<IATTVirtualLine> QueryEx(string a_LineAddress, ATTQueryFilter a_filter);

        /// <summary>VirtualLines abfragen.</summary>
        List<IATTVirtualLine> QueryEx(ATTCallNumber a_number, bool a_bCompareEnd, ATTQueryFilter a_filter);

        /// <summary>VirtualLines abfragen.</summary>
        List<IATTVirtualLine> QueryEx(string a_provider, ATGuid? a_guidParent);

        /// <summary>Ob VirtualLine enthalten ist.</summary>
        /// <param name="a_virtualLine">VirtualLine.</param>
        /// <returns>Ergebnis.</returns>
        bool Contains(IATTVirtualLine a_virtualLine);

        /// <summary>Index einer VirtualLine.</summary>
        /// <param name="a_virtualLine">VirtualLine.</param>
        /// <returns>Index.</returns>
        int IndexOf(IATTVirtualLine a_virtualLine);
    }

    /// <summary>
    /// Line Interface.
    /// </summary>
    public interface IATTLine : IATTLineBase, IATTLineInfo, CALBEREL.Atlas.Model.IATExtensibleObject<IATTLine>
    {
        /// <summary>Line geändert.</summary>
        event ATTOnLineChangeEventHandler OnLineChange;

        /// <summary>Neuer Call.</summary>
        event ATTOnCallNewEventHandler OnCallNew;

        /// <summary>Neuer Call (erweitert).</summary>
        event ATTOnCallNewExEventHandler OnCallNewEx;

        /// <summary>Neuer Call fehlgeschlagen.</summary>
        event ATTOnCallNewFailedEventHandler OnCallNewFailed;

        /// <summary>Line Fehler.</summary>
        event ATTOnLineErrorEventHandler OnLineError;

        /// <summary>PBX Line geändert.</summary>
        event ATTOnPBXLineChangeEventHandler OnPBXLineChange;

        /// <summary>Line geschlossen.</summary>
        event ATTOnLineCloseEventHandler OnLineClose;

        /// <summary>Momentaufnahme der Line.</summary>
        /// <returns>Serialisierte Daten.</returns>
        ATTLineSerial SnapShot();

        /// <summary>Momentaufnahme der Line.</summary>
        /// <param name="a_cnoFormat">Format der Rufnummern.</param>
        /// <returns>Serialisierte Daten.</returns>
        ATTLineSerial SnapShot(enumCallNumberFormat a_cnoFormat);

        /// <summary>Ob PrimaryLine.</summary>
        bool IsPrimaryLine { get; }

        /// <summary>Event Filter.</summary>
        ATTEventFilter EventFilter { get; }

        /// <summary>Anzeigename setzen.</summary>
        /// <param name="a_newDisplayName">Neuer Anzeigename.</param>
        void SetDisplayName(string a_newDisplayName);

        /// <summary>Öffnen.</summary>
        /// <param name="a_eventFilter">Event Filter.</param>
        /// <param name="a_accessCode">Optionaler Zugangscode.</param>
        void Open(ATTEventFilter a_eventFilter = null, string a_accessCode = null);

        /// <summary>Öffnen asynchron.</summary>
        /// <param name="a_eventFilter">Event Filter.</param>
        /// <param name="a_accessCode">Optionaler Zugangscode.</param>
        /// <returns>Task.</returns>
        Task OpenAsync(ATTEventFilter a_eventFilter = null, string a_accessCode = null);

        /// <summary>Schließen.</summary>
        /// <param name="a_accessCode">Optionaler Zugangscode.</param>
        void Close(string a_accessCode = null);

        /// <summary>Schließen asynchron.</summary>
        /// <param name="a_accessCode">Optionaler Zugangscode.</param>
        /// <returns>Task.</returns>
        Task CloseAsync(string a_accessCode = null);

        /// <summary>Calls im Wählton ausblenden.</summary>
        bool HideDialtoneCalls { get; set; }

        /// <summary>Phone.</summary>
        IATTPhone Phone { get; }

        /// <summary>Softphone hinzufügen.</summary>
        /// <returns>Softphone.</returns>
        Softphone.IATTSoftphone AddSoftphone();

        /// <summary>Phone Liste.</summary>
        IReadOnlyList<IATTPhone> PhoneList { get; }

        /// <summary>Agent.</summary>
        IATTAgent Agent { get; }

        /// <summary>Auf Service Status warten.</summary>
        /// <param name="a_timeout">Timeout.</param>
        /// <returns>Ergebnis.</returns>
        bool WaitServiceStatus(TimeSpan? a_timeout = null);

        /// <summary>Auf In Service warten.</summary>
        /// <param name="a_timeout">Timeout.</param>
        /// <returns>Ergebnis.</returns>
        bool WaitInService(TimeSpan? a_timeout = null);

        /// <summary>Call Infos.</summary>
        enumCallInfo CallInfos { get; }

        /// <summary>Nur lesbare Call Infos.</summary>
        enumCallInfo CallInfosReadonly { get; }

        /// <summary>Call Transfer Modi.</summary>
        enumTransferModes CallTransferModes { get; }

        /// <summary>Call Complete Modi.</summary>
        enumCompleteModes CallCompleteModes { get; }

        /// <summary>Pickup Flags.</summary>
        enumLinePickupFlags LinePickupFlags { get; }

        /// <summary>Maximale Anzahl Konferenz Calls.</summary>
        int MaxConferenceCalls { get; }

        /// <summary>Features.</summary>
        enumFeatures Features { get; }

        /// <summary>Nur lesbare Features.</summary>
        enumFeatures FeaturesReadonly { get; }

        /// <summary>Forward Flags.</summary>
        enumFeatureForwardFlags FeatureForwardFlags { get; }

        /// <summary>Feature lesen.</summary>
        /// <param name="a_nFeature">Feature.</param>
        /// <returns>Zustand.</returns>
        enumFeatureStates GetFeature(enumFeatures a_nFeature);

        /// <summary>Feature Daten lesen.</summary>
        /// <param name="a_nFeature">Feature.</param>
        /// <param name="a_data">Daten.</param>
        /// <returns>Zustand.</returns>
        enumFeatureStates GetFeatureData(enumFeatures a_nFeature, out string a_data);

        /// <summary>Feature Daten lesen.</summary>
        /// <typeparam name="T">Datentyp.</typeparam>
        /// <param name="a_nFeature">Feature.</param>
        /// <param name="a_data">Daten.</param>
        /// <returns>Zustand.</returns>
        enumFeatureStates GetFeatureData<T>(enumFeatures a_nFeature, out T a_data);

        /// <summary>Feature setzen.</summary>
        /// <param name="a_nFeature">Feature.</param>
        /// <param name="a_nNewState">Neuer Zustand.</param>
        void SetFeature(enumFeatures a_nFeature, enumFeatureStates a_nNewState);

        /// <summary>Feature Daten setzen.</summary>
        /// <param name="a_nFeature">Feature.</param>
        /// <param name="a_nNewState">Neuer Zustand.</param>
        /// <param name="a_data">Daten.</param>
        void SetFeatureData(enumFeatures a_nFeature, enumFeatureStates a_nNewState, string a_data);

        /// <summary>Feature asynchron setzen.</summary>
        /// <param name="a_nFeature">Feature.</param>
        /// <param name="a_nNewState">Neuer Zustand.</param>
        /// <param name="a_data">Daten.</param>
        /// <returns>Task.</returns>
        Task SetFeatureAsync(enumFeatures a_nFeature, enumFeatureStates a_nNewState, string a_data = null);

        /// <summary>FMC Daten lesen.</summary>
        /// <returns>FMC Daten.</returns>
        ATTFmcData GetFeatureFmc();

        /// <summary>Ob FMC gesetzt werden kann.</summary>
        bool CanSetFeatureFmc { get; }

        /// <summary>FMC asynchron setzen.</summary>
        /// <param name="a_fmcData">FMC Daten.</param>
        /// <returns>Task.</returns>
        Task SetFeatureFmcAsync(ATTFmcData a_fmcData);

        /// <summary>Umleitungen lesen.</summary>
        /// <param name="a_nFeatures">Features.</param>
        /// <returns>Umleitungen.</returns>
        ATTForwardDataList GetFeatureForward(enumFeatures a_nFeatures);

        /// <summary>Umleitungen lesen.</summary>
        /// <param name="a_nFeatures">Features.</param>
        /// <param name="a_advancedForwardData">Erweiterte Daten.</param>
        /// <returns>Umleitungen.</returns>
        ATTForwardDataList GetFeatureForward(enumFeatures a_nFeatures, bool a_advancedForwardData);

        /// <summary>Ob Umleitungen gesetzt werden können.</summary>
        bool CanSetFeatureForward { get; }

        /// <summary>Umleitungen asynchron setzen.</summary>
        /// <param name="a_nFeatures">Features.</param>
        /// <param name="a_listForwardData">Umleitungen.</param>
        /// <param name="a_reset">Zurücksetzen.</param>
        /// <returns>Task.</returns>
        Task SetFeatureForwardAsync(enumFeatures a_nFeatures, ATTForwardDataList a_listForwardData, enumFeatureForwardFlags a_reset = default(enumFeatureForwardFlags));

        /// <summary>Ob Anrufen möglich ist.</summary>
        bool CanMakeCall { get; }

        /// <summary>Anrufen.</summary>
        /// <param name="a_newCallGuid">Guid des neuen Calls.</param>
        /// <param name="a_number">Rufnummer.</param>
        /// <param name="a_makeCallParams">Parameter.</param>
        void MakeCall(ATGuid a_newCallGuid, ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams = null);

        /// <summary>Anrufen asynchron.</summary>
        /// <param name="a_number">Rufnummer.</param>
        /// <param name="a_makeCallParams">Parameter.</param>
        /// <returns>Neuer Call.</returns>
        Task<IATTCall> MakeCallAsync(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams = null);

        /// <summary>Predictive Anruf.</summary>
        /// <param name="a_newCallGuid">Guid des neuen Calls.</param>
        /// <param name="a_numberA">Rufnummer A.</param>
        /// <param name="a_numberB">Rufnummer B.</param>
        /// <param name="a_makeCallParams">Parameter.</param>
        void MakePredictiveCall(ATGuid a_newCallGuid, ATTCallNumber a_numberA, ATTCallNumber a_numberB, ATTMakeCallParams a_makeCallParams = null);

        /// <summary>Assisted Anruf.</summary>
        /// <param name="a_newCallGuid">Guid des neuen Calls.</param>
        /// <param name="a_numberA">Rufnummer A.</param>
        /// <param name="a_numberB">Rufnummer B.</param>
        /// <param name="a_makeCallParams">Parameter.</param>
        void MakeAssistedCall(ATGuid a_newCallGuid, ATTCallNumber a_numberA, ATTCallNumber a_numberB, ATTMakeCallParams a_makeCallParams = null);

        /// <summary>Assisted Anruf asynchron.</summary>
        /// <param name="a_numberA">Rufnummer A.</param>
        /// <param name="a_numberB">Rufnummer B.</param>
        /// <param name="a_makeCallParams">Parameter.</param>
        /// <returns>Neuer Call.</returns>
        Task<IATTCall> MakeAssistedCallAsync(ATTCallNumber a_numberA, ATTCallNumber a_numberB, ATTMakeCallParams a_makeCallParams = null);

        /// <summary>Gruppen Pickup.</summary>
        /// <param name="a_newCallGuid">Guid des neuen Calls.</param>
        /// <param name="a_sPickupGroupID">Pickup Gruppe.</param>
        void PickupGroup(ATGuid a_newCallGuid, string a_sPickupGroupID);

        /// <summary>Gruppen Pickup asynchron.</summary>
        /// <param name="a_sPickupGroupID">Pickup Gruppe.</param>
        /// <param name="a_makeCallParams">Parameter.</param>
        /// <returns>Neuer Call.</returns>
        Task<IATTCall> PickupGroupAsync(string a_sPickupGroupID, ATTMakeCallParams a_makeCallParams = null);

        /// <summary>Line Pickup.</summary>
        /// <param name="a_newCallGuid">Guid des neuen Calls.</param>
        /// <param name="a_sAddress">Adresse.</param>
        void PickupLine(ATGuid a_newCallGuid, string a_sAddress);

        /// <summary>Line Pickup asynchron.</summary>
        /// <param name="a_sAddress">Adresse.</param>
        /// <param name="a_makeCallParams">Parameter.</param>
        /// <returns>Neuer Call.</returns>
        Task<IATTCall> PickupLineAsync(string a_sAddress, ATTMakeCallParams a_makeCallParams = null);

        /// <summary>Geparkten Call holen.</summary>
        /// <param name="a_newCallGuid">Guid des neuen Calls.</param>
        /// <param name="a_sAddress">Park Adresse.</param>
        void Unpark(ATGuid a_newCallGuid, string a_sAddress);

        /// <summary>Calls.</summary>
        /// <param name="a_nSortMode">Sortierung.</param>
        /// <param name="a_onlyPublished">Nur veröffentlichte.</param>
        /// <returns>Callliste.</returns>
        ATTCallList Calls(enumSortMode a_nSortMode = default(enumSortMode), bool a_onlyPublished = true);

        /// <summary>Callliste.</summary>
        IReadOnlyList<IATTCall> CallList { get; }

        /// <summary>Anzahl Calls.</summary>
        int Count { get; }

        /// <summary>Call per Index.</summary>
        /// <param name="a_idx">Index.</param>
        /// <returns>Call.</returns>
        IATTCall this[int a_idx] { get; }

        /// <summary>Call suchen.</summary>
        /// <param name="a_guid">Guid.</param>
        /// <returns>Call.</returns>
        IATTCall Find(ATGuid a_guid);

        /// <summary>Ob Call enthalten ist.</summary>
        /// <param name="a_call">Call.</param>
        /// <returns>Ergebnis.</returns>
        bool Contains(IATTCall a_call);
    }

    /// <summary>
    /// Interface for a kind of LineBase.
    /// Enden virtuelle Lines und physikalische Lines.
    /// </summary>
    public interface IATTLineBase : IATTLineInfo
    {
        /// <summary>Line Info.</summary>
        ATTLineInfo Info { get; }

        /// <summary>Anzeigename.</summary>
        string DisplayName { get; }

        /// <summary>Rufnummer der Adresse.</summary>
        ATTCallNumber AddressNumber { get; }

        /// <summary>Ob geöffnet.</summary>
        bool IsOpen { get; }

        /// <summary>Ob in Service.</summary>
        bool IsInService { get; }

        /// <summary>Ob Service Status vorhanden.</summary>
        bool HasServiceStatus { get; }

        /// <summary>Zustand.</summary>
        enumLineStates State { get; }

        /// <summary>Flags.</summary>
        enumLineStates Flags { get; }

        /// <summary>Line Flags.</summary>
        enumLineFlags LineFlags { get; }

        /// <summary>Benutzerdefinierte Daten.</summary>
        object Tag { get; set; }

        /// <summary>Zugehörige VirtualLine.</summary>
        IATTVirtualLine VirtualLine { get; }
    }

    /// <summary>IATTLine für virtuelle Line.</summary>
    public interface IATTLineInfo
    {
        /// <summary>Name.</summary>
        string Name { get; }

        /// <summary>Guid.</summary>
        ATGuid Guid { get; }

        /// <summary>Adresse.</summary>
        string Address { get; }

        /// <summary>Provider Info.</summary>
        string ProviderInfo { get; }

        /// <summary>Provider Info Element.</summary>
        /// <param name="a_item">Element.</param>
        /// <returns>Wert.</returns>
        string GetProviderInfoItem(int a_item);
    }

    /// <summary>
    /// Phone Interface.
    /// </summary>
    public interface IATTPhone
    {
        /// <summary>Phone geändert.</summary>
        event EventHandler<ATTPhoneEventArgs> OnPhoneChange;

        /// <summary>Phone Fehler.</summary>
        event EventHandler<ATEventArg<Tuple<enumTelErrors, string>>> OnPhoneError;

        /// <summary>Ob gültig.</summary>
        bool IsValid { get; }

        /// <summary>Benutzerdefinierte Daten.</summary>
        object Tag { get; set; }

        /// <summary>Zugehörige Line.</summary>
        IATTLine Line { get; }

        /// <summary>Zustand.</summary>
        enumPhoneStates State { get; }

        /// <summary>Flags.</summary>
        enumPhoneStates Flags { get; }

        /// <summary>Ob in Service.</summary>
        bool IsInService { get; }

        /// <summary>Ob aktiviert.</summary>
        bool IsEnabled { get; }

        /// <summary>Spalten des Displays.</summary>
        uint DisplayColumns { get; }

        /// <summary>Zeilen des Displays.</summary>
        uint DisplayRows { get; }

        /// <summary>Ob Display nur lesbar.</summary>
        bool IsDisplayReadonly { get; }

        /// <summary>Display Text.</summary>
        string Display { get; set; }

        /// <summary>Features.</summary>
        enumFeatures Features { get; }

        /// <summary>Nur lesbare Features.</summary>
        enumFeatures FeaturesReadonly { get; }

        /// <summary>Feature lesen.</summary>
        /// <param name="a_nFeature">Feature.</param>
        /// <returns>Zustand.</returns>
        enumFeatureStates GetFeature(enumFeatures a_nFeature);

        /// <summary>Feature asynchron setzen.</summary>
        /// <param name="a_nFeature">Feature.</param>
        /// <param name="a_nNewState">Neuer Zustand.</param>
        /// <param name="a_data">Daten.</param>
        /// <returns>Task.</returns>
        Task SetFeatureAsync(enumFeatures a_nFeature, enumFeatureStates a_nNewState, string a_data = null);
    }

    /// <summary>
    /// Simple Interface.
    /// </summary>
    public interface IATTSimple
    {
        /// <summary>Forward Status geändert.</summary>
        event ATTSOnForwardStatusChangeEventHandler OnForwardStatusChange;

        /// <summary>Line Status geändert.</summary>
        event ATTSOnLineStatusChangeEventHandler OnLineStatusChange;

        /// <summary>Neuer Call Status.</summary>
        event ATTSOnCallStatusNewEventHandler OnCallStatusNew;

        /// <summary>Call Status geändert.</summary>
        event ATTSOnCallStatusChangeEventHandler OnCallStatusChange;

        /// <summary>Neuer Call fehlgeschlagen.</summary>
        event ATTSOnCallNewFailedEventHandler OnCallNewFailed;

        /// <summary>Call Fehler.</summary>
        event ATTSOnCallErrorEventHandler OnCallError;

        /// <summary>Line Fehler.</summary>
        event ATTSOnLineErrorEventHandler OnLineError;

        /// <summary>
        /// Interface's EventsEnabled.
        /// </summary>
        bool EventsEnabled { get; }

        /// <summary>
        /// Interface's Close.
        /// </summary>
        void Close();

        /// <summary>
        /// Interface's IsOpen.
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// Interface's Dial.
        /// </summary>
        /// <param name="a_dialNumber">parameter.</param>
        /// <returns>Return value.</returns>
        string Dial(string a_dialNumber);

        /// <summary>
        /// Interface's PredictiveDial.
        /// </summary>
        /// <param name="a_dialNumberA">Parameter A.</param>
        /// <param name="a_dialNumberB">Parameter B.</param>
        /// <returns>Return value.</returns>
        string PredictiveDial(string a_dialNumberA, string a_dialNumberB);

        /// <summary>
        /// Interface's AssistedDial.
        /// </summary>
        /// <param name="a_dialNumberA">Parameter A.</param>
        /// <param name="a_dialNumberB">Parameter B.</param>
        /// <returns>Return value.</returns>
        string AssistedDial(string a_dialNumberA, string a_dialNumberB);

        /// <summary>
        /// Interface's Drop.
        /// </summary>
        /// <param name="a_callID">CallID.</param>
        /// <returns>CallID.</returns>
        string Drop(string a_callID);

        /// <summary>
        /// Interface's Hold.
        /// </summary>
        /// <returns>CallID.</returns>
        string Hold();

        /// <summary>
        /// Interface's Reject.
        /// </summary>
        /// <returns>CallID.</returns>
        string Reject();

        /// <summary>
        /// Interface's RequestCallbackOnBusy.
        /// </summary>
        /// <returns>CallID.</returns>
        string RequestCallbackOnBusy();

        /// <summary>
        /// Interface's Conference.
        /// </summary>
        /// <param name="a_callIDHeld">CallID of the call on hold.</param>
        /// <returns>CallID.</returns>
        string Conference(string a_callIDHeld);

        /// <summary>
        /// Interface's Pickup.
        /// </summary>
        /// <param name="a_callID">Id of the call in pickup group.</param>
        /// <returns>CallID.</returns>
        string Pickup(string a_callID);

        /// <summary>
        /// Interface's Transfer.
        /// </summary>
        /// <returns>Id of the held call, Id of the consultation call.</returns>
        string[] Transfer();

        /// <summary>
        /// Interface's BlindTransfer.
        /// </summary>
        /// <param name="a_dialNumber">Phone Number.</param>
        /// <returns>CallID.</returns>
        string BlindTransfer(string a_dialNumber);

        /// <summary>
        /// Interface's Redirect.
        /// </summary>
        /// <param name="a_dialNumber">Phone Number.</param>
        /// <returns>CallID.</returns>
        string Redirect(string a_dialNumber);

        /// <summary>
        /// Interface's SetForwardStatus.
        /// </summary>
        /// <param name="a_fwdType">Type why forwarding.</param>
        /// <param name="a_dialNumber">Phone Number for forwarding to. If null switch off.</param>
        void SetForwardStatus(ATTSForward a_fwdType, string a_dialNumber);

        /// <summary>
        /// Interface's GetForwardStatus.
        /// </summary>
        /// <returns>Return value.</returns>
        ATTSForwardStatus GetForwardStatus();

        /// <summary>
        /// Interface's GetLineInfo.
        /// </summary>
        /// <returns>Return value.</returns>
        ATTSLineInfo GetLineInfo();

        /// <summary>
        /// Interface's GetLineStatus.
        /// </summary>
        /// <returns>Return value.</returns>
        ATTSLineStatus GetLineStatus();

        /// <summary>
        /// Interface's GetCallStatus.
        /// </summary>
        /// <param name="a_callID">Call ID.</param>
        /// <returns>Return value.</returns>
        ATTSCallStatus GetCallStatus(string a_callID);

        /// <summary>
        /// Interface's GetCallStatusList.
        /// </summary>
        /// <returns>Return value.</returns>
        ArrayList GetCallStatusList();

        /// <summary>
        /// Interface's GetNumberConverter.
        /// </summary>
        /// <returns>Return value.</returns>
        ATTSNumberConverter GetNumberConverter();

        /// <summary>
        /// Interface's Tag.
        /// </summary>
        object Tag { get; set; }
    }

    /// <summary>
    /// SimpleConnection Interface.
    /// </summary>
    public interface IATTSimpleConnection
    {
        /// <summary>
        /// Connection changed.
        /// </summary>
        event ATTSOnConnectionChangeEventHandler OnConnectionChange;

        /// <summary>
        /// Line added.
        /// </summary>
        event ATTSOnLineListChangeEventHandler OnLineAdd;

        /// <summary>
        /// Line removed.
        /// </summary>
        event ATTSOnLineListChangeEventHandler OnLineRemove;

        /// <summary>
        /// Events enabled.
        /// </summary>
        bool EventsEnabled { get; }

        /// <summary>
        /// Disconnect.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// If connected.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Main line.
        /// </summary>
        IATTSimple MainLine { get; }

        /// <summary>
        /// Find lines by type.
        /// </summary>
        /// <param name="a_mask">Type mask.</param>
        /// <returns>Found lines.</returns>
        ArrayList FindLines(ATTSLineType a_mask);

        /// <summary>
        /// User data.
        /// </summary>
        object Tag { get; set; }
    }

    /// <summary>
    /// VirtualLine Interface.
    /// </summary>
    public interface IATTVirtualLine
    {
        /// <summary>VirtualLine deinitialisiert.</summary>
        event ATTOnVirtualLineDeinitEventHandler OnVirtualLineDeinit;

        /// <summary>VirtualLine geändert.</summary>
        event ATTOnVirtualLineChangeEventHandler OnVirtualLineChange;

        /// <summary>Line entfernt.</summary>
        event ATTOnLineRemoveEventHandler OnLineRemove;

        /// <summary>Line hinzugefügt.</summary>
        event ATTOnLineAddEventHandler OnLineAdd;

        /// <summary>Auswahl bei Konfigurationsänderung.</summary>
        event ATTOnQueryConfigSelectEventHandler OnQueryConfigSelect;

        /// <summary>Abfrage bei Konfigurationsänderung.</summary>
        event ATTOnQueryConfigEventHandler OnQueryConfig;

        /// <summary>Line hinzugefügt (erweitert).</summary>
        event EventHandler<ATEventArg<IATTLineInfo>> OnLineAddEx;

        /// <summary>Line entfernt (erweitert).</summary>
        event EventHandler<ATEventArg<IATTLineInfo>> OnLineRemoveEx;

        /// <summary>Guid.</summary>
        ATGuid Guid { get; }

        /// <summary>Name.</summary>
        string Name { get; }

        /// <summary>Typ.</summary>
        enumVirtualLineType Type { get; }

        /// <summary>Flags.</summary>
        enumVirtualLineFlags Flags { get; }

        /// <summary>Parent.</summary>
        ATGuid Parent { get; }

        /// <summary>Ob Parent User.</summary>
        bool ParentUser { get; }

        /// <summary>Recht Init Owner.</summary>
        bool RightInitOwner { get; }

        /// <summary>Recht Owner.</summary>
        bool RightOwner { get; }

        /// <summary>Ob Owner.</summary>
        bool IsOwner { get; }

        /// <summary>Child Index.</summary>
        int ChildIndex { get; }

        /// <summary>Haupt Line des Users.</summary>
        bool UserMainLine { get; set; }

        /// <summary>Haupt Line des Users setzen.</summary>
        /// <param name="a_autoResetChildIndex">Child Index für automatisches Zurücksetzen.</param>
        void SetUserMainLine(int? a_autoResetChildIndex);

        /// <summary>PrimaryLine.</summary>
        ATTLineInfo PrimaryLine { get; }

        /// <summary>FMC Gerätekonfiguration.</summary>
        Fmc.ATTFmcDeviceConfig FmcDeviceConfig { get; }

        /// <summary>FMC SIP Softphone Konfiguration.</summary>
        Fmc.ATTFmcSipSoftphoneConfig FmcSipSoftphoneConfig { get; }

        /// <summary>Name setzen.</summary>
        /// <param name="a_newName">Neuer Name.</param>
        void SetName(string a_newName);

        /// <summary>Benutzerdefinierte Daten.</summary>
        object Tag { get; set; }

        /// <summary>
        /// Initialisiert virtuelle Line.
        /// </summary>
        /// <param name="a_bOwner">Ownerrecht.</param>
        /// <param name="a_bPrimaryLineOnly">Nur PrimaryLine.</param>
        /// <param name="a_bQueryConfigSelect">OnQueryConfigSelect generieren falls PrimaryChildUser allein zutrifft und Konfigurationsänderung eintritt.</param>
        /// <param name="a_accessCode">Optionaler Zugangscode für Recht Init.</param>
        void Init(bool a_bOwner, bool a_bPrimaryLineOnly, bool a_bQueryConfigSelect, string a_accessCode = null);

        /// <summary>Deinitialisiert virtuelle Line.</summary>
        /// <param name="a_accessCode">Optionaler Zugangscode.</param>
        void Deinit(string a_accessCode = null);

        /// <summary>Ob initialisiert.</summary>
        bool IsInitialized { get; }

        /// <summary>Zugehörige Connection.</summary>
        IATTConnection Connection { get; }

        /// <summary>Aktive Clients.</summary>
        ATTActiveClientList ActiveClients { get; }

        /// <summary>Aktive Lines.</summary>
        ATTLineInfoList ActiveLines { get; }

        /// <summary>Anzahl Lines.</summary>
        int Count { get; }

        /// <summary>Line per Index.</summary>
        /// <param name="a_idx">Index.</param>
        /// <returns>Line.</returns>
        IATTLine this[int a_idx] { get; }

        /// <summary>Line suchen.</summary>
        IATTLine Find(ATGuid a_guid);

        /// <summary>Line suchen.</summary>
        IATTLine Find(string a_LineAddress, int a_idxStart);

        /// <summary>Line suchen.</summary>
        IATTLine Find(string a_LineAddress, int a_idxStart, out int a_idxFound);

        /// <summary>Line suchen.</summary>
        IATTLine Find(ATTCallNumber a_number, bool a_bCompareEnd, int a_idxStart);

        /// <summary>Line suchen.</summary>
        IATTLine Find(ATTCallNumber a_number, bool a_bCompareEnd, int a_idxStart, out int a_idxFound);

        /// <summary>Ob Line enthalten ist.</summary>
        bool Contains<T>(T a_line) where T : class;

        /// <summary>Line per Index.</summary>
        T GetAt<T>(int a_idx = 0) where T : class;

        /// <summary>Line suchen.</summary>
        T Find<T>(ATGuid a_guid) where T : class;
    }

    /// <summary>
    /// Interne Line Verbindung.
    /// </summary>
    internal interface ILineConnection : IATTLineBase, IATTLineInfo
    {
        /// <summary>
        /// Internal counterpart of the public line interfaces; members here are reachable only
        /// inside this assembly, so they can change without affecting callers of IATTLine or
        /// IATTLineBase. The event index is passed together with the raw byte stream, so both must
        /// come from the same event when the snapshot is forwarded.
        /// </summary>
        void FireOnPhoneSnapshot(int a_nEventIdx, byte[] a_stream);

        /// <summary>
        /// Reports a line error with the async data of the request that failed. Use the NoKeys
        /// variant below when the key and conference key are to be passed on as well.
        /// </summary>
        void FireOnLineError(enumTelErrors a_nError, string a_sText, string a_sAsyncData);

        /// <summary>
        /// Same error path as FireOnLineError, but it also carries the call key and conference key.
        /// Keep the argument order as declared: text, key, conference key, async data. All four are
        /// strings, so a swapped argument still compiles.
        /// </summary>
        void FireOnLineErrorNoKeys(enumTelErrors a_nError, string a_sText, string a_sKey, string a_sConfKey, string a_sAsyncData);

        /// <summary>
        /// Success counterpart of FireOnLineErrorNoKeys. It takes the same key, conference key and
        /// async data, so the two can be paired for one request.
        /// </summary>
        void FireOnLineSuccess(string a_sKey, string a_sConfKey, string a_sAsyncData);

        /// <summary>
        /// The error, text and service change reason match the parameters of
        /// ATTOnLineCloseEventHandler, so a handler receives them in that order.
        /// </summary>
        void FireOnLineClose(enumTelErrors a_nError, string a_sText, enumServiceChangeReason a_nReason);

        /// <summary>
        /// Takes the Guid of the new PBX line. ATTOnPBXLineChangeEventHandler passes a_bAutoReopen
        /// by ref, so every handler on that public event can read and change the reopen decision
        /// before it returns.
        /// </summary>
        void FireOnPBXLineChange(ATGuid a_guidLineNew, enumServiceChangeReason a_nReason);

        /// <summary>
        /// The event id is a long, unlike the int index used for phone snapshots. Keep the two
        /// types apart when passing ids between these methods.
        /// </summary>
        void FireOnSoftphoneData(long a_eventId, Softphone.ATTSoftphoneData a_data);

        /// <summary>
        /// Takes no arguments and returns nothing, so every caller must take the new capability
        /// values from the line's properties after the call.
        /// </summary>
        void UpdateCaps();

        /// <summary>
        /// Every parameter has a default, so InternalClose() with no arguments is a valid call. The
        /// two enum parameters then get the zero value of their types.
        /// </summary>
        void InternalClose(enumTelErrors a_nError = default(enumTelErrors), string a_sText = "", enumServiceChangeReason a_nReason = default(enumServiceChangeReason));

        /// <summary>
        /// Read-only here. Implementers decide where the instance comes from.
        /// </summary>
        CnoServiceClass CnoService { get; }

        /// <summary>
        /// Read-only flag that tells whether the line still holds active calls.
        /// </summary>
        bool HasActiveCalls { get; }
    }

    /// <summary>
    /// Bit flags for QueryEx. Each member except Empty occupies its own bit, so filters combine
    /// with |. For example, CTI | AnyDevice gives 1 | 4 = 5.
    /// </summary>
    [Flags]
    public enum ATTQueryFilter
    {
        /// <summary>
        /// Zero value. With [Flags], HasFlag(Empty) is true for every value, so test for it with ==
        /// rather than HasFlag.
        /// </summary>
        Empty = 0,
        // Cti
        CTI = 1,
        /// <summary>
        /// Bit 1 (value 2). CTI and CTI_Dynamic are separate bits. A test for CTI alone does not
        /// match a value that has only CTI_Dynamic set.
        /// </summary>
        CTI_Dynamic = 2,
        // AnyDeviceStandalone
        AnyDevice = 1 << 2,
        /// <summary>
        /// Bit 3 (value 8), separate from AnyDevice (bit 2, value 4). Setting one does not imply
        /// the other.
        /// </summary>
        AnyDeviceStandalone = 1 << 3,
        /// <summary>
        /// Bit 4, value 16.
        /// </summary>
        Conference = 1 << 4,
        /// <summary>
        /// Bit 5, value 32. Any new member needs bit 6 (value 64) or higher so it does not overlap
        /// the bits already in use.
        /// </summary>
        System = 1 << 5,
    }

    /// <summary>
    /// Erweiterung für TAPI-kompatible Capabilities
    /// </summary>
    [Flags]
    public enum ATTSCap
    {
        /// <summary>
        /// Capability bits of the simple line interface. Each member except Empty is a distinct
        /// power of two, from 1 up to 2048, so a set of capabilities is their OR. For example, Dial
        /// | Drop | Hold = 7.
        /// </summary>
        Empty = 0,
        /// <summary>
        /// Each capability from Dial down to AssistedDial has a matching operation on IATTSimple.
        /// </summary>
        Dial = 1,
        /// <summary>
        /// Value 2.
        /// </summary>
        Drop = 2, 
        /// <summary>
        /// Value 4.
        /// </summary>
        Hold = 4, 
        /// <summary>
        /// Value 8.
        /// </summary>
        Reject = 8, 
        /// <summary>
        /// Value 16.
        /// </summary>
        RequestCallbackOnBusy = 16, 
        /// <summary>
        /// Value 32.
        /// </summary>
        Conference = 32, 
        /// <summary>
        /// Value 64.
        /// </summary>
        Pickup = 64, 
        /// <summary>
        /// Value 128. IATTSimple.Transfer returns two call ids, the held call and the consultation
        /// call, unlike the other operations, which return one.
        /// </summary>
        Transfer = 128,
        /// <summary>
        /// Value 256.
        /// </summary>
        BlindTransfer = 256, 
        /// <summary>
        /// Value 512.
        /// </summary>
        Redirect = 512,
        /// <summary>
        /// Value 1024. The matching IATTSimple operation takes two numbers, A and B.
        /// </summary>
        PredictiveDial = 1024,
        /// <summary>
        /// Value 2048, the highest bit in use. A new capability must start at 4096.
        /// </summary>
        AssistedDial = 2048,
    }

    /// <summary>
    /// Forwarding type used by IATTSimple.SetForwardStatus. Marked [Flags], so values can be
    /// combined with |.
    /// </summary>
    [Flags]
    public enum ATTSForward
    {
        /// <summary>
        /// Zero value. HasFlag(Off) is true for every value of this enum, so test for "no
        /// forwarding" with == Off.
        /// </summary>
        Off = 0, 
        /// <summary>
        /// Value 1.
        /// </summary>
        Busy = 1, 
        /// <summary>
        /// Value 2.
        /// </summary>
        FwdExt = 2, //! forward external
        /// <summary>
        /// Value 4.
        /// </summary>
        FwdInt = 4, //! forward internal
        /// <summary>
        /// FwdBoth is its own bit (8). It is not the OR of FwdExt and FwdInt, which is 2 | 4 = 6.
        /// Code that checks for FwdBoth therefore does not match a value built from those two
        /// flags, and the reverse is also true.
        /// </summary>
        FwdBoth = 8  //! internal and external
    }

    /// <summary>
    /// Type of SimpleLine connection.
    /// </summary>
    [Flags]
    public enum ATTSLineType
    {
        /// <summary>
        /// Classifies the lines of a simple connection. It is used as the mask argument of
        /// IATTSimpleConnection.FindLines, so members are single bits that combine with |. Unknown
        /// is 0 and matches no bit.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Bit 0, value 1.
        /// </summary>
        ParentMain = 1 << 0,
        /// <summary>
        /// Bit 1, value 2.
        /// </summary>
        ParentAdditional = 1 << 1,
        /// <summary>
        /// Bit 2, value 4.
        /// </summary>
        OwnerOther = 1 << 2,
        /// <summary>
        /// Bit 3, value 8.
        /// </summary>
        MonitorOther = 1 << 3,

        /// <summary>
        /// Bits 4 to 7 (values 16, 32, 64, 128) are named so that Mask_All covers the full low
        /// byte. Give a bit a new meaning only by renaming its entry here, so that no value shifts.
        /// </summary>
        Unused_10 = 1 << 4,
        /// <summary>
        /// Value 32.
        /// </summary>
        Unused_20 = 1 << 5,
        /// <summary>
        /// Value 64.
        /// </summary>
        Unused_40 = 1 << 6,
        /// <summary>
        /// Value 128.
        /// </summary>
        Unused_80 = 1 << 7,

        /// <summary>
        /// 1 | 2 = 3. Matches both parent line kinds in one mask.
        /// </summary>
        Mask_Parent = ParentMain | ParentAdditional,
        /// <summary>
        /// Equals 3 | 4 | 8 | 16 | 32 | 64 | 128 = 255, so every bit of the low byte is set. A
        /// member added at bit 8 or higher is not covered until it is also ORed in here.
        /// </summary>
        Mask_All = Mask_Parent | OwnerOther | MonitorOther | Unused_10 | Unused_20 | Unused_40 | Unused_80,
    }

    /// <summary>
    /// Handlers of the simple interfaces identify calls by string call id and receive a message
    /// text. They do not take call objects or error enums.
    /// </summary>
    public delegate void ATTSOnCallErrorEventHandler(IATTSimple a_simple, string a_callID, string a_msg);
    /// <summary>
    /// Same signature as the call error handler. The two are separate delegate types, so a method
    /// group fits either one, but a delegate instance cannot be passed from one to the other.
    /// </summary>
    public delegate void ATTSOnCallNewFailedEventHandler(IATTSimple a_simple, string a_callID, string a_msg);
    /// <summary>
    /// New-status and change events share one shape and receive a full ATTSCallStatus each time.
    /// </summary>
    public delegate void ATTSOnCallStatusChangeEventHandler(IATTSimple a_simple, ATTSCallStatus a_status);
    /// <summary>
    /// Same parameters as the change handler, raised through OnCallStatusNew.
    /// </summary>
    public delegate void ATTSOnCallStatusNewEventHandler(IATTSimple a_simple, ATTSCallStatus a_status);
    /// <summary>
    /// The only handler here that receives the connection rather than a line, together with the
    /// connected flag and a message.
    /// </summary>
    public delegate void ATTSOnConnectionChangeEventHandler(IATTSimpleConnection a_simple, bool a_connected, string a_msg);
    /// <summary>
    /// Receives the whole forward status, not only the part that changed.
    /// </summary>
    public delegate void ATTSOnForwardStatusChangeEventHandler(IATTSimple a_simple, ATTSForwardStatus a_status);
    /// <summary>
    /// Line errors carry only a message text. There is no call id.
    /// </summary>
    public delegate void ATTSOnLineErrorEventHandler(IATTSimple a_simple, string a_msg);
    /// <summary>
    /// Shared by OnLineAdd and OnLineRemove. Which of the two events raised it is the only way to
    /// tell an add from a remove.
    /// </summary>
    public delegate void ATTSOnLineListChangeEventHandler(IATTSimpleConnection a_simple, IATTSimple a_line);
    /// <summary>
    /// Receives the full line status on each change.
    /// </summary>
    public delegate void ATTSOnLineStatusChangeEventHandler(IATTSimple a_simple, ATTSLineStatus a_status);

    /// <summary>Misc flags for service properties.</summary>
    [Flags]
    [DataContract]
    public enum ATTServiceEventFlags
    {
        /// <summary>No flags.</summary>
        [EnumMember]
        Empty = 0,
        /// <summary>Support for well-known numbers.</summary>
        [EnumMember]
        WellknownNumbers = 1 << 0,
        /// <summary>Support for dial params.</summary>
        [EnumMember]
        DialParam = 1 << 1,
    }

    /// <summary>
    /// Defines the forward mode in conjunction with CTI.
    /// </summary>
    [Flags]
    public enum ATTSimpleForwardMode
    {
        /// <summary>Unknown state.</summary>
        Unknown = 0 << 0,

        /// <summary>Not activated. CTI is off.</summary>
        Off = 1 << 0,

        /// <summary>Forward all calls. CTI - ForwardAllCalls.</summary>
        Unconditional = 1 << 1,

        /// <summary>Forward all internal calls. CTI - ForwardInternal.</summary>
        UnconditionalInternal = 1 << 2,

        /// <summary>Forward all external calls. CTI - ForwardExternal.</summary>
        UnconditionalExternal = 1 << 3,

        /// <summary>No incoming call signaling but forward on card.</summary>
        DoNotDisturb = 1 << 4,

        /// <summary>Forward calls while busy (named by the forwarding configuration of the view models).</summary>
        Busy = 1 << 5,

        /// <summary>Forward calls to a queue (named by the model's default forwarding list); no line
        /// capability of this layout offers it.</summary>
        ForwardQueue = 1 << 6,
    }
}
