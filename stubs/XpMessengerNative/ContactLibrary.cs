// Stand-in for the native side of the Office IM provider (the host's contact handler, C++, not in the
// tree): WCFSession hands contact updates and the shutdown of the client to it. The host registers
// its handlers here.
using System;
using System.Collections.Generic;

namespace XpMessenger
{
  internal static class ContactLibrary
  {
    public static event Action<List<WCFContact>, List<WCFContact>> ContactsReceived;

    public static event Action ShutdownReceived;

    public static int SignalMessengerShutdown()
    {
      ShutdownReceived?.Invoke();
      return 0;
    }

    public static void ContactEvent(List<WCFContact> a_updates, List<WCFContact> a_merges)
    {
      ContactsReceived?.Invoke(a_updates, a_merges);
    }
  }
}
