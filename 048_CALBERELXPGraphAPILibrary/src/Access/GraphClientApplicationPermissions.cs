/*
 * Data contract that pairs a Graph permission scope with a domain string; the constructor stores
 * both as given.
 */
using System.Runtime.Serialization;

namespace CALBEREL.XPGraphAPILibrary.Access
{
    [DataContract]
    public class GraphClientApplicationPermissions
    {
        [DataMember]
        public GraphPermissionsScope Permissions { get; set; }

        [DataMember]
        public string Domain { get; set; }

        public GraphClientApplicationPermissions(GraphPermissionsScope a_permissions, string a_domain)
        {
            Permissions = a_permissions;
            Domain = a_domain;
        }
    }
}
