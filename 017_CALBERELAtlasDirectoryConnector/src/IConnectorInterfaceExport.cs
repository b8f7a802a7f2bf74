using System;
using System.Collections;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.DirectoryConnector
{
	/// <summary>
	/// DownSyncCycle is 0, so HasFlag(DownSyncCycle) is true for every value and it cannot be
	/// tested as a bit of its own. Each other capability has a bit of its own.
	/// </summary>
	[System.Flags]
	public enum ConnectorCapability
	{
		/// <summary>
		/// This connector can execute a complete down sync cycle.
		/// </summary>
		DownSyncCycle = 0b00,

		/// <summary>
		/// This connector is event driven. All resource changes are controlled by events and
		/// not be scheduled cycles.
		/// </summary>
		DownSyncEvents = 0b01,

		/// <summary>
		/// This connector can initiate a complete up sync cycle.
		/// </summary>
		UpSyncCycle = 0b10,

		/// <summary>
		/// This connector can nitiate up sync changes independant from any down sync cycle or event.
		/// </summary>
		UpSnycEvents = 0b100
	}

	/// <summary>
	/// Manual is 0, so a field left at its default value is a connector that scheduled tasks do not
	/// start.
	/// </summary>
	public enum ConnectorMode
	{
		/// <summary>
		/// This connector is not active and can not be started by scheduled tasks. It may be executed by manual command.
		/// </summary>
		Manual,

		/// <summary>
		/// This connector may be started by scheduled task.
		/// </summary>
		Schedule,

		/// <summary>
		/// This connector is an additional configuration for another connector.
		/// </summary>
		Configured
	}

	/// <summary>
	/// The values are implicit, 0 to 2, with StoppedDown as the default. Inserting a member shifts
	/// the numbers of the later members for any code that stores them as int.
	/// </summary>
	public enum ConnectorState
	{
		StoppedDown,
		RunningDown,
		WaitingDown
	}
	//----------------------------------------------------------------------------------------------
	//
	//	Interface: IConnector
	//
	//----------------------------------------------------------------------------------------------
	public interface IConnector
	{
		#region  Methods

		bool MayDelete(ATGuid a_objectGuid, string a_identifier, string a_type);

		bool Configure(DCConfigShuttle a_configShuttle);

		DCConfigShuttle CheckUpdateRepairConfig(DCConfigShuttle a_configShuttle);

		StringCollection ExecuteCommand(int a_command, string a_parameter);

		DCConfigShuttle SetDefaultConfiguration(DCConfigShuttle a_shuttle);

		#endregion

		#region  Properties

		ATGuid Guid { get; }

		ATGuid PreliminaryGuid { get; }

		long CycleCounter { get; }

		int PercentFinished { get; }

		void Unload();
		string Name { get; }

		string Type { get; }

		// 1.5.11: Adding property for better display Name for type ("Connector", "Sage OrgStrukturreader", ..)
		string TypeDisplayName { get; }

		//Mode und State wurden von der SchedulerInterface hierher verschoben
		//der Connector bekommt den Mode per Configure übergeben
		//bzw. setzt ihn selbst wenn eine Configuration erzeugt oder eingelesen wird
		ConnectorMode Mode { get; set; }

		/// <summary>
		/// Capability is compared bit by bit with the flag values. Capability == DownSyncCycle
		/// holds only when no bit is set at all.
		/// </summary>
		ConnectorCapability Capability { get; }

		ConnectorState State { get; }

		string LastError { get; }

		string StateMessage { get; }
		#endregion

		#region method

		void StopDownsync();

		/// <summary>
		/// An optional value is bound at the call site from the static type. A call through
		/// IConnector always passes this false, even if an implementing class declares another
		/// default.
		/// </summary>
		void StartDownsync(bool a_isScheduled = false);

		void StartDownsyncCycle(bool a_preFlight);

		/// <summary>
		/// This property is set apart from the a_preFlight argument of StartDownsyncCycle and
		/// RunOnce. Nothing in this contract ties the two together.
		/// </summary>
		bool PreFlight { get; set; }

		/// <summary>
		/// Up and down sync share IConnectorSync. The direction comes from whether the object came
		/// from GetUpSync or from IConnectorService.GetDownSync.
		/// </summary>
		IConnectorSync GetUpSync();
		#endregion
	}

	/// <summary>
	/// not mandatory interface of a connector to display config information
	/// </summary>
	public interface IConnectorConfigSerial
	{
		#region properties

		bool Active { get; set; }

		int Cycle { get; }

		DateTime TimeStamp { get; }

		string DataOriginDescription { get; set; }

		string Description { get; set; }

		string DisplayName { get; set; }

		string DisplayNameTyp { get; set; }

		ATGuid Guid { get; set; }

		ATGuid PreliminaryGuid { get; set; }

		string SmartClientName { get; }

		string Status { get; }

		DCTimeProperties TimeProperties { get; set; }

		string Typ { get; set; }

		string Version { get; set; }

		#endregion
	}

	//----------------------------------------------------------------------------------------------
	//
	//	Interface: IConnectorConfigurator
	//
	//----------------------------------------------------------------------------------------------
	/// <summary>
	/// mandatory interface of a connector to process it's configuration
	/// </summary>
	public interface IConnectorConfigurator
	{
		#region  Methods

		#endregion

		#region  Properties

		DCConfigShuttle ConfigParameter { get; set; }

		bool ValidateConfig();

		/// <summary>
		/// Call to request a close of the configurator GUI
		/// </summary>
		/// <returns>check if the user really wants to close the Configurator</returns>
		bool CloseRequest();

		/// <summary>
		/// return if the connector haa an extended Configuration Window
		/// </summary>
		bool ExtendedWindow { get; }

		void ShowExtended();

		void RefreshDisplay();

		void ResizeDisplay();

		/// <summary>
		/// show standard connector tabpages (profile, installation, scheduling, locking)
		/// </summary>
		bool ExtendedConfigurationEnabled { get; set; }
		#endregion




	}

	//----------------------------------------------------------------------------------------------
	//
	//	Interface: IConnectorConfiguratorSmart
	//
	//----------------------------------------------------------------------------------------------

	/// <summary>
	/// mandatory interface of a connector for a Smart client to process it's configuration
	/// </summary>
	public interface IConnectorConfiguratorSmart
	{
		#region  Methods
		bool Run();
		#endregion
		#region  Properties

		DCConfigShuttle ConfigParameter { get; set; }

		string Title { get; set; }

		string GuiLanguage { get; set; }

		/// <summary>
		/// show standard connector tabpages (profile, installation, scheduling, locking)
		/// </summary>
		bool ExtendedControls { get; set; }

		bool Standalone { get; set; }

		#endregion




	}
	//----------------------------------------------------------------------------------------------
	//
	//	Interface IConnectorManager
	//
	//----------------------------------------------------------------------------------------------
	/// <summary>
	/// mandatory interface of the connector to process and retrieve log messages
	/// </summary>
	public interface IConnectorManagerSmart
	{
		#region methods

		StringCollection ExecuteCommand(int a_command, string a_parameter, DCConfigShuttle a_configShuttle, bool a_updateFirst);

		//1.5.33 Abschnitt: Neuer Zugriff auf Results per API////
	
		DCPreflightResults ReadResults(ATGuid a_configGuid);


		/// <summary>
		/// Runs one cycle for the configuration given by a_configGuid. a_preFlight is passed on
		/// unchanged to the flag of that run.
		/// </summary>
		void RunOnce(ATGuid a_configGuid, bool a_preFlight);

		void AbortCycle(ATGuid a_configGuid);
	
		void WriteLog(string a_location, StringCollection a_message, int a_logLevel);
		
		#endregion
	}
	//----------------------------------------------------------------------------------------------
	//
	//	Interface IConnectorService
	//
	//----------------------------------------------------------------------------------------------
	public interface IConnectorService
	{
		#region method
	
		// 21.05.2012 Neue DData Export Funktion aus Schnittstelle von EntryService herausgezogen
		/// <summary>
		/// Exportiert alle objekte, die zu dieser Konfiguration gehören
		/// 1.5.75 21.05.2012 Korrektur für Export von Connectorobjekten: Objekte müssen von einem Connector markiert sein, da die GUID durchgereicht wird, es wird aber zusätzlich geprüft ob der Connector Guid zu dieser Konfgiuration gehört
		/// </summary>
		void ExportConnectorObjects(ATGuid a_guid, string a_fileName);

		StringCollection GetConnectorConfigGuids();

		string GetCurrentUserLanguage();

		string GetProductLine();

		string GetProductLineCode();

		StringCollection GetInstalledConnectorGuids();

		/// <summary>
		/// As with StartDownsync, the default false is taken from this declaration when a call goes
		/// through IConnectorService.
		/// </summary>
		DCConfigCollection GetConnectorlist(bool refreshConnectorStatus = false);

		/// <summary>
		/// Methods ending in S take a DCConfigShuttle. Their twins without the suffix take an
		/// IConnectorConfigSerial. Both forms must be kept in step when one changes.
		/// </summary>
		void UpdateConnectorConfigS(DCConfigShuttle a_config);

		void UpdateConnectorConfig(IConnectorConfigSerial a_config);

		// 30.11.2012 Lösung 3.41 - Funktion um einen speziellen Guid für Lock / Unlock festzulegen, damit ein Connector auch von
		// anderen Comps aus auf seine eigene Konfiguration zugreifen kann (Preflight, Update, etc.)
		void UpdateConnectorConfigWithLockGuidS(DCConfigShuttle a_config, ATGuid a_guid);

		string DeleteConnectorConfig(ATGuid a_guid);

		// 30.11.2012 Lösung 3.41 - Funktion um einen speziellen Guid für Lock / Unlock festzulegen, damit ein Connector auch von
		// anderen Comps aus auf seine eigene Konfiguration zugreifen kann (Preflight, Update, etc.)
		string DeleteConnectorConfigWithLockGuid(ATGuid a_guid, ATGuid a_lockGuid);

		DCConfigShuttle ReadConnectorConfigShuttle(ATGuid a_guid);

		IConnectorConfigSerial ReadConnectorConfig(ATGuid a_guid);

		ArrayList GetTapiLines();

		ArrayList GetDialParameterList();

		ATGuid InsertConnectorConfigS(DCConfigShuttle a_config);

		ATGuid InsertConnectorConfig(IConnectorConfigSerial a_config);

		// 30.11.2012 Lösung 3.41 - Funktion um einen speziellen Guid für Lock / Unlock festzulegen, damit ein Connector auch von
		// anderen Comps aus auf seine eigene Konfiguration zugreifen kann (Preflight, Update, etc.)
		ATGuid InsertConnectorConfigWithLockGuid(IConnectorConfigSerial a_config, ATGuid a_lockGuid);

		// 30.11.2012 Lösung 3.41 - Funktion um einen speziellen Guid für Lock / Unlock festzulegen, damit ein Connector auch von
		// anderen Comps aus auf seine eigene Konfiguration zugreifen kann (Preflight, Update, etc.)
		ATGuid InsertConnectorConfigWithLockGuidS(DCConfigShuttle a_config, ATGuid a_lockGuid);

		void RunOnce(ATGuid a_guid, bool a_preFlight);

		/// <summary>
		/// Here results come back as a StringCollection, while IConnectorManagerSmart.ReadResults
		/// returns DCPreflightResults under the same name. Callers must check which interface they
		/// hold.
		/// </summary>
		StringCollection ReadResults(ATGuid a_configGuid);

		DCPreflightResults ReadPreflightResults(ATGuid a_configGuid);

		IDCObjectInfo GetObjectInfo(ATGuid a_object);
		/// <summary>
		/// Registration and unregistration take the same IConnector instance. They are meant to be
		/// called as a pair.
		/// </summary>
		void RegisterConnector(IConnector a_connector);

		void UnregisterConnector(IConnector a_connector);

		IConnectorSync GetDownSync(IConnector a_connector);

		// 12.7.2009 Lock-Funktionen, mit denen Mehrnutzerbetrieb (SmartClient & WindowsClient) ermöglicht wird
		/// <summary>
		/// lock and create a new connection configuration
		/// </summary>
		ATGuid LockConnectorConfig(string a_lockInfo);

		/// <summary>
		/// unlock configuration after changes
		/// </summary>
		bool UnlockConnectorConfig();

		/// <summary>
		/// Key-Value pair mit den Kommandos für den HCMConnectorClient
		/// </summary>
		StringCollection ExecuteCommand(int a_command, string a_parameter, ATGuid a_guid); // (Key,Value ins PropertyBag objekt packen)

		// 02.08.2012 Tabelle Connector Default Config
		ATGuid InsertDefaultConnectorConfig(string a_connectorType);

		int GetNoOfImportableUsers(ATGuid a_connectorGuid);

		#endregion
		#region logging

		void DataLogActionEx(string a_name, ATResourceString a_msg);

		void DataLogDebugEx(string a_name, ATResourceString a_msg);

		void LogAlert(string a_name, string a_reference, string a_msg);

		void LogAlertEx(string a_name, ATResourceString a_msg);

		void LogError(string a_name, string a_msg);

		void LogErrorEx(string a_name, ATResourceString a_msg);

		void LogWarning(string a_name, string a_msg);

		void LogWarningEx(string a_name, ATResourceString a_msg);

		/// <summary>
		/// When a call passes exactly two strings, it binds to the two-argument LogInfo below,
		/// because C# prefers the normal form over the params form. This overload is reached only
		/// with extra arguments or an explicit array.
		/// </summary>
		void LogInfo(string a_connectorId, string a_reference, params object[] a_msgArgs);

		void LogInfoEx(string a_name, ATResourceString a_msg);

		void LogInfo(string a_connectorId, string a_reference);

		void LogDebug(string a_name, string a_msg);

		/// <summary>
		/// If the call passes no extra arguments, a_msgArgs is an empty array rather than null. It
		/// is null only if a caller passes null on purpose.
		/// </summary>
		void LogDebughigh(string a_name, string a_msg, params object[] a_msgArgs);

		void LogDebugHighEx(string a_name, ATResourceString a_msg);

		string Version(ATGuid a_guid);
		/// <summary>A_29540 C# version uses SequenceNumber (when large change logging is activated). When syncing in large quantitites, only about
		/// 22 ChangeLog entries will be generated, no matter how many extra changes were made manually.</summary>
		/// <remarks>a_description up to 2000 chars</remarks>
		void WriteToChangeLog(string a_description);

		#endregion
	}

	//----------------------------------------------------------------------------------------------
	//
	//	Interface: IConnectorSync
	//
	//----------------------------------------------------------------------------------------------
	// 23.08.2012 Deletion run
	/// <summary>
	/// Die Schnittstelle für die Synchronisation von Objekten in einem Konnektorlauf
	/// Down-Synchronisation bezeichnet die Verknüpfung von Daten-Quellen mit ATLAS
	/// Der Prozess muss dabei nicht notwendiger Weise von Atlas aus angestossen worden sein, der Prozess selbst,
	/// also der Einlesevorgang von Ressourcen und Abgleich mit den existierenden Datensätzen ist aber immer Downsync.
	/// Up-Synchronisation ist der Schritt, um veränderte Daten wieder in ihre ursprüngliche Ressource (Magic, SAP, Nagios, ..) zu exportieren.
	/// 
	/// Eine Connector-Klasse kann einen Run aus folgenden Schritten (in numerischer Abfolge) bestehen:
	/// <code>
	/// CycleStart							// Start Synchronisation
	/// ResourceInCycle	- Sync-Objekt 1		// hier wird eine Quelle übergeben und geprüft, ob das Objekt versorgt ist
	/// ResourceInCycle - Sync-Objekt 2
	/// GetNextResource	- Sync-Objekt ...
	/// ResourceInCycle	- Sync-Objekt n
	/// DeleteObjects						// Hier wird ein Löschvorgang von sonstigen nicht präsenten Objekten angestossen.
	/// UpDatedService.Update (IConnector)	// Hier wird der Cycle im EntryService aktualisiert
	/// CycleFinished or CycleAborted		// Ende der ich also entweder Abgeschlossen wird oder bei Fehler etc
	/// </code>
	/// Die Aufrufsequenz ist im Parameter a_dispatchPhase enthalten.
	/// </summary>
	public interface IConnectorSync
	{
		#region Run
		/// <summary>
		/// Datenquellen synchronisieren, Hauptroutine, in der alle Resourcen abgefragt werden (i.d.R. aus einer Datenbank oder File etc. )
		/// </summary>
		void CycleStart();

		/// <summary>
		/// The resource is passed by ref, so an implementation may swap the caller's DCResource for
		/// another instance, not just change its fields. The caller has to read its variable again
		/// after the call.
		/// </summary>
		StringCollection ResourceInCycle(ref DCResource a_resource);

		/// <summary>
		/// Prüfen, ob Objekt gelöscht wurde
		/// </summary>
		/// <param name="a_resourceIdentifyer">Alle aktuellen Resource Identifier</param>
		/// <param name="a_preFlight">Kennzeichen Preflight 2012-07</param>
		StringCollection DeleteObjects(string a_resourceIdentifyer, bool a_preFlight, string a_name);

		// 2014-03-09 Bugfix for connectors having different objects types, e.g. lighthouse
		/// <summary>
		/// Prüfen, ob Objekt gelöscht wurde
		/// </summary>
		/// <param name="a_resourceIdentifyer"></param>
		/// <param name="a_preFlight"></param>
		/// <param name="a_entryType">Jeder Downsync-Konnektor arbeitet über die Abfrage von Ressourcen eines Typs (Abteilung, Person, ..)
		///                   Die gleiche Ressource findet sich im Downsync auch wieder, wenn ein Up-Dialog ausgelöst wird.
		///                   Es muss ausgeschlossen werden, dass bestehende Ressourcen aus den anderen Ebenen gelöscht werden</param>
		/// <param name="a_name">Ressource-Name</param>
		StringCollection DeleteObjects(string a_resourceIdentifyer, bool a_preFlight, string a_entryType, string a_name);

		/// <summary>
		/// Abschluss des Syncronisationslaufes mit Logging und Update des Connectors im EService
		/// </summary>
		void CycleFinished();

		/// <summary>
		/// Abbruch des Synchronisationslaufes mit Logging und Update des Connectors im EService
		/// </summary>
		void CycleAborted();

		/// <summary>
		///  führt die Anlage der PBX Rufnummern im Windows Tapi Service aus
		/// </summary>
		/// <param name="a_pbxList">übergebene Liste der PBX Lines, die gepflegt werden sollen</param>
		/// <param name="a_deleteLines">setzt ggf eine neue DB Version, die Lines müssen dann aber rebootend gelöscht werden</param>
		Task<bool> ExecuteCreatePBXLinesAsync(string[] a_pbxList, bool a_deleteLines, CancellationToken a_cancel);

		/// <summary>
		/// Aufruf vom EntryService bei Änderung einer Ressource
		/// </summary>
		void ResourceChange(ref DCResource a_resource);

		/// <summary>
		/// Aufruf vom EntryService bei Neuanlage einer Ressource
		/// </summary>
		void ResourceNew(ref DCResource a_resource);

		/// <summary>
		/// Aufruf vom EntryService bei Löschung einer Ressource
		/// </summary>
		void ResourceDelete(ref DCResource a_resource);

		/// <summary>
		/// Aufruf vom EntryService bei Verschiebung einer Ressource
		/// </summary>
		void ResourceMove(ref DCResource a_resource);
		#endregion
	}


	//----------------------------------------------------------------------------------------------
	//
	//	Interface: IConnectorSyncQueued
	//
	//----------------------------------------------------------------------------------------------
	public interface IConnectorSyncQueued : IConnector
	{
		// 10.08.2012 DownSync enqueued by Connector itself
		void DoDownSync();

		/// <summary>
		/// The queue can only be set. The connector receives it from outside and cannot be asked to
		/// hand it back.
		/// </summary>
		ISyncQueue SyncQueue { set; }
	}

}
