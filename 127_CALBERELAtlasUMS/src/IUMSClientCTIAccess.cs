using CALBEREL.Atlas.Connection;
using System.ServiceModel;

namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// Contract for CTI access of the UMS clients
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    [ATContract(typeof(IUMSClientCTIAccess))]
    [ATWcfShieldExceptions(true, true)]
    public interface IUMSClientCTIAccess
    {
        /// <summary>
        /// Switches the message waiting indicator of a number
        /// </summary>
        /// <param name="a_userGuid">Guid of the user</param>
        /// <param name="a_sNumber">Number whose indicator is switched</param>
        /// <param name="a_sNumberFrom">Number the request comes from</param>
        /// <param name="a_bOn">Indicator on or off</param>
        [OperationContract(Name = "IUMSClientCTIAccess.SetMwi")]
        void SetMwi(string a_userGuid, string a_sNumber, string a_sNumberFrom, bool a_bOn);
    }
}
