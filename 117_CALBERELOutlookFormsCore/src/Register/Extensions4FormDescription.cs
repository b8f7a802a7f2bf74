using Microsoft.Office.Interop.Outlook;

namespace CALBEREL.Outlook.Forms.Core.Register
{
  /// <summary>
  /// All checks match a case-insensitive substring of CategorySub. A null CategorySub throws.
  /// </summary>
  internal static class Extensions4FormDescription
  {
    public static bool Is_Fax(this FormDescription a_olFormDescription)
    {
      return a_olFormDescription.CategorySub.ToLower().Contains("calberel.fax");
    }

    public static bool Is_Sms(this FormDescription a_olFormDescription)
    {
      return a_olFormDescription.CategorySub.ToLower().Contains("calberel.sms");
    }

    public static bool Is_Voice(this FormDescription a_olFormDescription)
    {
      return a_olFormDescription.CategorySub.ToLower().Contains("calberel.voice");
    }

    /// <summary>
    /// Matches any "calberel" category, so fax, sms and voice forms also pass. Test the specific
    /// kinds first.
    /// </summary>
    public static bool Is_Report(this FormDescription a_olFormDescription)
    {
      return a_olFormDescription.CategorySub.ToLower().Contains("calberel");
    }
  }
}
