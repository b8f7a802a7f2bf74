namespace CALBEREL.XpFaxShared {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CALBEREL.XpFaxShared.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string BiPrnDrv_InitCapture_Exception_CreateInstance {
            get {
                return ResourceManager.GetString("BiPrnDrv_InitCapture_Exception_CreateInstance", resourceCulture);
            }
        }
        
        internal static string BiPrnDrv_InitCapture_Exception_LoadBlackIceDEVMODE {
            get {
                return ResourceManager.GetString("BiPrnDrv_InitCapture_Exception_LoadBlackIceDEVMODE", resourceCulture);
            }
        }
        
        internal static string BiPrnDrv_InitCapture_Exception_SaveBlackIceDEVMODE {
            get {
                return ResourceManager.GetString("BiPrnDrv_InitCapture_Exception_SaveBlackIceDEVMODE", resourceCulture);
            }
        }
        
        internal static string BiPrnDrv_InitCapture_Exception_SetInterfaceName {
            get {
                return ResourceManager.GetString("BiPrnDrv_InitCapture_Exception_SetInterfaceName", resourceCulture);
            }
        }
        
        internal static string BiPrnDrv_InitCapture_Exception_SetSessionID {
            get {
                return ResourceManager.GetString("BiPrnDrv_InitCapture_Exception_SetSessionID", resourceCulture);
            }
        }
        
        internal static string CoverPage_Empty {
            get {
                return ResourceManager.GetString("CoverPage_Empty", resourceCulture);
            }
        }
        
        internal static string Printing_Exception {
            get {
                return ResourceManager.GetString("Printing_Exception", resourceCulture);
            }
        }
        
        internal static string Printing_NoAutomaticPrint {
            get {
                return ResourceManager.GetString("Printing_NoAutomaticPrint", resourceCulture);
            }
        }
        
        internal static string Printing_PrinterNotFound {
            get {
                return ResourceManager.GetString("Printing_PrinterNotFound", resourceCulture);
            }
        }
    }
}
