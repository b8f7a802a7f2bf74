/*
 * Treats a contact item as a bare SMTP entry when FullName and CompanyName are both null and
 * Email1AddressType equals "smtp" in any letter case.
 */
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddinOutlookApp.CTI.Extensions
{
  internal static class Extensions4ContactItem
  {
    public static bool IsSmtp(this Outlook.ContactItem a_contact)
    {
      string fullName    = a_contact.FullName;
      string companyName = a_contact.CompanyName;
      string address     = a_contact.Email1AddressType;

      // Only null counts as missing here, so an empty FullName or CompanyName makes the result
      // false.
      return (fullName == null && companyName == null && address != null && address.ToLower().Equals("smtp"));
    }
  }
}
