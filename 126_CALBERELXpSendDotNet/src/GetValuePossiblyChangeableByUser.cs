/*
 * Turns the user's optional yes/no choice, or the settings value when the user gave none, into "1"
 * or "0".
 */
using System;

namespace CALBEREL.XpSendDotNet
{
  internal static class GetValuePossiblyChangeableByUser
  {
    public static string Execute(bool? a_userValue, bool a_umSettinsValue)
    {
      Func<bool, string> getFxSettingEntry = x => (x) ? "1" : "0";

      if (a_userValue.HasValue)
        return getFxSettingEntry(a_userValue.Value);

      return getFxSettingEntry(a_umSettinsValue);
    }
  }
}
