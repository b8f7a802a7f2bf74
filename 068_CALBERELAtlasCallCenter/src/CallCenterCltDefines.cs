namespace CALBEREL.Atlas.CallCenter
{
  /// <summary>
  /// Static class for CallcenterCltExport constants
  /// </summary>
  public static class CallCenterCltDefines
  {
    /// <summary>
    /// Contains CallCenter Resource informationen
    /// </summary>
    public static class ResourceInfo
    {
      /// <summary>
      /// Name.Name token described in System.Resources.NeutralResourcesLanguageAttribute
      /// </summary>
      public const string SystemResourceIdentifierCallCenter = "CallCenterCltExport";

      /// <summary>
      /// Name.Name token described in System.Resources.NeutralResourcesLanguageAttribute
      /// </summary>
      public const string SystemSatelliteAssemblyBaseNameCallCenter = "CallCenterCltExport";
      /// <summary>
      /// The root name of the resources. For example, the root name for the  resource file named "MyApplication.MyResource.fr-FR.resources" is "MyApplication.MyResource".
      /// </summary>
      public const string SystemResourceBaseNameCallCenter = "CALBEREL.Atlas.CallCenter.CallCenterCltExport";
    }
  }

}
