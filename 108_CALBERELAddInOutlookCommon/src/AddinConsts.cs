/*
 * Holds the string constants the Outlook add-ins share, grouped into nested static classes: logger
 * keys, a module namespace, ProgIDs of two sibling add-ins, registry key paths and value names,
 * ribbon group IDs, folder names, and method names exposed by the other add-ins. Because every
 * member is const, each value is compiled into the assemblies that use it. A change here reaches a
 * calling assembly only after that assembly is rebuilt.
 */
namespace CALBEREL.AddIn.Outlook.Common {

    public static class AddInConsts {
        /// <summary>
        /// Keys that keep each add-in's or feature's logger apart, one key per add-in or feature.
        /// </summary>
        public static class LoggerKeys {
            public const string CTI = "KeyLoggerAddInOutlookCTIApp";
            public const string UM = "KeyLoggerAddInOutlookUMApp";
            public const string Sync = "KeyLoggerAddInOutlookSyncApp";
            public const string Conference = "KeyLoggerAddInOutlookConference";
        }

        public static class ADXAddInModuleNameSpace {
            public const string CTI_and_Sync = "ns_cti_and_sync";
        }

        public static class ProgIDs {
            public const string AddOn_Sync = "AddInOutlookZSyncApp.AddinModule";
            public const string AddOn_Um = "AddInOutlookUMApp.AddinModule";
        }

        /// <summary>
        /// Key paths below a hive root. The x64 variants point into Wow6432Node, the 32-bit view of
        /// HKLM on 64-bit Windows, and RibbonVisibilityState reads them from LocalMachine when
        /// Outlook is not x86. Registry names are case-insensitive, so "Software" and "SOFTWARE"
        /// name the same key.
        /// </summary>
        public static class RegKeys {
            public const string UMS_REGISTRY_ROOT = @"Software\CALBEREL\XPhone50\Outlook";
            public const string UMS_REGISTRY_ROOTx64 = @"SOFTWARE\Wow6432Node\CALBEREL\XPhone50\Outlook";
            /// <summary>
            /// A subkey of UMS_REGISTRY_ROOT, so creating it also creates the root if it is
            /// missing.
            /// </summary>
            public const string UMS_REGISTRY_ROOT_DELETE_ITEMS = @"Software\CALBEREL\XPhone50\Outlook\Delete";
            public const string VMP_REGISTRY_ROOT = @"Software\CALBEREL\XPhone50\VoiceMailPlayer";
            public const string COMMANDER_REGISTRY_ROOT = @"Software\CALBEREL\XPhone50";
            public const string COMMANDER_REGISTRY_ROOT_REGISTRY_ROOTx64 = @"SOFTWARE\Wow6432Node\CALBEREL\XPhone50";
        }

        /// <summary>
        /// Names of values stored under the roots above. RibbonVisibilityState is read as an int,
        /// and only its lowest bit is used.
        /// </summary>
        public static class RegVals {
            public const string FeatureFax = "FeatureFax";
            public const string FeatureSMS = "FeatureSMS";
            public const string FeatureVoice = "FeatureVoice";
            public const string ResolveSMS = "ResolveSMS";
            public const string XpSendDotNetCreateNewFax = "XpSendDotNetCreateNewFax";
            public const string FirstOutlookStart = "FirstOutlookStart";
            public const string DisableResolveSender = "DisableResolveSender";
            public const string InspectorSizeSms = "InspectorSizeSms";
            public const string InspectorSizeFax = "InspectorSizeFax";
            public const string InspectorSizeVoice = "InspectorSizeVoice";
            public const string RibbonVisibilityState = "RibbonVisibilityState";
            public const string UpdateFaxCoverPage = "UpdateFaxCoverPage";
            public const string ExplorerHeightFax = "ExplorerHeightFax";
            public const string ReplyFaxOpenEMail = "ReplyFaxOpenEMail";
            /// <summary>
            /// The constant's name differs from the stored name: the value actually read is
            /// "InstallPath".
            /// </summary>
            public const string CommanderInstallPath = "InstallPath";
        }

        /// <summary>
        /// Ribbon group IDs, one for each explorer item type: mail, task, note, calendar, contact
        /// and journal.
        /// </summary>
        public static class RibbonIDs {
            public const string Grp_Exp_Mail = "id_adxRbnGrp_exp_mail";
            public const string Grp_Exp_Task = "id_adxRbnGrp_exp_task";
            public const string Grp_Exp_Note = "id_adxRbnGrp_exp_note";
            public const string Grp_Exp_Calender = "id_adxRbnGrp_exp_calendar";
            public const string Grp_Exp_Contact = "id_adxRbnGrp_exp_contact";
            public const string Grp_Exp_Journal = "id_adxRbnGrp_exp_journal";
        }

        /// <summary>
        /// Relative folder names with no drive or leading separator, so they must be combined with
        /// a base path before use.
        /// </summary>
        public static class PathValues {
            public const string CALBEREL_Root_Folder = @"CALBEREL\XPhone Connect Client";
            public const string CALBEREL_Outlook_Forms_Folder = "OutlookForms";
        }

        /// <summary>
        /// Method names kept as plain strings, so the compiler never checks them against the add-in
        /// that defines them. A rename there has to be mirrored here by hand.
        /// </summary>
        public static class MethodNames_in_other_AddIn {
            public static class AddIn_Sync {
                public const string UmAddIn_is_hidden = "UMAddOn_is_Hidden";
            }
            public static class AddIn_UM {
                public const string SyncAddIn_Is_Hidden = "SyncAddOn_is_Hidden";
                public const string Get_Resolved_ContactData_From_OL_Form = "Get_Resolved_ContactData_From_OL_Form";
                public const string Get_Domain_Fax = "Get_Domain_Fax";
                public const string Get_Domain_Sms = "Get_Domain_Sms";
            }
        }
    }
}
