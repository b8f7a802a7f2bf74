/*
 * Hands out consecutive send order numbers per session and per sync context key, starting at 0 and
 * wrapping after uint.MaxValue. Each session records which key generator it uses: AddSession picks
 * it from the client version, and a session first seen in GetAndIncrementNextValue gets V1.
 * RemoveSession drops a session's counters. All access is under s_sync.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Connection.WcfExtensions
{
  public static class ATSendOrderNumberCache
  {
    #region private classes

    private class NumberContainer
    {
      public uint Number;

      public void Increment()
      {
        if (Number == uint.MaxValue)
          Number = 0;
        else
          Number++;
      }
    }

    #endregion

    #region private static fields

    /// <summary>
    /// Maps a session id to its key generator and its counters per context key.
    /// </summary>
    private static readonly Dictionary<string, Tuple<Func<string, string>, Dictionary<string, NumberContainer>>> s_dictionary =
      new Dictionary<string, Tuple<Func<string, string>, Dictionary<string, NumberContainer>>>();

    private static readonly object s_sync = new object();

    /// <summary>
    /// V1 uses the context name unchanged as the key; V2 appends ATConnectionContext.Tag.
    /// </summary>
    internal static Func<string, string> SyncContextKeyGenerator_V1 = (a_snycContextName) => a_snycContextName;
    internal static Func<string, string> SyncContextKeyGenerator_V2 = (a_snycContextName) => a_snycContextName + ATConnectionContext.Tag;

    #endregion

    #region public static methods

    /// <summary>
    /// The first call for a key returns 0 without incrementing, and each later call increments
    /// first. Example: three calls for the same session and context return 0, 1 and 2.
    /// </summary>
    public static uint GetAndIncrementNextValue(string a_sessionId, string a_syncContextName)
    {
      lock (s_sync)
      {
        Tuple<Func<string, string>, Dictionary<string, NumberContainer>> dict;
        if (!s_dictionary.TryGetValue(a_sessionId, out dict))
        {
          dict = new Tuple<Func<string, string>, Dictionary<string, NumberContainer>>(SyncContextKeyGenerator_V1, new Dictionary<string, NumberContainer>());
          s_dictionary.Add(a_sessionId, dict);
        }
        
        var key = dict.Item1(a_syncContextName);
        NumberContainer container;
        if (dict.Item2.TryGetValue(key, out container))
        {
          container.Increment();
        }
        else
        {
          container = new NumberContainer();
          dict.Item2.Add(key, container);
        }

        return container.Number;
      }
    }

    public static void RemoveSession(string a_sessionId)
    {
      lock (s_sync)
        s_dictionary.Remove(a_sessionId);
    }

    /// <summary>
    /// Does nothing if the session already exists, so it must run before the first number is
    /// requested for the version-based generator to take effect. Clients below Version_100 get V1
    /// keys.
    /// </summary>
    public static void AddSession(string a_sessionId, ATClientVersionInfo a_clientVersion)
    {
      lock (s_sync)
      {
        Tuple<Func<string, string>, Dictionary<string, NumberContainer>> dict;
        if (!s_dictionary.TryGetValue(a_sessionId, out dict))
        {

          if (a_clientVersion < ATClientVersionInfo.Version_100)
            dict = new Tuple<Func<string, string>, Dictionary<string, NumberContainer>>(SyncContextKeyGenerator_V1, new Dictionary<string, NumberContainer>());
          else
            dict = new Tuple<Func<string, string>, Dictionary<string, NumberContainer>>(SyncContextKeyGenerator_V2, new Dictionary<string, NumberContainer>());

          s_dictionary.Add(a_sessionId, dict);
        }
      }
    }

    #endregion
  }
}
