namespace CALBEREL.Atlas.Connection.SingleSignOn {
    using System;

    /// <summary>
    ///   A strongly-typed resource class for the tray icons (UCSingleSignOnImages.resx; blank placeholders).
    /// </summary>
    internal class UCSingleSignOnImages {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("CALBEREL.Atlas.Connection.SingleSignOn.UCSingleSignOnImages", typeof(UCSingleSignOnImages).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static System.Drawing.Icon AppOnline {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("AppOnline", resourceCulture); }
        }

        internal static System.Drawing.Icon AppOffline {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("AppOffline", resourceCulture); }
        }

        internal static System.Drawing.Icon AppOnlineDark {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("AppOnlineDark", resourceCulture); }
        }

        internal static System.Drawing.Icon AppOfflineDark {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("AppOfflineDark", resourceCulture); }
        }

        internal static System.Drawing.Icon AppOnlineVintage {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("AppOnlineVintage", resourceCulture); }
        }

        internal static System.Drawing.Icon AppOfflineVintage {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("AppOfflineVintage", resourceCulture); }
        }
    }
}
