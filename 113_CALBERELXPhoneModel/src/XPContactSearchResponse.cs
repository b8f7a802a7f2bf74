using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone;

namespace CALBEREL.XPhone.Model
{
  /// <summary>
  /// Is an extension of a search-response that contains the resulting contacts of type XPContact
  /// </summary>
  public class XPContactSearchResponse : IExtension<VDCSearchResponse>
  {
    #region ============== basic ============== 

    /// <summary>
    /// News an extension for a search-response
    /// </summary>
    /// <param name="a_contacts"></param>
    internal XPContactSearchResponse(IReadOnlyList<XPContact> a_contacts)
    {
      this.Contacts = a_contacts;
      // A null list is replaced so Contacts is never null.
      if (this.Contacts == null)
        this.Contacts = m_emptyContacts;
    }

    /// <summary>
    /// Creates/converts the search-response with its XPContact-extension
    /// </summary>
    /// <param name="a_response"></param>
    /// <param name="a_search"></param>
    /// <returns></returns>
    internal static VDCSearchResponse Create(VDCSearchResponse a_response, XPContactSearch a_search)
    {
      // Responses without contacts get no extension, so GetContacts later returns the shared empty
      // list for them.
      if (a_response == null || a_search == null || a_response.Contacts.Count == 0)
        return a_response;

      // The search collection takes precedence; the raw response contacts are only used to rebuild
      // when the collection is empty.
      List<XPContact> contacts = a_search.Contacts.ToList();
      if (contacts.Count == 0)
      {
        a_response.Contacts.ForEach(c => 
        {
          contacts.Add(XPContact.Create(a_search.Component.Root, c, false)); 
        });
        // fixed is true only when every raw contact produced one XPContact, i.e. the rebuilt list
        // matches the response count.
        XPLog.Contacts.WARNING("Difference between search-result (VDCSearchResponse) and collection (XPContactSearch): {0}, fixed={1}", a_response, contacts.Count == a_response.Contacts.Count);
      }
      XPContactSearchResponse extension = new XPContactSearchResponse(contacts);
      // Each call adds another extension; Find in GetContacts returns just one of them, so Create
      // should run once per response.
      a_response.Extensions.Add(extension);
      return a_response;
    }

    #endregion

    /// <summary>
    /// Returns the contacts from the VDCSearchResponse-extension
    /// </summary>
    /// <param name="a_response"></param>
    /// <returns></returns>
    public static IReadOnlyList<XPContact> GetContacts(VDCSearchResponse a_response)
    {
      // Now you'll be thinking: Why didn't you merely use the "this"-capabilities from C#3 and define GetContacts
      // as an extension-method to VDCSearchResponse? Well, that would have been the preferred approach, because 
      // you wouldn't have needed to type VDCSearchResponseExtensions-, PresenceStatusExtensions-, extended 
      // namespaces and such things. But there is still a major problem left when you use the "this" capabilities:
      // If you're planning to close the library you cannot want to show the result-type of the method. And 
      // obviously, IReadOnlyList<XPContact> cannot be displayed if only the signatures are visible without 
      // the XPhoneModel being available.
      if (a_response == null || !a_response.HasExtensions)
        return m_emptyContacts;

      // A response can carry other extensions, so lookup is by type; a missing one yields the
      // empty list rather than null.
      XPContactSearchResponse extension = a_response.Extensions.Find<XPContactSearchResponse>();
      if (extension != null)
        return extension.Contacts;
      return m_emptyContacts;
    }

    /// <summary>
    /// Returns the found contacts as XPContact
    /// </summary>
    public IReadOnlyList<XPContact> Contacts { get; private set; }

    // IExtension
    public void Attach(VDCSearchResponse owner)
    {
    }

    // IExtension
    public void Detach(VDCSearchResponse owner)
    {
    }

    #region ============== privates ============== 
    /// <summary>
    /// Shared read-only empty list, so callers never receive null and cannot add to a list seen by
    /// every empty result.
    /// </summary>
    static readonly IReadOnlyList<XPContact> m_emptyContacts = new List<XPContact>().AsReadOnly();
    #endregion
  }
}
