namespace CALBEREL.Atlas.ClientConfig
{
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.Resource;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed class ResX
    {
        
        public static string Ids_CannotReadConfig
        {
            get
            {
                return ATResourceServices.GetString("ClientConfigCltExport", "ids_CannotReadConfig");
            }
        }
        
        public static ATResourceString Ids_CannotReadConfigObj
        {
            get
            {
                return new ATResourceString("ClientConfigCltExport", "ids_CannotReadConfig");
            }
        }
        
        public static string Ids_CannotSaveConfig
        {
            get
            {
                return ATResourceServices.GetString("ClientConfigCltExport", "ids_CannotSaveConfig");
            }
        }
        
        public static ATResourceString Ids_CannotSaveConfigObj
        {
            get
            {
                return new ATResourceString("ClientConfigCltExport", "ids_CannotSaveConfig");
            }
        }
    }
}
