/*
 * One call-center global setting, made of an id, a name and an integer value. It can register a
 * change listener that watches these three properties.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Visualization;
using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Cryptography;

namespace CALBEREL.Atlas.Config
{
    [DataContract]
    public class CFGCallCenterGlobalSetting : ATVisualParamObject
    {
        #region methods

        /// <summary>
        /// Registers a listener under this class name for the three property names. The strings
        /// must match the property names exactly, or changes to that property are not tracked.
        /// </summary>
        public void AddChangeListener()
        {
            base.AddChangeListener(new ATVisualParamChangeListener("CFGCallCenterGlobalSetting", new string[] {
                "SettingID", "SettingName", "SettingValue" 
            }));
        }

        public override string ToString()
        {
            // For example, the output reads "SettingID = <guid>, SettingName = X, SettingValue =
            // 3".
            return "SettingID = " + SettingID + ", SettingName = " + SettingName + ", SettingValue = " + SettingValue;
        }

        #endregion


        [DataMember]
        public Guid SettingID { get; set; }

        [DataMember]
        public String SettingName { get; set; }

        [DataMember]
        public Int32 SettingValue { get; set; }

    } // class CFGCallCenterGlobalSetting
} // namespace CALBEREL.Atlas.Config
