namespace CALBEREL.Atlas {
  /// <summary>
  /// Constants shared by the configuration data contracts.
  /// </summary>
  public static class ATConstants {
    /// <summary>
    /// XML namespace of the configuration data contracts, in the form of the other contract
    /// namespaces ("http://CALBEREL.Atlas.Conference").
    /// </summary>
    public const string TargetNameSpaceConfig = "http://CALBEREL.Atlas.Config";
  }
}
