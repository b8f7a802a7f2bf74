/*
 * Holds the general statistics settings: data protection level, retention in days, deletion time,
 * recording and web portal switches, and portal URL. The selectable protection levels, the
 * retention defaults and the default portal URL are set only in the constructor. They are
 * serialized along with the editable values. AddChangeListener registers the editable values by
 * name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.Stats
{
	/// <summary>
	/// Summary description for CFGStatsGeneralSettings.
	/// </summary>
	[DataContract]
	public class CFGStatsGeneralSettings: ATVisualParamObject
	{
		#region <<Constants>>

		/// <summary>
		/// Each constant equals the name of the property it stands for, so the names given to the
		/// change listener match the properties.
		/// </summary>
		public const string ParamDataProtectionLevel = "DataProtectionLevel";
		public const string ParamDeleteAfterDays = "DeleteAfterDays";
		public const string ParamDeleteTime = "DeleteTime";
		public const string ParamRecordingActivated = "RecordingActivated";
		public const string ParamWebPortalActivated = "WebPortalActivated";
        public const string ParamWebPortalUrl = "WebPortalUrl";

        #endregion<<Constants>>

        #region <<Constructor>>

        public CFGStatsGeneralSettings(List<DictionaryEntry> dataProtectionLevels,
			int deleteAfterDays, List<DictionaryEntry> deleteAfterDaysDefaults, 
			string deleteTime, string webPortalUrlDefault)
		{
			// Protection level starts at 0 and both switches start on. WebPortalUrl starts null
			// and is kept apart from WebPortalUrlDefault, which holds the supplied default.
			DataProtectionLevel = 0;
			DataProtectionLevels = dataProtectionLevels;
			DeleteAfterDays = deleteAfterDays;
			DeleteAfterDaysDefaults = deleteAfterDaysDefaults;
			DeleteTime = deleteTime;
			RecordingActivated = true;
			WebPortalUrl = null;
			WebPortalUrlDefault = webPortalUrlDefault;
			WebPortalActivated = true;
		}

        #endregion

        #region <<Properties>>

        [DataMember]
		public int DataProtectionLevel { get; set; }

		[DataMember]
		public List<DictionaryEntry> DataProtectionLevels { get; private set; }

		[DataMember]
		public int DeleteAfterDays { get; set; }

		[DataMember]
		public List<DictionaryEntry> DeleteAfterDaysDefaults { get; private set; }

		[DataMember]
		public string DeleteTime { get; set; }

		[DataMember]
		public bool RecordingActivated { get; set; }
		
		[DataMember]
		public bool WebPortalActivated { get; set; }

		[DataMember]
		public string WebPortalUrl { get; set; }
	
		[DataMember]
		public string WebPortalUrlDefault { get; private set; }

        #endregion

        #region <<Common>>

        /// <summary>
        /// Adds a change listener to make size correct.
        /// </summary>
        public void AddChangeListener()
        {
            // Lists the six editable values; the two default lists and WebPortalUrlDefault are
            // left out.
            AddChangeListener(new ATVisualParamChangeListener(
                "CFGStatsGeneralSettingsChanged",
                new[] {ParamDataProtectionLevel, ParamDeleteAfterDays, ParamDeleteTime, 
				ParamRecordingActivated, ParamWebPortalActivated, ParamWebPortalUrl }));
        }

        /// <summary>
        /// Gets the string parameter for logging
        /// </summary>
        /// <returns></returns>
        /// <seealso cref="M:CALBEREL.Atlas.ATVisualParamObject.ToString()"/>
        public override string ToString()
        {
			// Returns a resource string rather than any setting value.
			return ResX.Ids_Settings;
		}

        #endregion
    }
}
