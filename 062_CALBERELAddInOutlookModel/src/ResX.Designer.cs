namespace CALBEREL.AddIn.Outlook.Model {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResX {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ResX() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CALBEREL.AddIn.Outlook.Model.ResX", typeof(ResX).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Err_Technical_NoServerConnection3 {
            get {
                return ResourceManager.GetString("Err_Technical_NoServerConnection3", resourceCulture);
            }
        }
        
        internal static string Err_User_GeneralError {
            get {
                return ResourceManager.GetString("Err_User_GeneralError", resourceCulture);
            }
        }
        
        internal static string Err_User_NoServerConnection {
            get {
                return ResourceManager.GetString("Err_User_NoServerConnection", resourceCulture);
            }
        }
    }
}
