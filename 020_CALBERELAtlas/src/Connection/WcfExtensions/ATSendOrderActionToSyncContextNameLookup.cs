/*
 * Process-wide, thread-safe map from a message action to the sync context name whose order numbers
 * it uses. Services fill it during setup, and it is read when outgoing callback messages are
 * numbered.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Connection.WcfExtensions
{
  public static class ATSendOrderActionToSyncContextNameLookup
  {

    #region private static readonly fields

    private static readonly ConcurrentDictionary<string, string> s_dictionary = new ConcurrentDictionary<string, string>();

    #endregion

    #region public static methods

    public static void Add(string a_action, string a_syncContextName)
    {
      // TryAdd keeps the first name registered for an action and ignores later ones.
      s_dictionary.TryAdd(a_action, a_syncContextName);
    }

    public static bool TryGetSyncContextName(string a_action, out string a_syncContextName)
    {
      return s_dictionary.TryGetValue(a_action, out a_syncContextName);
    }

    #endregion
  }
}
