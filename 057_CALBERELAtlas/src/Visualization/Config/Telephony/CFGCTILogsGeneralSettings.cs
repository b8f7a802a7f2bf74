/*
 * Holds the general PBX log settings as a data contract: a default log folder, the chosen log
 * folder, and how many days logs are kept before automatic deletion. Both constructors assign
 * through the property setters, so every value is normalized on the way in. The parameterless
 * constructor starts with 5 days and null folders. A listener named "CFGCTILogsGeneralSettings"
 * reports changes to the retention days and the chosen folder, but not to the default folder.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// [R]                 = Readonly Parameter
    /// [R]      [C][M8]    = macro expansion ([M8]) in Configs5~
    /// [R][V]   [C][M8]    = macro expansion ([M8]) in Configs6~
    /// </summary>
    [DataContract]
    public class CFGCTILogsGeneralSettings : ATVisualParamObject
    {
        #region Constants

        public const string ParamPBXLogAutoDeleteAfterDays = "PBXLogAutoDeleteAfterDays";
        public const string ParamPBXLogFolder = "PBXLogFolder";

        #endregion

        #region Private Members

        [DataMember]
        private string defaultPBXLogFolder;

        [DataMember]
        private int pbxLogAutoDeleteAfterDays;

        [DataMember]
        private string pbxLogFolder;

        #endregion

        #region Object Management

        /// <summary>
        /// Both folders end up as empty strings through the setters, and retention starts at 5
        /// days.
        /// </summary>
        public CFGCTILogsGeneralSettings()
        {
            DefaultPBXLogFolder = null;
            PBXLogAutoDeleteAfterDays = 5;
            PBXLogFolder = null;
        }

        public CFGCTILogsGeneralSettings(
            string defaultPBXLogFolder,
            string pbxLogFolder,
            int pbxLogAutoDeleteAfterDays
            )
        {
            DefaultPBXLogFolder = defaultPBXLogFolder;
            PBXLogFolder = pbxLogFolder;
            PBXLogAutoDeleteAfterDays = pbxLogAutoDeleteAfterDays;
        }

        #endregion

        #region Public Properties

        public string DefaultPBXLogFolder
        {
            get { return this.defaultPBXLogFolder; }
            // Null becomes an empty string and outer whitespace is trimmed, so an assignment
            // through this property never stores null.
            set { this.defaultPBXLogFolder = (value ?? string.Empty).Trim(); }
        }
        public int PBXLogAutoDeleteAfterDays
        {
            get { return pbxLogAutoDeleteAfterDays; }
            set
            {
                // Out-of-range values are clamped instead of rejected: 0 or -3 store 1, 150 stores
                // 99, and 30 is kept as 30.
                if (value < 1)
                    pbxLogAutoDeleteAfterDays = 1;
                else if (value > 99)
                    pbxLogAutoDeleteAfterDays = 99;
                else
                    pbxLogAutoDeleteAfterDays = value;
            }
        }

        #region [C][M8]     PBXLogFolder

        public string PBXLogFolder
        {
            get { return pbxLogFolder; }
            set { pbxLogFolder = (value ?? string.Empty).Trim(); }
        }

        #endregion

        #endregion

        #region Public Methods

        public void AddChangeListener()
        {
            base.AddChangeListener(
                new ATVisualParamChangeListener(
                    "CFGCTILogsGeneralSettings",
                    new[] {ParamPBXLogAutoDeleteAfterDays,
                    ParamPBXLogFolder
                     })
                );
        }

        /// <summary>
        /// Returns one fixed resource string, so every instance shows the same label.
        /// </summary>
        public override string ToString()
        {
            return ResX.Ids_Settings_CTILogsGeneralSettings;
        }

        #endregion
    }
}
