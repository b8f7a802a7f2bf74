/*
 * Static constructor installs a registry-backed client log manager before creating the shared
 * XpSyncNotes logger returned by Write.
 */
using CALBEREL.Atlas.Log;

namespace CALBEREL.XpSyncNotesDotNet {

  internal static class Log {
    static Log() {
      ATLogManagerBase.Instance = new ATClientLogManagerUserRegistry();
      _logger = ATLogFactory.GetOrCreateClientLog("XpSyncNotes");
    }

    internal static IATLog Write { get { return _logger; } }
    static readonly IATLog _logger;
  }
}
