/*
 * Groups the identities acting for one caller. An ACL check succeeds when any identity grants it,
 * and Windows or Atlas user data is taken from the first identity of the preferred type. The
 * KnownType attributes let a data-contract serializer recognise the concrete identity classes held
 * in the interface-typed list.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Principal;
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.VDir.Security
{
    [System.Serializable]
    [KnownType(typeof(VDWellknownAnonymous))]
    [KnownType(typeof(VDWellknownAuthenticated))]
    [KnownType(typeof(VDWellknownAutoAttendants))]
    [KnownType(typeof(VDWellknownEveryone))]
    [KnownType(typeof(VDAtlasUserIdentity))]
    [KnownType(typeof(VDWindowsUserIdentity))]
    [KnownType(typeof(VDEndpointIdentity))]
    [KnownType(typeof(VDM365UserIdentity))]
    [KnownType(typeof(VDM365UpnIdentity))]
    public class VDPrincipal
    {
        public VDPrincipal()
        {
            Identities                                              = new List<IVDIdentity>();
        } // Principal

        /// <summary>
        /// Builds a new principal on each read, holding only the anonymous well-known identity, so
        /// callers may change it freely.
        /// </summary>
        public static VDPrincipal Anonymous
        {
            get
            {
                VDPrincipal retPrincipal                            = new VDPrincipal();
                retPrincipal.AddIdentity(new VDWellknownAnonymous());
                return retPrincipal;
            } // get Anonymous
        } // Anonymous

        public List<IVDIdentity> Identities { get; private set; }

        public void AddIdentity(IVDIdentity a_identity)
        {
            Identities.Add(a_identity);
        }

        /// <summary>
        /// Replaces all identities with the given one; null leaves the principal empty, so every
        /// ACL check then returns false.
        /// </summary>
        public void SetIdentity(IVDIdentity a_identity)
        {
            Identities.Clear();

            if (a_identity != null)
                Identities.Add(a_identity);
        }

        /// <summary>
        /// Identities are tried in list order and the first grant ends the search; an empty list
        /// denies.
        /// </summary>
        public bool CheckAcl(
            VDAccessControlList a_acl,
            VDAccessRight       a_right)
        {
            foreach (IVDIdentity identity in Identities)
            {
                if (identity.CheckAcl(a_acl, a_right))
                    return true;
            }

            return false;
        }

        #region windows specific
        /// <summary>
        /// A Windows identity takes precedence over an Atlas one. The first identity of the
        /// preferred type decides even when its SID is null, and later identities are not
        /// consulted.
        /// </summary>
        public SecurityIdentifier WindowsUserSid
        {
            get
            {
                foreach (var identity in Identities)
                {
                    if (identity is VDWindowsUserIdentity winIdentity)
                        return winIdentity.WindowsUserSid;
                }

                foreach (var identity in Identities)
                {
                    if (identity is VDAtlasUserIdentity atlasIdentity)
                        return atlasIdentity.WindowsUserSid;
                }

                return null;
            }
        }

        /// <summary>
        /// Same precedence as WindowsUserSid: a null principal from the first Windows identity is
        /// returned without looking further.
        /// </summary>
        public UserPrincipal WindowsUser
        {
            get
            {
                foreach (var identity in Identities)
                {
                    if (identity is VDWindowsUserIdentity winIdentity)
                        return winIdentity.WindowsUser;
                }

                foreach (var identity in Identities)
                {
                    if (identity is VDAtlasUserIdentity atlasIdentity)
                        return atlasIdentity.WindowsUser;
                }

                return null;
            }
        }
        #endregion

        #region Atlas specific
        /// <summary>
        /// Preference is reversed from the Windows properties. The first Atlas identity's record is
        /// returned even if it is null, while Windows identities are skipped until one has a
        /// record.
        /// </summary>
        public ATUserSerial AtlasUser
        {
            get
            {
                foreach (var identity in Identities)
                {
                    if (identity is VDAtlasUserIdentity atlasIdentity)
                        return atlasIdentity.AtlasUser;
                }

                foreach (var identity in Identities)
                {
                    if (identity is VDWindowsUserIdentity winIdentity && winIdentity.AtlasUser != null)
                        return winIdentity.AtlasUser;
                }

                return null;
            }
        }
        #endregion

        #region VDIdentity extensions

        /// <summary>
        /// Compares IdentityType strings exactly and skips null entries; GetIdentity returns the
        /// first such match, or null.
        /// </summary>
        public bool ContainsIdentity(string a_identityType)
        {
            return Identities.Any(identity => identity != null && identity.IdentityType == a_identityType);
        }

        public IVDIdentity GetIdentity(string a_identityType)
        {
            return Identities.FirstOrDefault(identity => identity != null && identity.IdentityType == a_identityType);
        }

        #endregion
    }
}
