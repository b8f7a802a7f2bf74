/*
 * Extension checks on a ContactCTI: whether any of CNO1 to CNO5 is non-empty, and whether NAME,
 * FIRSTNAME or COMPANY supplies something to show as a name.
 */
using CALBEREL.Component.contracts.ControlCTI;

namespace AddinOutlookApp.CTI.Extensions
{
  internal static class Extensions4ContactCTI
  {
    /// <summary>
    /// Numbers in CNO6 and later are not considered, so a contact with only a pager number returns
    /// false.
    /// </summary>
    public static bool Has_Any_PhoneNumber(this ContactCTI a_contact)
    {
      return
      (
        ! string.IsNullOrEmpty(a_contact.CNO1) ||
        ! string.IsNullOrEmpty(a_contact.CNO2) ||
        ! string.IsNullOrEmpty(a_contact.CNO3) ||
        ! string.IsNullOrEmpty(a_contact.CNO4) ||
        ! string.IsNullOrEmpty(a_contact.CNO5)
      );
    }

    public static bool Has_Display_Name(this ContactCTI a_contact)
    {
      return
      (
        ! string.IsNullOrEmpty(a_contact.NAME) ||
        ! string.IsNullOrEmpty(a_contact.FIRSTNAME) ||
        ! string.IsNullOrEmpty(a_contact.COMPANY)
      );
    }
  }
}
