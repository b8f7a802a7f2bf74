/*
 * Holds one PBX's configuration for the visual layer: name, type, dial parameter, log settings,
 * state and a dictionary of endpoints keyed by endpoint type. The host and port list properties
 * are recomputed on every read by filtering that dictionary through the GetEndpointsProperties
 * helpers, which walk the requested types in order and keep only enabled or only disabled
 * endpoints. Compare builds a text key for this and another config from the chosen sort column,
 * usually with the name appended, and CompareValues orders the two keys by that column's
 * direction. Clone copies every field into a new instance that gets its own endpoint dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Desribes a pbx configuration
    /// </summary>
    [DataContract]
    public class CFGPBXData : ATVisualParamObject, IATVisualResourceExtDatas
    {
        /// <summary>
        /// Each read returns a new array, and its order, Default before SipConnectionXcc, is the
        /// order in which the Xcc host and port lists are filled.
        /// </summary>
        public static CFGPBXDataEndpointType[] XccEndpointTypes => new CFGPBXDataEndpointType[] { CFGPBXDataEndpointType.Default, CFGPBXDataEndpointType.SipConnectionXcc };
        public static CFGPBXDataEndpointType[] RemoteEndpointTypes => new CFGPBXDataEndpointType[] { CFGPBXDataEndpointType.Gateway, CFGPBXDataEndpointType.SipConnectionXPhoneServer };

        /// <summary>
        /// Parameterless constructor used by Clone, which then sets each field itself.
        /// </summary>
        private CFGPBXData()
        { }

        /// <summary>
        /// Creates a logging configuration. 
        /// </summary>
        /// <param name="a_name">Name of the pbx that is been logged</param>
        /// <param name="a_logPath">Log path.</param>
        /// <param name="a_logMode">Log mode.</param>
        public CFGPBXData(string a_name, string a_logPath, string a_logMode)
        {
            // Only the name and log settings are set here, so Endpoints stays null, the host and
            // port lists come back empty, and GetEndpoint returns the default endpoint for every
            // type.
            LogMode = a_logMode;
            LogPath = a_logPath;
            Name = a_name;
        }

        /// <summary>
        /// Creates a pbx config.
        /// </summary>
        /// <param name="a_name">PBX name.</param>
        /// <param name="a_type">Pbx type.</param>
        /// <param name="a_endpoints">Endpoints</param>
        /// <param name="a_dialParam">Dial parameter.</param>
        public CFGPBXData(string a_name, CFGPBXType a_type, Dictionary<CFGPBXDataEndpointType, CFGPBXDataEndpoint> a_endpoints, string a_dialParam, ATGuid a_dialParamGuid)
        {
            Name = a_name;

            // The caller's dictionary is stored itself, not copied, so entries the caller adds or
            // removes later show up in this config.
            Endpoints = a_endpoints;

            Type = a_type;
            DialParam = a_dialParam;
            DialParamGuid = a_dialParamGuid;
        }

        /// <summary>
        /// Unique name of the PBX.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// <see cref="XccEndpointTypes"/> Hosts of enabled endpoints
        /// </summary>
        [DataMember]
        public List<string> XccEndpointHosts => GetEndpointsHosts(true, XccEndpointTypes);

        /// <summary>
        /// <see cref="XccEndpointTypes"/> Ports of enabled endpoints
        /// </summary>
        [DataMember]
        public List<string> XccEndpointPorts => GetEndpointsPorts(true, XccEndpointTypes);

        /// <summary>
        /// <see cref="RemoteEndpointTypes"/> Hosts of enabled endpoints
        /// </summary>
        [DataMember]
        public List<string> RemoteEndpointHosts => GetEndpointsHosts(true, RemoteEndpointTypes);

        /// <summary>
        /// <see cref="RemoteEndpointTypes"/> Ports of enabled endpoints
        /// </summary>
        [DataMember]
        public List<string> RemoteEndpointPorts => GetEndpointsPorts(true, RemoteEndpointTypes);

        [DataMember]
        public Dictionary<CFGPBXDataEndpointType, CFGPBXDataEndpoint> Endpoints { get; set; }

        /// <summary>
        /// Number to use for dialing through config.
        /// </summary>
        [DataMember]
        public string DialParam { get; set; }

        /// <summary>
        /// Guid of the dial parameter.
        /// </summary>
        [DataMember]
        public ATGuid DialParamGuid { get; set; }

        /// <summary>
        /// Mode for logging pbx.
        /// </summary>
        [DataMember]
        public string LogMode { get; set; }

        /// <summary>
        /// Path of logfiles.
        /// </summary>
        [DataMember]
        public string LogPath { get; set; }

        /// <summary>
        /// Type of pbx.
        /// </summary>
        [DataMember]
        public CFGPBXType Type { get; set; }

        /// <summary>
        /// Status information from PBX.
        /// </summary>
        [DataMember]
        public CFGTelPBXStateInfo StateInfo { get; set; }

        /// <summary>
        /// For paging, we need a compare function
        /// </summary>
        /// <param name="a_x">Other config</param>
        /// <param name="a_sortInfo">Sorting info</param>
        /// <param name="a_xUniqueStr">access unique id</param>
        /// <param name="a_yUniqueStr">access unique id</param>
        /// <returns>see System.collections</returns>
        public int Compare(object a_x, ATVisualPagingColumnSortingInfos a_sortInfo, string a_xUniqueStr, string a_yUniqueStr)
        {
            CFGPBXData other = a_x as CFGPBXData;
            string thisValue = string.Empty;
            string xValue = string.Empty;

            // With a null a_x both keys stay empty and the comparison yields 0.
            if (a_x != null)
            {
                // Only the first sort column is used, and any further entries in a_sortInfo are
                // ignored.
                string sortColumn = a_sortInfo[0].ColumnName;

                switch (sortColumn)
                {
                    case "Name":
                        xValue = other.Name;
                        thisValue = this.Name;
                        break;
                    case "DialParam":
                        // Appending the name breaks ties: two PBXs with dial parameter 100 named A
                        // and B give the keys 100A and 100B, so A comes first when ascending.
                        xValue = other.DialParam + other.Name;
                        thisValue = this.DialParam + this.Name;
                        break;
                    case "DialParamGuid":
                        xValue = "" + other.DialParamGuid;
                        thisValue = "" + this.DialParamGuid;
                        break;
                    case "StateInfo":
                        // A TAPI PBX whose state id is not 3 sorts by name alone, while any other
                        // PBX gets its state id text in front of the name, and a null StateInfo
                        // leaves just the name.
                        if (other.Type.IsTapi == true && other.StateInfo?.StateID != 3)
                        {
                            xValue = other.Name;
                        }
                        else
                        {
                            // The keys are compared as text, so state id 10 with name X gives 10X,
                            // which sorts before 2X.
                            xValue = other.StateInfo?.StateID + other.Name;
                        }
                        if (this.Type.IsTapi == true && this.StateInfo?.StateID != 3)
                        {
                            thisValue = this.Name;
                        }
                        else
                        {
                            thisValue = this.StateInfo?.StateID + this.Name;
                        }
                        break;
                    case "XccEndpointHosts":
                        // Hosts of the enabled Xcc endpoints are joined without a separator, so
                        // hosts a and b of a PBX named P give the key abP.
                        xValue = string.Join("", other.XccEndpointHosts) + other.Name;
                        thisValue = string.Join("", this.XccEndpointHosts) + this.Name;
                        break;
                    case "XccEndpointPorts":
                        xValue = string.Join("", other.XccEndpointPorts) + other.Name;
                        thisValue = string.Join("", this.XccEndpointPorts) + this.Name;
                        break;
                    case "RemoteEndpointHosts":
                        xValue = string.Join("", other.RemoteEndpointHosts) + other.Name;
                        thisValue = string.Join("", this.RemoteEndpointHosts) + this.Name;
                        break;
                    case "RemoteEndpointPorts":
                        xValue = string.Join("", other.RemoteEndpointPorts) + other.Name;
                        thisValue = string.Join("", this.RemoteEndpointPorts) + this.Name;
                        break;
                    case "Type":
                        xValue = other.Type.Name + other.Name;
                        thisValue = this.Type.Name + this.Name;
                        break;
                    default:
                        // Columns not listed above are matched against names built from every
                        // endpoint type, so a column named GatewayHost sorts by the host of the
                        // Gateway endpoint.
                        foreach (var value in Enum.GetValues(typeof(CFGPBXDataEndpointType)))
                        {
                            if (sortColumn == value + "Host")
                            {
                                // A PBX with no endpoint of this type sorts with an empty host.
                                xValue = GetEndpoint(other, (CFGPBXDataEndpointType)value).Host + other.Name;
                                thisValue = GetEndpoint(this, (CFGPBXDataEndpointType)value).Host + Name;
                                return CompareValues(a_sortInfo, thisValue, xValue);
                            }
                            else if (sortColumn == value + "Port")
                            {
                                // Port keys get no name appended, so PBXs with equal ports compare
                                // equal, and a missing port sorts as an empty string.
                                xValue = GetEndpoint(other, (CFGPBXDataEndpointType)value).Port ?? string.Empty;
                                thisValue = GetEndpoint(this, (CFGPBXDataEndpointType)value).Port ?? string.Empty;
                                return CompareValues(a_sortInfo, thisValue, xValue);
                            }
                        }
                        // A column that matches no case treats every pair of configs as equal.
                        return 0;
                }
            }

            return CompareValues(a_sortInfo, thisValue, xValue);
        }

        /// <summary>
        /// Any direction other than Ascending swaps the operands, which reverses the result of
        /// String.CompareTo.
        /// </summary>
        private static int CompareValues(ATVisualPagingColumnSortingInfos a_sortInfo, string a_valueThis, string a_valueX)
        {

            // (e)(a) defines the sort direction
            if (a_sortInfo[0].OrderDirection != ATVisualPagingColumnSortingInfo.EnumOrderDirection.Ascending)
            {
                return a_valueX.CompareTo(a_valueThis);
            }
            else
            {
                return a_valueThis.CompareTo(a_valueX);
            }
        }

        /// <summary>
        /// Returns the endpoint stored for a_type, or the default value when Endpoints is null or
        /// has no such key, since TryGetValue also writes the default on a miss.
        /// </summary>
        private static CFGPBXDataEndpoint GetEndpoint(CFGPBXData a_pbx, CFGPBXDataEndpointType a_type)
        {
            CFGPBXDataEndpoint endpoint = default(CFGPBXDataEndpoint);
            a_pbx.Endpoints?.TryGetValue(a_type, out endpoint);
            return endpoint;
        }

        /// <summary>
        /// Deep clone.
        /// </summary>
        /// <returns>Clone.</returns>
        public object Clone()
        {
            CFGPBXData pbxConfig = new CFGPBXData();

            pbxConfig.DialParam = DialParam;
            pbxConfig.DialParamGuid = DialParamGuid;
            // A new dictionary with the same entries, so adding or removing endpoints on the clone
            // leaves the original's dictionary as it is.
            pbxConfig.Endpoints = Endpoints != null ? new Dictionary<CFGPBXDataEndpointType, CFGPBXDataEndpoint>(Endpoints) : null;
            pbxConfig.Type = Type;
            pbxConfig.LogPath = LogPath;
            pbxConfig.LogMode = LogMode;
            pbxConfig.Name = Name;
            if (StateInfo != null)
            {
                // StateInfo is copied through its own Clone, and it stays null on the clone when
                // it is null here.
                pbxConfig.StateInfo = (CFGTelPBXStateInfo)StateInfo.Clone();
            }

            return pbxConfig;
        }

        /// <summary>
        /// Convert to string.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            // Type keeps its default for configs made by the logging constructor, so its name is
            // empty then.
            return Name + " (" + Type.Name + ", " + DialParam + ")";
        }

        /// <summary>
        /// Host and port of each matching endpoint are added side by side, so Default (h1, p1) and
        /// Gateway (h2, p2) give h1, p1, h2, p2 in the order of a_endpointTypes.
        /// </summary>
        public List<string> GetEndpointsHostsAndPorts(bool a_areEnabled, params CFGPBXDataEndpointType[] a_endpointTypes)
        {
            return GetEndpointsProperties(a_areEnabled, (endpoint) =>
            {
                return new string[] { endpoint.Host, endpoint.Port };
            }, a_endpointTypes);
        }

        public List<string> GetEndpointsHosts(bool a_areEnabled, params CFGPBXDataEndpointType[] a_endpointTypes)
        {
            return GetEndpointsProperties(a_areEnabled, (endpoint) =>
            {
                return new string[] { endpoint.Host };
            }, a_endpointTypes);
        }

        public List<string> GetEndpointsPorts(bool a_areEnabled, params CFGPBXDataEndpointType[] a_endpointTypes)
        {
            return GetEndpointsProperties(a_areEnabled, (endpoint) =>
            {
                return new string[] { endpoint.Port };
            }, a_endpointTypes);
        }

        /// <summary>
        /// Wraps the property selector so that an endpoint whose IsEnabled differs from
        /// a_areEnabled yields null, which the inner overload skips, so passing false returns only
        /// disabled endpoints.
        /// </summary>
        private List<string> GetEndpointsProperties(bool a_areEnabled, Func<CFGPBXDataEndpoint, string[]> a_getProperties, params CFGPBXDataEndpointType[] a_endpointTypes)
        {
            Func<CFGPBXDataEndpoint, string[]> getEnabledProperties = (endpoint) =>
            {
                if (!endpoint.IsEnabled)
                {
                    return null;
                }

                return a_getProperties(endpoint);
            };

            Func<CFGPBXDataEndpoint, string[]> getDisabledProperties = (endpoint) =>
            {
                if (endpoint.IsEnabled)
                {
                    return null;
                }

                return a_getProperties(endpoint);
            };

            var getProperties = a_areEnabled ? getEnabledProperties : getDisabledProperties;

            return GetEndpointsProperties(getProperties, a_endpointTypes);
        }

        /// <summary>
        /// Walks a_endpointTypes in the given order, not the dictionary's order, so a type listed
        /// twice adds its values twice and a type without an endpoint is skipped.
        /// </summary>
        private List<string> GetEndpointsProperties(Func<CFGPBXDataEndpoint, string[]> a_getProperties, params CFGPBXDataEndpointType[] a_endpointTypes)
        {
            var allProperties = new List<string>();
            // A null dictionary yields an empty list rather than null, so string.Join in Compare
            // always gets a list.
            if (this.Endpoints == null)
            {
                return allProperties;
            }

            foreach (var type in a_endpointTypes)
            {
                if (this.Endpoints.TryGetValue(type, out CFGPBXDataEndpoint endpoint))
                {
                    var properties = a_getProperties(endpoint);
                    // Only a null array is skipped, and null hosts or ports inside an array are
                    // still added to the list.
                    if (properties != null)
                    {
                        allProperties.AddRange(properties);
                    }
                }
            }


            return allProperties;
        }
    }
}
