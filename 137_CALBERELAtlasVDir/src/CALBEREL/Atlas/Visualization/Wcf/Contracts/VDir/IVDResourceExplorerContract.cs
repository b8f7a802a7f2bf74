/*
 * Defines the session-bound WCF operations a resource explorer client calls on the server: the
 * authentication type and adapter infos for an endpoint name, a Windows account lookup, an admin
 * check, initialization and change-log writes. Each operation has an explicit wire name prefixed
 * by a contract name. A known-types provider supplies the extra types the serializer must accept
 * in these messages.
 */
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Visualization.VDir;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ServiceModel;

namespace CALBEREL.Atlas.Visualization.Wcf.Contracts.VDir
{
    [ServiceContract(SessionMode = SessionMode.Required)]
    [ServiceKnownType("GetKnownTypes", typeof(ATVisualKnownTypesProvider))]
    [ATContract(typeof(IVDResourceExplorerContract))]
    [ATWcfShieldExceptions(true, true)]
    public interface IVDResourceExplorerContract : IATVisualResourceExplorerContract, IATVisualResourceExplorerServerContract, IATVisualResourceExplorerUserContract
    {
        [OperationContract(Name = "IVDResourceExplorerContract.GetAuthenticationType")]
        VDWebClientAuthenticationType GetAuthenticationType(String endpointName);

        [OperationContract(Name = "IVDResourceExplorerContract.GetAvailableAdapterInfos")]
        List<DictionaryEntry> GetAvailableAdapterInfos(String endpointName, String sid);

        [OperationContract(Name = "IVDResourceExplorerContract.GetWindowsAccountDetails")]
        VDWindowsAccountDetails GetWindowsAccountDetails(String userName, String password, bool validateCredentials);

        Boolean AmIDashboardAdmin { [OperationContract(Name = "IVDResourceExplorerContract.AmIDashboardAdmin")] get; }

        [OperationContract(Name = "IVDResourceExplorerContract.Init")]
        void Init();

        /// <summary>
        /// The two WriteToChangeLog overloads need distinct operation names, because WCF allows
        /// only one operation per name within a contract.
        /// </summary>
        [OperationContract(Name = "IATVisualResourceExplorerServerContract.WriteToChangeLog")]
        void WriteToChangeLog(String actionId, String adminInfo, String changedObject, String changedObjectContainer, String description, bool isRoleSuperadmin);

        [OperationContract(Name = "IATVisualResourceExplorerServerContract.WriteToChangeLogDashboardConfigChangedData")]
        void WriteToChangeLog(List<DashboardConfigChangedData> configChangedData);
    }
}
