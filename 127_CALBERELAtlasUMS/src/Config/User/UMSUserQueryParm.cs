/*
 * Holds only the nested UserQuery enum, which names the contact field a user query is matched
 * against. The private constructor blocks instances, so the class serves purely as a scope for
 * that enum.
 */
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Resource;


namespace CALBEREL.Atlas.UMS.Config.User
{
    public class UMSUserQueryParm
    {


        //#################################################
        #region "Enums"

        //#################################################
        /// <summary>
        /// Querykind
        /// </summary>
        public enum UserQuery
        {
            PhoneNumber,
            PhoneNumberDirect,
            FaxNumber,
            Email
        }

        #endregion  'Enums

        //#######################################################
        #region "Private Member Variable"
        //#######################################################

        private UMSUserQueryParm() { }
        #endregion
    }
}
