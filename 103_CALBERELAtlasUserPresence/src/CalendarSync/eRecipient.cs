/*
 * Declares two enums for calendar message recipients: bit-valued recipient flags and the kind of
 * mail address.
 */
using System.ServiceModel.Description;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using CALBEREL.Atlas.Connection;
using System.Security.Cryptography;

namespace CALBEREL.Atlas.UserPresence.CalendarSync
{
  public enum CalendarMessageRecipientFlags
  {
    None = 0x0, 
    /// <summary>
    /// Each value is a single bit, so values can be combined with OR.
    /// </summary>
    Organizer = 0x2, 
    ExceptionalDeleted = 0x20, 
  }

  public enum RecipientMailAddressType
  {
    Unknown = 0, 
    Exchange = 1, 
    Office365 = 2, 
  }
}
