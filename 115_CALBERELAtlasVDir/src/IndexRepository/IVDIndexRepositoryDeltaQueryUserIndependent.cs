/*
 * A full scan adds contacts, while a delta query adds, updates or removes them, with removal by
 * entry id only; each call returns a bool.
 */
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir.IndexRepository
{
    public interface IVDIndexRepositoryDeltaQueryUserIndependent : IVDIndexRepositoryDeltaQueryBase
    {
        bool FullScanAddContact(RfcSearchResultEntry a_entry);

        bool DeltaQueryAddContact(RfcSearchResultEntry a_entry);

        bool DeltaQueryUpdateContact(RfcSearchResultEntry a_entry);

        bool DeltaQueryRemoveContact(string a_entryId);
    }
}
