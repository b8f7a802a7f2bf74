namespace CALBEREL.Atlas.Visualization.Config
{
    using System.Runtime.Serialization;
    using CALBEREL.Atlas;

    /// <summary>
    /// This class represents the client logging global settings.
    /// </summary>
    [DataContract]
    public class CFGEnforcedClientLoggingGlobalSettings : ATVisualParamObject
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CFGEnforcedClientLoggingGlobalSettings"/> class.
        /// </summary>
        public CFGEnforcedClientLoggingGlobalSettings()
        {
        }

        #endregion

        #region Properties (public)

        /// <summary>
        /// The default log directory path.
        /// </summary>
        [DataMember]
        public string DefaultLogDirectoryPath { get; set; }

        /// <summary>
        /// The log directory path.
        /// </summary>
        [DataMember]
        public string LogDirectoryPath { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds this instance to the cfgParamList change listener for the 'LogDirectoryPath' attribute.
        /// </summary>
        public void AddChangeListener()
        {
            // Only LogDirectoryPath is watched, so edits to DefaultLogDirectoryPath never mark
            // this object as changed.
            var paramList = new[] { "LogDirectoryPath" };
            // The listener name is the event raised when a watched property changes; keep it in
            // sync with whatever subscribes to it.
            ATVisualParamChangeListener cL = new ATVisualParamChangeListener("CFGEnforcedClientLoggingGlobalSettingsChanged", paramList);
            base.AddChangeListener(cL);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// <returns>A string that represents the current object.</returns>
        /// </summary>
        public override string ToString()
        {
            // The display text comes from the resource file, so it is localized and independent of
            // the property values.
            return CALBEREL.Atlas.Config.ResX.Ids_Settings_EnforcedClientLoggingGlobalSettings;
        }
        #endregion
    }
}
