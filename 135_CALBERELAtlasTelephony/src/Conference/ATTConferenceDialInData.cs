/*
 * Holds a conference's dial-in numbers as a list of entries, each with a language and three forms
 * of the number, with value equality for both classes. The list compares entry by entry in order,
 * so the same entries in another order are unequal, and its hash combines the entry hashes in that
 * order. An entry stores its language as a culture name string, which is what gets serialized, and
 * turns it back into a CultureInfo on read.
 */
namespace CALBEREL.Atlas.Telephony.Conference
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using System.Runtime.Serialization;

  /// <summary>
  /// The dial-in numbers of a conference, one entry per language.
  /// </summary>
  [DataContract]
  public class ATTConferenceDialInData : IEquatable<ATTConferenceDialInData>
  {
    /// <summary>
    /// Serialized field. DataContractSerializer does not run constructors, so after deserialization
    /// it can be null; Entries replaces null with an empty list.
    /// </summary>
    [DataMember]
    private List<ATTConferenceDialInDataEntry> m_entries;

    public ATTConferenceDialInData(IEnumerable<ATTConferenceDialInDataEntry> a_entries = null)
    {
      // A null argument gives an empty list. Null entries are dropped, and the rest are copied
      // into a new list.
      m_entries = a_entries == null ? new List<ATTConferenceDialInDataEntry>() : a_entries.Where(x => x != null).ToList();
    }

    public IReadOnlyList<ATTConferenceDialInDataEntry> Entries => m_entries ?? (m_entries = new List<ATTConferenceDialInDataEntry>());

    public bool Equals(ATTConferenceDialInData a_other)
    {
      return a_other != null && Entries.SequenceEqual(a_other.Entries);
    }
    public override bool Equals(object a_obj)
    {
      return Equals(a_obj as ATTConferenceDialInData);
    }
    public override int GetHashCode()
    {
      // Example: entries hashing to 5 and 7 give (0*31+5)*31+7 = 162, while the reverse order
      // gives 224.
      return Entries.Aggregate(0, (h, x) => h * 31 + x.GetHashCode());
    }
    public override string ToString()
    {
      return string.Join(", ", Entries);
    }
  }

  /// <summary>
  /// A dial-in number of a conference: internal, external and display form, and the language of
  /// the announcements.
  /// </summary>
  [DataContract]
  public class ATTConferenceDialInDataEntry : IEquatable<ATTConferenceDialInDataEntry>
  {
    [DataMember]
    private string m_language;

    public ATTConferenceDialInDataEntry(CultureInfo a_language, string a_dialInNumberInt, string a_dialInNumberExt, string a_dialInNumberPretty)
    {
      // A null culture is stored as an empty name, so equality and hashing work on strings only.
      m_language = a_language?.Name ?? string.Empty;
      DialInNumberInt = a_dialInNumberInt;
      DialInNumberExt = a_dialInNumberExt;
      DialInNumberPretty = a_dialInNumberPretty;
    }

    /// <summary>
    /// Builds the culture from the stored name on each read; GetCultureInfo throws
    /// CultureNotFoundException for a name it does not know.
    /// </summary>
    public CultureInfo Language => CultureInfo.GetCultureInfo(m_language ?? string.Empty);
    [DataMember]
    public string DialInNumberInt { get; private set; }
    [DataMember]
    public string DialInNumberExt { get; private set; }
    [DataMember]
    public string DialInNumberPretty { get; private set; }

    /// <summary>
    /// Two-letter language name, e.g. "de".
    /// </summary>
    public string GetLanguageAsString()
    {
      // Example: a language "de-DE" gives "de".
      return Language.TwoLetterISOLanguageName;
    }

    public bool Equals(ATTConferenceDialInDataEntry a_other)
    {
      // The language is compared by name and the numbers with ==, so a null number and an empty
      // one are unequal.
      return a_other != null && string.Equals(m_language, a_other.m_language) && DialInNumberInt == a_other.DialInNumberInt
          && DialInNumberExt == a_other.DialInNumberExt && DialInNumberPretty == a_other.DialInNumberPretty;
    }
    public override bool Equals(object a_obj)
    {
      return Equals(a_obj as ATTConferenceDialInDataEntry);
    }
    public override int GetHashCode()
    {
      // Joins the same four fields that Equals compares, so equal entries give equal hashes;
      // "de|1|2|3" is an example key.
      return (m_language + "|" + DialInNumberInt + "|" + DialInNumberExt + "|" + DialInNumberPretty).GetHashCode();
    }
    public override string ToString()
    {
      // Shows only the language name and the display form of the number.
      return $"{m_language}: {DialInNumberPretty}";
    }
  }
}
