namespace CALBEREL.AddIn.Outlook.Common {
    /// <summary>
    /// Names of registry values used for form installation and registration state.
    /// </summary>
    public enum FormsRegistryValues {
        FormsInstallTimeFax,
        FormsInstallTimeSMS,
        FormsInstallTimeVoice,
        FormVersionFax,
        FormVersionSMS,
        FormVersionVoice,
        InstallForms,
        RegisterForms,
        /// <summary>
        /// The temp directory the forms use; resetting the user's forms settings keeps it.
        /// </summary>
        ValTempDir2Use
    }

    public static class FormsRegistryValue_InstallForms_Values {
        public const string Installed = "Installed";
        /// <summary>
        /// Not installed is "0", while installed is the word "Installed"; compare with these
        /// constants, not with a boolean.
        /// </summary>
        public const string Not_Installed = "0";
    }

    public static class FormsRegistryValue_RegisterForms_Values {
        /// <summary>
        /// Stored as string flags "1" and "0", not as integers.
        /// </summary>
        public const string Registration_in_Progress = "1";
        public const string No_Registration_in_Progress = "0";
    }
}
