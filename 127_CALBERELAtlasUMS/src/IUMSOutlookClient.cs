using CALBEREL.Atlas.Connection;
using System.ServiceModel;

namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// SessionMode.Required means this contract only works over a session-capable binding.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    [ATContract(typeof(IUMSOutlookClient))]
    [ServiceKnownType(typeof(ATStringCollection))]
    [ATWcfShieldExceptions(true, true)]
    public interface IUMSOutlookClient
    {
        /// <summary>
        /// Querying versions
        /// </summary>
        /// <param name="a_clientVersions">Client versions</param>
        /// <returns>Functional scope</returns>
        [OperationContract(Name = "IUMSOutlookClient.QueryVersion")]
        int QueryVersion(
            int[] a_clientVersions);

        /// <summary>
        /// Setzt eine Message Waiting Statusinformation für einen Benutzer
        /// </summary>
        /// <param name="a_on">Ist Message Waiting an oder aus</param>
        [OperationContract(Name = "IUMSOutlookClient.SetMWI")]
        bool SetMWI(bool a_on);
    }
}
