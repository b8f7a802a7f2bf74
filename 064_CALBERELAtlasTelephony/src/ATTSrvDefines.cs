using System;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.Security;
using System.Reflection;
using System.Runtime.Remoting;

namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// XpTel3Srv Verteiler-Resources
   /// </summary>
   public static class ATTSrvDefines
   {
      #region Lokale Verteiler-Resourcen

      /// <summary>
      /// Numbered setup versions. New versions are appended here, and SetupIdCurrent is moved to
      /// the newest one.
      /// </summary>
      public const Int32 SetupIdVer1 = 1;
      public const Int32 SetupIdVer2 = 2;
      public const Int32 SetupIdVer3 = 3;
      public const Int32 SetupIdVer4 = 4;
      public const Int32 SetupIdVer5 = 5;
      public const Int32 SetupIdVer6 = 6;
      public const Int32 SetupIdVer7 = 7;

      /// <summary>
      /// Must point at the highest SetupIdVer constant; it currently equals 7.
      /// </summary>
      public const Int32 SetupIdCurrent = SetupIdVer7;
      /// <summary>
      /// The configuration version is counted independently of the setup version.
      /// </summary>
      public const Int32 ConfigIdCurrent = 14;

      /// <summary>
      /// The resource identifier and the satellite assembly base name share the same text.
      /// </summary>
      public const String SystemResourceIdentifier = "TelephonySrvExport";
      public const String SystemSatelliteAssemblyBaseName = "TelephonySrvExport";
      /// <summary>
      /// The namespace prefix and the export name are joined at compile time into
      /// "CALBEREL.Atlas.Telephony.TelephonySrvExport".
      /// </summary>
      public const String SystemResourceBaseName = "CALBEREL.Atlas.Telephony." + "TelephonySrvExport";

      // Standard Nodenamen für Remoting
      public static class Remoting
      {
         /// <summary>
         /// Node names under which the remoting services are published. Client and server must use
         /// the same names for a connection to resolve.
         /// </summary>
         public const String TelephonyConfigManager = "TelephonyConfigManager";
         public const String JournalSyncService = "JournalSyncService";
         public const String EdgeServerService = "EdgeServerService";
      }
      #endregion

      #region Rollen

      /// <summary>
      /// XSTelephonyAdmin
      /// </summary>
      /// <remarks>
      /// Vereinigt alle Rechte der Telephony-Konfiguration
      /// </remarks>
      public const String NameRoleXSTelephonyAdmin = "XSTelephonyAdmin";
      /// <summary>
      /// Exposes the parsed role guid; its value must stay equal to GuidStrRoleXSTelephonyAdmin.
      /// </summary>
      public static ATGuid RoleXSTelephonyAdmin { get { return m_RoleXSTelephonyAdmin; } }
      /// <summary>
      /// The same guid text also appears in GuidStrRoleXSTelephonyAdmin. Change both together.
      /// </summary>
      private static ATGuid m_RoleXSTelephonyAdmin =
         new ATGuid("00000000-0000-0000-0000-000000000361");

      /// <summary>
      /// XSTelephonyLineOwner
      /// </summary>
      /// <remarks>
      /// Die Nummern des Leitungspaketes können telefoniert werden
      /// </remarks>
      public const String NameRoleXSTelephonyLineOwner = "XSTelephonyLineOwner";
      /// <summary>
      /// Exposes the parsed role guid; its value must stay equal to
      /// GuidStrRoleXSTelephonyLineOwner.
      /// </summary>
      public static ATGuid RoleXSTelephonyLineOwner { get { return m_RoleXSTelephonyLineOwner; } }
      /// <summary>
      /// The same guid text also appears in GuidStrRoleXSTelephonyLineOwner. Change both together.
      /// </summary>
      private static ATGuid m_RoleXSTelephonyLineOwner =
         new ATGuid("00000000-0000-0000-0000-000000000362");

      /// <summary>
      /// XSTelephonyLineMonitor
      /// </summary>
      /// <remarks>
      /// Rolle für das TelephonyLineMonitor ToolPanel
      /// </remarks>
      public const String NameRoleXSTelephonyLineMonitor = "XSTelephonyLineMonitor";
      /// <summary>
      /// Exposes the parsed role guid; its value must stay equal to
      /// GuidStrRoleXSTelephonyLineMonitor.
      /// </summary>
      public static ATGuid RoleXSTelephonyLineMonitor { get { return m_RoleXSTelephonyLineMonitor; } }
      /// <summary>
      /// The same guid text also appears in GuidStrRoleXSTelephonyLineMonitor. Change both
      /// together.
      /// </summary>
      private static ATGuid m_RoleXSTelephonyLineMonitor =
         new ATGuid("00000000-0000-0000-0000-000000000363");

      /// <summary>
      /// XSRoleholderTelephonyAdmin
      /// </summary>
      /// <remarks>
      /// Enthält die Gruppen aller Rollenhalter der Rolle XSTelephonyAdmin
      /// </remarks>
      public const String NameRoleholderXSTelephonyAdmin = "XSRoleholderTelephonyAdmin";

      /// <summary>
      /// XSRoleholderTelephonyLineOwner
      /// </summary>
      /// <remarks>
      /// Enthält die Gruppen aller Rollenhalter der Rolle XSTelephonyLineOwner
      /// </remarks>
      public const String NameRoleholderXSTelephonyLineOwner = "XSRoleholderTelephonyLineOwner";

      /// <summary>
      /// XSRoleholderTelephonyLineMonitor
      /// </summary>
      /// <remarks>
      /// Enthält die Gruppen aller Rollenhalter der Rolle XSTelephonyLineMonitor
      /// </remarks>
      public const String NameRoleholderXSTelephonyLineMonitor = "XSRoleholderTelephonyLineMonitor";

      /// <summary>
      /// GuidStr Rolle XSTelephonyAdmin
      /// </summary>
      /// <remarks>
      /// Vereinigt alle Rechte der Telephony-Konfiguration
      /// </remarks>
      public const String GuidStrRoleXSTelephonyAdmin = "00000000-0000-0000-0000-000000000361";

      /// <summary>
      /// GuidStr Rolle XSTelephonyLineOwner
      /// </summary>
      /// <remarks>
      /// Die Nummern des Leitungspaketes können telefoniert werden
      /// </remarks>
      public const String GuidStrRoleXSTelephonyLineOwner = "00000000-0000-0000-0000-000000000362";

      /// <summary>
      /// GuidStr Rolle XSTelephonyLineMonitor
      /// </summary>
      /// <remarks>
      /// Rolle für das TelephonyLineMonitor ToolPanel
      /// </remarks>
      public const String GuidStrRoleXSTelephonyLineMonitor = "00000000-0000-0000-0000-000000000363";
      #endregion

      /// <summary>
      /// Leitungsobjekt
      /// </summary>
      public static class VirtualLine
      {
         /// <summary>
         /// Property names of this class are formed as ClassName plus a suffix. Renaming the class
         /// changes every derived property name.
         /// </summary>
         public const String ClassName = "calberelAtlasVirtualLine";
         public const String ObjectType = "VirtualLine.ObjectType";
         /// <summary>
         /// Concatenated at compile time to "ATTVirtualLine.ObjectType".
         /// </summary>
         public const String ATTObjectType = "ATT" + ObjectType;

         #region Klassenprivilegien

         /// <summary>
         /// Vollzugriff auf Systemrelevante Leitungen
         /// </summary>
         public const String PrivilegNameSystemLine = "VirtualLine.Privileg.SystemLine";

         /// <summary>
         /// Vollzugriff
         /// </summary>
         public const String PrivilegNameAllAllowed = "VirtualLine.Privileg.AllAllowed";
         #endregion

         #region Klassenrechte

         /// <summary>
         /// Eigentümerrecht
         /// </summary>
         public const String RightNameOwner = "VirtualLine.Owner";

         /// <summary>
         /// Anrufmonitorrecht
         /// </summary>
         public const String RightNameMonitor = "VirtualLine.Monitor";

         /// <summary>
         /// Rechte zum Nach Extern wählen.
         /// </summary>
         public const String RightNameDialExternal = "VirtualLine.DialExternal";

         /// <summary>
         /// Rechte zum Nach intern wählen.
         /// </summary>
         public const String RightNameDialInternal = "VirtualLine.DialInternal";

         /// <summary>
         /// Rechte zum Anklopfen.
         /// </summary>
         public const String RightNamePickup = "VirtualLine.Pickup";

         /// <summary>
         /// Rechte zum Auflegen.
         /// </summary>
         public const String RightNameDrop = "VirtualLine.Drop";

         /// <summary>
         /// Rechte für das Weiterleiten nach Extern.
         /// </summary>
         public const String RightNameRedirectExternal = "VirtualLine.RedirectExternal";

         /// <summary>
         /// Rechte für das Weiterleiten nach Intern.
         /// </summary>
         public const String RightNameRedirectInternal = "VirtualLine.RedirectInternal";

         /// <summary>
         /// Rechte zum Transferieren
         /// </summary>
         public const String RightNameTransfer = "VirtualLine.Transfer";

         /// <summary>
         /// Leitungsstatusrechnte
         /// </summary>
         public const String RightNameMonitorLineState = "VirtualLine.MonitorLineState";

         /// <summary>
         /// Gesprächsstatusrechte
         /// </summary>
         public const String RightNameMonitorCallState = "VirtualLine.MonitorCallState";

         /// <summary>
         /// Rechte für das Anrufermonitoring von Nummern
         /// </summary>
         public const String RightNameMonitorNumbers = "VirtualLine.MonitorNumbers";

         /// <summary>
         /// Rechte für das Anrufermonitoring von Nummern bei Status Klingeln
         /// </summary>
         public const String RightNameMonitorNumbersWhileSignalling = "VirtualLine.MonitorNumbersWhileSignalling";

         /// <summary>
         /// Rechte für das Anrufermonitoring von Nummern Team-Anklopfen (nur EdgeServer)
         /// </summary>
         public const String RightNameMonitorNumbersAfterTeamPickup = "VirtualLine.MonitorNumbersAfterTeamPickup";

         /// <summary>
         /// Weiterleitungsstatusrechte
         /// </summary>
         public const String RightNameMonitorForwardingState = "VirtualLine.MonitorForwardingState";

         /// <summary>
         /// Weiterleitungsnummernrechte
         /// </summary>
         public const String RightNameMonitorForwardingNumbers = "VirtualLine.MonitorForwardingNumbers";

         /// <summary>
         /// Rechte für das Setzen der Weiterleitung nach Extern.
         /// </summary>
         public const String RightNameSetForwardingExternal = "VirtualLine.SetForwardingExternal";

         /// <summary>
         /// Rechte für das Setzen der Weiterleitung nach Intern.
         /// </summary>
         public const String RightNameSetForwardingInternal = "VirtualLine.SetForwardingInternal";

         /// <summary>
         /// Team-Anklopfrecht
         /// </summary>
         public const String RightNameTeamPickup = "VirtualLine.TeamPickup";

         /// <summary>
         /// Partnergesprächsmonitorrechte
         /// </summary>
         public const String RightNameMonitorPartnerCalls = "VirtualLine.MonitorPartnerCalls";
         #endregion

         #region Eigenschaften

         /// <summary>
         /// Name der Eigenschaft Name des Leitungsobjektes
         /// Defined in v12_telephonysrvexport.xml#calberelAtlasVirtualLine_Name
         /// </summary>
         public const String PropertyNameName = ClassName + "_Name";

         /// <summary>
         /// Name der Eigenschaft Primäre Leitung des Leitungsobjektes
         /// Defined in v12_telephonysrvexport.xml#calberelAtlasVirtualLine_PrimaryLine
         /// </summary>
         public const String PropertyNamePrimaryLine = ClassName + "_PrimaryLine";

         /// <summary>
         /// Name der Eigenschaft Öffentliches Leitungsobjekt des Leitungsobjektes
         /// Defined in v12_telephonysrvexport.xml#calberelAtlasVirtualLine_PublicLine
         /// </summary>
         public const String PropertyNamePublicLine = ClassName + "_PublicLine";

         /// <summary>
         /// Name der Eigenschaft Leitungstyp des Leitungsobjektes
         /// Defined in v12_telephonysrvexport.xml#calberelAtlasVirtualLine_VirtualLineType
         /// </summary>
         public const String PropertyNameVirtualLineType = ClassName + "_VirtualLineType";

         /// <summary>
         /// Name der Eigenschaft Leitungstyp des Leitungsobjektes
         /// Defined in v12_telephonysrvexport.xml#calberelAtlasVirtualLine_VirtualLineFlags
         /// </summary>
         public const String PropertyNameVirtualLineFlags = ClassName + "_VirtualLineFlags";

         /// <summary>
         /// Name der Eigenschaft Kennzeichen ob das Leitungsobjekt innerhalb Autokonfiguration angelegt wurde.
         /// Defined in v12_telephonysrvexport.xml#calberelAtlasVirtualLine_AutoConfig
         /// </summary>
         public const String PropertyNameAutoConfig = "calberelAtlasVirtualLine_AutoConfig";

         /// <summary>
         /// Name der Eigenschaft Index Nummer einer einem PickupParent zugeordneten Leitung des Leitungsobjektes
         /// Defined in v12_telephonysrvexport.xml#calberelAtlasVirtualLine_ChildIndex
         /// </summary>
         public const String PropertyNameChildIndex = ClassName + "_ChildIndex";

         /// <summary>
         /// Name der Eigenschaft Aktives öffnen des Leitungsobjektes
         /// Defined in v12_telephonysrvexport.xml#calberelAtlasVirtualLine_OwnerOpenMode
         /// </summary>
         public const String PropertyNameOwnerOpenMode = ClassName + "_OwnerOpenMode";

         /// <summary>
         /// Name der Eigenschaft Konfliktbehandlung der genutzten Leitung bei multiplen öffnen des Leitungsobjektes 
         /// Defined in v12_telephonysrvexport.xml#calberelAtlasVirtualLine_ConflictUsedLines
         /// </summary>
         public const String PropertyNameConflictUsedLines = ClassName + "_ConflictUsedLines";

         /// <summary>
         /// Name der Eigenschaft Konfliktbehandlung bei öffnen durch den gleichen Benutzer aus dem lokalem Prozess des Leitungsobjektes 
         /// Defined in v12_telephonysrvexport.xml#calberelAtlasVirtualLine_ConflictOpenLocalSameUser
         /// </summary>
         public const String PropertyNameConflictOpenLocalSameUser = ClassName + "_ConflictOpenLocalSameUser";

         /// <summary>
         /// Name der Eigenschaft Konfliktbehandlung bei öffnen durch den gleichen Benutzer für das Leitungsobjektes 
         /// Defined in v12_telephonysrvexport.xml#calberelAtlasVirtualLine_ConflictOpenSameUser
         /// </summary>
         public const String PropertyNameConflictOpenSameUser = ClassName + "_ConflictOpenSameUser";

         /// <summary>
         /// Name der Eigenschaft Konfliktbehandlung bei öffnen durch einen anderen Benutzer aus den lokalem Prozess des Leitungsobjektes 
         /// Defined in v12_telephonysrvexport.xml#calberelAtlasVirtualLine_ConflictOpenLocalOtherUser
         /// </summary>
         public const String PropertyNameConflictOpenLocalOtherUser = ClassName + "_ConflictOpenLocalOtherUser";

         /// <summary>
         /// Name der Eigenschaft Konfliktbehandlung bei öffnen durch einen anderen Benutzer  des Leitungsobjektes 
         /// Defined in v12_telephonysrvexport.xml#calberelAtlasVirtualLine_ConflictOpenOtherUser
         /// </summary>
         public const String PropertyNameConflictOpenOtherUser = ClassName + "_ConflictOpenOtherUser";
         #endregion
      }

      /// <summary>
      /// Wählparameterobjekt
      /// </summary>
      public static class DialParam
      {
         /// <summary>
         /// Fixed container guid. Like the PBX, PBXLine and GeneralSettings containers, it sits in
         /// the range ending 280 to 283.
         /// </summary>
         public const String GuidStrContainerGuid = "00000000-0000-0000-0000-000000000281";
         /// <summary>
         /// Referring to ClassName before its declaration works because const values are resolved
         /// at compile time, not in textual order. The result is "calberelAtlasDialParamContainer".
         /// </summary>
         public const String ContainerClassName = ClassName + "Container";
         public const String ClassName = "calberelAtlasDialParam";
         public const String ObjectType = "DialParam.ObjectType";

         #region Eigenschaften

         /// <summary>
         /// The stored suffix is "_Computer", not "_CountryCode", so the constant name and the
         /// stored property name differ. Persisted data uses the suffix.
         /// </summary>
         public const String PropertyNameCountryCode = ClassName + "_Computer";
         /// <summary>
         /// The stored suffix is "_LineAddress", not "_AreaCode". Persisted data uses the suffix.
         /// </summary>
         public const String PropertyNameAreaCode = ClassName + "_LineAddress";
         public const String PropertyNameHomeNumber = ClassName + "_HomeNumber";
         public const String PropertyNameInternalCnoLength = ClassName + "_InternalCnoLength";
         public const String PropertyNameTrkAccessCode = ClassName + "_TrkAccessCode";
         public const String PropertyNameTrkAccessCodePrivate = ClassName + "_TrkAccessCodePrivate";
         public const String PropertyNameStripTrkAccessCodeInc = ClassName + "_StripTrkAccessCodeInc";
         public const String PropertyNameStripTrkAccessCodeOut = ClassName + "_StripTrkAccessCodeOut";
         public const String PropertyNameIntToExt = ClassName + "_IntToExt";
         public const String PropertyNameIntToExtInternal = ClassName + "_IntToExtInternal";
         public const String PropertyNameExtToInt = ClassName + "_ExtToInt";
         public const String PropertyNameExtToIntInternal = ClassName + "_ExtToIntInternal";

         /// <summary>
         /// Each conversion property comes in a pair, with an "Internal" variant under a separate
         /// property name.
         /// </summary>
         public const String PropertyNameDisplayToDialable = ClassName + "_DisplayToDialable";
         public const String PropertyNameDisplayToDialableInternal = ClassName + "_DisplayToDialableInternal";
         public const String PropertyNamePhoneToDisplay = ClassName + "_PhoneToDisplay";
         public const String PropertyNamePhoneToDisplayInternal = ClassName + "_PhoneToDisplayInternal";
         public const String PropertyNameLineToDisplay = ClassName + "_LineToDisplay";
         public const String PropertyNameLineToDisplayInternal = ClassName + "_LineToDisplayInternal";
         public const String PropertyNameTieLineCodes = ClassName + "_TieLineCodes";
         public const String PropertyNameTieLineCodesInternal = ClassName + "_TieLineCodesInternal";

         public const String PropertyNameVarConfig = ClassName + "_VarConfig";
         public const String PropertyNameDisplayToDisplay = ClassName + "_DisplayToDisplay";
         public const String PropertyNameDisplayToDisplayInternal = ClassName + "_DisplayToDisplayInternal";

         public const String PropertyNameDisplayToHashCode = ClassName + "_DisplayToHashCode";
         public const String PropertyNameDisplayToHashCodeInternal = ClassName + "_DisplayToHashCodeInternal";

         /// <summary>
         /// A single flag property on the dial parameter object, stored as
         /// "calberelAtlasDialParam_Readonly".
         /// </summary>
         public const String PropertyNameReadonly = ClassName + "_Readonly";

         /// <summary>
         /// Speichert die Wählparameter im XML Format
         /// </summary>
         public const String PropertyNameXMLConfig = ClassName + "_XMLConfig";

         /// <summary>
         /// Feld mit explizitem Objekttyp des Gesprächsobjektes (PBX.ObjectType) (Option ATS)
         /// Dieser Wert wird nicht automatisiert verwendet. Der Server prüft einzelne Eigenschaften des übergebenen Objektes.
         /// </summary>
         public const String PropertyNameObjectType = ClassName + "_ObjectType";

         #endregion
      }

      /// <summary>
      /// PBX Objekt
      /// </summary>
      public static class PBX
      {
         /// <summary>
         /// Container guid for PBX objects, next to the DialParam, GeneralSettings and PBXLine
         /// containers.
         /// </summary>
         public const String GuidStrContainerGuid = "00000000-0000-0000-0000-000000000280";
         /// <summary>
         /// Const resolution makes this "calberelAtlasPBXContainer", even though ClassName is
         /// declared below.
         /// </summary>
         public const String ContainerClassName = ClassName + "Container";
         /// <summary>
         /// Prefix for every PBX property name in this class.
         /// </summary>
         public const String ClassName = "calberelAtlasPBX";
         public const String ObjectType = "PBX.ObjectType";

         #region Eigenschaften

         public const String PropertyNamePBXType = ClassName + "_PBXType";
         public const String PropertyNameHostIPAddress = ClassName + "_HostIPAddress";
         public const String PropertyNamePort = ClassName + "_Port";
         public const String PropertyNameDialParamGuid = ClassName + "_DialParamGuid";
         /// <summary>
         /// The constant is named LogMode, but the suffix is "_PBXLogMode". Persisted data uses the
         /// suffix.
         /// </summary>
         public const String PropertyNameLogMode = ClassName + "_PBXLogMode";
         public const String PropertyNameLogPath = ClassName + "_LogPath";
         public const String PropertyNameEnabled = ClassName + "_Enabled";
         /// <summary>
         /// The PBX keeps a list of VarConfig guids plus a default. A PBXLine refers to a single
         /// one.
         /// </summary>
         public const String PropertyNamePBXLineVarConfigGuids = ClassName + "_PBXLineVarConfigGuids";
         public const String PropertyNamePBXLineVarConfigDefaultGuid = ClassName + "_PBXLineVarConfigDefaultGuid";

         /// <summary>
         /// The create info, protocol and result properties are stored side by side on the PBX
         /// object under three separate names.
         /// </summary>
         public const String PropertyNamePBXLineCreateInfo = ClassName + "_PBXLineCreateInfo";
         public const String PropertyNamePBXLineCreateProtocoll = ClassName + "_PBXLineCreateProtocoll";
         public const String PropertyNamePBXLineCreateResult = ClassName + "_PBXLineCreateResult";

         public const String PropertyNameVarConfig = ClassName + "_VarConfig";
         #endregion

         #region Constants für Validation

         /// <summary>
         /// These placeholders are shown to the user and are never real values; the trailing
         /// comment notes that they do not follow the actual protocol format.
         /// </summary>
         public const String ValidationPlaceholderHost = "<Host>";   // nur als Platzhalter,
         public const String ValidationPlaceholderSIPURI = "<SIP URI>";   // entspricht nicht dem echten Protokoll
         #endregion
      }

      /// <summary>
      /// PBXLine Objekt
      /// </summary>
      public static class PBXLine
      {
         /// <summary>
         /// Container guid for PBX lines.
         /// </summary>
         public const String GuidStrContainerGuid = "00000000-0000-0000-0000-000000000283";
         /// <summary>
         /// Const resolution makes this "calberelAtlasPBXLineContainer".
         /// </summary>
         public const String ContainerClassName = ClassName + "Container";
         public const String ClassName = "calberelAtlasPBXLine";
         public const String ObjectType = "PBXLine.ObjectType";

         #region Properties
         /// <summary>
         /// Stored as "calberelAtlasPBXLine_Computer". The same suffix appears on DialParam, but the
         /// class prefixes keep the two names apart.
         /// </summary>
         public const String PropertyNameComputer = ClassName + "_Computer";
         public const String PropertyNameLineAddressDID = ClassName + "_LineAddressDID";
         /// <summary>
         /// Links a line to its PBX by guid.
         /// </summary>
         public const String PropertyNamePBXGuid = ClassName + "_PBXGuid";
         public const String PropertyNameDialParamGuid = ClassName + "_DialParamGuid";
         public const String PropertyNameAutoConfig = ClassName + "_AutoConfig";
         public const String PropertyNameEnabled = ClassName + "_Enabled";
         /// <summary>
         /// Singular here; the PBX holds the plural list of these guids.
         /// </summary>
         public const String PropertyNamePBXLineVarConfigGuid = ClassName + "_PBXLineVarConfigGuid";
         public const String PropertyNameVarConfig = ClassName + "_VarConfig";
         #endregion
      }

      /// <summary>
      /// VarConfig Objekt
      /// </summary>
      public static class VarConfig
      {
         /// <summary>
         /// VarConfig has no container guid of its own here, unlike DialParam, PBX and PBXLine.
         /// </summary>
         public const String ClassName = "calberelAtlasVarConfig";
         public const String ObjectType = "VarConfig.ObjectType";

         public const String PropertyNameDisplayName = ClassName + "_DisplayName";
         public const String PropertyNameVarConfig = ClassName + "_VarConfig";
      }

      /// <summary>
      /// TelephonyGeneralSettings Objekt
      /// </summary>
      public static class GeneralSettings
      {
         /// <summary>
         /// Container guid for the general settings.
         /// </summary>
         public const String GuidStrContainerGuid = "00000000-0000-0000-0000-000000000282";
         public const String ClassName = "calberelAtlasTelephonyGeneralSettings";

         public const String PropertyNameAutoConfig = ClassName + "_AutoConfig";
         public const String PropertyNameUserLineFormatTemplate = ClassName + "_UserLineFormatTemplate";
         public const String PropertyNameUserMasterLineFormatTemplate = ClassName + "_UserMasterLineFormatTemplate";
         public const String PropertyNamePublicLineFormatTemplate = ClassName + "_PublicLineFormatTemplate";
         public const String PropertyNameMXPCertData = ClassName + "_MXPCertData";
         public const String PropertyNameMXPLogData = ClassName + "_MXPLogData";
         public const String PropertyNameMXPProviderKey = ClassName + "_MXPProviderKey";
         public const String PropertyNameCCGEnabled = ClassName + "_CCGEnabled";
         public const String PropertyNamePBXLogFolder = ClassName + "_PBXLogFolder";
         /// <summary>
         /// Only the property name is defined here; the unit of the value follows from its name, a
         /// number of days.
         /// </summary>
         public const String PropertyNamePBXLogAutoDeleteAfterDays = ClassName + "_PBXLogAutoDeleteAfterDays";
      }

      /// <summary>
      /// TelephonyUserData Objekt
      /// </summary>
      public static class UserData
      {
         /// <summary>
         /// Per-user data. Property names are built from this prefix.
         /// </summary>
         public const String ClassName = "calberelAtlasTelephonyUserData";

         public const String PropertyNameMainLine = ClassName + "_MainLine";
         public const String PropertyNameMXPUserStream = ClassName + "_MXPUserStream";
         /// <summary>
         /// The Fmc constant names map to "AnyDevice" suffixes. Persisted data uses those suffixes,
         /// not "Fmc".
         /// </summary>
         public const String PropertyNameActiveFmcDevice = ClassName + "_ActiveAnyDevice";
         public const String PropertyNameActiveFmcDeviceRinging = ClassName + "_ActiveAnyDeviceRinging";
         public const String PropertyNameFollowMe = ClassName + "_FollowMe";
         public const String PropertyNameFmcDeviceList = ClassName + "_AnyDeviceList";
         public const String PropertyNameFmcForwardData = ClassName + "_AnyDeviceForwardData";
         /// <summary>
         /// Also an Fmc name with a different suffix: it is stored as "_SipSoftphoneData".
         /// </summary>
         public const String PropertyNameFmcSipSoftphoneData = ClassName + "_SipSoftphoneData";
         public const String PropertyNameAuthentications = ClassName + "_Authentications";
      }

      /// <summary>
      /// Telephony ConfigRights
      /// </summary>
      public static class ConfigRights
      {
         /// <summary>
         /// Right names for enumerating and reading the telephony configuration.
         /// </summary>
         public const String RightNameEnumerate = "TelephonyConfig.Enumerate";
         public const String RightNameRead = "TelephonyConfig.Read";

         /// <summary>
         /// This name is the single entry used to build ATTServices.DeleteInternalObjectPrivileges.
         /// Renaming it changes which stored privilege grants deletion.
         /// </summary>
         public const String PrivilegDeleteInternalObject = "TelephonyConfig.Privileg.DeleteInternalObject";
      }

      /// <summary>
      /// TelephonyLog
      /// </summary>
      public static class Log
      {
         /// <summary>
         /// Container class name for telephony log objects.
         /// </summary>
         public const String ContainerClassName = "calberelAtlasTelephonyLogContainer";
      }

      /// <summary>
      /// TelephonyLogCategories
      /// </summary>
      public static class LogCategory
      {
         /// <summary>
         /// Log category identifiers all share the "Telephony.LogCategory." prefix.
         /// </summary>
         public const String Module = "Telephony.LogCategory.Module";
         public const String Config = "Telephony.LogCategory.Config";
         public const String Security = "Telephony.LogCategory.Security";
         public const String FmcDeviceConfig = "Telephony.LogCategory.FmcDeviceConfig";
         public const String PBXModule = "Telephony.LogCategory.PBXModule";
         public const String PBXControl = "Telephony.LogCategory.PBXControl";
         public const String AuxSrvEvents = "Telephony.LogCategory.AuxSrvEvents";
         public const String NameSearch = "Telephony.LogCategory.NameSearch";
         public const String CreateLines = "Telephony.LogCategory.CreateLines";
         public const String CallInfoService = "Telephony.LogCategory.CallInfoService";

         #region Neue Kategorien für Inhouse WebRTC-Anbindung
         /// <summary>
         /// Log categories for the in-house WebRTC connection.
         /// </summary>
         public const String WebRTC = "Telephony.LogCategory.WebRTC";
         public const String ScreenSharing = "Telephony.LogCategory.ScreenSharing";
         #endregion
      }

      /// <summary>
      /// License
      /// </summary>
      public static class License
      {
         /// <summary>
         /// Licence identifiers. Product, Edition and Version together identify a licence; both
         /// products share edition 1 and version 10.
         /// </summary>
         public static class XPhoneFixnet
         {
            /// <summary>
            /// Product(FileType)
            /// </summary>
            public const Int32 Product = 0;

            /// <summary>
            /// Edition(FileSubType)
            /// </summary>
            public const Int32 Edition = 1;

            /// <summary>
            /// Version
            /// </summary>
            public const Int32 Version = 10;
         }

         /// <summary>
         /// Differs from XPhoneFixnet only in the product number, 21 instead of 0.
         /// </summary>
         public static class XPhoneTapi
         {
            /// <summary>
            /// Product(FileType)
            /// </summary>
            public const Int32 Product = 21;

            /// <summary>
            /// Edition(FileSubType)
            /// </summary>
            public const Int32 Edition = 1;

            /// <summary>
            /// Version
            /// </summary>
            public const Int32 Version = 10;
         }
      }

      #region Templates


      /// <summary>
      /// XPhone MXP Einstellungen
      /// </summary>
      public static class Template
      {
         /// <summary>
         /// Verteiler Allgemeine Einstellungen
         /// </summary>
         public static class General
         {
            /// <summary>
            /// Template root paths use forward slashes, as written in this verbatim string.
            /// </summary>
            public const String RootPath = @"Telephony/CFG/General";
         }
         /// <summary>
         /// Verteiler MXP Einstellungen
         /// </summary>
         public static class MXP
         {
            public const String RootPath = @"Telephony/CFG/MXP";

            /// <summary>
            /// Category under which the MXP template values are grouped.
            /// </summary>
            public const String Category = "Settings.ATTSettingsMXP";

            /// <summary>
            /// Each setting name is paired with a ReadOnly flag. A new setting needs both
            /// constants.
            /// </summary>
            public const String ClientLanguage = "ClientLanguage";
            /// <summary>
            /// True means the value is read-only in the template.
            /// </summary>
            public const bool ClientLanguageReadOnly = true;

            public const String KeepAliveUMTS = "KeepAliveUMTS";
            public const bool KeepAliveUMTSReadOnly = true;

            public const String KeepAliveWLAN = "KeepAliveWLAN";
            public const bool KeepAliveWLANReadOnly = true;

            public const String PopupDelay = "PopupDelay";
            /// <summary>
            /// Popup delay, popup mode and journal sync are the settings not marked read-only.
            /// </summary>
            public const bool PopupDelayReadOnly = false;

            public const String PopupMode = "PopupMode";
            public const bool PopupModeReadOnly = false;

            public const String SyncJournal = "SyncJournal";
            public const bool SyncJournalReadOnly = false;

            public const String UCWebSmartphoneURL = "UCWebSmartphoneURL";
            public const bool UCWebSmartphoneURLReadOnly = true;

            /// <summary>
            /// The modification timestamp is read-only, like the other marked settings.
            /// </summary>
            public const String ModifiedTimeStamp = "ModifiedTimeStamp";
            public const bool ModifiedTimeStampReadOnly = true;
         }
      }
      #endregion
   }
}
