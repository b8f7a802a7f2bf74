/*
 * Value-type endpoint for PBX data, made of a host, a port kept as a string, and an enabled flag.
 */
using System;
using System.Resources;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Visualization.Config;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Config
{
  [DataContract]
  public struct CFGPBXDataEndpoint
  {
    #region properties

    [DataMember]
    public String Host { get; set; }

    [DataMember]
    public String Port { get; set; }

    [DataMember]
    public Boolean IsEnabled { get; set; }

    #endregion

    #region ctor

    public CFGPBXDataEndpoint(String a_host, String a_port, Boolean a_isEnabled)
    {
      Host = a_host;
      Port = a_port;
      IsEnabled = a_isEnabled;
    }

    #endregion ctor
    
  }
}
