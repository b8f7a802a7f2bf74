/*
 * Carries the input for registering a new API client, and after a new key is added it also carries
 * the secret that was generated. The constructor registers visual parameter info for ClientName,
 * Description and Scope under the constants declared here. ClientId has a constant but gets no
 * parameter info entry.
 */
using System;
using System.Resources;
using System.Runtime.Serialization;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Config
{
  [DataContract]
  public class CFGApiClientRegistrationDto : ATVisualParamObject
  {
    #region params
    /// <summary>
    /// These names must match the property names, because SetParameterInfo keys its entries by
    /// these strings.
    /// </summary>
    public const String ParamClientName = "ClientName";
    public const String ParamClientId = "ClientId";
    public const String ParamDescription = "Description";
    public const String ParamScope = "Scope";
    #endregion
    public CFGApiClientRegistrationDto()
    {
      // Each entry gets a display text, a boolean flag and String.Empty as its last argument.
      // ClientName and Scope pass true and Description passes false.
      SetParameterInfo(new ATVisualParameterInfo(CFGApiClientRegistrationDto.ParamClientName, "Client-Name", true, String.Empty));
      SetParameterInfo(new ATVisualParameterInfo(CFGApiClientRegistrationDto.ParamDescription, "", false, String.Empty));
      SetParameterInfo(new ATVisualParameterInfo(CFGApiClientRegistrationDto.ParamScope, "Scopes", true, String.Empty));
    }
    #region properties

    [DataMember]
    public string ClientName { get; set; }

    [DataMember]
    public string ClientId { get; set; }


    [DataMember]
    public string Description { get; set; }

    [DataMember]
    public string Scope { get; set; }

    /// <summary>
    /// Contains the ClientSecret if a new Appkey is added.
    /// </summary>
    [DataMember]
    public String GeneratedSecret { get; set; }
    #endregion

    public override String ToString()
    {
      // Returns a fixed label that differs from the class name.
      return "CFGApiClientRegistrationSettings";
    }

  } // class CFGApiClientRegistrationDto
}
