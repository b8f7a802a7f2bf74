/*
 * Internal per-user scan contract: contacts are added against a VDIndexUserInfoCSPA, and each
 * user's scan is prepared, finished or aborted on its own. User infos are created or updated from
 * a user id and an expiry date, and expired ones are deleted and returned as a list.
 */
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.VDir.IndexRepository
{
    interface IVDIndexRepositoryScanUserDependent: IVDIndexRepositoryScanBase
    {
        void PrepareForUserScan(VDIndexUserInfoCSPA a_userInfo);

        void AddContact(RfcSearchResultEntry a_entry, VDIndexUserInfoCSPA a_userInfo);

        void UserScanFinished(VDIndexUserInfoCSPA a_userInfo);
        void UserScanAborted(VDIndexUserInfoCSPA a_userInfo);

        VDIndexUserInfoCSPA CreateOrUpdateUserInfo(string a_userId, DateTime a_expireDate);
        List<VDIndexUserInfoCSPA> DeleteExpiredUserInfos();
    }
}
