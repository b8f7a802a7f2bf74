/*
 * Lock-guarded map from an IAsyncResult to the context tag captured when that asynchronous call
 * began. Each entry is read and removed in one locked step when the call ends.
 */
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Connection
{
  internal class ATDynamicOperationInvokerCache
  {
    private readonly Dictionary<IAsyncResult, String> m_tags;
    private readonly Object m_sync = new Object();

    public ATDynamicOperationInvokerCache()
    {
      m_tags = new Dictionary<IAsyncResult, String>();
    }

    public void Add(IAsyncResult a_asyncResult, String a_contextTag)
    {
      lock (m_sync)
      {
        // Adding the same result twice overwrites the earlier tag; a null key makes the dictionary
        // throw.
        m_tags[a_asyncResult] = a_contextTag;
      }
    }

    public String RemoveAndGetTag(IAsyncResult a_asyncResult)
    {
      String tag = null;
      lock (m_sync)
      {
        // Unknown results and stored null tags both come back as null.
        if (m_tags.ContainsKey(a_asyncResult))
        {
          tag = m_tags[a_asyncResult];
          m_tags.Remove(a_asyncResult);
        }
      }

      return tag;
    }
  }
}
