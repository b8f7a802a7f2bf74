using System;

namespace XpMessenger
{
  /// <summary>
  /// Correlation keys of asynchronous adds: the placeholder contact returned at once and the
  /// "Changed" contact that follows carry the same key.
  /// </summary>
  internal static class WCFKeyGenerator
  {
    public const string SelfKey = "self";

    public static string GetNextKey()
    {
      return Guid.NewGuid().ToString();
    }

    public static string GetSelfKey()
    {
      return SelfKey;
    }
  }
}
