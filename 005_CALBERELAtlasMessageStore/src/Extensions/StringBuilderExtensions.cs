using System;
using System.Text;

namespace CALBEREL.Atlas.MessageStore.Extensions
{
  /// <summary>
  /// Case-insensitive replacement on a StringBuilder, which has no built-in way to do it.
  /// </summary>
  public static class StringBuilderExtensions
  {
    public static void ReplaceIgnoreCase(this StringBuilder a_text, string a_oldString, string a_newString)
    {
      // A null or empty search string would match at every position, so it is ignored.
      if (string.IsNullOrEmpty(a_oldString))
        return;

      int indexOf = a_text.ToString().IndexOf(a_oldString, StringComparison.OrdinalIgnoreCase);
      while (indexOf >= 0)
      {
        a_text.Remove(indexOf, a_oldString.Length);
        a_text.Insert(indexOf, a_newString);

        // The search continues after the inserted text, so the new text is never searched again.
        indexOf = a_text.ToString().IndexOf(a_oldString, indexOf + (a_newString == null ? 0 : a_newString.Length), StringComparison.OrdinalIgnoreCase);
      }
    }
  }
}
