/*
 * Holds the settings of one CTI log entry as a data contract: a name, log mode, log path, PBX log
 * folder, a modification timestamp and the list of selectable log modes. The constructor sets all
 * of them at once. Afterwards Name, LogMode, LogPath and PBXLogFolder stay writable, while the
 * timestamp and the mode list can only be read. AddChangeListener reports edits to LogMode under
 * the listener name "CFGCTILogParam".
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// [R]                 = Readonly Parameter
    /// [R]      [C][M8]    = macro expansion ([M8]) in Configs5~
    /// [R][V]   [C][M8]    = macro expansion ([M8]) in Configs6~
    /// </summary>
    [DataContract]
    public class CFGCTILogParam : ATVisualParamObject
    {
        #region Constants

        public const string ParamName = "Name";
        public const string ParamLogMode = "LogMode";

        #endregion

        #region Private Members

        /// <summary>
        /// Holds the dictionary passed to the constructor, and GetLogModeList returns this same
        /// instance, so a caller's later changes to it show up here.
        /// </summary>
        [DataMember]
        private Dictionary<int, string> logModeTypeList;

        /// <summary>
        /// Serialized as a field because ModifyTimeStamp has no setter, and relabelled as UTC once
        /// deserialization finishes.
        /// </summary>
        [DataMember]
        private DateTime modifyTimeStamp;

        [DataMember]
        private string pbxLogFolder;

        #endregion

        #region Object Management

        public CFGCTILogParam(
            string name,
            DateTime modifyTimeStamp,
            int logMode,
            string logPath,
            Dictionary<int, string> logModeTypeList,
            string pbxLogFolder
            )
        {
            this.modifyTimeStamp = modifyTimeStamp;
            this.logModeTypeList = logModeTypeList;

            // all the rest
            this.Name = name;
            this.LogMode = logMode;
            this.LogPath = logPath;
            // Goes through the setter, so a null folder is stored as an empty string and outer
            // spaces are trimmed, e.g. " logs " becomes "logs".
            this.PBXLogFolder = pbxLogFolder;
        }

        #endregion

        #region Public Properties

        #region [C][M8]     LogPath

        [DataMember] // [C][R]
        public string LogPath { get; set; }

        #endregion

        #region [C][M8]          LogMode

        [DataMember] // [C][R]
        public int LogMode { get; set; }

        #endregion

        #region [C][M8]     ModifyTimeStamp
        public DateTime ModifyTimeStamp { get { return modifyTimeStamp; } }

        #endregion

        #region [C][M8]     Name

        [DataMember]
        public string Name { get; set; }

        #endregion

        #region [C][M8]     PBXLogFolder
        public string PBXLogFolder { get { return pbxLogFolder; } set { pbxLogFolder = (value ?? string.Empty).Trim(); } }

        #endregion

        #endregion

        #region Public Methods

        public void AddChangeListener()
        {
            base.AddChangeListener(
                new ATVisualParamChangeListener(
                    "CFGCTILogParam",
                    new[] {ParamLogMode
                     })
                );
        }

        public Dictionary<int, string> GetLogModeList()
        {
            return this.logModeTypeList;
        }

        /// <summary>
        /// SpecifyKind changes only the Kind flag and keeps the ticks, so 10:00 read back stays
        /// 10:00 but is then treated as UTC.
        /// </summary>
        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            // mark ModifyTimeStamp as UTC time
            modifyTimeStamp = DateTime.SpecifyKind(modifyTimeStamp, DateTimeKind.Utc);
        }

        /// <summary>
        /// Name is stored without normalization, so this returns null if the constructor was given
        /// a null name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        #endregion
    }
}
