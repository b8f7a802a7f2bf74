/*
 * Base for typed endpoint configurations that keeps every setting in a single VDEndpointSerial,
 * with each property and config accessor simply forwarding to it. The self-referencing generic
 * parameter lets Deserialize return the concrete derived type. Deserialize has the serial data
 * build the instance, then gives that instance a clone of the data. Serialize first writes the
 * current object into m_baseData and then returns a clone. In both directions the caller and the
 * configuration hold objects obtained from Clone, not one shared instance.
 */
using System;
using System.Collections.Generic;

using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Endpoint
{
    /// <summary>
    /// T must be the deriving class itself, such as a class deriving from VDEndpointConfiguration
    /// of its own type.
    /// </summary>
    public class VDEndpointConfiguration<T> where T : VDEndpointConfiguration<T>
    {
        /// <summary>
        /// Protected so that derived configurations can read and write the same backing data.
        /// </summary>
        protected VDEndpointSerial m_baseData;

        public VDEndpointConfiguration()
        {
            m_baseData = new VDEndpointSerial();
        }

        public String Name 
        {
            get { return m_baseData.Name; }
            set { m_baseData.Name = value; }
        }

        public String Description 
        {
            get { return m_baseData.Description; }
            set { m_baseData.Description = value; }
        }

        public String EndpointType 
        {
            get { return m_baseData.EndpointType; }
            set { m_baseData.EndpointType = value; }
        }

        /// <summary>
        /// Read-only here; the value comes only from the base data, for example after Deserialize.
        /// </summary>
        public ATGuid Guid
        {
            get { return m_baseData.Guid; }
        }

        public ATGuid DialParamGuid
        {
            get { return m_baseData.DialParamGuid; }
            set { m_baseData.DialParamGuid = value; }
        }

        public VDPhoneNumberFormat PhoneNumberFormat 
        {
            get { return m_baseData.PhoneNumberFormat; }
            set { m_baseData.PhoneNumberFormat = value; }
        }

        public Boolean Autostart 
        {
            get { return m_baseData.Autostart; }
            set { m_baseData.Autostart = value; }
        }

        public int SizeLimit 
        {
            get { return m_baseData.SizeLimit; }
            set { m_baseData.SizeLimit = value; }
        }

        public Dictionary<string, VDMapping> Mapping
        {
            get { return m_baseData.Mapping; }
            set { m_baseData.Mapping = value; }
        }

        public string GetConfigValue(String a_paramName, String a_default)
        {
            return m_baseData.GetConfigValue(a_paramName, a_default);
        }

        public int GetConfigValue(string a_paramName, int a_default)
        {
            return m_baseData.GetConfigValue(a_paramName, a_default);
        }

        public void SetConfigValue(string a_paramName, string a_paramValue)
        {
            m_baseData.SetConfigValue(a_paramName, a_paramValue);
        }

        public static T Deserialize(VDEndpointSerial a_baseData)
        {
            // The cast throws InvalidCastException if the serial data builds an object that is not
            // a T.
            T config = (T)a_baseData.Deserialize();

            // Replaces whatever base data the constructed instance held with a clone of the input.
            config.m_baseData = a_baseData.Clone();
            return config;
        }

        public VDEndpointSerial Serialize()
        {
            // Must run before Clone so that the returned copy holds this object's current state.
            m_baseData.Serialize(this);
            return m_baseData.Clone();
        }
    }
}
