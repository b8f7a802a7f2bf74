using System;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.DirectoryConnector
{
    /// <summary>
    /// Nachrichtenkoffer, um Übergabe der DCConfigSerial-Objekte an das DirectoryConnector Assembly zu gewährleisten.
    /// </summary>
    [Serializable()]
    public class DCConfigShuttle:ICloneable
    {
        #region ICloneable member

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// klont das komplette Shuttle Objekt
        /// </summary>
        /// <returns>ein komplette geklontes DCConfigShuttle Objekt</returns>
        public DCConfigShuttle Clone()
        {
            // Deep copy. The guid, preliminary guid, string collection, resources and time
            // properties are rebuilt so that editing the copy leaves the original unchanged.
            DCConfigShuttle copy = new DCConfigShuttle();
            copy.m_active = this.m_active;
            // The copy always gets a fresh collection, even when the source collection is null, so
            // the copy's AnonymousConfigString is never null.
            copy.AnonymousConfigString = new StringCollection();
            if (m_anonymousConfigString != null)
            {
                for (int i = 0; i < this.
                    m_anonymousConfigString.Count; i++)
                {
                    copy.m_anonymousConfigString.Add(this.m_anonymousConfigString[i]);
                }
            }
            copy.m_changed = this.m_changed;
            copy.m_configAssemblyName = this.m_configAssemblyName;
            copy.m_configWizzardActive = this.m_configWizzardActive;
            copy.m_configWizzardAssemblyName = this.m_configWizzardAssemblyName;
            copy.m_creationFlags = this.m_creationFlags;
            copy.m_cycle = this.m_cycle;
            copy.m_description = this.m_description;
            copy.m_dataOriginDescription = this.m_dataOriginDescription;
            copy.m_displayName = this.m_displayName;
            copy.m_displayNameTyp = this.m_displayNameTyp;
            // Non-empty guids are rebuilt from their bytes so the copy holds its own ATGuid
            // instance. An empty guid becomes a new empty guid.
            if (this.m_guid.IsEmptyGuid)
            {
                copy.m_guid = ATGuid.EmptyGuid();
            }
            else
            {
                copy.m_guid = new ATGuid(this.m_guid.ToByteArray());
            }
            if (this.m_preliminaryGuid.IsEmptyGuid)
            {
                copy.m_preliminaryGuid = ATGuid.EmptyGuid();
            }
            else
            {
                copy.m_preliminaryGuid = new ATGuid(this.m_preliminaryGuid.ToByteArray());
            }
            copy.m_lastError = this.m_lastError;
            copy.m_mayReadConfig = this.m_mayReadConfig;
            copy.m_mayWriteConfig = this.m_mayWriteConfig;
            copy.m_preFlightLogging = this.m_preFlightLogging;
            // Throws NullReferenceException if Resources was set to null.
            copy.m_resources = this.m_resources.Clone();
            copy.m_smartClientName = this.m_smartClientName;
            copy.m_status = this.m_status;
            // Time properties are copied through their string form, so the copy keeps only what
            // ToString writes and the string constructor reads back. A null TimeProperties throws
            // here.
            copy.m_timeProperties = new DCTimeProperties(this.m_timeProperties.ToString());
            copy.m_timeStamp = this.m_timeStamp;
            copy.m_typ = this.m_typ;
            copy.m_version = this.m_version;
            copy.m_cyclesBeforeDelete = this.m_cyclesBeforeDelete;
            return copy;
        }
        #endregion
        #region member vars

        private bool m_active=false;    //@Client/Server
        private StringCollection m_anonymousConfigString = new StringCollection();  //@Client
        private bool m_changed=false;   //@Client
        private long m_cycle=0;   //@Client/Server
        /// <summary>
        /// By default three missed cycles are tolerated. The CyclesBeforeDelete setter maps 0 and
        /// negative values to -1.
        /// </summary>
        private long m_cyclesBeforeDelete = 3;    //@Client
        private string m_configAssemblyName="";         //@Client/Server
        private bool m_configWizzardActive = false;     //@Client/Server
        private string m_configWizzardAssemblyName="";  //@Client/Server
        private DCResource.DCCreationFlags m_creationFlags;//@Client
        /// <summary>
        /// Stamped in UTC at construction. Deserialisation relabels the value as UTC again.
        /// </summary>
        private DateTime m_timeStamp = DateTime.Now.ToUniversalTime();  //@Client/Server
        private string m_dataOriginDescription="";  //@Client/Server
        private string m_description="";    //@Client
        private string m_displayName="";    //@Client
        private string m_displayNameTyp=""; //@Client
        private ATGuid m_guid=ATGuid.EmptyGuid();//@Client/Server
        private ATGuid m_preliminaryGuid=ATGuid.EmptyGuid();//@Client
        private string m_lastError=""; //@Client/Server
        private bool m_mayReadConfig=false; //@Client
        private bool m_mayWriteConfig=false; //@Client
        /// <summary>
        /// The PreFligthLogging setter keeps this value within 0..6.
        /// </summary>
        private int m_preFlightLogging=0;   // 0=off, 6=Debug //@Client
        private DCResourceTypCollection m_resources=new DCResourceTypCollection();     //@Client
        private string m_smartClientName="";//@Client
        private string m_status="";         //@Client/Server
        private DCTimeProperties m_timeProperties=new DCTimeProperties();   //@Client
        private string m_typ="";            //@Client/Server
        private string m_version="1.0";     //@Client
        #endregion
        #region constructor

        /// <summary>
        /// Konstruktor
        /// </summary>
        public DCConfigShuttle()
        {
        }
        #endregion

        #region properties
        /// <summary>
        /// Freigabe
        /// </summary>
        public bool Active
        {
            get
            {
                return m_active;
            }
            set
            {
                // Each setter only ever raises Changed. Only the Changed setter can reset it to
                // false.
                m_changed |= value!=m_active;
                m_active = value;
            }
        }

        /// <summary>
        /// Kennzeichnung, ob Konfiguration geändert wurde
        /// </summary>
        public bool Changed
        {
            get
            {
                return m_changed;
            }
            set
            {
                m_changed=value;
            }
        }

        /// <summary>
        /// Zyklus im Sekunden, nach dem eine Synchronisation gestartet wird
        /// </summary>
        public long Cycle
        {
            get
            {
                return m_cycle;
            }
            set
            {
                m_changed |= value!=m_cycle;
                m_cycle = value;
            }
        }

        /// <summary>
        /// Marks the restored timestamp as UTC. SpecifyKind relabels the value without converting
        /// it, so the ticks stay the same.
        /// </summary>
        [OnDeserialized()]
        private void OnDeserializedMethod(StreamingContext context)
        {
          m_timeStamp = DateTime.SpecifyKind(m_timeStamp, DateTimeKind.Utc);
        }
        /// <summary>
        /// Datum und Zeit der letzten Modifikation
        /// </summary>
        public DateTime TimeStamp
        {
            get
            {
                return m_timeStamp;
            }
            set
            {
                // The value is stored as given, and its Kind is not normalised here.
                m_changed |= value != m_timeStamp;
                m_timeStamp = value;
            }
        }

        /// <summary>
        /// Liefert die kurze Beschreibung der Datenquelle, die in der unteren Ebene durch den Typ, den DiaplayName und die ersten 8 Zeichen der Guid gebildet wird.
        /// </summary>
        public string DataOriginDescription
        {
            get
            {
                return m_dataOriginDescription;
            }
            set
            {
                m_changed |= value != m_dataOriginDescription;
                m_dataOriginDescription = value;
            }
        }

        /// <summary>
        /// Beschreibung des Connectors
        /// </summary>
        public string Description
        {
            get
            {
                return m_description;
            }
            set
            {
                m_changed |= value != m_description;
                m_description = value;
            }
        }

        /// <summary>
        /// Anzeigename des Connectors
        /// </summary>
        public string DisplayName
        {
            get
            {
                return m_displayName;
            }
            set
            {
                m_changed |= value !=m_displayName;
                m_displayName = value;
            }
        }

        /// <summary>
        /// Liefert den DisplayName gefolgt von dem Typ in Klammer
        /// </summary>
        public string DisplayNameTyp
        {
            get
            {
                return m_displayNameTyp;
            }

            set
            {
                m_changed |= value !=m_displayNameTyp;
                m_displayNameTyp=value;
            }
        }

        /// <summary>
        /// Connectorweite, eindeutige Identifikation im System.
        /// </summary>
        public ATGuid Guid
        {
            get
            {
                return m_guid;
            }
            set
            {
                m_changed |= value!=m_guid;
                m_guid = value;
            }
        }

        /// <summary>
        /// Connectorweite, eindeutige Identifikation im System, vor dem Hinzufügen von OperationalElements.
        /// </summary>
        public ATGuid PreliminaryGuid
        {
            get
            {
                return m_preliminaryGuid;
            }
            set
            {
                m_changed |= value!=m_preliminaryGuid;
                m_preliminaryGuid = value;
            }
        }

        /// <summary>
        /// Fehlermeldung aus der letzten ConnectorConfigAssembly-Funktion.
        /// </summary>
        public string LastError
        {
            get
            {
                return m_lastError;
            }
            set
            {
                m_changed |= value!=m_lastError;
                m_lastError = value;
            }
        }

        /// <summary>
        /// Kennzeichnet, ob der Benutzer die Konfiguration lesen darf
        /// </summary>
        public bool MayReadConfig
        {
            get
            {
                return m_mayReadConfig;
            }
            set
            {
                m_changed |= value!=m_mayReadConfig;
                m_mayReadConfig = value;
            }
        }

        /// <summary>
        /// Kennzeichnet, ob der Benutzer die Konfiguration ändern darf
        /// </summary>
        public bool MayWriteConfig
        {
            get
            {
                return m_mayWriteConfig;
            }
            set
            {
                m_changed |= value!=m_mayWriteConfig;
                m_mayWriteConfig = value;
            }
        }
        /// <summary>
        /// Client, auf dem dieser Connector läuft
        /// </summary>
        public string SmartClientName
        {
            get
            {
                return m_smartClientName;
            }
            set
            {
                m_changed |= value!=m_smartClientName;
                m_smartClientName = value;
            }
        }

        /// <summary>
        /// Assemblyname des Connectors
        /// </summary>
        public string ConfigAssemblyname
        {
            get
            {
                return m_configAssemblyName;
            }
            set
            {
                m_changed |= value!=m_configAssemblyName;
                m_configAssemblyName = value;
            }
        }

        /// <summary>
        /// Soll der Directoryconnector optional über configwizzard gesteuert werden
        /// </summary>
        public bool ConfigWizzardActive
        {
            get
            {
                return m_configWizzardActive;
            }
            set
            {
                m_changed |= value!=m_configWizzardActive;
                m_configWizzardActive = value;
            }
        }

        /// <summary>
        /// Assemblyname des Configwizzards
        /// </summary>
        public string ConfigWizzardAssemblyName
        {
            get
            {
                return m_configWizzardAssemblyName;
            }
            set
            {
                m_changed |= value!=m_configWizzardAssemblyName;
                m_configWizzardAssemblyName = value;
            }
        }

        /// <summary>
        /// Flags, die zum Anlegen des Conectors nach dem Wizzard benutzt werden
        /// </summary>
        public DCResource.DCCreationFlags CreationFlags
        {
            get
            {
                return m_creationFlags;
            }
            set
            {
                m_changed |= value!=m_creationFlags;
                m_creationFlags = value;
            }
        }

        /// <summary>
        /// Zustand des Connectors
        /// </summary>
        public string Status
        {
            get
            {
                return m_status;
            }
            set
            {
                m_changed |= value!=m_status;
                m_status = value;
            }
        }

        /// <summary>
        /// Typ des Connectors. z.B. eDirectory, AD,..
        /// </summary>
        public string Typ
        {
            get
            {
                return m_typ;
            }
            set
            {
                m_changed |= value!=m_typ;
                m_typ = value;
            }
        }

        /// <summary>
        /// Version dieses Connectors
        /// </summary>
        public string Version
        {
            get
            {
                return m_version;
            }
            set
            {
                // Version is the only setter that leaves Changed untouched.
                m_version=value;
            }
        }

        /// <summary>
        /// Kennzeichnet, welche Traces durch den DirectoryConnectorService geschrieben werden.
        /// 0: kein Logging
        /// 6: Debug
        /// </summary>
        public int PreFligthLogging
        {
            get
            {
                return m_preFlightLogging;
            }
            set
            {
                // Clamps to 0..6, for example 9 becomes 6, -3 becomes 0 and 4 stays 4. Changed
                // compares the old value with the clamped value, so setting 9 while 6 is stored
                // raises nothing.
                int log = m_preFlightLogging;
                if(value >0)
                {
                    m_preFlightLogging = value<7?value:6;
                }
                else
                {
                    m_preFlightLogging = 0;
                }
                m_changed |= log != m_preFlightLogging;
            }
        }

        /// <summary>
        /// TimePropertiesObject des Connectors
        /// </summary>
        public DCTimeProperties TimeProperties
        {
            get
            {
                return m_timeProperties;
            }
            set
            {
                // Compares references. Assigning a different object with equal content raises
                // Changed, but mutating the current object does not.
                m_changed |= (object)value!=(object)m_timeProperties;
                m_timeProperties = value;
            }
        }

        /// <summary>
        /// Stringcollection, in der jeweils 1 Parameter pro Line übergben werden kann. Z.B. LDAPURL
        /// </summary>
        public StringCollection AnonymousConfigString
        {
            get
            {
                return m_anonymousConfigString;
            }
            set
            {
                // A null value is ignored and the old collection kept, but the comparison still
                // raises Changed.
                m_changed |= value!=m_anonymousConfigString;
                if(value!=null)
                {
                    m_anonymousConfigString = value;
                }
            }
        }

        /// <summary>
        /// wieviele Nichtexistenzzyklen werden toleriert bis ein Jobobjekt gelöscht wird
        /// </summary>
        public long CyclesBeforeDelete
        {
            get
            {
                return m_cyclesBeforeDelete;
            }
            set
            {
                // The raw value is compared before clamping. Setting 0 while -1 is stored raises
                // Changed even though -1 stays stored.
                m_changed |= (value != m_cyclesBeforeDelete);
                if(value>0)
                {
                    m_cyclesBeforeDelete = value;
                }
                else
                {
                    m_cyclesBeforeDelete = -1; //0 und negative Zahlen sind als nicht löschen zu verstehen
                }
            }
        }

        /// <summary>
        /// Ressourcen des Connectors
        /// </summary>
        public DCResourceTypCollection Resources
        {
            get
            {
                return m_resources;
            }
            set
            {
                // Compares references, as in TimeProperties.
                m_changed |= (object)value!=(object)m_resources;
                m_resources = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Collection von Nachrichtenkoffer DCConfigShuttle
    /// </summary>
    public class DCConfigShuttleCollection :System.Collections.CollectionBase 
    {
        /// <summary>
        /// Zugriff auf ein Shuttle-Objekt nach Index
        /// </summary>
        public DCConfigShuttle this[int a_index]
        {
            get
            {
                return (DCConfigShuttle)List [a_index];
            }
            set
            {
                List [a_index]=value;
            }
        }
        
        /// <summary>
        /// Shuttle hinzufügen
        /// </summary>
        public int Add(DCConfigShuttle a_value)
        {
            return List.Add(a_value);
        }

        /// <summary>
        /// Shuttle nach Index einfügen
        /// </summary>
        public void Insert(int index, DCConfigShuttle value) 
        {
            this.List.Insert (index,value);
        }
       

        /// <summary>
        /// Es können nur DCConfigShuttle Werte in der DCConfigShuttleCollection hinzugefügt werden.
        /// Überprüfung im 'OnValidate' wurde ausgelagert.
        /// </summary>
        protected override void OnValidate(Object value)  
        {
            // The type is compared exactly, so subclasses of DCConfigShuttle are rejected.
            if (value.GetType() != Type.GetType("CALBEREL.Atlas.DirectoryConnector.DCConfigShuttle"))
            {
                throw new ArgumentException("value must be of type DCConfigShuttle.");
            }
        }
    }
}
