/*
 * Holds one shared info-level client log for the Contacts area.
 */
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.VDir.Contacts
{
    internal class ContactLog
    {
        public static readonly IATLog Common = ATLogFactory.GetOrCreateClientLog("Contacts", ATLogLevelCategory.Info);
    }
}
