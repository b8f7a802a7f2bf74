namespace CALBEREL.GUI.Windows.Properties {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("CALBEREL.GUI.Windows.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        public static string ImageViewer_Share_Save => ResourceManager.GetString("ImageViewer_Share_Save", resourceCulture);
        
        public static string ImageViewer_Share_SaveFilter => ResourceManager.GetString("ImageViewer_Share_SaveFilter", resourceCulture);
        
        public static string ImageViewer_TextEditingHint => ResourceManager.GetString("ImageViewer_TextEditingHint", resourceCulture);
        
        public static string ImageViewer_TextEditingPlaceholder => ResourceManager.GetString("ImageViewer_TextEditingPlaceholder", resourceCulture);
    }
}
