using System;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Resource;

using System.ServiceModel;
using CALBEREL.Atlas.License;

namespace CALBEREL.Atlas.UMS
{
    #region Contract
    /// <summary>
    /// The ServiceKnownType entries let these types travel inside the untyped collections and lists
    /// of the operations; a new type sent that way needs an entry here.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    [ATContract(typeof(IUMSClientCentralConfig))]
    [ServiceKnownType(typeof(ATStringCollection))]
    [ServiceKnownType(typeof(UMSConfigItem))]
    [ServiceKnownType(typeof(UMSConfigItem.EnItemType))]
    [ServiceKnownType(typeof(UMSConfigItem.EnStringItemType))]
    [ServiceKnownType(typeof(ATResourceString))]
    [ATWcfShieldExceptions(true, true)]
    public interface IUMSClientCentralConfig
    {
        /// <summary>
        /// ComponentVersion
        /// </summary>
        /// <param name="a_versions">versions</param>
        [OperationContract(Name = "IUMSClientCentralConfig.GetVersion")]
        string GetVersion(
            ATStringCollection a_versions);

        /// <summary>
        /// ComponentRepairList
        /// </summary>
        /// <param name="a_sCompany">[InOut]Company</param>
        /// <param name="a_sProduct">[InOut]Product</param>
        /// <param name="a_sVersion">[InOut]Version</param>
        /// <param name="a_bReload">[InOut]bReload</param>
        /// <param name="a_sProfileName">[InOut]ProfileName</param>
        /// <param name="a_sTimestamp">[InOut]timestamp</param>
        [OperationContract(Name = "IUMSClientCentralConfig.GetConfigInfo")]
        void GetConfigInfo(
            ref string a_sCompany,
			ref string a_sProduct,
			ref string a_sVersion,
			ref bool   a_bReload,
			ref string a_sProfileName,
			ref string a_sTimestamp);

        /// <summary>
        /// GetConfig
        /// </summary>
        /// <param name="a_keysToDelete">IN/OUT Schlüssel, der geändert werden soll</param>
        /// <param name="a_elemsToWrite">IN/OUT Element, das geändert werden soll</param>
        [OperationContract(Name = "IUMSClientCentralConfig.GetConfig")]
        void GetConfig(
            ref ATStringCollection a_keysToDelete,
            ref ATArrayList a_elemsToWrite);

        /// <summary>
        /// Zeigt an, dass Dienst bei Configänderung neu gestartet werden muss
        /// </summary>
        /// <param name="a_sServiceName">Dienst, bei dem Restart zu setzen ist</param>
        [OperationContract(Name = "IUMSClientCentralConfig.SetServiceToRestart")]
        void SetServiceToRestart(
            string a_sServiceName,
            bool   a_bNeedRestart);


        /// <summary>
        /// MachineName [IN]: Name des anfordernden Dienstes
        /// </summary>
        /// <returns>Die Standardlizenz oder None</returns>
        [OperationContract(Name = "IUMSClientCentralConfig.GetLicense")]
        int GetLicense(string a_licenseType,
                            string a_machineName,
                            int a_amount);

        /// <summary>
        /// Log an error over the specified client.
        /// </summary>
        /// <param name="a_machineName">hostname</param>
        /// <param name="a_application">application name</param>
        /// <param name="a_level">log-level</param>
        /// <param name="a_message">log-message</param>
        /// <param name="a_logInfo">logInfo</param>
        [OperationContract(Name = "IUMSClientCentralConfig.LogMessage")]
        void LogMessage(string a_machineName, string a_application, string a_level, string a_message, string a_logInfo);

    }
    #endregion
}
