/*
 * Holds the collection of call-center global settings. AddChangeListener registers a listener for
 * the list property first and then asks each contained setting to register its own listener. That
 * call therefore has to be made after the list is filled or deserialized, or items added later get
 * no listener.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Visualization;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Cryptography;

namespace CALBEREL.Atlas.Config
{
    [DataContract]
    public class CFGCallCenterGlobalSettings : ATVisualParamObject
    {
        public const String ParamGlobalTeamDeskSettings = "GlobalTeamDeskSettings";
        /// <summary>
        /// A plain `new CFGCallCenterGlobalSettings()` binds to this constructor and not to the one
        /// with the optional parameter, because C# overload resolution prefers the candidate
        /// without omitted optional arguments.
        /// </summary>
        public CFGCallCenterGlobalSettings()
        {
            this.GlobalTeamDeskSettings = new List<CFGCallCenterGlobalSetting>();
        }
        #region methods
        public CFGCallCenterGlobalSettings(List<CFGCallCenterGlobalSetting> a_globalTeamDeskSettings = null)
        {
            // A null argument is replaced by an empty list, so GlobalTeamDeskSettings is never
            // null after construction.
            this.GlobalTeamDeskSettings = a_globalTeamDeskSettings ?? new List<CFGCallCenterGlobalSetting>();
        }

        #endregion

        #region methods

        public void AddChangeListener()
        {
            base.AddChangeListener(new ATVisualParamChangeListener("CFGCallCenterGlobalSettings", new string[] { 
                    CFGCallCenterGlobalSettings.ParamGlobalTeamDeskSettings,
                }));
            // The list can still be null here if it was assigned null through the public setter
            // after construction.
            if (this.GlobalTeamDeskSettings != null)
            {
                this.GlobalTeamDeskSettings.ForEach(
                    delegate (CFGCallCenterGlobalSetting a_remote)
                    {
                        // Cascades registration to each child, so the children's SettingID,
                        // SettingName and SettingValue changes are watched as well.
                        a_remote.AddChangeListener();
                    }
                );
            }
        }

        public override string ToString()
        {
            // Returns the parameter name "GlobalTeamDeskSettings" and not any content of the list.
            return CFGCallCenterGlobalSettings.ParamGlobalTeamDeskSettings;
        }

        #endregion


        [DataMember]
        public List<CFGCallCenterGlobalSetting> GlobalTeamDeskSettings { get; set; }

    } // class CFGCallCenterGlobalSettings
} // namespace CALBEREL.Atlas.Config
