using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace CALBEREL.Atlas.Config
{
    /// <summary>
    /// Catalogue of fixed identifiers shared by client and server. Every member is a const, so its
    /// value is copied into each assembly that uses it when that assembly is compiled. If a value
    /// changes, rebuild both sides, or each side will send or expect a different string for the
    /// same object. Values are matched as exact strings, so case and spacing count.
    /// </summary>
    public static class CFGDefines
    {
        /// <summary>
        /// Object name of the resource explorer
        /// </summary>
        public const string ObjectResourceExplorer = "CFGDefines.ResourceExplorer";

        /// <summary>
        /// Identifier of the system resources
        /// </summary>
        public const string SystemResourceIdentifier = "ConfigCltExport";

        /// <summary>
        /// Base name of the satellite assembly
        /// </summary>
        public const string SystemSatelliteAssemblyBaseName = "ConfigCltExport";

        /// <summary>
        /// Base name of the system resources
        /// </summary>
        public const string SystemResourceBaseName = "CALBEREL.Atlas.Config.ConfigCltExport";

        /// <summary>
        /// Names of the action managers. Each value is dot-separated and starts with
        /// "ActionManager.". Keep values unique, so that one name never resolves to two managers.
        /// </summary>
        public static class ActionManager
        {
  			/// <summary>
			/// Action manager generic action;
			/// </summary>
			public const string ObjectNameGenericActions = "ActionManager.Generic";

			/// <summary>
			/// Action manager for resource explorer enumeration action
			/// </summary>
			public const string ObjectNameResourceEnumeration = "ActionManager.RecourceEnumeration";

			/// <summary>
			/// Action manager for telephone config;
			/// </summary>
			public const string ObjectNameTelConfig = "ActionManager.TelConfig";	
			
			/// <summary>
			/// Action manager for extended search;
			/// </summary>
			public const string ObjectNameExtendedSearch = "ActionManager.ExtendedSearch";
			
			/// <summary>
			/// Action manager for FMC;
			/// </summary>
			public const string ObjectNameFMCConfiguration = "ActionManager.FMCConfiguration";

			/// <summary>
			/// Action manager for MXP;
			/// </summary>
			public const string ObjectNameMobileControlConfiguration = "ActionManager.MobileControlConfiguration";

			/// <summary>
			/// Action manager for virtuall line telephone config
			/// </summary>
			public const string ObjectNameTelConfigVirtualLine = "ActionManager.TelConfig.ActionManagerVirtualLine";

			/// <summary>
			/// Action manager for password complexity;
			/// </summary>
			public const string ObjectNamePasswordComplexity = "ActionManager.PasswordComplexity";

			/// <summary>
			/// Action manager for the Atlas server
			/// </summary>
			public const string ObjectNameAtlasServer = "ActionManager.AtlasServer";

			/// <summary>
			/// Action manager for the configuration administrator container
			/// </summary>
			public const string ObjectNameAdministratorContainer = "ActionManager.Administrator.Container";

			/// <summary>
			/// Action manager for the configuration administrator
			/// </summary>
			public const string ObjectNameAdministrator = "ActionManager.Administrator";

			/// <summary>
			/// Action manager for the license
			/// </summary>
			public const string ObjectNameLicense = "ActionManager.License";

			/// <summary>
			/// Action manager for the federation
			/// </summary>
			public const string ObjectNameFederation = "ActionManager.Federation";
			
			/// <summary>
			/// Action manager for the CTI configuration
			/// </summary>
			public const string ObjectNameConfigCTI = "ActionManager.TelConfig.CTI";

			/// <summary>
			/// Action manager for the satellite container
			/// </summary>
			public const string ObjectNameSatelliteContainer = "ActionManager.Satellite.Container";
			
			/// <summary>
			/// Action manager for the satellite
			/// </summary>
			public const string ObjectNameSatellite = "ActionManager.Satellite";

			/// <summary>
			/// Action manager for pbx container
			/// </summary>
			public const string ObjectNameTelConfigPBXContainer = "ActionManager.TelConfig.PBXContainer";

			/// <summary>
			/// Action manager for fixnet pbx container
			/// </summary>
			public const string ObjectNameTelConfigPBXContainerFixnet = "ActionManager.TelConfig.PBXContainerFixnet";

			/// <summary>
			/// Action manager for mobile pbx container
			/// </summary>
			public const string ObjectNameTelConfigPBXContainerMobile = "ActionManager.TelConfig.PBXContainerMobile";

			/// <summary>
			/// Action manager for FreeSwitch pbx container
			/// </summary>
			public const string ObjectNameTelConfigPBXContainerFreeSwitch = "ActionManager.TelConfig.PBXContainerFreeSwitch";

			/// <summary>
			/// Action manager for the TSP container
			/// </summary>
			public const string ObjectNameTSP = "ActionManager.TSP";

			/// <summary>
			/// Action manager for pbx line container
			/// </summary>
			public const string ObjectNameTelConfigPBXLineContainer = "ActionManager.TelConfig.PBXLineContainer";

			/// <summary>
			/// Action manager for pbx 
			/// </summary>
			public const string ObjectNameTelConfigPBX = "ActionManager.TelConfig.PBX";

			/// <summary>
			/// Action manager for pbx line
			/// </summary>
			public const string ObjectNameTelConfigPBXLine = "ActionManager.TelConfig.PBXLine";

			/// <summary>
			/// Action manager for the conferencing container
			/// </summary>
			public const string ObjectNameConferencing = "ActionManager.Conferencing";

			/// <summary>
			/// Action manager for the network container
			/// </summary>
			public const string ObjectNameNetwork = "ActionManager.Network";

			/// <summary>
			/// Action manager for dial params container
			/// </summary>
			public const string ObjectNameTelConfigDialParamContainer = "ActionManager.TelConfig.DialParamContainer";

			/// <summary>
			/// Action manager for dial params
			/// </summary>
			public const string ObjectNameTelConfigDialParam = "ActionManager.TelConfig.DialParam";

			/// <summary>
			/// Action manager for fax queue container
			/// </summary>
			public const string ObjectNameFaxQueueContainer = "ActionManager.Fax.Queue.Container";


			/// <summary>
			/// Action manager for fax queue
			/// </summary>
			public const string ObjectNameFaxQueue = "ActionManager.Fax.Queue";


			/// <summary>
			/// Action manager for connector container
			/// </summary>
			public const string ObjectNameConnectorContainer = "ActionManager.ConnectorContainer";

			/// <summary>
			/// Action manager for connector
			/// </summary>
			public const string ObjectNameConnector = "ActionManager.Connector";

			/// <summary>
			/// Action manager for log configuration and log viewing
			/// </summary>
			public const string ObjectNameLog = "ActionManager.Log";

			/// <summary>
			/// Action manager for log module configuration 
			/// </summary>
			public const string ObjectNameLogModule = "ActionManager.LogModule";

			/// <summary>
			/// Action manager for client logging 
			/// </summary>
			public const string ObjectNameClientLogging = "ActionManager.ClientLogging";

			/// <summary>
			/// Action manager for the client logging container 
			/// </summary>
			public const string ObjectNameClientLoggingContainer = "ActionManager.ClientLogging.Container";

			/// <summary>
			/// Action manager for the administrator log
			/// </summary>
			public const string ObjectNameAdministratorLog = "ActionManager.AdministratorLog";

			/// <summary>
			/// Action manager for the CTI Log container
			/// </summary>
			public const string ObjectNameConfigCTILogContainer = "ActionManager.TelConfig.CTILogContainer";

			/// <summary>
			/// Action manager for the CTI Log
			/// </summary>
			public const string ObjectNameConfigCTILog = "ActionManager.TelConfig.CTILog";

			/// <summary>
			/// Action manager for the API client registration
			/// </summary>
			public const string ObjectNameApiClientRegistration = "ActionManager.ApiClientRegistration";

			/// <summary>
			/// Action manager for the container
			/// </summary>
			public const string ObjectNameContainer = "ActionManager.Container";

			/// <summary>
			/// Action manager for the config group
			/// </summary>
			public const string ObjectNameConfigGroup = "ActionManager.ConfigGroup";

			/// <summary>
			/// Action manager for the user
			/// </summary>
			public const string ObjectNameUser = "ActionManager.User";

			/// <summary>
			/// Action manager for the call center group container
			/// </summary>
			public const string ObjectNameCallCenterGroupContainer = "ActionManager.CallCenter.Group.Container";

			/// <summary>
			/// Action manager for the call center group
			/// </summary>
			public const string ObjectNameCallCenterGroup = "ActionManager.CallCenter.Group";

			/// <summary>
			/// Action manager for the call center music container
			/// </summary>
			public const string ObjectNameCallCenterMusicContainer = "ActionManager.CallCenter.Music.Container";

			/// <summary>
			/// Action manager for the call center music
			/// </summary>
			public const string ObjectNameCallCenterMusic = "ActionManager.CallCenter.Music";

			/// <summary>
			/// Action manager for the teams group container
			/// </summary>
			public const string ObjectNameTeamsGroupContainer = "ActionManager.TeamsGroup.Container";

			/// <summary>
			/// Action manager for the teams group
			/// </summary>
			public const string ObjectNameTeamsGroup = "ActionManager.TeamsGroup";

			/// <summary>
			/// Action manager for the statistic general settings container
			/// </summary>
			public const string ObjectNameStatsGeneralSettingsContainer = "ActionManager.StatsGeneralSettings.Container";

			/// <summary>
			/// Action manager for the statistic license
			/// </summary>
			public const string ObjectNameStatsLicense = "ActionManager.StatsLicense";

			/// <summary>
			/// Action manager for the statistic data container
			/// </summary>
			public const string ObjectNameStatsDataContainer = "ActionManager.StatsData.Container";

			/// <summary>
			/// Action manager for the statistic data
			/// </summary>
			public const string ObjectNameStatsData = "ActionManager.StatsData";

			/// <summary>
			/// Action manager for the statistic group container
			/// </summary>
			public const string ObjectNameStatsGroupContainer = "ActionManager.StatsGroup.Container";

			/// <summary>
			/// Action manager for the statistic group
			/// </summary>
			public const string ObjectNameStatsGroup = "ActionManager.StatsGroup";

			/// <summary>
			/// Action manager for graph app container
			/// </summary>
			public const string ObjectNameGraphAppContainer = "ActionManager.GraphApp.Container";

			/// <summary>
			/// Action manager for graph app resource
			/// </summary>
			public const string ObjectNameGraphApp = "ActionManager.GraphApp";

			/// <summary>
			/// Action manager for Template
			/// </summary>
			public const string ObjectNameTemplate = "ActionManager.Template";

			/// <summary>
			/// Action manager for AI Studio
			/// </summary>
			public const string ObjectNameAIStudio = "ActionManager.AIStudio";
        
		}

		/// <summary>
		/// Identifiers for administrators. Nested classes reuse member names such as ID and
		/// ObjectType, so callers must always qualify them with the class path.
		/// </summary>
		public static class Administrator
        {
            /// <summary>
            /// The object type transferred in the object identifier
            /// </summary>
            public const string ObjectType = "Administrator";
            /// <summary>
            /// Id of the delete action;
            /// </summary>
            public const string ActionIdDelete = "Administrator.ActionIdDelete";
            /// <summary>
            /// Id of the properties action;
            /// </summary>
            public const string ActionIdProperties = "Administrator.ActionIdProperties";

            /// <summary>
            /// The container ID has the form of a GUID string. It shares its last group with
            /// Log.Container and differs only in the fourth group, 0000 against 0001.
            /// </summary>
            public static class Container
            {
                /// <summary>
                /// Id of the delete multiple action
                /// </summary>
                public const string ActionIdDeleteMultiple = "Administrator.Container.ActionIdDeleteMultiple";

                /// <summary>
                /// Id of the new action;
                /// </summary>
                public const string ActionIdNew = "Administrator.Container.ActionIdNew";

                /// <summary>
                /// Container ID
                /// </summary>
                public const string ID = "00000000-0000-0000-0000-0000000002A0";

                /// <summary>
                /// The object type transferred in the object identifier
                /// </summary>
                public const string ObjectType = "Administrator.Container";
            }

            /// <summary>
            /// Object type and actions of the administrator log. Its container ID follows the same
            /// pattern as Administrator.Container, with 0001 in the fourth group.
            /// </summary>
            public static class Log
            {
                /// <summary>
                /// The object type transferred in the object identifier
                /// </summary>
                public const string ObjectType = "Administrator.Log";
                /// <summary>
                /// Id of the details action;
                /// </summary>
                public const string ActionIdDetails = "Administrator.Log.ActionIdDetails";

                /// <summary>
                /// Keep this ID distinct from Administrator.Container.ID; the two differ only in
                /// the fourth group.
                /// </summary>
                public static class Container
                {
                    /// <summary>
                    /// Container ID
                    /// </summary>
                    public const string ID = "00000000-0000-0000-0001-0000000002A0";

                    /// <summary>
                    /// The object type transferred in the object identifier
                    /// </summary>
                    public const string ObjectType = "Administrator.Log.Container";
                }
            }
        }
		
        /// <summary>
        /// Identifiers for AI Studio. Its container uses a separate ID from every other container
        /// in this catalogue.
        /// </summary>
        public static class AIStudio
        {
            /// <summary>
            /// The object type transferred in the object identifier
            /// </summary>
            public const string ObjectType = "AIStudio.Object";
            /// <summary>
            /// Action id of the state action. Like the other ids here it carries the "AIStudio."
            /// prefix, which keeps it apart from other actions with the same suffix.
            /// </summary>
            public const string ActionIdState = "AIStudio.ActionIdState";
            /// <summary>
            /// Action id of the register action.
            /// </summary>
            public const string ActionIdRegister = "AIStudio.ActionIdRegister";
            /// <summary>
            /// Action id of the unregister action. It is paired with ActionIdRegister.
            /// </summary>
            public const string ActionIdUnregister = "AIStudio.ActionIdUnregister";

            /// <summary>
            /// Container of AI Studio objects.
            /// </summary>
            public static class Container
            {
                /// <summary>
                /// Container ID
                /// </summary>
                public const string ID = "00000000-0000-0000-0000-000000000777";

                /// <summary>
                /// The object type transferred in the object identifier
                /// </summary>
                public const string ObjectType = "AIStudio.Container.ObjectType";
            }
        }

        /// <summary>
        /// Identifiers for API access. ActionIdList holds the string "ApiAccess.ActionIdSettings".
        /// Match on the value, not on the member name.
        /// </summary>
        public static class ApiAccess
        {
            /// <summary>
			/// Id of the new action;
			/// </summary>
			public const string ActionIdNew = "ApiAccess.ActionIdNew";
			/// <summary>
			/// Id of the settings action;
			/// </summary>
			public const string ActionIdList = "ApiAccess.ActionIdSettings";

			/// <summary>
			/// Container ID
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-2223303332B0";

			/// <summary>
			/// The object type transferred in the object identifier
			/// </summary>
			public const string ObjectType = "ApiAccess.ObjectType";
        }
		
        /// <summary>
        /// Identifiers for the e-mail gateway. Its values share the "AtlasServer." prefix with
        /// AtlasServerSettings and are set apart by the ".EMailGateway." part.
        /// </summary>
        public static class AtlasEMailGateway
        {
            /// <summary>
			/// Id of the EMail Gateway Running action;
			/// </summary>
			public const string ActionEMailGatewayRunning = "AtlasServer.EMailGateway.ActionEMailGatewayRunning";
			/// <summary>
			/// Id of the EMail Gateway Settings Action;
			/// </summary>
			public const string ActionEMailGatewaySettings = "AtlasServer.EMailGateway.ActionEMailGatewaySettings";

			/// <summary>
			/// Container ID
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-0000000002B0";

			/// <summary>
			/// The object type transferred in the object identifier
			/// </summary>
			public const string ObjectType = "AtlasServer.EMailGateway.ObjectType";
        }

        /// <summary>
        /// Identifiers for the server information and settings pages.
        /// </summary>
        public static class AtlasServerSettings
        {
            /// <summary>
			/// Id of the server information action;
			/// </summary>
			public const string ActionServerInformation = "AtlasServer.Settings.ActionServerInformation";
			/// <summary>
			/// Id of the server settings action;
			/// </summary>
			public const string ActionServerSettings = "AtlasServer.Settings.ActionServerSettings";

			/// <summary>
			/// Container ID
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-000000000290";

			/// <summary>
			/// The object type transferred in the object identifier
			/// </summary>
			public const string ObjectType = "AtlasServer.Settings.ObjectType";
        }

        /// <summary>
        /// Identifiers for branches. No container ID is defined here. New and delete-multiple for
        /// branches live in ContainerOrganizationRoot.
        /// </summary>
        public static class Branch
        {
            /// <summary>
            /// Id of the delete action;
            /// </summary>
            public const string ActionIdDelete = "Branch.ActionDelete";
            /// <summary>
            /// Id of the duplicate action;
            /// </summary>
            public const string ActionIdDuplicate = "Branch.ActionDuplicate";
			/// <summary>
			/// Id of the fmc configuration action;
			/// </summary>
			public const string ActionIdFMCConfiguration = "Branch.ActionFMCConfiguration";
			/// <summary>
			/// Id of the user reset action;
			/// </summary>
			public const string ActionIdUserReset = "Branch.ActionUserReset";
            /// <summary>
            /// Id of the properties action;
            /// </summary>
            public const string ActionIdProperties = "Branch.ActionProperties";
            /// <summary>
            /// Id of the license contingents action;
            /// </summary>
            public const string ActionIdLicenseContingents = "Branch.ActionLicenseContingents";
            
            /// <summary>
            /// The object type transferred in the object identifier
            /// </summary>
            public const string ObjectType = "Branch.ObjectType";
        }

        /// <summary>
        /// Identifiers for the CTI log container. ActionGeneralSettings holds a value ending in
        /// "ActionGlobalSettings". Match on the value, not on the member name.
        /// </summary>
        public static class CTILogContainer
        {

			/// <summary>
			/// Id of the GeneralSettings action;
			/// </summary>
			public const string ActionGeneralSettings = "CTILog.Container.ActionGlobalSettings";

			/// <summary>
			/// Id of the ShowLogfiles action;
			/// </summary>
			public const string ActionShowLogfiles = "CTILog.Container.ActionShowLogfiles";

			/// <summary>
			/// Container ID
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-000000000285";

			/// <summary>
			/// The object type transferred in the object identifier
			/// </summary>
			public const string ObjectType = "CTILog.Container";
        }

        /// <summary>
        /// Identifiers for the call center. The sub-containers reuse the last group 000000000740
        /// and differ only in the fourth group: 0001 for groups and 0002 for music.
        /// </summary>
        public static class CallCenter
        {
			/// <summary>
			/// Root call center container. It has 0000 in the fourth group.
			/// </summary>
			public static class Container
            {
				/// <summary>
				/// Container ID
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000000740";

				/// <summary>
				/// The object type transferred in the object identifier
				/// </summary>
				public const string ObjectType = "CallCenter.Container.ObjectType";
			}

			/// <summary>
			/// Identifiers for call center groups.
			/// </summary>
			public static class Group
            {
				/// <summary>
				/// Id of the delete action;
				/// </summary>
				public const string ActionIdDelete = "CallCenter.Group.ActionIdDelete";

				/// <summary>
				/// Id of the properties action;
				/// </summary>
				public const string ActionIdProperties = "CallCenter.Group.ActionIdProperties";

				/// <summary>
				/// The object type transferred in the object identifier
				/// </summary>
				public const string ObjectType = "CallCenter.Group.ObjectType";

				/// <summary>
				/// Group container, with 0001 in the fourth group under the call center root.
				/// </summary>
				public static class Container
                {
					/// <summary>
					/// Id of the delete multiple action
					/// </summary>
					public const string ActionIdDeleteMultiple = "CallCenter.Group.Container.ActionIdDeleteMultiple";

					/// <summary>
					/// Id of the new action;
					/// </summary>
					public const string ActionIdNew = "CallCenter.Group.Container.ActionIdNew";

					/// <summary>
					/// Id of the extensions action;
					/// </summary>
					public const string ActionIdExtensions = "CallCenter.Group.Container.ActionIdExtensions";

					/// <summary>
					/// Container ID
					/// </summary>
					public const string ID = "00000000-0000-0000-0001-000000000740";

					/// <summary>
					/// The object type transferred in the object identifier
					/// </summary>
					public const string ObjectType = "CallCenter.Group.Container.ObjectType";
				}
			}

			/// <summary>
			/// Identifiers for call center music items.
			/// </summary>
			public static class Music
            {
				/// <summary>
				/// Id of the get music action;
				/// </summary>
				public const string ActionIdGet = "CallCenter.Music.ActionIdGet";

				/// <summary>
				/// Id of the rename action;
				/// </summary>
				public const string ActionIdRename = "CallCenter.Music.ActionIdRename";

				/// <summary>
				/// The object type transferred in the object identifier
				/// </summary>
				public const string ObjectType = "CallCenter.Music.ObjectType";

				/// <summary>
				/// Music container, with 0002 in the fourth group under the call center root.
				/// </summary>
				public static class Container
                {
					/// <summary>
					/// Id of the delete multiple action
					/// </summary>
					public const string ActionIdDeleteMultiple = "CallCenter.Music.Container.ActionIdDeleteMultiple";

					/// <summary>
					/// Id of the new action;
					/// </summary>
					public const string ActionIdNew = "CallCenter.Music.Container.ActionIdNew";

					/// <summary>
					/// Container ID
					/// </summary>
					public const string ID = "00000000-0000-0000-0002-000000000740";

					/// <summary>
					/// The object type transferred in the object identifier
					/// </summary>
					public const string ObjectType = "CallCenter.Music.Container.ObjectType";
				}
			}

            /// <summary>
            /// A queue has an object type only. No action or container ID is defined for it here.
            /// </summary>
            public static class Queue
			{
				/// <summary>
				/// The object type transferred in the object identifier
				/// </summary>
				public const string ObjectType = "CallCenter.Queue.ObjectType";
			}
		}

        /// <summary>
        /// Identifiers for client logging. The three "PropertyGroupId" values carry no dotted
        /// prefix, unlike the action ids next to them. Keep them unique across the whole catalogue.
        /// </summary>
        public static class ClientLog
        {
			/// <summary>
			/// Id of the container user add multiple action
			/// </summary>
			public const string ActionClientLogsUserAddMultiple = "ClientLogs.Container.ActionClientLogsUserAddMultiple";

			/// <summary>
			/// Id of the container user remove multiple action
			/// </summary>
			public const string ActionClientLogsUserRemoveMultiple = "ClientLogs.Container.ActionClientLogsUserRemoveMultiple";
		
			/// <summary>
			/// Id of the container global settings action
			/// </summary>
			public const string ActionGlobalSettings = "ClientLogs.Container.ActionGlobalSettings";

			/// <summary>
			/// Id of the category common property group
			/// </summary>
			public const string ActionClientLogsCategoryCommonPropertyGroupId = "ActionClientLogsCategoryCommonPropertyGroupId";

			/// <summary>
			/// Id of the container category common group
			/// </summary>
			public const string ActionClientLogsCategoryCommonGroup = "ClientLogs.Container.ActionClientLogsCategoryCommonGroup";

			/// <summary>
			/// Id of the container category common disable multiple action
			/// </summary>
			public const string ActionClientLogsCategoryCommonDisableMultiple = "ClientLogs.Container.ActionClientLogsCategoryCommonDisableMultiple";
		
			/// <summary>
			/// Id of the container category common enable multiple action
			/// </summary>
			public const string ActionClientLogsCategoryCommonEnableMultiple = "ClientLogs.Container.ActionClientLogsCategoryCommonEnableMultiple";

			/// <summary>
			/// Id of the category connection property group
			/// </summary>
			public const string ActionClientLogsCategoryConnectionPropertyGroupId = "ActionClientLogsCategoryConnectionPropertyGroupId";

			/// <summary>
			/// Id of the category connection group
			/// </summary>
			public const string ActionClientLogsCategoryConnectionGroup = "ClientLogs.Container.ActionClientLogsCategoryConnectionGroup";

			/// <summary>
			/// Id of the container category connection disable multiple action
			/// </summary>
			public const string ActionClientLogsCategoryConnectionDisableMultiple = "ClientLogs.Container.ActionClientLogsCategoryConnectionDisableMultiple";
		
			/// <summary>
			/// Id of the container category connection enable multiple action
			/// </summary>
			public const string ActionClientLogsCategoryConnectionEnableMultiple = "ClientLogs.Container.ActionClientLogsCategoryConnectionEnableMultiple";

			/// <summary>
			/// Id of the  request property group
			/// </summary>
			public const string ActionClientLogsRequestPropertyGroupId = "ActionClientLogsRequestPropertyGroupId";

			/// <summary>
			/// Id of the  request group
			/// </summary>
			public const string ActionClientLogsRequestGroup = "ClientLogs.Container.ActionClientLogsRequestGroup";

			/// <summary>
			/// Id of the container request cancel multiple action
			/// </summary>
			public const string ActionClientLogsRequestCancelMultiple = "ClientLogs.Container.ActionClientLogsRequestCancelMultiple";
		
			/// <summary>
			/// Id of the container request multiple action
			/// </summary>
			public const string ActionClientLogsRequestMultiple = "ClientLogs.Container.ActionClientLogsRequestMultiple";
		
			/// <summary>
			/// Container ID
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-000000000415";

            /// <summary>
            /// The object type transferred in the object identifier
            /// </summary>
            public const string ObjectType = "ClientLog.ObjectType";

			/// <summary>
			/// Nested container. It shares its last group with ClientLog.ID and has 0001 in the
			/// fourth group.
			/// </summary>
			public static class Container
            {
				/// <summary>
				/// Container ID
				/// </summary>
				public const string ID = "00000000-0000-0000-0001-000000000415";

				/// <summary>
				/// The object type transferred in the object identifier
				/// </summary>
				public const string ObjectType = "ClientLog.Container.ObjectType";
			}
		}

        /// <summary>
        /// Identifiers for conferencing. Both action values end with a space. Since ids are
        /// compared as exact strings, that space is part of the id.
        /// </summary>
        public static class Conferencing
        {
			/// <summary>
			/// Id of the Conferencing Diagnostic action;
			/// </summary>
			public const string ActionConferencingDiagnostic = "Conferencing.Settings.ActionConferencingDiagnostic ";
			/// <summary>
			/// Id of the Conferencing Settings action;
			/// </summary>
			public const string ActionConferencingSettings = "Conferencing.Settings.ActionConferencingSettings ";

			/// <summary>
			/// Container ID
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-000000000731";

			/// <summary>
			/// The object type transferred in the object identifier
			/// </summary>
			public const string ObjectType = "Conferencing.Settings.ObjectType";
        }

        /// <summary>
        /// Identifiers for configuration groups. No container ID is defined here.
        /// </summary>
        public static class ConfigGroup
        {
			/// <summary>
			/// The object type transferred in the object identifier
			/// </summary>
			public const string ObjectType = "ConfigGroup.ObjectType";
            
            /// <summary>
            /// Action id of the delete action.
            /// </summary>
            public const string ActionIdDelete = "ConfigGroup.ActionDelete";
			/// <summary>
			/// Action id of the FMC configuration action for a configuration group.
			/// </summary>
			public const string ActionIdFMCConfiguration = "ConfigGroup.ActionFMCConfiguration";
			/// <summary>
			/// Action id of the user reset action for a configuration group.
			/// </summary>
			public const string ActionIdUserReset = "ConfigGroup.ActionUserReset";
			/// <summary>
			/// Action id of the properties action.
			/// </summary>
			public const string ActionIdProperties = "ConfigGroup.ActionProperties";

			/// <summary>
			/// Container actions. These values use the "ConfigGroup." prefix without ".Container".
			/// </summary>
			public static class Container
            {
                /// <summary>
                /// Action id of the new action.
                /// </summary>
                public const string ActionIdNew = "ConfigGroup.ActionNew";
				/// <summary>
				/// Action id of the delete multiple action.
				/// </summary>
				public const string ActionIdDeleteMultiple = "ConfigGroup.ActionIdDeleteMultiple";
                /// <summary>
                /// Action id of the action that looks up a group from a path.
                /// </summary>
                public const string ActionIdGetFromPath = "ConfigGroup.ActionIdGetFromPath";

				/// <summary>
				/// The object type transferred in the object identifier
				/// </summary>
				public const string ObjectType = "ConfigGroup.Container.ObjectType";
			}
        }

        /// <summary>
        /// Identifiers for connectors. The object type "Atlas.Connector" does not follow the
        /// class-name prefix used elsewhere.
        /// </summary>
        public static class Connector
        {
			/// <summary>
			/// ID of action ActionIdWaitForModuleStart.
			/// </summary>
			public const string ActionIdWaitForModuleStart = "Connector.ActionIdWaitForModuleStart";
			/// <summary>
			/// Object type transferred in the object identifier;
			/// </summary>
			public const string ObjectType = "Atlas.Connector";
			/// <summary>
			/// ID of action ActionIdStartConnector.
			/// </summary>
			public const string ActionIdStartConnector = "Connector.ActionIdStartConnector";
			/// <summary>
			/// ID of action ActionIdDisableConnector.
			/// </summary>
			public const string ActionIdDisableConnector = "Connector.ActionIdDisableConnector";
			/// <summary>
			/// ID of action ActionIdEnableConnector.
			/// </summary>
			public const string ActionIdEnableConnector = "Connector.ActionIdEnableConnector";
			/// <summary>
			/// ID of action ActionIdConnectorConfiguration.
			/// </summary>
			public const string ActionIdConnectorConfiguration = "Connector.ActionIdConnectorConfiguration";
			/// <summary>
			/// ID of action ActionIdConnectorDelete.
			/// </summary>
			public const string ActionIdConnectorDelete = "Connector.ActionIdConnectorDelete";
			/// <summary>
			/// ID of action ActionIdConnectorProperty.
			/// </summary>
			public const string ActionIdConnectorProperty = "Connector.ActionIdConnectorProperty";

			/// <summary>
			/// Connector container. Its action values start with "Container.Connectors." rather
			/// than "Connector.".
			/// </summary>
			public static class Container
            {
				/// <summary>
				/// ID of action ActionIdNew.
				/// </summary>
				public const string ActionIdNew = "Container.Connectors.ActionIdNew";
				/// <summary>
				/// ID of action ActionIdNewGroup.
				/// </summary>
				public const string ActionIdNewGroup = "Container.Connectors.ActionIdNewGroup";
				/// <summary>
				/// ID of the container
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000000260";
				/// <summary>
				/// Object type transferred in the object identifier;
				/// </summary>
				public const string ObjectType = "Container.Connectors";
			}
		}

		/// <summary>
		/// Container of app links.
		/// </summary>
		public static class ContainerAppLink
		{
            /// <summary>
			/// Container ID
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-000000000800";

			/// <summary>
            /// Object type transferred in the object identifier;
            /// </summary>
			public const string ObjectType = "AppLink.Container";
		}

		/// <summary>
		/// Root container of CTI.
		/// </summary>
		public static class ContainerCTI
		{
            /// <summary>
			/// Container ID
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-000000000700";

			/// <summary>
            /// Object type transferred in the object identifier;
            /// </summary>
			public const string ObjectType = "ContainerCTI.Root";

		}

		/// <summary>
		/// Action id of the CTI settings action. No container ID is defined in this class; the
		/// settings container ID is PBXContainer.ContainerCTISettings.ID.
		/// </summary>
		public static class ContainerCTISettings
        {
			/// <summary>
			/// Id of the CTI settings Action;
			/// </summary>
			public const string ActionCTISettings = "ContainerCTI.Settings.ActionCTISettings";

		}

		/// <summary>
		/// Root of the configuration tree.
		/// </summary>
		public static class ContainerConfigurationRoot
		{
            /// <summary>
            /// Id of the properties action;
            /// </summary>
            public const string ActionIdProperties = "ContainerConfigurationRoot.ActionProperties";

            /// <summary>
			/// Container ID
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-000000000202";

			/// <summary>
            /// Object type transferred in the object identifier;
            /// </summary>
			public const string ObjectType = "ContainerConfigurationRoot.ObjectType";

		}

		/// <summary>
		/// Root of the log tree.
		/// </summary>
		public static class ContainerLog
		{
            /// <summary>
            /// Id of the properties action;
            /// </summary>
            public const string ActionIdProperties = "ContainerLog.ActionProperties";

            /// <summary>
			/// Container ID
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-000000000252";

			/// <summary>
            /// Object type transferred in the object identifier;
            /// </summary>
			public const string ObjectType = "ContainerLog.ObjectType";

		}

		/// <summary>
		/// Root of the organization tree. It holds the new and delete-multiple actions for
		/// branches.
		/// </summary>
		public static class ContainerOrganizationRoot
		{
            /// <summary>
            /// Id of the contextnew branch action;
            /// </summary>
            public const string ActionIdBranchNew = "ContainerOrganizationRoot.ActionIdBranchNew";

			/// <summary>
            /// Id of the contextdeletemultiple branch action;
            /// </summary>
			public const string ActionIdBranchDeleteMultiple = "ContainerOrganizationRoot.ActionIdBranchDeleteMultiple";

			/// <summary>
			/// Container ID of the organization root.
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-000000000201";

			/// <summary>
            /// The object type transferred in the object identifier;
            /// </summary>
			public const string ObjectType = "ContainerOrganizationRoot.ObjectType";
		}

        /// <summary>
        /// Root of the server tree.
        /// </summary>
        public static class ContainerServerRoot
        {
			/// <summary>
			/// Id of the properties action;
			/// </summary>
			public const string ActionIdProperties = "ContainerServerRoot.ActionProperties";

			/// <summary>
			/// ID
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-000000000000";

            /// <summary>
            /// The object type transferred in the object identifier;
            /// </summary>
            public const string ObjectType = "ContainerServerRoot.ObjectType";
        }

        /// <summary>
        /// Container of the virtual directory.
        /// </summary>
        public static class ContainerVDir
        {
			/// <summary>
			/// Container ID
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-000000000713";

			/// <summary>
			/// The object type transferred in the object identifier
			/// </summary>
			public const string ObjectType = "VDir.Container";
		}

		/// <summary>
		/// Identifiers for dial parameters. ActionIdRemoveEntry holds the value
		/// "DialParam.ActionIDRemoveEntry", with "ID" in upper case. Match exactly.
		/// </summary>
		public static class DialParam
        {
			/// <summary>
			/// Id of the new action;
			/// </summary>
			public const string ActionIdNew = "DialParam.ActionIdNew";
			/// <summary>
			/// Object type transferred in the object identifier;
			/// </summary>
			public const string ObjectType = "DialParam.Object";
			/// <summary>
			/// Id of the dialparam remove action;
			/// </summary>
			public const string ActionIdRemoveEntry = "DialParam.ActionIDRemoveEntry";
			/// <summary>
			/// Id of the property sheet action;
			/// </summary>
			public const string ActionIdProperty = "DialParam.ActionIdProperty";
		}

		/// <summary>
		/// Container of the dial parameters.
		/// </summary>
		public static class DialParamContainer
        {
			/// <summary>
			/// ID of the container
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-000000000281";
			/// <summary>
			/// Object type transferred in the object identifier;
			/// </summary>
			public const string ObjectType = "DialParam.Container";
		}

		/// <summary>
		/// Names used by the event manager.
		/// </summary>
		public static class EventManager
        {
			/// <summary>
            /// Action of the event manager
            /// </summary>
            public const string EventManagerVoicemail = "EventManagerVoicemail";
		}

		/// <summary>
		/// Identifiers for the extended search. The three Session values are keys for session data,
		/// not action ids.
		/// </summary>
		public static class ExtendedSearch
        {
			/// <summary>
			/// Id of the fmc configuration action;
			/// </summary>
			public const string ActionIdFMCConfiguration = "ExtendedSearch.ActionIdFMCConfiguration";
			/// <summary>
			/// Id of the Get init data;
			/// </summary>
			public const string ActionIdGetInitData = "ExtendedSearch.ActionIdGetInitData";
			/// <summary>
			/// Id of the Get mobile control PBX list;
			/// </summary>
			public const string ActionIdGetMobileControlPBXList = "ExtendedSearch.ActionIdGetMobileControlPBXList";
			/// <summary>
			/// Id of the mobile control clear cert action;
			/// </summary>
			public const string ActionIdMobileControlClearCert = "ExtendedSearch.ActionIdMobileControlClearCert";
			/// <summary>
			/// Id of the mobile control configuration action;
			/// </summary>
			public const string ActionIdMobileControlConfiguration = "ExtendedSearch.ActionIdMobileControlConfiguration";
			/// <summary>
			/// Id of the mobile control upadte cert action;
			/// </summary>
			public const string ActionIdMobileControlUpdateCertStatus = "ExtendedSearch.ActionIdMobileControlUpdateCertStatus";
			/// <summary>
			/// Id of the search action;
			/// </summary>
			public const string ActionIdSearch = "ExtendedSearch.ActionIdSearch";
			/// <summary>
			/// Session filter type;
			/// </summary>
			public const string SessionFilterTyp = "ExtendedSearch.Session.FilterType";
			/// <summary>
			/// Session filter element;
			/// </summary>
			public const string SessionFilterElement = "ExtendedSearch.Session.FilterElement";
			/// <summary>
			/// Session object info;
			/// </summary>
			public const string SessionObjectInfo = "ExtendedSearch.Session.ObjectInfo";
			
			/// <summary>
			/// Container ID
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-0000000002C0";
			/// <summary>
			/// The object type transferred in the object identifier
			/// </summary>
			public const string ObjectType = "ExtendedSearch.ObjectType";
		}

		/// <summary>
		/// Action ids for FMC configuration. The values use "ActionID" in upper case.
		/// </summary>
		public static class FMCConfiguration
		{
            /// <summary>
            /// Id of the activate fmc configuration action;
            /// </summary>
            public const string ActionIdActivateFMC = "FMCConfiguration.ActionIDActivateFMC";
            /// <summary>
            /// Id of the Clear FMC configuration action;
            /// </summary>
            public const string ActionIdClearFMC = "FMCConfiguration.ActionIDClearFMC";
            /// <summary>
            /// Id of the Euser state fmc configuration action;
            /// </summary>
            public const string ActionIdGetUserState = "FMCConfiguration.ActionIDGetUserState";
 		}

		/// <summary>
		/// Identifiers for federation. The action values use the shared prefix "Action.", so keep
		/// them unique against other "Action." values, such as those under Licenses.
		/// </summary>
		public static class Federation
        {
			/// <summary>
			/// Id of the federation certificate action; 
			/// </summary>
			public const string ActionFederationCertificate = "Action.ActionFederationCertificate";

			/// <summary>
			/// Id of the federation module state action; 
			/// </summary>
			public const string ActionFederationModuleState = "Action.ActionFederationModuleState";

			/// <summary>
			/// Id of the settings action;
			/// </summary>
			public const string ActionFederationSettings = "Action.ActionFederationSettings";

			/// <summary>
			/// Container ID
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-0000003332B0";

			/// <summary>
			/// The object type transferred in the object identifier
			/// </summary>
			public const string ObjectType = "Federation.ObjectType";
		}

		/// <summary>
		/// Generic lookup actions. Their values share the "Generic." prefix with two ids in
		/// TelConfig.
		/// </summary>
		public static class Generic
        {
			/// <summary>
			/// ID for the ActionGetAppointmentStatusList action
			/// </summary>
			public const string ActionIdGetAppointmentStatusList = "Generic.ActionIdGetAppointmentStatusList";
			/// <summary>
			/// ID for the action ActionResolveIP.
			/// </summary>
			public const string ActionIdGetIPAddressInfo = "Generic.ActionIdGetIPAddressInfo";

			/// <summary>
			/// ID for the action GetLines.
			/// </summary>
			public const string ActionIdGetLineList = "Generic.ActionIdGetLineList";

			/// <summary>
			/// ID for the action ActionGetPBXList.
			/// </summary>
			public const string ActionIdGetPBXList = "Generic.ActionIdGetPBXList";

			/// <summary>
			/// ID for the action GetUserGroupList.
			/// </summary>
			public const string ActionIdGetUserGroupList = "Generic.ActionIdGetUserGroupList";

			/// <summary>
			/// ID for the action GetDialParameterList.
			/// </summary>
			public const string ActionIdGetDialParameterList = "Generic.ActionIdGetDialParameterList";

			/// <summary>
			/// ID for the action ActionResolveLineAddress.
			/// </summary>
			public const string ActionIdResolveLineAddress = "Generic.ActionIdResolveLineAddress";

			/// <summary>
			/// ID for the action ActionResolveWindowsSid.
			/// </summary>
			public const string ActionIdResolveWindowsSid = "Generic.ActionIdResolveWindowsSid";

			/// <summary>
			/// Container ID
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-000000000254";

			/// <summary>
			/// Object type transferred in the object identifier
			/// </summary>
			public const string ObjectType = "AtlasServer.GenericAction";
		}

		/// <summary>
		/// Identifiers for graph apps.
		/// </summary>
		public static class Graph
        {
			/// <summary>
			/// A single graph app.
			/// </summary>
			public static class App
            {
				/// <summary>
				/// Id of the delete action;
				/// </summary>
				public const string ActionIdDelete = "Graph.App.ActionIdDelete";

				/// <summary>
				/// Id of the property sheet action;
				/// </summary>
				public const string ActionIdProperties = "Graph.App.ActionIdProperties";

				/// <summary>
				/// Id of the test action;
				/// </summary>
				public const string ActionIdTest = "Graph.App.ActionIdTest";

				/// <summary>
				/// Object type transferred in the object identifier;
				/// </summary>
				public const string ObjectType = "Graph.App.ObjectType";

				/// <summary>
				/// Container of graph apps. PropertyGroupIdGraphAppNewGroup has no dotted prefix.
				/// ActionIdNewApplicationPermissionType holds a value ending in
				/// "ActionGraphAppNewApplicationType". Match on the values.
				/// </summary>
				public static class Container
                {
					/// <summary>
					/// Id of the delete multiple action
					/// </summary>
					public const string ActionIdDeleteMultiple = "Graph.App.Container.ActionIdDeleteMultiple";

					/// <summary>
					/// Id of the new group property group
					/// </summary>
					public const string PropertyGroupIdGraphAppNewGroup = "PropertyGroupIdActionGraphAppNewGroup";

					/// <summary>
					/// Id of type action
					/// </summary>
					public const string ActionIdGraphAppNewGroup = "Graph.App.Container.ActionGraphAppNewGroup";

					/// <summary>
					/// Id of the delegated permission type action
					/// </summary>
					public const string ActionIdNewDelegatedPermissionType = "Graph.App.Container.ActionIdNewDelegatedPermissionType";

					/// <summary>
					/// Id of the application permission type action
					/// </summary>
					public const string ActionIdNewApplicationPermissionType = "Graph.App.Container.ActionGraphAppNewApplicationType";

					/// <summary>
					/// Container ID
					/// </summary>
					public const string ID = "00000000-0000-0000-0002-000000000410";

					/// <summary>
					/// Object type transferred in the object identifier;
					/// </summary>
					public const string ObjectType = "Graph.App.Container.ObjectType";
				}
			}

			/// <summary>
			/// Root container of the graph section. Its ID has 0000 in the fourth group, while the
			/// app container has 0002.
			/// </summary>
			public static class Container
            {
				/// <summary>
				/// Container ID
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000000400";

				/// <summary>
				/// Object type transferred in the object identifier;
				/// </summary>
				public const string ObjectType = "Graph.Container.ObjectType";
			}
		}

		/// <summary>
		/// Identifiers for licences. The sub-container IDs run through 0255 to 025B in the last
		/// group; keep them distinct.
		/// </summary>
		public static class Licenses
        {
            /// <summary>
            /// Root container of the licence section.
            /// </summary>
            public static class Container
            {
				/// <summary>
				/// ID of the container
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000000255";
                /// <summary>
                /// Object type transferred in the object identifier;
                /// </summary>
                public const string ObjectType = "Licenses.Container.Root";
            }

            /// <summary>
            /// Container of the licence contingents.
            /// </summary>
            public static class LicenseContingents
            {
				/// <summary>
				/// Id of the settings action;
				/// </summary>
				public const string ActionSettings = "Action.LicenseContingents.Settings";
				/// <summary>
				/// Id of the container
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-00000000025B";
                /// <summary>
                /// Object type transferred in the object identifier;
                /// </summary>
                public const string ObjectType = "Licenses.Container.LicenseContingents";
            }

			/// <summary>
			/// Container of the licence information per line.
			/// </summary>
			public static class LicenseInfoLine
            {
				/// <summary>
				/// Action id of the action that resets the licence lease time.
				/// </summary>
				public const string ActionLicenseLeaseTimeReset = "License.ActionLicenseLeaseTimeReset";
				/// <summary>
				/// Id of the container
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-00000000025A";
                /// <summary>
                /// Object type transferred in the object identifier;
                /// </summary>
                public const string ObjectType = "Licenses.Container.LicenseInfoLine";
            }

			/// <summary>
			/// Container of the licence information per user.
			/// </summary>
			public static class LicenseInfoUser
            {
				/// <summary>
				/// Id of the container
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000000258";
                /// <summary>
                /// Object type transferred in the object identifier;
                /// </summary>
                public const string ObjectType = "Licenses.Container.LicenseInfoUser";
            }

            /// <summary>
            /// Container of the licence packages. ObjectTypeResource names a single package;
            /// ObjectType names the container.
            /// </summary>
            public static class LicensePackage
            {
				/// <summary>
				/// Action id of the action that returns the configuration group ids with licence
				/// errors.
				/// </summary>
				public const string ActionGetConfigGroupIdsWithLicenseErrors = "Action.License.GetConfigGroupIdsWithLicenseErrors";
				/// <summary>
				/// Action id of the action that returns the validity information of the licences.
				/// </summary>
				public const string ActionGetLicensesValidInformation = "Action.License.GetLicensesValidInformation";
				/// <summary>
				/// Id of the add package Action; 
				/// </summary>
				public const string ActionLicenseAddPackage = "Action.License.AddPackage";

				/// <summary>
				/// Id of the license package olive Action;
				/// </summary>
				public const string ActionLicenseOlive = "Action.License.Olive";
				/// <summary>
				/// Id of the license package auto sync Action;
				/// </summary>
				public const string ActionLicenseAutoSync = "Action.License.AutoSync";

				/// <summary>
				/// The object type transferred in the object identifier
				/// </summary>
				public const string ObjectTypeResource = "Licenses.LicensePackage";

				/// <summary>
				/// Id of the check package Action; 
				/// </summary>
				public const string ActionLicenseCheckPackage = "Action.License.CheckPackage";

				/// <summary>
				/// Id of the remove package Action; 
				/// </summary>
				public const string ActionLicenseRemovePackage = "Action.License.RemovePackage";

				/// <summary>
				/// Id of the product list Action; 
				/// </summary>
				public const string ActionLicenseProductList = "Action.License.ProductList";

				/// <summary>
				/// Id of the container
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000000256";
                /// <summary>
                /// Object type transferred in the object identifier;
                /// </summary>
                public const string ObjectType = "Licenses.Container.LicensePackage";
            }
            /// <summary>
            /// Object type of a single licence.
            /// </summary>
            public static class SingleLicense
            {
                /// <summary>
                /// Object type transferred in the object identifier;
                /// </summary>
                public const string ObjectType = "Licenses.SingleLicense";
            }
        }

		/// <summary>
		/// Identifiers for lines. The container ID and object type are found at
		/// PBXContainer.LineContainer.
		/// </summary>
		public static class Line
        {
            /// <summary>
            /// Object type transferred in the object identifier;
            /// </summary>
            public const string ObjectType = "Line.Object";
			/// <summary>
			/// Id of the line remove action;
			/// </summary>
			public const string ActionIdRemoveEntry = "Line.ActionIDRemoveEntry";
			/// <summary>
			/// Id of the new action;
			/// </summary>
			public const string ActionIdNew = "Line.ActionIdNew";
			/// <summary>
			/// Id of the property sheet action;
			/// </summary>
			public const string ActionIdProperty = "Line.ActionIdProperty";

			/// <summary>
			/// Id of the line diagnostic action;
			/// </summary>
			public const string ActionIDDiagnostic = "Line.ActionIDDiagnostic";

			/// <summary>
			/// Id of the line usage action;
			/// </summary>
			public const string ActionIDUsage = "Line.ActionIDUsage";
		}

		/// <summary>
		/// Bulk actions on the line container.
		/// </summary>
		public static class LineContainer
        {
			/// <summary>
			/// Id of the delete all items action;
			/// </summary>
			public const string ActionIdDeleteAll = "LineContainer.ActionIdDeleteAll";
            /// <summary>
            /// Id of the delete resources action;
            /// </summary>
            public const string ActionIdDeleteResources = "LineContainer.ActionIdDeleteResources";
        }

		/// <summary>
		/// Identifiers for logs. The ID is a decimal number string, not a GUID-form string like
		/// most other IDs here.
		/// </summary>
		public static class Log
        {
			/// <summary>
			/// The ID of the log module root node.
			/// </summary>
			public const string ID = "1564276897";

			/// <summary>
			/// Object type transferred in the object identifier;
			/// </summary>
			public const string ObjectTypePBXLog = "Log.PBX";

			/// <summary>
			/// The object type category of a module.
			/// </summary>
			public const string ObjectTypeLogCategory = "Log.Category";

			/// <summary>
			/// The object type of a module.
			/// </summary>
			public const string ObjectTypeLogModule = "Log.Module";

			/// <summary>
			/// The object type of modules root.
			/// </summary>
			public const string ObjectTypeLogModules = "Log.Modules";

			/// <summary>
			/// Id of the change data action;
			/// </summary>
			public const string ActionIdChangeData = "Log.ActionChangeLogData";

			/// <summary>
			/// Id of the change data module action;
			/// </summary>
			public const string ActionIdChangeDataModule = "Log.ActionChangeLogDataModule";

			/// <summary>
			/// Id of the refresh data module action;
			/// </summary>
			public const string ActionIdRefresh = "Log.ActionIdRefresh";

			/// <summary>
			/// Id of the change CTI log data action;
			/// </summary>
			public const string ActionIdChangeCTILogData = "CTILog.ActionIdChangeCTILogData";
		}

        /// <summary>
        /// Action ids for mobile control configuration. The values use "ActionID" in upper case.
        /// </summary>
        public static class MobileControlConfiguration
        {
            /// <summary>
            /// Id of the activate MXP configuration action;
            /// </summary>
            public const string ActionIdActivateMXP = "MobileControlConfiguration.ActionIDActivateMXP";
            /// <summary>
            /// Id of the Clear MXP configuration action;
            /// </summary>
            public const string ActionIdClearMXP = "MobileControlConfiguration.ActionIDClearMXP";
			/// <summary>
			/// Id of the Get cert server version configuration action;
			/// </summary>
			public const string ActionIdGetCertServerVersion = "MobileControlConfiguration.ActionIDGetCertServerVersion";
			/// <summary>
			/// Id of the Euser state mxp configuration action;
			/// </summary>
			public const string ActionIdGetUserState = "MobileControlConfiguration.ActionIDGetUserState";
			/// <summary>
			/// Id of the Reset mxp clients state mxp configuration action;
			/// </summary>
			public const string ActionIdResetMXPClients = "MobileControlConfiguration.ActionIDResetMXPClients";
		}

		/// <summary>
		/// Identifiers for mobile control devices.
		/// </summary>
		public static class MobileControlDevice
        {
			/// <summary>
			/// Object type of a single device.
			/// </summary>
			public const string ObjectType = "MobileControlDevice.ObjectType";
			/// <summary>
			/// Id of the delete action
			/// </summary>
			public const string ActionIdDelete = "MobileControlDevice.ActionIdDelete";
			/// <summary>
			/// Id of the delete multiple action
			/// </summary>
			public const string ActionIdDeleteMultiple = "MobileControlDevice.ActionIdDeleteMultiple";
			/// <summary>
			/// Id of the device details action
			/// </summary>
			public const string ActionIdDetails = "MobileControlDevice.ActionIdDetails";
			/// <summary>
			/// Id of the device lock action
			/// </summary>
			public const string ActionIdLock = "MobileControlDevice.ActionIdLock";
			/// <summary>
			/// Id of the device lock multiple action
			/// </summary>
			public const string ActionIdLockMultiple = "MobileControlDevice.ActionIdLockMultiple";
			/// <summary>
			/// Id of the device unlock action
			/// </summary>
			public const string ActionIdUnlock = "MobileControlDevice.ActionIdUnlock";
			/// <summary>
			/// Id of the device unlock multiple action
			/// </summary>
			public const string ActionIdUnlockMultiple = "MobileControlDevice.ActionIdUnlockMultiple";
			/// <summary>
			/// Id of the manager action
			/// </summary>
			public const string ActionManager = "MobileControlDevice.ActionManager";
		}
		/// <summary>
		/// Container of the mobile control devices.
		/// </summary>
		public static class MobileControlDeviceContainer
        {
			/// <summary>
			/// Id of the settings action
			/// </summary>
			public const string ActionIdMobileControlConfiguration = "MobileControlDeviceContainer.ActionIdMobileControlConfiguration";
			/// <summary>
			/// Id of the action manager
			/// </summary>
			public const string ActionManager = "MobileControlDeviceContainer.ActionManager";
			/// <summary>
			/// Container ID
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-000000000720";
			/// <summary>
			/// The object type transferred in the object identifier
			/// </summary>
			public const string ObjectType = "MobileControlDeviceContainer.ObjectType";
		}

        /// <summary>
        /// Module information.
        /// </summary>
        public static class ModuleInfo
        {
			/// <summary>
			/// Id of module service;
			/// </summary>
			public const string ModuleId = "ConfigModule";
		}

        /// <summary>
        /// Identifiers for network settings. All three action values end with a space, and that
        /// space is part of each id.
        /// </summary>
        public static class Network
        {
			/// <summary>
			/// Id of the Network StunTurn diagnostic Action;
			/// </summary>
			public const string ActionStunTurnDiagnostic = "Network.Settings.ActionStunTurnDiagnostic ";
			/// <summary>
			/// Id of the Network Settings Action;
			/// </summary>
			public const string ActionNetworkSettings = "Network.Settings.ActionNetworkSettings ";
			/// <summary>
			/// Id of the Network StunTurn status Action;
			/// </summary>
			public const string ActionStunTurnStatus = "Network.Settings.ActionStunTurnStatus ";

			/// <summary>
			/// Container ID
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-000000000732";

			/// <summary>
			/// The object type transferred in the object identifier
			/// </summary>
			public const string ObjectType = "Network.Settings.ObjectType";
        }

		/// <summary>
		/// Identifiers for a single PBX.
		/// </summary>
		public static class PBX
        {
            /// <summary>
			/// Id of the new PBX action;
			/// </summary>
			public const string ActionIdNew = "PBX.ActionIdNew";
			/// <summary>
			/// Object type transferred in the object identifier;
			/// </summary>
			public const string ObjectType = "PBX.Object";
			/// <summary>
			/// Id of the diagnostic action;
			/// </summary>
			public const string ActionIdDiagnostic = "PBX.ActionIdDiagnostic";
			/// <summary>
			/// Id of the local log file delete action;
			/// </summary>
			public const string ActionIdLogsDeleteLogfiles = "PBX.ActionIdLogsDeleteLogfiles";
			/// <summary>
			/// Id of the logfile download action;
			/// </summary>
			public const string ActionIdLogsDownloadLogfiles = "PBX.ActionIdLogsDownloadLogfiles";
			/// <summary>
			/// Id of the download local log file action;
			/// </summary>
			public const string ActionIdLogsLogfile = "PBX.ActionIdLogsLogfile";
			/// <summary>
			/// Id of the local log file display action;
			/// </summary>
			public const string ActionIdLogsLogfiles = "PBX.ActionIdLogsLogfiles";
			/// <summary>
			/// Id of the delete downloaded log files action;
			/// </summary>
			public const string ActionIdLogsRemoveDownloadedLogFilesFile = "PBX.ActionIdLogsRemoveDownloadedLogFilesFile";
			/// <summary>
			/// Id of the server log file display action;
			/// </summary>
			public const string ActionIdLogsShowLogfiles = "PBX.ActionIdLogsShowLogfiles";
			/// <summary>
			/// Id of the MXP check proxy action;
			/// </summary>
			public const string ActionIdMXPPBXCheckProxy = "PBX.ActionIdMXPPBXCheckProxy";
			/// <summary>
			/// Id of the pbx line creation action;
			/// </summary>
			public const string ActionIdPBXLineCreation = "PBX.ActionIdPBXLineCreation";
			/// <summary>
			/// Id of the property page action;
			/// </summary>
			public const string ActionIdProperty = "PBX.ActionIdProperty";
			/// <summary>
			/// Id of the pbx remove action;
			/// </summary>
			public const string ActionIdRemoveEntry = "PBX.ActionIdRemoveEntry";
			/// <summary>
			/// Id of the transactions action;
			/// </summary>
			public const string ActionIdTransactions = "PBX.ActionIdTransactions";
            /// <summary>
            /// Id of the warnings action;
            /// </summary>
            public const string ActionIdWarnings = "PBX.ActionIdWarnings";

			/// <summary>
			/// Id of the connectivity check action
			/// </summary>
			public const string ActionConnectivityCheck = "PBX.ActionConnectivity";

			/// <summary>
			/// Id of the dial parameter property page action;
			/// </summary>
			public const string ActionIdDialParamProperty = "PBX.ActionIdDialParamProperty";
		}

		/// <summary>
		/// Container of the PBXs. Its sub-containers use IDs from other ranges too, such as 0253,
		/// 0283 and 0730 in the last group.
		/// </summary>
		public static class PBXContainer
        {
			/// <summary>
			/// ID of the container
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-000000000710";
			/// <summary>
			/// Object type transferred in the object identifier;
			/// </summary>
			public const string ObjectType = "PBX.Container";

			/// <summary>
			/// Container of the CTI settings for PBXs.
			/// </summary>
			public static class ContainerCTISettings
			{
				/// <summary>
				/// Id of the CTI settings Container;
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000000253";
				/// <summary>
				/// The object type transferred in the object identifier
				/// </summary>
				public const string ObjectType = "ContainerCTI.PBX.Settings.ObjectType";
			}

			/// <summary>
			/// Container of the fixnet PBXs.
			/// </summary>
			public static class Fixnet
            {
				/// <summary>
				/// Container ID
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000000711";

				/// <summary>
				/// The object type transferred in the object identifier
				/// </summary>
				public const string ObjectType = "PBX.Container.Fixnet";
			}

			/// <summary>
			/// Container of the FreeSwitch PBXs.
			/// </summary>
			public static class FreeSwitch
            {
				/// <summary>
				/// Container ID
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000000715";

				/// <summary>
				/// The object type transferred in the object identifier
				/// </summary>
				public const string ObjectType = "PBX.Container.FreeSwitch";
			}

			/// <summary>
			/// Container of the lines. The matching actions are in the top-level LineContainer
			/// class.
			/// </summary>
			public static class LineContainer
			{
				/// <summary>
				/// The ID of the line container.
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000000283";

				/// <summary>
				/// The object type transferred in the object identifier.
				/// </summary>
				public const string ObjectType = "PBX.Container.Line";
			}

			/// <summary>
			/// Container of the mobile PBXs.
			/// </summary>
			public static class Mobile
			{
				/// <summary>
				/// Container ID
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000000712";

				/// <summary>
				/// The object type transferred in the object identifier
				/// </summary>
				public const string ObjectType = "PBX.Container.Mobile";
			}

			/// <summary>
			/// Container of the TSP settings. The matching action is in the top-level TSPSettings
			/// class.
			/// </summary>
			public static class TSPSettings
			{
				/// <summary>
				/// Id of the TSPSettings Container;
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000000730";
				/// <summary>
				/// The object type transferred in the object identifier
				/// </summary>
				public const string ObjectType = "PBX.Container.TSP.Settings.ObjectType";
			}
		}

		/// <summary>
		/// Identifiers for password complexity.
		/// </summary>
		public static class PasswordComplexity
        {
			/// <summary>
			/// The object type transferred in the object identifier;
			/// </summary>
			public const string ObjectType = "AtlasServer.PasswordComplexity";
			 
			/// <summary>
			/// Id of the password complexity lock user list action;
			/// </summary>
			public const string ActionIdLockUserList = "PasswordComplexity.ActionIdLockUserList";
		}

		/// <summary>
		/// Filter keys for the resource lists. Each value starts with "Filter." and follows the
		/// nesting, with a few exceptions noted below. Keys are matched exactly.
		/// </summary>
		public static class ResourceFilter
        {
            /// <summary>
            /// Filters for administrators.
            /// </summary>
            public static class Administrators
            {
				/// <summary>
				/// Key of the full-text filter for administrators.
				/// </summary>
				public const string Fulltext = "Filter.Administrators.Fulltext";
				/// <summary>
				/// Filters for the administrator log.
				/// </summary>
				public static class Log
                {
					/// <summary>
					/// Key of the full-text filter for the administrator log.
					/// </summary>
					public const string Fulltext = "Filter.Administrators.Log.Fulltext";
				}
			}

			/// <summary>
			/// Filters for the call center.
			/// </summary>
			public static class CallCenter
			{
				/// <summary>
				/// Filters for call center groups.
				/// </summary>
				public static class Groups
				{
					/// <summary>
					/// Key of the full-text filter for call center groups.
					/// </summary>
					public const string Fulltext = "Filter.CallCenter.Groups.Fulltext";
				}
			}

			/// <summary>
			/// Filters for client logging.
			/// </summary>
			public static class ClientLog
			{
				/// <summary>
				/// Filters for enforced users. The key value says "User", not "EnforcedUser".
				/// </summary>
				public static class EnforcedUser
				{
					/// <summary>
					/// Key of the full-text filter for enforced users.
					/// </summary>
					public const string Fulltext = "Filter.ClientLog.User.Fulltext";
				}
			}

			/// <summary>
			/// Filters for connectors.
			/// </summary>
			public static class Connectors
            {
				/// <summary>
				/// Key of the full-text filter for connectors.
				/// </summary>
				public const string Fulltext = "Filter.Connectors.Fulltext";
            }

			/// <summary>
			/// Filters for dial parameters.
			/// </summary>
			public static class DialParam
			{
				/// <summary>
				/// Key of the full-text filter for dial parameters.
				/// </summary>
				public const string Fulltext = "Filter.DialParam.Fulltext";
			}

			/// <summary>
			/// Filters for fixnet PBXs.
			/// </summary>
			public static class FixNet
            {
				/// <summary>
				/// Key of the full-text filter for fixnet PBXs.
				/// </summary>
				public const string Fulltext = "Filter.FixNet.Fulltext";
			}

			/// <summary>
			/// Filters for FreeSwitch PBXs.
			/// </summary>
			public static class FreeSwitch
            {
				/// <summary>
				/// Key of the full-text filter for FreeSwitch PBXs.
				/// </summary>
				public const string Fulltext = "Filter.FreeSwitch.Fulltext";
			}

			/// <summary>
			/// Filters for the graph section.
			/// </summary>
			public static class Graph
            {
				/// <summary>
				/// Filters for graph apps.
				/// </summary>
				public static class Apps
				{
					/// <summary>
					/// Key of the full-text filter for graph apps.
					/// </summary>
					public const string Fulltext = "Filter.Graph.Apps.Fulltext";
				}
			}

			/// <summary>
			/// Filters for lines. The Guid keys filter by the PBX or the dial parameter that a line
			/// belongs to.
			/// </summary>
			public static class Line
			{
				/// <summary>
				/// Key of the filter by PBX.
				/// </summary>
				public const string PBXGuid = "Filter.Line.PBX";
				/// <summary>
				/// Key of the filter by dial parameter.
				/// </summary>
				public const string DialParameterGuid = "Filter.Line.DialParameter";
				/// <summary>
				/// Key of the full-text filter for lines.
				/// </summary>
				public const string Fulltext = "Filter.Line.Fulltext";
				/// <summary>
				/// Key of the filter by line address.
				/// </summary>
				public const string LineAddress = "Filter.Line.LineAddress";
				/// <summary>
				/// Key of the filter by name.
				/// </summary>
				public const string Name = "Filter.Line.Name";
				/// <summary>
				/// Key that selects no line filter.
				/// </summary>
				public const string None = "Filter.Line.None";
			}

			/// <summary>
			/// Filters for mobile control devices.
			/// </summary>
			public static class MobileControlDeviceContainer
            {
				/// <summary>
				/// Key of the full-text filter for mobile control devices.
				/// </summary>
				public const string Fulltext = "Filter.MobileControlDeviceContainer.Fulltext";
			}


			/// <summary>
			/// Filters for statistics.
			/// </summary>
			public static class Stats
			{
				/// <summary>
				/// Filters for statistic data.
				/// </summary>
				public static class Data
                {
					/// <summary>
					/// Key of the full-text filter for statistic data.
					/// </summary>
					public const string Fulltext = "Filter.Stats.Data.Fulltext";
				}

				/// <summary>
				/// Filters for statistic groups.
				/// </summary>
				public static class Groups
                {
					/// <summary>
					/// Key of the full-text filter for statistic groups.
					/// </summary>
					public const string Fulltext = "Filter.Stats.Groups.Fulltext";
				}
			}

			/// <summary>
			/// Filters for teams.
			/// </summary>
			public static class Teams
			{
				/// <summary>
				/// Filters for teams groups.
				/// </summary>
				public static class Groups
				{
					/// <summary>
					/// Key of the full-text filter for teams groups.
					/// </summary>
					public const string Fulltext = "Filter.Teams.Groups.Fulltext";
				}
			}

			/// <summary>
			/// Filters for templates.
			/// </summary>
			public static class Template
            {
				/// <summary>
				/// Key of the filter by category.
				/// </summary>
				public const string Category = "Filter.Template.Category";
				/// <summary>
				/// Key that selects no template filter.
				/// </summary>
				public const string None = "Filter.Template.None";
			}

			/// <summary>
			/// Filters for the UMS section.
			/// </summary>
			public static class UMS
			{
				/// <summary>
				/// Filters for auto attendants.
				/// </summary>
				public static class AutoAttendants
				{
					/// <summary>
					/// Key of the full-text filter for auto attendants.
					/// </summary>
					public const string Fulltext = "Filter.UMS.AutoAttendants.Fulltext";
				}

				/// <summary>
				/// Filters for the fax queue.
				/// </summary>
				public static class FaxQueue
				{
					/// <summary>
					/// Key of the full-text filter for the fax queue.
					/// </summary>
					public const string Fulltext = "Filter.UMS.FaxQueue.Fulltext";
				}

				/// <summary>
				/// Filters for system prompts.
				/// </summary>
				public static class SystemPrompts
				{
					/// <summary>
					/// Key of the filter by name.
					/// </summary>
					public const string Name = "Filter.UMS.SystemPrompts.Name";
				}

				/// <summary>
				/// Filters for workflows.
				/// </summary>
				public static class Workflows
				{
					/// <summary>
					/// Key of the filter by category.
					/// </summary>
					public const string Category = "Filter.UMS.Workflows.Category";
					/// <summary>
					/// Key of the filter by name.
					/// </summary>
					public const string Name = "Filter.UMS.Workflows.Name";
				}
			}

			/// <summary>
			/// Filters for users.
			/// </summary>
			public static class Users
            {
				/// <summary>
				/// Key of the full-text filter for users.
				/// </summary>
				public const string Fulltext = "Filter.Users.Fulltext";
			}
		}

		/// <summary>
		/// Identifiers for satellites. ID and Container.ID share the last group 000000000257 and
		/// differ in the fourth group.
		/// </summary>
		public static class Satellite
        {
			/// <summary>
			/// Id of the show logfiles Action;
			/// </summary>
			public const string ActionIdShowLogFiles = "Satellite.ActionIdShowLogfiles";
			/// <summary>
			/// Id of the logfile Action;
			/// </summary>
			public const string ActionIdLogFile = "Satellite.ActionIdLogFile";
			/// <summary>
			/// Id of the download logfile Action;
			/// </summary>
			public const string ActionIdDownloadLogFiles = "Satellite.ActionIdDownloadLogFiles";
			/// <summary>
			/// Id of the delete logfile Action;
			/// </summary>
			public const string ActionIdDeleteLogFiles = "Satellite.ActionIdDeleteLogFiles";
			/// <summary>
			/// Id of the container logfile Action;
			/// </summary>
			public const string ActionIdContainerLogFiles = "Satellite.ActionIdContainerLogFiles";

			/// <summary>
			/// Id of the satellite exists Action;
			/// </summary>
			public const string ActionIdSatelliteExists = "Satellite.ActionIdSatelliteExists";

			/// <summary>
			/// Id of the satellite is running Action;
			/// </summary>
			public const string ActionIdSatelliteIsRunning = "Satellite.ActionIdSatelliteIsRunning";

			/// <summary>
			/// Id of the start action;
			/// </summary>
			public const string ActionIdStart = "Satellite.ActionIdStart";

			/// <summary>
			/// Id of the stop action;
			/// </summary>
			public const string ActionIdStop = "Satellite.ActionIdStop";

			/// <summary>
			/// Id of the unassignment action;
			/// </summary>
			public const string ActionIdUnassign = "Satellite.ActionIdUnassign";

			/// <summary>
			/// Id of the removement action;
			/// </summary>
			public const string ActionIdRemove = "Satellite.ActionIdRemove";

			/// <summary>
			/// Id of the modify action;
			/// </summary>
			public const string ActionIdModify = "Satellite.ActionIdModify";

			/// <summary>
			/// Id of the Satellite;
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-000000000257";

			/// <summary>
			/// The object type transferred in the object identifier;
			/// </summary>
			public const string ObjectType = "Satellite.ObjectType";

			/// <summary>
			/// Satellite container, with 0001 in the fourth group.
			/// </summary>
			public static class Container
            {
				/// <summary>
				/// Id of the new action;
				/// </summary>
				public const string ActionIdNew = "Satellite.Container.ActionIdNew";
				/// <summary>
				/// Id of the ongoing updates action;
				/// </summary>
				public const string ActionIdOngoingUpdates = "Satellite.Container.ActionIdOngoingUpdates";

				/// <summary>
				/// Container ID
				/// </summary>
				public const string ID = "00000000-0000-0000-0001-000000000257";
				/// <summary>
				/// Object type transferred in the object identifier;
				/// </summary>
				public const string ObjectType = "Satellite.Container.ObjectType";
			}

			
		}

		/// <summary>
		/// Identifiers for statistics. Each sub-container has its own fourth group and last group;
		/// keep these pairs unique.
		/// </summary>
		public static class Stats
        {
			/// <summary>
			/// Root container of statistics.
			/// </summary>
			public static class Container
            {
				/// <summary>
				/// Container ID
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000000200";

				/// <summary>
				/// The object type transferred in the object identifier;
				/// </summary>
				public const string ObjectType = "Stats.Container.ObjectType";
			}

			/// <summary>
			/// Statistic data.
			/// </summary>
			public static class Data
            {
				/// <summary>
				/// Id of the delete action;
				/// </summary>
				public const string ActionIdDelete = "Stats.Data.ActionIdDelete";

				/// <summary>
				/// The object type transferred in the object identifier;
				/// </summary>
				public const string ObjectType = "Stats.Data.ObjectType";

				/// <summary>
				/// Container of statistic data.
				/// </summary>
				public static class Container
                {
					/// <summary>
					/// Id of the delete multiple action
					/// </summary>
					public const string ActionIdDeleteMultiple = "Stats.Data.Container.ActionIdDeleteMultiple";

					/// <summary>
					/// Container ID
					/// </summary>
					public const string ID = "00000000-0000-0000-0003-000000000215";

					/// <summary>
					/// The object type transferred in the object identifier;
					/// </summary>
					public const string ObjectType = "Stats.Data.Container.ObjectType";
				}
			}

			/// <summary>
			/// General statistic settings.
			/// </summary>
			public static class GeneralSettings
            {
				/// <summary>
				/// Container of the general settings.
				/// </summary>
				public static class Container
                {
					/// <summary>
					/// Id of the general settings action;
					/// </summary>
					public const string ActionIdSettings = "Stats.GeneralSettings.Container.ActionIdSettings";

					/// <summary>
					/// Container ID
					/// </summary>
					public const string ID = "00000000-0000-0000-0001-000000000205";

					/// <summary>
					/// The object type transferred in the object identifier;
					/// </summary>
					public const string ObjectType = "Stats.GeneralSettings.Container.ObjectType";
				}
			}

			/// <summary>
			/// Statistic groups.
			/// </summary>
			public static class Group
            {
				/// <summary>
				/// Id of the check employee action
				/// </summary>
				public const string ActionIdCheckEmployees = "Stats.Group.ActionIdCheckEmployees";

				/// <summary>
				/// Id of the check license action
				/// </summary>
				public const string ActionIdCheckLicense = "Stats.Group.ActionIdCheckLicense";

				/// <summary>
				/// Id of the properties action
				/// </summary>
				public const string ActionIdProperties = "Stats.Group.ActionIdProperties";

				/// <summary>
				/// Id of the remove action
				/// </summary>
				public const string ActionIdRemove = "Stats.Group.ActionIdRemove";

				/// <summary>
				/// The object type transferred in the object identifier;
				/// </summary>
				public const string ObjectType = "Stats.Group.ObjectType";

				/// <summary>
				/// Container of statistic groups.
				/// </summary>
				public static class Container
                {
					/// <summary>
					/// Id of the new action;
					/// </summary>
					public const string ActionIdNew = "Stats.Group.Container.ActionIdNew";

					/// <summary>
					/// Container ID
					/// </summary>
					public const string ID = "00000000-0000-0000-0002-000000000210";

					/// <summary>
					/// The object type transferred in the object identifier;
					/// </summary>
					public const string ObjectType = "Stats.Group.Container.ObjectType";
				}
			}

			/// <summary>
			/// Licence check for statistics.
			/// </summary>
			public static class License
            {
				/// <summary>
				/// Id of the check action
				/// </summary>
				public const string ActionIdCheck = "Stats.License.ActionIdCheck";
			}
		}

		/// <summary>
		/// Action id of the TSP settings action. The container ID is PBXContainer.TSPSettings.ID.
		/// </summary>
		public static class TSPSettings
        {
			/// <summary>
			/// Id of the TSPSettings action;
			/// </summary>
			public const string ActionTSPSettings = "TSP.Settings.ActionTSPSettings";
		}

		/// <summary>
		/// Identifiers for teams.
		/// </summary>
		public static class Teams
        {
			/// <summary>
			/// Root container of teams.
			/// </summary>
			public static class Container
			{
				/// <summary>
				/// Container ID
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000000300";

				/// <summary>
				/// The object type transferred in the object identifier;
				/// </summary>
				public const string ObjectType = "Teams.Container.ObjectType";
			}

			/// <summary>
			/// Teams groups. No object type is defined at this level.
			/// </summary>
			public static class Group
			{
				/// <summary>
				/// Id of the properties action
				/// </summary>
				public const string ActionIdProperties = "Teams.Group.ActionIdProperties";

				/// <summary>
				/// Id of the remove action
				/// </summary>
				public const string ActionIdRemove = "Teams.Group.ActionIdRemove";

				/// <summary>
				/// Container of teams groups.
				/// </summary>
				public static class Container
				{
					/// <summary>
					/// Id of the new group action;
					/// </summary>
					public const string ActionIdNewGroup = "Teams.Group.Container.ActionIdNewGroup";

					/// <summary>
					/// Id of the new monitoring group action;
					/// </summary>
					public const string ActionIdNewMonitoringGroup = "Teams.Group.Container.ActionIdNewMonitoringGroup";

					/// <summary>
					/// Id of the new workgroup action;
					/// </summary>
					public const string ActionIdNewWorkgroup = "Teams.Group.Container.ActionIdNewWorkgroup";

					/// <summary>
					/// Id of the Group Warnings action
					/// </summary>
					public const string ActionIdWarnings = "Teams.Group.Container.ActionIdWarnings";

					/// <summary>
					/// Container ID
					/// </summary>
					public const string ID = "00000000-0000-0000-0002-000000000305";

					/// <summary>
					/// The object type transferred in the object identifier;
					/// </summary>
					public const string ObjectType = "Teams.Group.Container.ObjectType";
				}

				/// <summary>
				/// Container of monitoring groups.
				/// </summary>
				public static class MonitoringGroup
				{
					/// <summary>
					/// Container ID
					/// </summary>
					public const string ID = "00000000-0000-0000-0002-000000000310";

					/// <summary>
					/// The object type transferred in the object identifier;
					/// </summary>
					public const string ObjectType = "Teams.Group.MonitoringGroup.ObjectType";
				}

				/// <summary>
				/// Container of work groups.
				/// </summary>
				public static class Workgroup
				{
					/// <summary>
					/// Container ID
					/// </summary>
					public const string ID = "00000000-0000-0000-0002-000000000315";

					/// <summary>
					/// The object type transferred in the object identifier;
					/// </summary>
					public const string ObjectType = "Teams.Group.Workgroup.ObjectType";
				}
			}
		}

        /// <summary>
        /// Telephony configuration. Its two action values carry the "Generic." prefix, so they must
        /// stay distinct from the values in Generic.
        /// </summary>
        public static class TelConfig
        {
			/// <summary>
			/// ID of the action GetExtendedSettingsInfo.
			/// </summary>
			public const string ActionIdGetExtendedSettingsInfo = "Generic.ActionIdGetExtendedSettingsInfo";
	
			/// <summary>
			/// ID of the action ActionGetLineVarConfig.
			/// </summary>
			public const string ActionIdGetLineVarConfig = "Generic.ActionIdGetLineVarConfig";
            
			/// <summary>
			/// ID of the Telephony configuration container
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-000000000701";

			/// <summary>
			/// Object type transferred in the object identifier;
			/// </summary>
			public const string ObjectType = "TelConfig.ObjectType";
		}

		/// <summary>
		/// Identifiers for templates. Each ActionIdProperty value ends with the matching
		/// TemplateTypes value. Keep the two lists in step when you add a type.
		/// </summary>
		public static class Template
        {
			/// <summary>
			/// The object type transferred in the object identifier;
			/// </summary>
			public const string ObjectType = "Template.Object";

			/// <summary>
			/// ID of the action property announcement.
			/// </summary>
			public const string ActionIdPropertyAnnouncement = "Template.ActionIdProperty.Announcement";
			/// <summary>
			/// ID of the action property client.
			/// </summary>
			public const string ActionIdPropertyClient = "Template.ActionIdProperty.Client";
			/// <summary>
			/// ID of the action property collaboration.
			/// </summary>
			public const string ActionIdPropertyCollaboration = "Template.ActionIdProperty.Collaboration";
			/// <summary>
			/// ID of the action property contact list.
			/// </summary>
			public const string ActionIdPropertyContactList = "Template.ActionIdProperty.ContactList";
			/// <summary>
			/// ID of the action property fax.
			/// </summary>
			public const string ActionIdPropertyFax = "Template.ActionIdProperty.Fax";
			/// <summary>
			/// ID of the action property instant messaging.
			/// </summary>
			public const string ActionIdPropertyInstantMessaging = "Template.ActionIdProperty.InstantMessaging";
			/// <summary>
			/// ID of the action property language.
			/// </summary>
			public const string ActionIdPropertyLanguage = "Template.ActionIdProperty.Language";
			/// <summary>
			/// ID of the action property mobile control.
			/// </summary>
			public const string ActionIdPropertyMobileControl = "Template.ActionIdProperty.MobileControl";
			/// <summary>
			/// ID of the action property password complexity.
			/// </summary>
			public const string ActionIdPropertyPasswordComplexity = "Template.ActionIdProperty.PasswordComplexity";
			/// <summary>
			/// ID of the action property presence.
			/// </summary>
			public const string ActionIdPropertyPresence = "Template.ActionIdProperty.Presence";
			/// <summary>
			/// ID of the action property sms.
			/// </summary>
			public const string ActionIdPropertySms = "Template.ActionIdProperty.Sms";
			/// <summary>
			/// ID of the action property telephony.
			/// </summary>
			public const string ActionIdPropertyTelephony = "Template.ActionIdProperty.Telephony";
			/// <summary>
			/// ID of the action property voicemail.
			/// </summary>
			public const string ActionIdPropertyVoiceMail = "Template.ActionIdProperty.VoiceMail";
			/// <summary>
			/// ID of the action property federation.
			/// </summary>
			public const string ActionIdPropertyFederation = "Template.ActionIdProperty.Federation";
			/// <summary>
			/// ID of the action template duplicate.
			/// </summary>
			public const string ActionIdTemplateDuplicate = "Template.ActionTemplateDuplicate";
			/// <summary>
			/// ID of the action template delete.
			/// </summary>
			public const string ActionIdTemplateDelete = "Template.ActionTemplateDelete";

			/// <summary>
			/// Names of the template types. These values carry no prefix, so they can clash with
			/// other unprefixed values such as Language in User.GenericParamNames if both are used
			/// as keys in one place.
			/// </summary>
			public static class TemplateTypes
			{
				/// <summary>
				/// ID of the announcement template type.
				/// </summary>
				public const string Announcement = "Announcement";
				/// <summary>
				/// ID of the client template type.
				/// </summary>
				public const string Client = "Client";
				/// <summary>
				/// ID of the collaboration template type.
				/// </summary>
				public const string Collaboration = "Collaboration";
				/// <summary>
				/// ID of the contactlist template type.
				/// </summary>
				public const string ContactList = "ContactList";
				/// <summary>
				/// ID of the fax template type.
				/// </summary>
				public const string Fax = "Fax";
				/// <summary>
				/// ID of the instant messaging template type.
				/// </summary>
				public const string InstantMessaging = "InstantMessaging";
				/// <summary>
				/// ID of the language template type.
				/// </summary>
				public const string Language = "Language";
				/// <summary>
				/// ID of the mobile control template type.
				/// </summary>
				public const string MobileControl = "MobileControl";
				/// <summary>
				/// ID of the password complexity template type.
				/// </summary>
				public const string PasswordComplexity = "PasswordComplexity";
				/// <summary>
				/// ID of the presence template type.
				/// </summary>
				public const string Presence = "Presence";
				/// <summary>
				/// ID of the sms template type.
				/// </summary>
				public const string Sms = "Sms";
				/// <summary>
				/// ID of the telephony template type.
				/// </summary>
				public const string Telephony = "Telephony";
				/// <summary>
				/// ID of the voice mail template type.
				/// </summary>
				public const string Voicemail = "Voicemail";
				/// <summary>
				/// ID of the federaion template type.
				/// </summary>
				public const string Federation = "Federation";
			}
		}

		/// <summary>
		/// Identifiers for the UMS section. Its container IDs lie in the range 1450 to 1490 in the
		/// last group; keep new ones unique.
		/// </summary>
		public static class UMSContainer
        {
			/// <summary>
			/// Container ID
			/// </summary>
			public const string ID = "00000000-0000-0000-0000-000000001450";

			/// <summary>
			/// The object type transferred in the object identifier
			/// </summary>
			public const string ObjectType = "UMS.Container.Root";
            #region CommonContainer
            /// <summary>
            /// UMS Common container class
            /// </summary>
            public static class Common
            {
				/// <summary>
				/// ActionId UMSCommonSettings
				/// </summary>
				public const string ActionUMSCommonSettings = "UMS.Common.Settings";

				/// <summary>
				/// ActionId UMSCommonActionManager
				/// </summary>
				public const string UMSCommonActionManager = "UMS.Common.ActionManager";

				/// <summary>
				/// Container ID
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000001459";
                /// <summary>
                /// The object type transferred in the object identifier
                /// </summary>
                public const string ObjectType = "UMS.Common";
            }
            #endregion CommonContainer
            #region RootFaxContainer
            /// <summary>
            /// UMS Fax Root container class
            /// </summary>
            public static class FaxContainer
            {
				/// <summary>
				/// ActionId FaxCommonSettings
				/// </summary>
				public const string ActionFaxCommonSettings = "UMS.Fax.Common.Settings";

				/// <summary>
				/// ActionId FaxValidateFaxSpam
				/// </summary>
				public const string ActionFaxValidateFaxSpam = "UMS.Fax.Common.Settings.Validate";
				
				/// <summary>
				/// ActionId FaxToPrintSettings
				/// </summary>
				public const string ActionFaxToPrintSettings = "UMS.Fax.ToPrint.Settings";

				/// <summary>
				/// FaxCommonActionManager
				/// </summary>
				public const string FaxCommonActionManager = "UMS.Fax.Common.ActionManager";

				/// <summary>
				/// FaxToPrintActionManager
				/// </summary>
				public const string FaxToPrintActionManager = "UMS.Fax.ToPrint.ActionManager";

				/// <summary>
				/// FaxNumber number
				/// </summary>
				public const int FieldNumber = 4;

				/// <summary>
				/// FaxNumber document
				/// </summary>
				public const int FieldDocument = 5;

				/// <summary>
				/// FaxNumber printer
				/// </summary>
				public const int FieldPrinter = 5;

				/// <summary>
				/// FaxNumber name
				/// </summary>
				public const int FieldName = 4;

				/// <summary>
				/// FaxNumber description
				/// </summary>
				public const int FieldDescription = 5;

				/// <summary>
				/// FaxNumber coverpage
				/// </summary>
				public const int FieldCoverpage = 5;

				/// <summary>
				/// Container ID
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000001451";

				/// <summary>
				/// The object type transferred in the object identifier
				/// </summary>
				public const string ObjectType = "UMS.Fax.Root";

				#region CommonFax
				/// <summary>
				/// UMS Fax Common container class
				/// </summary>
				public static class FaxCommon
                {
					/// <summary>
					/// Container ID
					/// </summary>
					public const string ID = "00000000-0000-0000-0000-000000001462";

					/// <summary>
					/// The object type transferred in the object identifier
					/// </summary>
					public const string ObjectType = "UMS.Fax.Common";
				}
				/// <summary>
				/// UMS Fax ToPrint container class
				/// </summary>
				public static class FaxToPrint
                {
					/// <summary>
					/// Container ID
					/// </summary>
					public const string ID = "00000000-0000-0000-0000-000000001464";

					/// <summary>
					/// The object type transferred in the object identifier
					/// </summary>
					public const string ObjectType = "UMS.Fax.ToPrint";
				}

				/// <summary>
				/// UMS Fax queue class
				/// </summary>
				public static class Queue
				{
					/// <summary>
					/// The object type transferred in the object identifier
					/// </summary>
					public const string ObjectType = "UMS.Fax.Queue.ObjectType";

					/// <summary>
					/// The id of the delete action
					/// </summary>
					public const string ActionIdDelete = "UMS.Fax.Queue.ActionIdDelete";

					/// <summary>
					/// The id of the details action
					/// </summary>
					public const string ActionIdDetails = "UMS.Fax.Queue.ActionIdDetails";

					/// <summary>
					/// The id of the prioritize action
					/// </summary>
					public const string ActionIdPrioritize = "UMS.Fax.Queue.ActionIdPrioritize";

					/// <summary>
					/// Process fax queue container class
					/// </summary>
					public static class Container
					{
						/// <summary>
						/// The id of the delete all action
						/// </summary>
						public const string ActionIdDeleteAll = "UMS.Fax.Queue.Container.ActionIdDeleteAll";

						/// <summary>
						/// The id of the delete multiple action
						/// </summary>
						public const string ActionIdDeleteMultiple = "UMS.Fax.Queue.Container.ActionIdDeleteMultiple";

						/// <summary>
						/// The id of the info action
						/// </summary>
						public const string ActionIdInfo = "UMS.Fax.Queue.Container.ActionIdInfo";

						/// <summary>
						/// The id of the prioritize action
						/// </summary>
						public const string ActionIdPrioritizeMultiple = "UMS.Fax.Queue.Container.ActionIdPrioritizeMultiple";

						/// <summary>
						/// The id of the refresh action
						/// </summary>
						public const string ActionIdRefresh = "UMS.Fax.Queue.Container.ActionIdRefresh";

						/// <summary>
						/// The id of the toggle action
						/// </summary>
						public const string ActionIdToggle = "UMS.Fax.Queue.Container.ActionIdToggle";

						/// <summary>
						/// Container ID
						/// </summary>
						public const string ID = "00000000-0000-0000-0000-000000001490";

						/// <summary>
						/// The object type transferred in the object identifier
						/// </summary>
						public const string ObjectType = "UMS.Fax.Queue.Container.ObjectType";
					}
				}
				#endregion CommonFax
            }
            #endregion RootFaxContainer
            #region ISDNGatewayContainer
            /// <summary>
            /// UMS ISDN Gateway container class
            /// </summary>
            public static class ISDNGateway
            {
				/// <summary>
				/// ActionId ISDNGatewaySettings
				/// </summary>
				public const string ActionISDNGatewaySettings = "UMS.ISDNGateway.Settings";

				/// <summary>
				/// ISDNGatewayActionManager
				/// </summary>
				public const string ISDNGatewayActionManager = "UMS.ISDNGateway.ActionManager";

				/// <summary>
				/// Container ID
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000001461";
                /// <summary>
                /// The object type transferred in the object identifier
                /// </summary>
                public const string ObjectType = "UMS.ISDNGateway";
            }
            #endregion ISDNGatewayContainer
            #region RootPhoneAccessContainer
            /// <summary>
            /// UMS PhoneAccess container class
            /// </summary>
            public static class PAContainer
            {
				/// <summary>
				/// ActionId PAAutoAttendantDelete
				/// </summary>
				public const string ActionPAAutoAttendantDelete = "UMS.PA.AutoAttendant.Delete";

				/// <summary>
				/// ActionId PAAutoAttendantDuplicate
				/// </summary>
				public const string ActionPAAutoAttendantDuplicate = "UMS.PA.AutoAttendant.Duplicate";

				/// <summary>
				/// ActionId PAAutoAttendantLicense
				/// </summary>
				public const string ActionPAAutoAttendantLicense = "UMS.PA.AutoAttendant.License";

				/// <summary>
				/// ActionId PAAutoAttendantNew
				/// </summary>
				public const string ActionPAAutoAttendantNew = "UMS.PA.AutoAttendant.New";

				/// <summary>
				/// ActionId PAAutoAttendantProperties
				/// </summary>
				public const string ActionPAAutoAttendantProperties = "UMS.PA.AutoAttendant.Properties";

				/// <summary>
				/// ActionId PAAutoAttendantSearch
				/// </summary>
				public const string ActionPAAutoAttendantSearch = "UMS.PA.AutoAttendant.Search";

				/// <summary>
				/// ActionId PAAutoAttendantTest
				/// </summary>
				public const string ActionPAAutoAttendantTest = "UMS.PA.AutoAttendant.Test";

				/// <summary>
				/// ActionId PACommonSettings
				/// </summary>
				public const string ActionPACommonSettings = "UMS.PA.Common.Settings";

				/// <summary>
				/// ActionId PAFilterDelete
				/// </summary>
				public const string ActionPAFilterDelete = "UMS.PA.Filter.Delete";

				/// <summary>
				/// ActionId PAFilterNew
				/// </summary>
				public const string ActionPAFilterNew = "UMS.PA.Filter.New";

				/// <summary>
				/// ActionId PAFilterProperties
				/// </summary>
				public const string ActionPAFilterProperties = "UMS.PA.Filter.Properties";

				/// <summary>
				/// ActionId PAMessageWaitingSettings
				/// </summary>
				public const string ActionPAMessageWaitingSettings = "UMS.PA.MessageWaiting.Settings";

				/// <summary>
				/// ActionId PASystemPromptDelete
				/// </summary>
				public const string ActionPASystemPromptDelete = "UMS.PA.SystemPrompt.Delete";

				/// <summary>
				/// ActionId PASystemPromptNew
				/// </summary>
				public const string ActionPASystemPromptNew = "UMS.PA.SystemPrompt.New";

				/// <summary>
				/// ActionId PASystemPromptProperties
				/// </summary>
				public const string ActionPASystemPromptProperties = "UMS.PA.SystemPrompt.Properties";

				/// <summary>
				/// ActionId PATimePeriodDelete
				/// </summary>
				public const string ActionPATimePeriodDelete = "UMS.PA.TimePeriod.Delete";

				/// <summary>
				/// ActionId PATimePeriodNew
				/// </summary>
				public const string ActionPATimePeriodNew = "UMS.PA.TimePeriod.New";

				/// <summary>
				/// ActionId PATimePeriodProperties
				/// </summary>
				public const string ActionPATimePeriodProperties = "UMS.PA.TimePeriod.Properties";

				/// <summary>
				/// ActionId PAWorkflowDelete
				/// </summary>
				public const string ActionPAWorkflowDelete = "UMS.PA.Workflow.Delete";

				/// <summary>
				/// ActionId PAWorkflowDuplicate
				/// </summary>
				public const string ActionPAWorkflowDuplicate = "UMS.PA.Workflow.Duplicate";

				/// <summary>
				/// ActionId PAWorkflowGetWrittenForm
				/// </summary>
				public const string ActionPAWorkflowGetWrittenForm = "UMS.PA.Workflow.GetWrittenForm";

				/// <summary>
				/// ActionId PAWorkflowManagerPlayRecord
				/// </summary>
				public const string ActionPAWorkflowManagerPlayRecord = "UMS.PA.Workflow.ManagerPlayRecord";

				/// <summary>
				/// ActionId PAWorkflowManagerUploadDownload
				/// </summary>
				public const string ActionPAWorkflowManagerUploadDownload = "UMS.PA.Workflow.ManagerUploadDownload";

				/// <summary>
				/// ActionId PAWorkflowNew
				/// </summary>
				public const string ActionPAWorkflowNew = "UMS.PA.Workflow.New";

				/// <summary>
				/// ActionId PAWorkflowNewAnnouncement
				/// </summary>
				public const string ActionPAWorkflowNewAnnouncement = "UMS.PA.Workflow.NewAnnouncement";

				/// <summary>
				/// ActionId PAWorkflowNewCancel
				/// </summary>
				public const string ActionPAWorkflowNewCancel = "UMS.PA.Workflow.NewCancel";

				/// <summary>
				/// ActionId PAWorkflowNewDialog
				/// </summary>
				public const string ActionPAWorkflowNewDialog = "UMS.PA.Workflow.NewDialog";

				/// <summary>
				/// ActionId PAWorkflowPropertiesAnnouncement
				/// </summary>
				public const string ActionPAWorkflowPropertiesAnnouncement = "UMS.PA.Workflow.PropertiesAnnouncement";

				/// <summary>
				/// ActionId PAWorkflowPropertiesDialog
				/// </summary>
				public const string ActionPAWorkflowPropertiesDialog = "UMS.PA.Workflow.PropertiesDialog";

				/// <summary>
				/// ActionId PAWorkflowTest
				/// </summary>
				public const string ActionPAWorkflowTest = "UMS.PA.Workflow.Test";

				/// <summary>
				/// PAAutoAttendant
				/// </summary>
				public const string PAAutoAttendant = "UMS.PA.AutoAttendant";

				/// <summary>
				/// PAAutoAttendantActionManager
				/// </summary>
				public const string PAAutoAttendantActionManager = "UMS.PA.AutoAttendant.ActionManager";

				/// <summary>
				/// PAAutoAttendantContainerActionManager
				/// </summary>
				public const string PAAutoAttendantContainerActionManager = "UMS.PA.AutoAttendantContainer.ActionManager";

				/// <summary>
				/// PACommonActionManager
				/// </summary>
				public const string PACommonActionManager = "UMS.PA.Common.ActionManager";

				/// <summary>
				/// PAFilterActionManager
				/// </summary>
				public const string PAFilterActionManager = "UMS.PA.Filter.ActionManager";

				/// <summary>
				/// PAMessageWaitingActionManager
				/// </summary>
				public const string PAMessageWaitingActionManager = "UMS.PA.MessageWaiting.ActionManager";

				/// <summary>
				/// PASystemPrompt
				/// </summary>
				public const string PASystemPrompt = "UMS.PA.SystemPrompt";

				/// <summary>
				/// PASystemPromptActionManager
				/// </summary>
				public const string PASystemPromptActionManager = "UMS.PA.SystemPrompt.ActionManager";

				/// <summary>
				/// PASystemPromptContainer
				/// </summary>
				public const string PASystemPromptContainer = "UMS.PA.SystemPromptContainer";

				/// <summary>
				/// PASystemPromptContainerActionManager
				/// </summary>
				public const string PASystemPromptContainerActionManager = "UMS.PA.SystemPromptContainer.ActionManager";

				/// <summary>
				/// PATimePeriodActionManager
				/// </summary>
				public const string PATimePeriodActionManager = "UMS.PA.TimePeriod.ActionManager";

				/// <summary>
				/// PAWorkflow
				/// </summary>
				public const string PAWorkflow = "UMS.PA.Workflow";

				/// <summary>
				/// PAWorkflowActionManager
				/// </summary>
				public const string PAWorkflowActionManager = "UMS.PA.Workflow.ActionManager";

				/// <summary>
				/// PAWorkflowContainerActionManager
				/// </summary>
				public const string PAWorkflowContainerActionManager = "UMS.PA.WorkflowContainer.ActionManager";

				/// <summary>
				/// PAWorkflowManagerPlayRecordActionManager
				/// </summary>
				public const string PAWorkflowManagerPlayRecordActionManager = "UMS.PA.WorkflowManagerPlayRecord.ActionManager";

				/// <summary>
				/// PAWorkflowManagerUploadDownloadActionManager
				/// </summary>
				public const string PAWorkflowManagerUploadDownloadActionManager = "UMS.PA.WorkflowManagerUploadDownload.ActionManager";

				/// <summary>
				/// Container ID
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000001453";
                /// <summary>
                /// The object type transferred in the object identifier
                /// </summary>
                public const string ObjectType = "UMS.PhoneAccess.Root";
                #region PACommon
                /// <summary>
                /// UMS PhoneAccess PAAutoAttendantContainer container class
                /// </summary>
                public static class PAAutoAttendantContainer
                {
					/// <summary>
					/// Container ID
					/// </summary>
					public const string ID = "00000000-0000-0000-0000-000000001480";

					/// <summary>
					/// The object type transferred in the object identifier
					/// </summary>
					public const string ObjectType = "UMS.PA.AutoAttendantContainer";
				}
				/// <summary>
				/// UMS PhoneAccess Common container class
				/// </summary>
				public static class PACommon
                {
					/// <summary>
					/// Container ID
					/// </summary>
					public const string ID = "00000000-0000-0000-0000-000000001468";

					/// <summary>
					/// The object type transferred in the object identifier
					/// </summary>
					public const string ObjectType = "UMS.PhoneAccess.Common";
				}

				

				

				/// <summary>
				/// UMS PhoneAccess MessageWaiting container class
				/// </summary>
				public static class PAMessageWaiting
                {
					/// <summary>
					/// Container ID
					/// </summary>
					public const string ID = "00000000-0000-0000-0000-000000001469";

					/// <summary>
					/// The object type transferred in the object identifier
					/// </summary>
					public const string ObjectType = "UMS.PhoneAccess.MessageWaiting";
				}

			

				

				/// <summary>
				/// UMS PhoneAccess PAWorkflowContainer container class
				/// </summary>
				public static class PAWorkflowContainer
                {
					/// <summary>
					/// Container ID
					/// </summary>
					public const string ID = "00000000-0000-0000-0000-000000001481";

					/// <summary>
					/// The object type transferred in the object identifier
					/// </summary>
					public const string ObjectType = "UMS.PA.WorkflowContainer";
				}
                #endregion PACommon
            }
            #endregion RootPhoneAccessContainer
            #region RootSMSContainer
            /// <summary>
            /// UMS SMS Root container class
            /// </summary>
            public static class SMSContainer
            {
				/// <summary>
				/// ObjectType for SMS Gateway
				/// </summary>
				public const string SMSGateway = "UMS.SMS.Gateway";

				/// <summary>
				/// ActionId SMSCommonSettings
				/// </summary>
				public const string ActionSMSCommonSettings = "UMS.SMS.Common.Settings";

				/// <summary>
				/// ActionId SMSRoutingSettings
				/// </summary>
				public const string ActionSMSRoutingSettings = "UMS.SMS.Routing.Settings";

				/// <summary>
				/// ActionId SMSGatewayProperty
				/// </summary>
				public const string ActionSMSGatewayProperty = "UMS.SMS.Gateway.Property";

				/// <summary>
				/// ActionId SMSGatewayNew
				/// </summary>
				public const string ActionSMSGatewayNew = "UMS.SMS.Gateway.New";

				/// <summary>
				/// ActionId SMSGatewayNewGroup
				/// </summary>
				public const string ActionSMSGatewayNewGroup = "UMS.SMS.Gateway.NewGroup";

				/// <summary>
				/// ActionId SMSGatewayDelete
				/// </summary>
				public const string ActionSMSGatewayDelete = "UMS.SMS.Gateway.Delete";

				/// <summary>
				/// SMSCommonActionManager
				/// </summary>
				public const string SMSCommonActionManager = "UMS.SMS.Common.ActionManager";

				/// <summary>
				/// SMSRoutingActionManager
				/// </summary>
				public const string SMSRoutingActionManager = "UMS.SMS.Routing.ActionManager";

				/// <summary>
				/// SMSGatewayActionManager
				/// </summary>
				public const string SMSGatewayActionManager = "UMS.SMS.Gateway.ActionManager";

				/// <summary>
				/// SMSGatewayContainerActionManager
				/// </summary>
				public const string SMSGatewayContainerActionManager =
					"UMS.SMS.Gateway.Container.ActionManager";
				/// <summary>
				/// Container ID
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000001452";

				/// <summary>
				/// SMS gateway type
				/// </summary>
				[DataContract()]
				public enum enGatewayType
                {
					/// <summary>
					/// The enum members are serialized by name through the data contract, so
					/// renaming one breaks the exchange with the other side. The values are
					/// implicit: HTTP is 0 and UCPTAP is 1. Inserting a member before them shifts
					/// those values.
					/// </summary>
					[EnumMember()]
					HTTP,
					/// <summary>
					/// New members should be added after this one to keep the existing numbers.
					/// </summary>
					[EnumMember()]
					UCPTAP
				}

				/// <summary>
				/// The object type transferred in the object identifier
				/// </summary>
				public const string ObjectType = "UMS.SMS.Root";

				#region SMSCommon
				/// <summary>
				/// UMS SMS Common container class
				/// </summary>
				public static class SMSCommon
                {
					/// <summary>
					/// Container ID
					/// </summary>
					public const string ID = "00000000-0000-0000-0000-000000001465";

					/// <summary>
					/// The object type transferred in the object identifier
					/// </summary>
					public const string ObjectType = "UMS.SMS.Common";
				}
				#endregion SMSCommon
				#region SMSGatewayContainer
				/// <summary>
				/// UMS SMS Gateway container class
				/// </summary>
				public static class SMSGatewayContainer
                {
					/// <summary>
					/// Container ID
					/// </summary>
					public const string ID = "00000000-0000-0000-0000-000000001472";

					/// <summary>
					/// The object type transferred in the object identifier
					/// </summary>
					public const string ObjectType = "UMS.SMS.Gateway.Container";
				}
				#endregion SMSGatewayContainer
				#region SMSRouting
				/// <summary>
				/// UMS SMS Routing container class
				/// </summary>
				public static class SMSRouting
                {
					/// <summary>
					/// Container ID
					/// </summary>
					public const string ID = "00000000-0000-0000-0000-000000001466";

					/// <summary>
					/// The object type transferred in the object identifier
					/// </summary>
					public const string ObjectType = "UMS.SMS.Routing";
				}
				#endregion SMSRouting
			}
            #endregion RootSMSContainer
            #region RootServicesContainer
            /// <summary>
            /// UMS Services Root container class
            /// </summary>
            public static class ServicesContainer
            {
				/// <summary>
				/// ActionId DeleteServiceLogfiles
				/// </summary>
				public const string ActionDeleteServiceLogfiles = "UMS.Service.DeleteLogfiles";

				/// <summary>
				/// ActionId DownloadServiceLogfiles
				/// </summary>
				public const string ActionDownloadServiceLogfiles = "UMS.Service.DownloadLogfiles";
				/// <summary>
				/// Is Any Service to Restart
				/// </summary>
				public const string ActionIsAnyServiceToRestart = "UMS.Services.IsAnyServiceToRestart";

				/// <summary>
				/// ActionId ServiceLogfile
				/// </summary>
				public const string ActionServiceLogfile = "UMS.Service.Logfile";

				/// <summary>
				/// ActionId ServicesDisplayNames
				/// </summary>
				public const string ActionServicesDisplayNames = "UMS.Services.DisplayNames";

				/// <summary>
				/// ActionId ServicesSettings
				/// </summary>
				public const string ActionServicesSettings = "UMS.Services.Settings";

				/// <summary>
				/// ActionId SetAutoRestartServices
				/// </summary>
				public const string ActionSetAutoRestartServices = "UMS.Services.AutoRestart";

				/// <summary>
				/// ServicesActionManager
				/// </summary>
				public const string ServicesActionManager = "UMS.Services.ActionManager";

				/// <summary>
				/// Container ID
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000001470";

				/// <summary>
				/// The object type transferred in the object identifier
				/// </summary>
				public const string ObjectType = "UMS.Services.Root";
            }
            #endregion RootServicesContainer
            #region RootTraceContainer
            /// <summary>
            /// UMS Trace Root container class
            /// </summary>
            public static class TraceContainer
            {
				/// <summary>
				/// ActionId TraceSettings
				/// </summary>
				public const string ActionTraceSettings = "UMS.Trace.Settings";

				/// <summary>
				/// TraceActionManager
				/// </summary>
				public const string TraceActionManager = "UMS.Trace.ActionManager";

				/// <summary>
				/// Container ID
				/// </summary>
				public const string ID = "00000000-0000-0000-0000-000000001471";

				/// <summary>
				/// The object type transferred in the object identifier
				/// </summary>
				public const string ObjectType = "UMS.Trace.Root";
                /// <summary>
                /// UMS trace error level;
                /// </summary>
                [DataContract()]
                public enum ErrorLevel : int
                {
                    /// <summary>
                    /// Use the debug error level.
                    /// </summary>
                    [EnumMember()]
                    Debughigh,

                    /// <summary>
                    /// Use the log error level.
                    /// </summary>
                    [EnumMember()]
                    Information,

                    /// <summary>
                    /// Use the error error level.
                    /// </summary>
                    [EnumMember()]
                    Error
                }
            }
            #endregion RootTraceContainer
        }

		/// <summary>
		/// Identifiers for users. The action values mix the "User.Action" and "User.ActionId"
		/// prefixes; always match the value as written.
		/// </summary>
		public static class User
        {
			/// <summary>
			/// Id of the new action;
			/// </summary>
			public const string ActionIdNew = "User.ActionNew";

            /// <summary>
			/// Id of the check delete action
			/// </summary>
			public const string ActionIdCheckDelete = "User.ActionIdCheckDelete";

            /// <summary>
            /// Id of the delete multiple action
            /// </summary>
            public const string ActionIdDeleteMultiple = "User.ActionIdDeleteMultiple";
			/// <summary>
			/// Id of the multiple fmc configuration action
			/// </summary>
			public const string ActionIdFMCConfigurationMultiple = "User.ActionIdFMCConfigurationMultiple";
			/// <summary>
			/// Id of the multiple mxp configuration action
			/// </summary>
			public const string ActionIdMobileControlConfigurationMultiple = "User.ActionIdMobileControlConfigurationMultiple";

			/// <summary>
			/// Id of the move multiple action
			/// </summary>
			public const string ActionIdMoveMultiple = "User.ActionIdMoveMultiple";

			/// <summary>
			/// Id of the reset multiple action
			/// </summary>
			public const string ActionIdResetMultiple = "User.ActionIdResetMultiple";

			/// <summary>
			/// Id of the pin reset multiple action
			/// </summary>
			public const string ActionIdPinResetMultiple = "User.ActionIdPinResetMultiple";

			/// <summary>
			/// The object type transferred in the object identifier;
			/// </summary>
			public const string ObjectType = "User.ObjectType";

			/// <summary>
			/// Parameter names for user data. Each value equals its member name, except
			/// VMDirectAccessNumber, whose value has a trailing space.
			/// </summary>
			public static class GenericParamNames
            {
				#region user general

				/// <summary>
				/// Name of the parameter that holds the time of the last change.
				/// </summary>
				public const string ModifyTimeStamp = "ModifyTimeStamp";

				/// <summary>
				/// Name of the parameter that holds the GUID of the parent object.
				/// </summary>
				public const string ParentGuid = "ParentGuid";

				/// <summary>
				/// Name of the parameter that holds the GUID of the object itself.
				/// </summary>
				public const string ObjectGuid = "ObjectGuid";

				/// <summary>
				/// Name of the description parameter.
				/// </summary>
				public const string Description = "Description";

				/// <summary>
				/// Name of the name parameter.
				/// </summary>
				public const string Name = "Name";

				/// <summary>
				/// Name of the first name parameter.
				/// </summary>
				public const string FirstName = "FirstName";

				/// <summary>
				/// Name of the last name parameter.
				/// </summary>
				public const string LastName = "LastName";

				/// <summary>
				/// Name of the account name parameter.
				/// </summary>
				public const string AccountName = "AccountName";

				/// <summary>
				/// Name of the parameter that holds the list of login system types.
				/// </summary>
				public const string LoginSystemTypeList = "LoginSystemTypeList";

				/// <summary>
				/// Name of the system id parameter.
				/// </summary>
				public const string SystemID = "SystemID";

				/// <summary>
				/// Name of the system type parameter.
				/// </summary>
				public const string SystemType = "SystemType";

				/// <summary>
				/// Name of the room number parameter.
				/// </summary>
				public const string RoomNumber = "RoomNumber";

				/// <summary>
				/// Name of the password parameter. The same value is used in
				/// GenericParamNamesPasswordReset.Password.
				/// </summary>
				public const string Password = "Password";

				/// <summary>
				/// Name of the confirmation password parameter. The same value is used in
				/// GenericParamNamesPasswordReset.PasswordConfirm.
				/// </summary>
				public const string PasswordConfirm = "PasswordConfirm";

				/// <summary>
				/// Name of the parameter that allows Windows login.
				/// </summary>
				public const string AllowWindowsLogin = "AllowWindowsLogin";

				/// <summary>
				/// Name of the parameter that allows XServer login.
				/// </summary>
				public const string AllowXServerLogin = "AllowXServerLogin";

				/// <summary>
				/// Name of the parameter that allows other logins.
				/// </summary>
				public const string AllowOtherLogin = "AllowOtherLogin";

				/// <summary>
				/// Name of the Windows account name parameter.
				/// </summary>
				public const string WindowsAccountName = "WindowsAccountName";

				/// <summary>
				/// Name of the interlock parameter.
				/// </summary>
				public const string Interlock = "Interlock";

				/// <summary>
				/// Name of the parameter that holds the interlock description.
				/// </summary>
				public const string InterlockDescr = "InterlockDescr";

				/// <summary>
				/// Name of the virtual lines parameter.
				/// </summary>
				public const string VirtualLines = "VirtualLines";

				/// <summary>
				/// Name of the parameter that holds the source of the primary line.
				/// </summary>
				public const string PrimaryLineSource = "PrimaryLineSource";

				/// <summary>
				/// Name of the telephone number parameter.
				/// </summary>
				public const string TelephoneNumber = "TelephoneNumber";

				/// <summary>
				/// Name of the mobile telephone number parameter.
				/// </summary>
				public const string MobileTelephoneNumber = "MobileTelephoneNumber";

				/// <summary>
				/// Name of the company parameter.
				/// </summary>
				public const string Company = "Company";

				/// <summary>
				/// Name of the country parameter.
				/// </summary>
				public const string Country = "Country";

				/// <summary>
				/// Name of the department parameter.
				/// </summary>
				public const string Department = "Department";

				/// <summary>
				/// Name of the e-mail parameter.
				/// </summary>
				public const string Email = "Email";

				/// <summary>
				/// Name of the fax number parameter. It is separate from UMSFaxNumber.
				/// </summary>
				public const string FaxNumber = "FaxNumber";

				/// <summary>
				/// Name of the home office number parameter.
				/// </summary>
				public const string HomeOfficeNumber = "HomeOfficeNumber";

				/// <summary>
				/// Name of the home phone number parameter.
				/// </summary>
				public const string HomePhoneNumber = "HomePhoneNumber";

				/// <summary>
				/// Name of the position parameter.
				/// </summary>
				public const string Position = "Position";

				/// <summary>
				/// Name of the postal code parameter.
				/// </summary>
				public const string PostalCode = "PostalCode";

				/// <summary>
				/// Name of the salutation parameter.
				/// </summary>
				public const string Salutation = "Salutation";

				/// <summary>
				/// Name of the street parameter.
				/// </summary>
				public const string Street = "Street";

				/// <summary>
				/// Name of the city parameter.
				/// </summary>
				public const string City = "City";

				/// <summary>
				/// Name of the title parameter.
				/// </summary>
				public const string Title = "Title";

				/// <summary>
				/// Name of the first user-defined parameter.
				/// </summary>
				public const string UserDefined1 = "UserDefined1";

				/// <summary>
				/// Name of the second user-defined parameter.
				/// </summary>
				public const string UserDefined2 = "UserDefined2";

				/// <summary>
				/// Name of the third user-defined parameter.
				/// </summary>
				public const string UserDefined3 = "UserDefined3";

				/// <summary>
				/// Name of the fourth user-defined parameter.
				/// </summary>
				public const string UserDefined4 = "UserDefined4";

				/// <summary>
				/// Name of the photo parameter.
				/// </summary>
				public const string Photo = "Photo";

				/// <summary>
				/// Name of the parameter that holds the date of the last login.
				/// </summary>
				public const string LastLoginDate = "LastLoginDate";

				/// <summary>
				/// Name of the parameter that holds the lock state of the user.
				/// </summary>
				public const string AuthUserLocked = "AuthUserLocked";

				/// <summary>
				/// Name of the parameter that holds the time at which a locked user is unlocked.
				/// </summary>
				public const string AuthUserUnlockDateTime = "AuthUserUnlockDateTime";

				/// <summary>
				/// Name of the language parameter. Its value matches TemplateTypes.Language.
				/// </summary>
				public const string Language = "Language";

				/// <summary>
				/// Name of the parameter that holds the assistant role in a relationship.
				/// </summary>
				public const string RelationshipRoleAssistant = "RelationshipRoleAssistant";

				/// <summary>
				/// Name of the parameter that holds the VIP role in a relationship.
				/// </summary>
				public const string RelationshipRoleVip = "RelationshipRoleVip";

				/// <summary>
				/// Name of the XMPP address parameter.
				/// </summary>
				public const string XmppAddress = "XmppAddress";


				#region UMS

				/// <summary>
				/// UMS mailbox source;
				/// </summary>
				public const string UserMailBoxSource = "UserMailBoxSource";

                /// <summary>
                /// UMS mailbox name (for integrations)
                /// </summary>
                public const string UserMailBoxName = "UserMailBoxName";

                /// <summary>
                /// The number that should be used to make a call to the voicemail mailbox.
                /// </summary>
                public const string VMCallNumberSource = "VMCallNumberSource";

                /// <summary>
                /// The number that should be used to make a call to the voicemail mailbox.
                /// </summary>
                public const string VMCallNumber = "VMCallNumber";

                /// <summary>
                /// The access code that should be used to access the mailbox.
                /// </summary>
                public const string VMDirectAccessSource = "VMDirectAccessSource";

                /// <summary>
                /// The access code that should be used to access the mailbox.
                /// </summary>
                public const string VMDirectAccessNumber = "VMDirectAccessNumber ";


                #region UMS Fax

                /// <summary>
                /// Fax number source;
                /// </summary>
                public const string UMSFaxNumberSource = "UMSFaxNumberSource";

                /// <summary>
                /// Fax number;
                /// </summary>
                public const string UMSFaxNumber = "UMSFaxNumber";



                #endregion UMS Fax

                #region UMS SMS

                /// <summary>
                /// Sender number source;
                /// </summary>
                public const string SMSSenderNumberSource = "SMSSenderNumberSource";

                /// <summary>
                /// Receiver number source;
                /// </summary>
                public const string SMSReceiverNumberSource = "SMSReceiverNumberSource";

                /// <summary>
                /// SMS sender number;
                /// </summary>
                public const string SMSSenderNumber = "SMSSenderNumber";

                /// <summary>
                /// SMS receiver number;
                /// </summary>
                public const string SMSReceiverNumber = "SMSReceiverNumber";

                #endregion UMS SMS

                #endregion UMS
                #endregion user general
            }

			/// <summary>
			/// Parameter names for the password reset. Password and PasswordConfirm carry the same
			/// values as in GenericParamNames, so both sets address the same keys.
			/// </summary>
			public static class GenericParamNamesPasswordReset
            {
				/// <summary>
				/// Parameter name for the password.
				/// </summary>
				public const string Password = "Password";

				/// <summary>
				/// Parameter name for the confirmation password entered by the user.
				/// </summary>
				public const string PasswordConfirm = "PasswordConfirm";



				/// <summary>
				/// Parameter name for the password mode automatic
				/// </summary>
				public const string PasswordModeAutomatic = "PasswordModeAutomatic";

				/// <summary>
				/// Parameter name for the password mode automatic allowed
				/// </summary>
				public const string PasswordModeAutomaticAllowed = "PasswordModeAutomaticAllowed";

				/// <summary>
				/// Parameter name for the password mode manual
				/// </summary>
				public const string PasswordModeManual = "PasswordModeManual";

				/// <summary>
				/// Parameter name for the configured password compliance
				/// </summary>
				public const string RequiredPasswordComplexity = "RequiredPasswordComplexity";

				/// <summary>
				/// Parameter name for the message for sending a password
				/// to the user failed
				/// </summary>
				public const string SendMailFailedMessage = "SendMailFailedMessage";

				/// <summary>
				/// Default ParamterName to update Password in Database
				/// </summary>
				public const string UpdateInDatabase = "UpdateInDatabase";
			}

			/// <summary>
			/// Id of the delete action
			/// </summary>
			public const string ActionIdDelete = "User.ActionDelete";

			/// <summary>
			/// Id of the fmc configuration action
			/// </summary>
			public const string ActionIdFMCConfiguration = "User.ActionIdFMCConfiguration";

			/// <summary>
			/// Id of the lock action
			/// </summary>
			public const string ActionIdLockAccount = "User.ActionLockAccount";
			/// <summary>
			/// Id of the unlock action
			/// </summary>
			public const string ActionIdUnlockAccount = "User.ActionUnlockAccount";
			#region User.Containers
			#region StandardContainer

			/// <summary>
			/// Id of the user get password action
			/// </summary>
			public const string ActionIdGetPassword = "User.ActionIdGetPassword";

			/// <summary>
			/// Id of the get photo action
			/// </summary>
			public const string ActionIdGetPhoto = "User.ActionIdGetPhoto";

			/// <summary>
            /// Id of the user get MXP configuration action;
            /// </summary>
            public const string ActionIdMobileControlConfiguration = "User.ActionIdMobileControlConfiguration";
            #region UMS

            /// <summary>
            /// Id of the Move action;
            /// </summary>
            public const string ActionIdMove = "User.ActionIdMove";

			/// <summary>
			/// Id of the reset password; 
			/// </summary>
			public const string ActionIdPasswordReset = "User.ActionPasswordReset";



            #region UMS Fax

			/// <summary>
			/// Id of the pin change action;
			/// </summary>
			public const string ActionIdPinChange = "User.ActionIdPinChange";

			/// <summary>
			/// Id of the pin reset action
			/// </summary>
			public const string ActionIdPinReset = "User.ActionIdPinReset";

			#endregion UMS Fax
			
			#endregion UMS
			
			/// <summary>
			/// Id of the user properties action;
			/// </summary>
			public const string ActionIdProperties = "User.ActionProperties";  
			/// <summary>
			/// Id of the reset action;
			/// </summary>
			public const string ActionIdReset = "User.ActionReset";

			/// <summary>
			/// Id of the set photo action
			/// </summary>
			public const string ActionIdSetPhoto = "User.ActionIdSetPhoto";

            /// <summary>
            /// Id of the Test Voicemail Action;
            /// </summary>
            public const string ActionIdTestVoicemail = "User.ActionIdTestVoicemail";
			#endregion StandardContainer
			#region DeletedUsersContainer
			/// <summary>
			/// Id of the Advanced group
			/// </summary>
			public const string ActionIdAdvancedGroup = "User.ActionIdAdvancedGroup";
			#endregion DeletedUsersContainer
			#endregion User.Containers
			/// <summary>
			/// Id of the credentials changed action
			/// </summary>
			public const string ActionIdCredentialsChanged = "User.ActionIdCredentialsChanged";
		}

		/// <summary>
		/// Identifiers for virtual lines. The object type starts with "Type." rather than with the
		/// class name.
		/// </summary>
		public static class VirtualLine
        {
			/// <summary>
			/// Object type of a virtual line.
			/// </summary>
			public const string ObjectType = "Type.VirtualLine";
			/// <summary>
			/// Id of the VirtualLine property action;
			/// </summary>
			public const string ActionVirtualLineProperty = "VirtualLine.ActionVirtualLineProperty";
			/// <summary>
			/// Id of the VirtualLine modify action;
			/// </summary>
			public const string ActionVirtualLineModify = "VirtualLine.ActionVirtualLineModify";
			/// <summary>
			/// Id of the get virtual lines action;
			/// </summary>
			public const string ActionGetVirtualLines = "VirtualLine.ActionGetVirtualLines";
			/// <summary>
			/// Id of the virtual line format display name action;
			/// </summary>
			public const string ActionVirtualLineFormatName = "VirtualLine.ActionVirtualLineFormatName";
		}
	}
}
