/*
 * Declares a session-bound WCF contract with one operation. It takes a mailbox string and returns
 * the autodiscover configuration as a string.
 */
using CALBEREL.Atlas.Connection;
using System.ServiceModel;
using CALBEREL.Atlas.UMS.Config.User;
using System.Resources;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.UMS
{
    [ServiceContract(SessionMode = SessionMode.Required)]
    [ATContract(typeof(IUMSClientExchangeConfig))]
    [ATWcfShieldExceptions(true, true)]
    public interface IUMSClientExchangeConfig
    {
        [OperationContract(Name = "IUMSClientExchangeConfig.GetAutodiscoverConfig")]
		string GetAutodiscoverConfig(
            string a_mailbox);
    }
}
