/*
 * Defines serializable matching-rule identifiers. The authentication flags reuse the base enum's
 * values, so ActiveDirectory equals Authentication (1), XPhoneServer shifts that to 2, and All
 * combines both as 3.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;
using CALBEREL.Atlas.VDir.Endpoint.LDAP.SSL;

namespace CALBEREL.Atlas.VDir.Endpoint.LDAP
{
    [Serializable]
    public enum eMatchingRuleIdentifier
    {
        None,
        Unknown = None,
        Authentication,
    }

    [Flags]
    [Serializable]
    public enum eAuthenticationMatchingRuleIdentifier
    {
        None = eMatchingRuleIdentifier.None,
        ActiveDirectory  = eMatchingRuleIdentifier.Authentication,
        XPhoneServer     = ActiveDirectory <<1,
        All              = ActiveDirectory | XPhoneServer,
   }
}
