/*
 * Describes one endpoint by identifier, name, type and directory name, plus a private set of
 * string configuration values reached only through the accessor methods. Readers get single
 * values, with an optional fallback, or a copy of the whole set, so changing the returned
 * collection leaves the endpoint unchanged.
 */
using System;
using System.Collections.Specialized;

namespace CALBEREL.Atlas.VDir
{
    public class VDEndpointInfo
    {
        public VDEndpointInfo() : this(ATGuid.EmptyGuid(), string.Empty, string.Empty, string.Empty)
        {
        }

        public VDEndpointInfo(ATGuid a_guid, string a_name, string a_endpointType, string a_vdirName)
        {
            this.Guid = a_guid;
            this.Name = a_name;
            this.EndpointType = a_endpointType;
            this.VDirName = a_vdirName;
            this.Config = new NameValueCollection();
        }

        public ATGuid Guid { get; private set; }

        public string Name { get; private set; }

        public string EndpointType { get; private set; }

        public string VDirName { get; private set; }

        NameValueCollection Config { get; set; }

        public string GetConfigValue(string a_paramName)
        {
            return Config[a_paramName];
        }

        public string GetConfigValue(string a_paramName, string a_default)
        {
            string result = GetConfigValue(a_paramName);
            // NameValueCollection returns null for a missing key, and that triggers the default. A
            // stored empty value cannot occur, because SetConfigValue rejects it.
            if (result == null) return a_default;
            return result;
        }

        public NameValueCollection GetConfigValues()
        {
            NameValueCollection result = new NameValueCollection();
            foreach (string key in Config.Keys)
            {
                result[key] = Config[key];
            }
            return result;
        }

        public void SetConfigValue(string a_paramName, string a_paramValue)
        {
            // A null or empty name or value is rejected with an ArgumentException.
            if (string.IsNullOrEmpty(a_paramName) || string.IsNullOrEmpty(a_paramValue))
            {
                throw new ArgumentException();
            }

            // Set replaces any earlier value for the same name, so each name holds a single value.
            Config.Set(a_paramName, a_paramValue);
        }
    }
}
