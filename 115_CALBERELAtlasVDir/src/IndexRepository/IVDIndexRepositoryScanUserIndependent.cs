/*
 * Internal scan contract that adds contacts without a user attached.
 */
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir.IndexRepository
{
    interface IVDIndexRepositoryScanUserIndependent: IVDIndexRepositoryScanBase
    {
        void AddContact(RfcSearchResultEntry a_entry);
    }
}
