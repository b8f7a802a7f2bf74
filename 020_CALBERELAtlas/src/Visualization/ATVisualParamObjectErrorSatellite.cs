/*
 * Extends the error parameter object with a satellite host. The host constructor leaves ErrorCode
 * at 0, while the error-code constructor sets an empty host.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization
{
  [DataContract]
  public class ATVisualParamObjectErrorSatellite : ATVisualParamObjectError
  {
    [DataMember]
    public string SatelliteHost { get; private set; }

    public ATVisualParamObjectErrorSatellite(string a_message, string a_satelliteHost)
      :base(a_message)
    {
        SatelliteHost = a_satelliteHost;
    }

    public ATVisualParamObjectErrorSatellite(string a_message, int a_errorCode)
      :base(a_message, a_errorCode)
    {
        SatelliteHost = string.Empty;
    }

  }
}
