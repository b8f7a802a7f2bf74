using System;
using System.Collections;
using System.Collections.Generic;
using CALBEREL.Atlas.VDir.Contacts;
using System.Linq;

namespace CALBEREL.Atlas.VDir.DirectorySearch
{
  //##################################################################
  /// <summary>
  ///   Contact basic checks to be reusable.</summary>
  public static class VDContactServices
  //##################################################################
  {
    #region Public Static Methods

    /// <summary>
    ///   Create an uri object from the passed field.
    ///   <para>
    ///     Works only on specific fields.
    ///     Exception thrown on wrong input.
    ///   </para>
    /// </summary>
    public static ATUri CreateUri(VDCField a_distinguishedName)
    {
      // Any field kind is accepted here; a value that is not a directory entry reference makes the
      // ATUri constructor fail, and a null field throws before that.
      return new ATUri(a_distinguishedName.Value, ATUri.UriKind.VDir);
    }

    /// <summary>
    ///   Create a simple request
    /// </summary>
    public static VDCRequest CreateRequest(IEnumerable<string> a_properties)
    {
      // Asks for a single full entry that honours data source priority, limited to the given
      // fields and to 60 seconds.
      return new VDCRequest { MatchMode = VDCMatchMode.ConsiderDataSourcePriority,
                              RequestMode = VDCRequestMode.Full,
                              SizeLimit = 1,
                              SpecificFields = new List<string>(a_properties),
                              TimeOut = new TimeSpan(0, 0, 0, 60)
                            };
    }

    /// <summary>
    ///   Check if the attribute of the contacts needs to be refreshed.
    /// </summary>
    public static bool IsAttributeMissing(string a_field, Dictionary<string, object> a_response, Func<object, bool> a_specificCheck)
    {
      // Missing key, null value or a failed specific check all count as missing, so each of them
      // triggers a refresh.
      if (!a_response.ContainsKey(a_field))
        return true;

      object value = a_response[a_field];
      if (value == null)
        return true;

      if (!a_specificCheck(value))
        return true;

      return false;
    }

    #endregion
  }
}
