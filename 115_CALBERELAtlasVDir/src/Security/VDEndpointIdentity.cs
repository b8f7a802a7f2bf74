/*
 * Represents an endpoint as an access-control identity. Access is granted only through the
 * everyone flags of a list, or through Endpoint entries whose id equals the endpoint's guid text.
 */
using CALBEREL.Atlas.VDir.Endpoint;
using System;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.User;
    
namespace CALBEREL.Atlas.VDir.Security
{
    [Serializable]
    public class VDEndpointIdentity : IVDIdentity
    {
        private string                          m_name;
        private string                          m_id;
        [NonSerialized]
        private VDEndpointBase                  m_endpoint;

        public const string IdentityType = "VDEndpointIdentity";

        /// <summary>
        /// The name and guid text are copied here so they survive serialization, while the endpoint
        /// reference itself is excluded; a_endpoint must be non-null.
        /// </summary>
        public VDEndpointIdentity(VDEndpointBase a_endpoint)
        {
            m_endpoint = a_endpoint;
            m_name = m_endpoint.Name;
            m_id = m_endpoint.Guid.ToString();
        }

        #region IVDPrincipal members

        string IVDIdentity.IdentityType => IdentityType;

        public string Name
        {
            get { return m_name; }
        }

        public string Id
        {
            get { return m_id; }
        }

        /// <summary>
        /// A ReadOnly request needs any matching entry, and any other right needs FullAccess on the
        /// entry. Well-known, group and Windows entries are never considered.
        /// </summary>
        public bool CheckAcl(VDAccessControlList a_acl, VDAccessRight a_right)
        {
            var isReadAccess = (a_right == VDAccessRight.ReadOnly);

            if (a_acl.AllowsEveryoneWrite)
                return true;

            if (isReadAccess && a_acl.AllowsEveryoneRead)
                return true;

            foreach (VDAccessControlEntry ace in a_acl)
            {
                if (MatchAce(ace))
                {
                    if (isReadAccess || ace.Right == VDAccessRight.FullAccess)
                        return true;
                }
            }

            return false;
        }
        #endregion

        #region public stuff

        public bool MatchAce(VDAccessControlEntry a_ace)
        {
            return a_ace.ACEType == VDACEType.Endpoint &&
                a_ace.IdentityId == Id;
        }

        #endregion
    }
}
