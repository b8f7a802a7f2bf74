/*
 * Holds the AI Studio registration state as a data-contract parameter object: whether the system
 * is registered, the frontend and registration URLs, the selectable agents, and the identifier,
 * date and token of the registration. The class has no logic of its own, and ToString always
 * returns the fixed class name.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Runtime.Serialization;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.Config;

namespace CALBEREL.Atlas.Config
{
  [DataContract]
  public class CFGAIStudioSettings : ATVisualParamObject
  {
    /// <summary>
    /// These constants equal the names of the matching properties, so code can refer to the
    /// parameters without repeating string literals.
    /// </summary>
    public const String ParamIsRegistered = "IsRegistered";
    public const String ParamFrontendUrl = "FrontendUrl";
    public const String ParamRegisterUrl = "RegisterUrl";
    #region properties

    [DataMember]
    public bool IsRegistered { get; set; }

    [DataMember]
    public string FrontendUrl { get; set; }

    [DataMember]
    public string RegisterUrl { get; set; }

    /// <summary>
    /// The constructor does not create this list, so it stays null until a caller or the
    /// deserializer assigns one.
    /// </summary>
    [DataMember]
    public List<ATVisualListItem> Agents { get; set; }

    [DataMember]
    public string Xid { get; set; }

    [DataMember]
    public DateTime? RegistrationDateUtc { get; set; }

    [DataMember]
    public string RegistrationToken { get; set; }

    public CFGAIStudioSettings()
    {
    }

    #endregion

    public override string ToString()
    {
      return "CFGAIStudioSettings";
    }

  } // class CFGAIStudioSettings

} // namespace CALBEREL.Atlas.Config
