using System;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.DirectoryConnector
{
    /// <summary>
    /// Definition der verwendeten Konstanten
    /// </summary>
    public class DCCltDefines
    {
        #region Constantenvereinbarungen

        /// <summary>
        /// Definiert das Assembly, in der die gesuchte Ressource liegt
        /// </summary>
        public const string SystemResourceIdentifierDC="DirectoryConnectorCltExport";
        /// <summary>
        /// Definiert den Namen des ausgelagerten Satellitenassemblies, welches die Resourcen enthält
        /// </summary>
        public const string SystemSatelliteAssemblyBaseNameDC="DirectoryConnectorCltExport";


        /// <summary>
        /// Definiert den Namespace der Ressource, in den alle Dialoge zu finden sind
        /// </summary>
        public const string SystemRecourceBaseNameDC="CALBEREL.Atlas.DirectoryConnector.DCCltExport";


        /// <summary>
        /// Definiert den Namen, der im Resourcemanager für diese Komponente angegeben wurde
        /// </summary>
        public const string ModuleId="DirectoryConnector";

        /// <summary>
        /// Logischer Name des Servicemanagers, der das Servicemanageromponenten-Objekt zugeordnet ist
        /// </summary>
        public const string ObjectNameDCManager="DCManager";

        #endregion Constantenvereinbarungen

        /// <summary>
        /// Empty public constructor. The class holds only constants, nested types and one static
        /// field, so an instance carries no state of its own.
        /// </summary>
        public DCCltDefines()
        {
        }

        /// <summary>
        /// This is a static field, not a constant, so any code in the process can reassign it and
        /// every later reader sees the new value.
        /// </summary>
        public static string TemporaryGuidForWizard = "DDD71D45-6BCD-42f7-9D78-B0133E79B4E3";

        /// <summary>
        /// Eigenschaften einer TAPI-konfigurierten Leitung
        /// </summary>
        [Serializable()]
        public struct DCTAPILineInfo
        {
            /// <summary>
            /// These fields are set only by the constructor and exposed only through getters. A
            /// default-constructed struct leaves the strings null, the ID zero and the PBX guid at
            /// its default.
            /// </summary>
            private string m_name;
            private string m_nameExternal;
            private string m_address;
            private int m_permanentID;
            private ATGuid m_PBXGuid;

            /// <summary>
            /// Konstruktor für eine Leitungsinfo
            /// </summary>
            /// <param name="a_name">Name der Leitung, ohne Extension</param>
            /// <param name="a_nameExternal">Leitungsname, wie er gewöhnlich für externen Teilnehmer angezeigt wird</param>
            /// <param name="a_address">Rufnummer dieser Leitung</param>
            /// <param name="a_permanentID">Permanente TAPI-Line-ID, eindeutig legt die Zugangsmedium fest.</param>
            /// <param name="a_PBXGuid">Die Guid der TAPI-Anlage, in der diese Leitung konfiguriert ist</param>
            public DCTAPILineInfo(string a_name,string a_nameExternal,string a_address,int a_permanentID,ATGuid a_PBXGuid)
            {
                // A struct constructor must assign every field before it returns, so all five are
                // set here even when a caller passes null.
                m_name=a_name;
                m_nameExternal=a_nameExternal;
                m_address=a_address;
                m_permanentID=a_permanentID;
                m_PBXGuid=a_PBXGuid;
            }

            /// <summary>
            /// Property für den Leitungsname
            /// </summary>
            public string Name
            {
                get
                {
                    return m_name;
                }
            }

            /// <summary>
            /// Property für den angezeigten Leitungsname (z.B. wenn man gewähle hat)
            /// </summary>
            public string NameExternal
            {
                get
                {
                    return m_nameExternal;
                }
            }

            /// <summary>
            /// Property für die Adresse dieser Leitung
            /// </summary>
            public string Address
            {
                get
                {
                    return m_address;
                }
            }

            /// <summary>
            /// Property für die PermanentID dieser Leitung
            /// </summary>
            public int PermanentID
            {
                get
                {
                    return m_permanentID;
                }
            }

            /// <summary>
            /// Property für die Guid der PBX, in der diese Leitung konfiguriert ist
            /// </summary>
            public ATGuid PBXGuid
            {
                get
                {
                    return m_PBXGuid;
                }
            }
        }

        /// <summary>
        /// Enumerationm aller Directoryconnector-Kommandos die an den Service geschickt werden können
        /// </summary>
        public enum DCCommandsForService
        {
            /// <summary>
            /// Kommando, um den gelesenen Baum im ServiceManager zu löschen
            /// </summary>
            ClearResponse = 0,

            /// <summary>
            /// Kommando, um die Struktur einzulesen
            /// </summary>
            ReadOEStructure = 1,

            /// <summary>
            /// Kommando zum Datenexport
            /// </summary>
            ExportData = 2,

            /// <summary>
            /// Kommando zum Abrufen einer Objektliste
            /// </summary>
            GetAdministeredObjectList = 3,

            /// <summary>
            /// Kommando zum Abrufen einer Leitungsliste
            /// </summary>
            GetLineList = 4,

            /// <summary>
            /// Kommando zum Abrufen einer Userliste
            /// </summary>
            GetUserList = 5,

            /// <summary>
            /// Kommando zum Abrufen einer Organisationseinheitenmitgliederliste
            /// </summary>
            GetOuMemberList = 6,

            /// <summary>
            /// Kommando zum Abrufen einer Teamliste
            /// </summary>
            GetTeamList = 7,

            /// <summary>
            /// Kommando zum Abrufen der Teammitglieder
            /// </summary>
            GetTeamMemberList = 8,

            /// <summary>
            /// Kommando zum Abrufen ob Teams lizensiert sind
            /// </summary>
            IsTeamLicenseInstalled = 9,

            /// <summary>
            /// Kommando zum Abrufen der installierten PBXlist
            /// </summary>
            GetPBXList = 10,

            /// <summary>
            /// Kommando zum Abrufen der installierten dialparam list
            /// </summary>
            GetDialParamList = 11,
        };

        /// <summary>
        /// Zusammenstellung aller bekannten Connectortypen
        /// </summary>
        [Serializable()]
        public static class DCConnectorTypes
        {
            /// <summary>
            /// Active Directory
            /// </summary>
            public const string AD = "AD";

            /// <summary>
            /// CommunicationManager batch ldap
            /// </summary>
            public const string CMBatLdap = "CMBatLdap";

            /// <summary>
            /// novell ldap
            /// </summary>
            public const string eDirectory = "eDirectory";

            /// <summary>
            /// textbased import/export
            /// </summary>
            public const string TXT = "TXT";
        }
    }
}
