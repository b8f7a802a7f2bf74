using System;

namespace CALBEREL.Atlas.VDir.Endpoint.LDAP.SSL
{
    /// <summary>
    /// Trust certificate store, where we need at the moment is the VDirServer or we get rid of customizing here
    /// the machine trust store
    /// </summary>
    [Serializable]
    public enum LDAPSStore
    {
        /// <summary>
        /// None is zero and is the default when no store has been chosen.
        /// </summary>
        None,
        Machine,
        User,
        VDir,
    }
}
