namespace CALBEREL.Atlas.Connection.SingleSignOn {
    using System;

    /// <summary>
    ///   A strongly-typed resource class for the texts of the UCSingleSignOn tray program (UCSingleSignOn.resx).
    /// </summary>
    internal class UCSingleSignOn {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("CALBEREL.Atlas.Connection.SingleSignOn.UCSingleSignOn", typeof(UCSingleSignOn).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ids_AskForClearConnectionSettings_Text {
            get { return ResourceManager.GetString("ids_AskForClearConnectionSettings_Text", resourceCulture); }
        }

        internal static string ids_AskForClearConnectionSettings_Title {
            get { return ResourceManager.GetString("ids_AskForClearConnectionSettings_Title", resourceCulture); }
        }

        internal static string ids_ButtonCancel {
            get { return ResourceManager.GetString("ids_ButtonCancel", resourceCulture); }
        }

        internal static string ids_ButtonSave {
            get { return ResourceManager.GetString("ids_ButtonSave", resourceCulture); }
        }

        internal static string ids_ConnectionStateNotConnectedTo {
            get { return ResourceManager.GetString("ids_ConnectionStateNotConnectedTo", resourceCulture); }
        }

        internal static string ids_StateNotConnected {
            get { return ResourceManager.GetString("ids_StateNotConnected", resourceCulture); }
        }

        internal static string ids_Title {
            get { return ResourceManager.GetString("ids_Title", resourceCulture); }
        }

        internal static string ids_menuClearConnectionSettings {
            get { return ResourceManager.GetString("ids_menuClearConnectionSettings", resourceCulture); }
        }

        internal static string ids_menuConnectionSettings {
            get { return ResourceManager.GetString("ids_menuConnectionSettings", resourceCulture); }
        }

        internal static string ids_menuGoOffline {
            get { return ResourceManager.GetString("ids_menuGoOffline", resourceCulture); }
        }

        internal static string ids_menuGoOnline {
            get { return ResourceManager.GetString("ids_menuGoOnline", resourceCulture); }
        }
    }
}
