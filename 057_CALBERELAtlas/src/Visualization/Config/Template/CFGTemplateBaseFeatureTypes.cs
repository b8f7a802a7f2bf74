using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Template {
  /// <summary>
  /// Explicit values 0 and 1 keep stored feature types stable; 0 is the default for an unset field.
  /// </summary>
  [DataContractAttribute]
  public enum CFGTemplateBaseFeatureTypes {
    /// <summary>
    /// Base-Feature have no UI-Checkboxes and are evaluated, based on other settings.
    /// </summary>
    [EnumMember] Base = 0,
    /// <summary>
    /// Optional - Features have UI-Checkboxes and could be activated, deactivated by User.
    /// </summary>
    [EnumMember] Optional = 1
  }
}
