/*
 * Supplies a factory that builds a new Exchange Web Services client for the default server
 * version, authenticated as the current Windows user.
 */
#region USING_DIRECTIVES

using CALBEREL.Atlas.Log;

using Microsoft.Exchange.WebServices.Data;
#endregion USING_DIRECTIVES


namespace CALBEREL.Atlas.EWS
{
    public class EWSService
    {
        #region constants
        public const ExchangeVersion     MinExchangeVersion = ExchangeVersion.Exchange2015;
        public const ExchangeVersion     DefaultExchangeVersion = ExchangeVersion.Exchange2016;
        #endregion constants


        #region construction/access of access
        protected EWSService()
        {
        }
        #endregion construction/access of access


        #region publicFunctions
        public static ExchangeService Create()
        {
            ExchangeService service = new ExchangeService(DefaultExchangeVersion);
            // Default credentials use the logged-on user's identity, so no user name or password
            // is set.
            service.UseDefaultCredentials = true;
            return service;
        }
        #endregion publicFunctions

    }
}
