/*
 * Typed configuration wrapper whose common adapter settings live in a VDAdapterSerial instance.
 * Each property reads or writes that instance directly, so a change takes effect without any
 * further call. T must be the derived configuration type itself. Deserialize casts the object
 * built by VDAdapterSerial.Deserialize to T and attaches a clone of the serial data, while
 * Serialize writes the instance back into m_baseData and hands out a clone. Guid and AdapterType
 * have no setter here and come only from the serial data.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Filter;
using System.Xml.Serialization;
using CALBEREL.Atlas.VDir.Security;

namespace CALBEREL.Atlas.VDir.Adapter
{
    public class VDAdapterConfiguration<T> where T : VDAdapterConfiguration<T>
    {
        /// <summary>
        /// Die Instanz, die die Basiswerte enthällt. 
        /// Konvertiert bestimmte Booleans zu Stringrepräsentation, 
        /// damit sie an den XML-Serializer (@XmlAnyElement als String an ADAdapter-XMLImport/-Export übergebebar sind.
        /// </summary>
        protected VDAdapterSerial m_baseData;

        public VDAdapterConfiguration()
        {
            // A new instance starts with a newly created VDAdapterSerial, which Deserialize
            // replaces on the instances it builds.
            m_baseData = new VDAdapterSerial();
        }

        public string Name
        {
            get
            {
                return m_baseData.Name;
            }

            set
            {
                m_baseData.Name = value;
            }
        }

        public string DisplayName
        {
            get
            {
                return m_baseData.DisplayName;
            }
            set
            {
                m_baseData.DisplayName = value;
            }
        }

        public string Description
        {
            get
            {
                return m_baseData.Description;
            }
            set
            {
                m_baseData.Description = value;
            }
        }

        public ATGuid Guid
        {
            get
            {
                return m_baseData.Guid;
            }
        }

        public string AdapterType
        {
            get
            {
                return m_baseData.AdapterType;
            }
        }

        public VDAccessControlList Acl
        {
            get
            {
                return m_baseData.Acl;
            }
            set
            {
                m_baseData.Acl = value;
            }
        }

        public ATGuid DialParamGuid
        {
            get
            {
                return m_baseData.DialParamGuid;
            }
            set
            {
                m_baseData.DialParamGuid = value;
            }
        }

        /// <summary>
        /// Gibt an ob Adapter gestarted werden soll
        /// </summary>
        public Boolean Autostart
        {
            get
            {
                return m_baseData.Autostart;
            }
            set
            {
                m_baseData.Autostart = value;
            }
        }

        public VDAdapterCache Cache
        {
            get
            {
                return m_baseData.Cache;
            }
            set
            {
                m_baseData.Cache = value;
            }
        }

        public string Classification
        {
            get
            {
                return m_baseData.Classification;
            }
            set
            {
                m_baseData.Classification = value;
            }
        }

        public Int32 Priority
        {
            get
            {
                return m_baseData.Priority;
            }
            set
            {
                m_baseData.Priority = value;
            }
        }

        /// <summary>
        /// Is the user allowed to use "fuzzy search" on this adapter
        /// </summary>
        public bool UseFuzzySearch
        {
            get
            {
                return m_baseData.UseFuzzySearch;
            }
            set
            {
                m_baseData.UseFuzzySearch = value;
            }
        }

        public Dictionary<string, VDMapping> Mapping
        {
            get
            {
                return m_baseData.Mapping;
            }
            set
            {
                m_baseData.Mapping = value;
            }
        }

        /// <summary>
        /// Both this method and SetConfigValue pass straight through to m_baseData.
        /// </summary>
        public NameValueCollection GetConfigValues()
        {
            return m_baseData.GetConfigValues();
        }

        public void SetConfigValue(string a_paramName, string a_paramValue)
        {
            m_baseData.SetConfigValue(a_paramName, a_paramValue);
        }

        public static T Deserialize(VDAdapterSerial a_baseData)
        {
            // The cast throws InvalidCastException if the deserialized object is not a T.
            var instance = (T)(object)a_baseData.Deserialize();
            // Stores the clone rather than a_baseData itself, so property setters on the returned
            // instance write to the clone. The protected field is reachable here because the
            // instance belongs to the same generic class.
            instance.m_baseData = a_baseData.Clone();
            return instance;
        }

        /// <summary>
        /// Die Methode übergibt der Serialize-Methode der VDAdapterSerial-Klasse
        /// die eigene Configuration-Instanz.
        /// </summary>
        /// <returns>Kopie der serialisierten Basisdaten.</returns>
        public VDAdapterSerial Serialize()
        {
            // Changes m_baseData in place before cloning it, so the instance's own serial data
            // reflects the latest Serialize call; each call returns a separate clone.
            m_baseData.Serialize(this);

            return m_baseData.Clone();
        }
    }
}
