using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace CALBEREL.Atlas.PushNotifications.Dto
{
  /// <summary>
  /// The push notifications *call announcement* data contract.
  /// </summary>
  [DataContract]
  public class PNCallAnnouncement
  {
    /// <summary>
    /// Initializes a new instance of the PNCallAnnouncement class.
    /// </summary>
    /// <param name="callType">Defines the call type (<see cref="Client.PNCallTypes"/>).</param>
    /// <param name="company">Defines the caller company.</param>
    /// <param name="department">Defines the caller department.</param>
    /// <param name="firstName">Defines the caller first name.</param>
    /// <param name="name">Defines the caller name.</param>
    public PNCallAnnouncement(Client.PNCallTypes callType, string company,
      string department, string firstName, string name)
    {
      // The string setters trim and map null to an empty string, so these properties are never
      // null after construction.
      this.CallType = callType;
      this.Company = company;
      this.Department = department;
      this.FirstName = firstName;
      this.Name = name;
    }

    /// <summary>
    /// Defines the call type (<see cref="Client.PNCallTypes"/>).
    /// </summary>
    [DataMember]
    public Client.PNCallTypes CallType { get; private set; }

    /// <summary>
    /// Defines the caller company.
    /// </summary>
    [DataMember]
    public String Company { get { return company; } private set { company = (value ?? string.Empty).Trim(); } }

    private string company;

    /// <summary>
    /// Defines the caller department.
    /// </summary>
    [DataMember]
    public String Department { get { return department; } private set { department = (value ?? string.Empty).Trim(); } }

    private string department;

    /// <summary>
    /// Defines the caller first name.
    /// </summary>
    [DataMember]
    public String FirstName { get { return firstName; } private set { firstName = (value ?? string.Empty).Trim(); } }

    private string firstName;

    /// <summary>
    /// Defines the caller name.
    /// </summary>
    [DataMember]
    public String Name { get { return name; } private set { name = (value ?? string.Empty).Trim(); } }

    private string name;
  }

  /// <summary>
  /// Extension methods for class PNCallAnnouncement.
  /// </summary>
  public static class PNCallAnnouncementExtensionMethods
  {
    /// <summary>
    /// Gets the Call Announcement deserialized (from JSON)
    /// </summary>
    /// <param name="callAnnouncementJson">The json serialized Call Announcement</param>
    /// <returns>The deserialized Call Announcement or null, if the JSON can't be deserialized.</returns>
    public static PNCallAnnouncement GetCallAnnouncement(this string callAnnouncementJson)
    {
      // Any deserialization failure, including malformed JSON, is swallowed and reported as null.
      try
      {
        if (!string.IsNullOrWhiteSpace(callAnnouncementJson))
        {
          return JsonConvert.DeserializeObject<PNCallAnnouncement>(callAnnouncementJson);
        }
      }
      catch { }

      return null;
    }

    /// <summary>
    /// Gets the split (and deserialized) Call Announcement phone numbers
    /// </summary>
    /// <param name="callAnnouncementPhoneNumbers">The Call Announcement phone numbers, separated by comma, semicolon or line feed.</param>
    /// <returns>The split (and deserialized) Call Announcement phone numbers as tuple with all preceding numbers (not for calling) as first and the last (the most important for calling) as second item.</returns>
    public static Tuple<long[], long> GetCallAnnouncementPhoneNumbers(this string callAnnouncementPhoneNumbers)
    {
      long[] phoneNumbers = new long[] { };

      if (!string.IsNullOrWhiteSpace(callAnnouncementPhoneNumbers))
      {
        // Blank or unparsable entries become 0 rather than being dropped, so positions are kept
        // and the last slot may be 0. Leading or trailing spaces are tolerated by Int64.TryParse
        // with default styles, but a carriage return left over from "\r\n" input is not, and turns
        // that entry into 0.
        phoneNumbers = callAnnouncementPhoneNumbers.Split(new char[] { ',', ';', '\n' }).Select(p =>
        {
          if (!string.IsNullOrWhiteSpace(p))
          {
            long phoneNumber = 0;

            if (Int64.TryParse(p, out phoneNumber))
            {
              return phoneNumber;
            }
          }

          return 0L;
        }).ToArray();
      }

      // The last entry is the number to call and all earlier ones are context; for an empty list
      // Take(-1) yields an empty array and LastOrDefault yields 0. Example: "123;456\n789" gives
      // ([123, 456], 789).
      return new Tuple<long[], long>(phoneNumbers.Take(phoneNumbers.Length - 1).ToArray(), phoneNumbers.LastOrDefault());
    }

    /// <summary>
    /// Gets whether a Call Announcement caller name is resolved
    /// </summary>
    /// <param name="pnCallAnnouncement">The Call Announcement</param>
    /// <returns>Whether the caller name is resolved</returns>
    /// <remarks>
    /// The AVS, for example, submits 'Anonymous' for fax calls.
    /// Another example, the AVS submits &lt;phone number&gt; instead of
    /// the resolved caller name.
    /// </remarks>
    public static bool IsResolved(this PNCallAnnouncement pnCallAnnouncement)
    {
      if (pnCallAnnouncement != null &&
        !string.IsNullOrWhiteSpace(pnCallAnnouncement.Name))
      {
        long phoneNumber = 0;

        // The name counts as unresolved when it is the placeholder "Anonymous" or its digits alone
        // form a valid long, so "+49 (0) 123" is unresolved while other names without digits
        // (empty string fails to parse) are resolved.
        // More than 19 digits overflow the parse and count as resolved.
        if (!string.Equals(pnCallAnnouncement.Name, "Anonymous", StringComparison.OrdinalIgnoreCase) &&
          !Int64.TryParse(Regex.Replace(pnCallAnnouncement.Name, @"[^0-9]", string.Empty), out phoneNumber))
        {
          return true;
        }
      }

      return false;
    }
  }
}
