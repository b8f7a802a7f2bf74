using System;

namespace CALBEREL.Atlas.User
{
    /// <summary>
    /// Which kinds of directory entries a user lookup includes, and which parts of a user it reads.
    /// </summary>
    [Flags]
    public enum ATUserIncludeFlag
    {
        None = 0,
        Local = 0x01,
        Domain = 0x02,
        Group = 0x04,
        ExchangeDistributionGroup = 0x08,
        User = Local | Domain,
        UserAll = Local | Domain | Group | ExchangeDistributionGroup,
        ContactAssignment = 0x100,
    }

    /// <summary>
    /// Administrative roles of a user.
    /// </summary>
    [Flags]
    public enum ATAdminRoleEnum
    {
        None = 0,
        Admin = 0x01,
        SuperAdmin = 0x02,
        VirtualDirAdmin = 0x04,
    }

    /// <summary>
    /// The user manager of the server host (ATLoaderServices object "UserManager" of module "Atlas").
    /// </summary>
    public interface IATUserManager
    {
        bool UserExists(ATGuid a_userGuid, ATUserIncludeFlag a_include);

        /// <summary>The user, or null when there is none of the included kinds.</summary>
        ATUserSerial UserGet(ATGuid a_userGuid, ATUserIncludeFlag a_include, bool a_throw = false, ATUserIncludeFlag a_details = ATUserIncludeFlag.None);

        ATAdminRoleEnum AdminGetRoles(ATGuid a_userGuid);

        bool IsAdmin(ATGuid a_userGuid);
    }
}
