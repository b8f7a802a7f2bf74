namespace CALBEREL.Dashboard {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ResX {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResX() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CALBEREL.Dashboard.ResX", typeof(ResX).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Neue Notiz ähnelt.
        /// </summary>
        public static string ActionTextNewContactNotes {
            get {
                return ResourceManager.GetString("ActionTextNewContactNotes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Neue E-Mail ähnelt.
        /// </summary>
        public static string ActionTextNewContactOutlook {
            get {
                return ResourceManager.GetString("ActionTextNewContactOutlook", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kontakt Vorgesetzten öffnen ähnelt.
        /// </summary>
        public static string ActionTextOpenContactSalesForce {
            get {
                return ResourceManager.GetString("ActionTextOpenContactSalesForce", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die E-Mails öffnen ähnelt.
        /// </summary>
        public static string ActionTextOpenEMailOutlook {
            get {
                return ResourceManager.GetString("ActionTextOpenEMailOutlook", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Eintragsdetails ähnelt.
        /// </summary>
        public static string ActionTextShowContactMscrm {
            get {
                return ResourceManager.GetString("ActionTextShowContactMscrm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kundendetail ähnelt.
        /// </summary>
        public static string ActionTextShowContactMsnav {
            get {
                return ResourceManager.GetString("ActionTextShowContactMsnav", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Notizen anzeigen ähnelt.
        /// </summary>
        public static string ActionTextShowContactNotes {
            get {
                return ResourceManager.GetString("ActionTextShowContactNotes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kontaktdetails ähnelt.
        /// </summary>
        public static string ActionTextShowContactOutlook {
            get {
                return ResourceManager.GetString("ActionTextShowContactOutlook", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die MS Dynamics CRM ähnelt.
        /// </summary>
        public static string AppDisplayNameMscrm {
            get {
                return ResourceManager.GetString("AppDisplayNameMscrm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die MS Dynamics NAV ähnelt.
        /// </summary>
        public static string AppDisplayNameMsnav {
            get {
                return ResourceManager.GetString("AppDisplayNameMsnav", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Freetext-Notizen ähnelt.
        /// </summary>
        public static string AppDisplayNameNotes {
            get {
                return ResourceManager.GetString("AppDisplayNameNotes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die MS Outlook ähnelt.
        /// </summary>
        public static string AppDisplayNameOutlook {
            get {
                return ResourceManager.GetString("AppDisplayNameOutlook", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Salesforce-Web-Client ähnelt.
        /// </summary>
        public static string AppDisplayNameSalesForce {
            get {
                return ResourceManager.GetString("AppDisplayNameSalesForce", resourceCulture);
            }
        }
    }
}
