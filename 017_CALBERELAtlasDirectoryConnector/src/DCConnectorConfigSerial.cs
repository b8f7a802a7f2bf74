using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.DirectoryConnector
{
    /// <summary>
    /// arbeitet die Konfiguration eines Connectors ab
    /// </summary>
    [Serializable()]
    public class DCConnectorConfigSerial:IConnectorConfigSerial
    {
        private bool m_changed=false;
        private int m_cycle=0;
        private bool m_active=false;
        /// <summary>
        /// Stays null until assigned, and the constructor does not create one.
        /// </summary>
        private DCTimeProperties m_timeProperties=null;
        /// <summary>
        /// Holds default(DateTime) until set. OnDeserializedMethod marks it as UTC after
        /// deserialisation.
        /// </summary>
        private DateTime m_modifyTimeStamp;

        private ATGuid m_preliminaryGuid=ATGuid.EmptyGuid();
        private ATGuid m_guid=ATGuid.EmptyGuid();
        private string m_dataOriginDescription="";
        private string m_description="";
        private string m_displayName="";
        private string m_displayNameTyp="";
        private string m_typ="";
        private string m_version="";
        private string m_status="";
        private string m_smartClientName="";
        private string m_lastError="";

        /// <summary>
        /// Konstruktor
        /// </summary>
        public DCConnectorConfigSerial(ATGuid a_guid)
        {
            // Assigning the field directly does not raise Changed, so a new object starts as
            // unchanged.
            m_guid=a_guid;
        }

        /// <summary>
        /// Shuttlekennung für Änderung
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
        /// Der temporäre Guid für Connectoren, die ohne operationelle Objekte nicht korrekt gedacht werden können
        /// </summary>
        public ATGuid PreliminaryGuid
        {
            get
            {
                return m_preliminaryGuid;
            }
            set
            {
                // Changed is only set to true on a difference and never cleared here. Only the
                // Changed setter resets it.
                if(m_preliminaryGuid!=value)
                {
                    m_changed = true;
                }
                m_preliminaryGuid = value;
            }
        }

        /// <summary>
        /// Globaleindeutiger Name des Connectors
        /// </summary>
        public ATGuid Guid
        {
            get
            {
                return m_guid;
            }
            set
            {
                if(m_guid!=value)
                {
                    m_changed = true;
                }
                m_guid = value;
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
                if(m_dataOriginDescription!=value)
                {
                    m_changed = true;
                }
                // Null is stored as "", but the raw value is compared first, so setting null while
                // "" is stored still raises Changed.
                m_dataOriginDescription = value ?? "";
            }
        }

        /// <summary>
        /// Kurzbeschreibung des Connectors
        /// </summary>
        public string Description
        {
            get
            {
                return m_description;
            }
            set
            {
                if(m_description!=value)
                {
                    m_changed = true;
                }
                m_description = value ?? "";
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
                if(m_displayName!=value)
                {
                    m_changed = true;
                }
                m_displayName = value ?? "";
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
                if(m_displayNameTyp!=value)
                {
                    m_changed = true;
                }
                m_displayNameTyp = value ?? "";
            }
        }

        /// <summary>
        /// Connectortyp
        /// </summary>
        public string Typ
        {
            get
            {
                return m_typ;
            }
            set
            {
                if(m_typ!=value)
                {
                    m_changed = true;
                }
                m_typ = value ?? "";
            }
        }

        /// <summary>
        /// Version des Connectors
        /// </summary>
        public string Version
        {
            get
            {
                return m_version;
            }
            set
            {
                if(m_version!=value)
                {
                    m_changed = true;
                }
                m_version = value?? "";
            }
        }

        /// <summary>
        /// Status des Connectors
        /// </summary>
        public string Status
        {
            get
            {
                return m_status;
            }
            set
            {
                if(m_status!=value)
                {
                    m_changed = true;
                }
                m_status = value ?? "";
            }
        }

        /// <summary>
        /// nach diesem Timeout (Repeat) wird der Prozess durchgeführt
        /// </summary>
        public int Cycle
        {
            get
            {
                return m_cycle;
            }
            set
            {

                // Cycle is an int here, while DCConfigShuttle.Cycle is a long.
                if(m_cycle!=value)
                {
                    m_changed = true;
                }
                m_cycle = value;
            }
        }

        /// <summary>
        /// kennzeichnet ob der Connector aktiv ist
        /// falls false, wird der Connector nicht gestartet
        /// </summary>
        public bool Active
        {
            get
            {
                return m_active;
            }
            set
            {
                if(m_active!=value)
                {
                    m_changed = true;
                }
                m_active = value;
            }
        }

        /// <summary>
        /// smartclientname, auf dem der connector ausgeführt wird
        /// </summary>
        public string SmartClientName
        {
            get
            {
                return m_smartClientName;
            }
            set
            {
                if(m_smartClientName!=value)
                {
                    m_changed = true;
                }
                m_smartClientName = value ?? "";
            }
        }

        /// <summary>
        /// liefert die letzte Fehlermeldung, falls der Connector nicht starten konnte
        /// </summary>
        public string LastError
        {
            get
            {
                return m_lastError;
            }
            set
            {
                if(m_lastError!=value)
                {
                    m_changed = true;
                }
                m_lastError = value ?? "";
            }
        }

        /// <summary>
        /// gibt das TimePropertyobjekt zurück
        /// </summary>
        public DCTimeProperties TimeProperties
        {
            get
            {
                return m_timeProperties;
            }
            set
            {
                // Compares references, so an equal but distinct object raises Changed.
                if((object)m_timeProperties!=(object)value)
                {
                    m_changed = true;
                }
                m_timeProperties = value;
            }
        }

        [OnDeserialized()]
        private void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
          // Relabels the timestamp as UTC without converting its ticks.
          m_modifyTimeStamp = DateTime.SpecifyKind(m_modifyTimeStamp, DateTimeKind.Utc);
        }
        /// <summary>
        /// Datum und Zeit der letzten Aenderung
        /// </summary>
        public DateTime TimeStamp
        {
            get
            {
                return m_modifyTimeStamp;
            }
            set
            {
                // DateTime inequality compares ticks only, so a value that differs only in Kind
                // does not raise Changed.
                if(m_modifyTimeStamp!=value)
                {
                    m_changed = true;
                }
                m_modifyTimeStamp = value;
            }
        }
    }
}
