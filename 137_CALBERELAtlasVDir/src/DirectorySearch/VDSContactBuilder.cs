/*
 * Turns search result tuples into VDSContact objects. For each tuple it records the adapter
 * priority, resolves the adapter through the adapter cache, points an XPSUSER contact's
 * distinguishedName at the well-known adapter while keeping the original, and converts raw
 * jpegPhoto bytes into a picture in place. A tuple whose build throws is logged and left out of
 * the result list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.Atlas.VDir.DirectorySearch
{
  public static class VDSContactBuilder
  {
    #region Picture
    /// <summary>
    /// Accepts jpegPhoto as raw bytes or as a picture. With a_replace, the bytes are swapped for
    /// the created picture, so later calls find a VDCFieldPicture. A missing entry or another value
    /// type gives null, or an empty picture when a_validReturn is set.
    /// </summary>
    public static VDCFieldPicture BuildPicture(Dictionary<string, object> a_data, bool a_validReturn = false, bool a_replace = false) 
    {
      object photo;
      if (a_data != null && (a_data.TryGetValue("jpegPhoto", out photo)))
      {
        VDCFieldPicture item = null;
        if (photo is byte[])
        {
          item = VDCFieldPicture.Create((byte[])photo);
          if (a_replace)
            a_data["jpegPhoto"] = item; // Replace raw photo with a picture
        }
        else if (photo is VDCFieldPicture)
        {
          item = (VDCFieldPicture)photo;
        }

        if (item != null)
          return item;
      }

      if (!a_validReturn)
        return null;

      // This is an empty placeholder, so callers that ask for a valid return never get null.
      return new VDCFieldPicture("jpegPhoto", null);

    }
    #endregion

    #region Contact

    /// <summary>
    ///   Build the contact using the given attributes</summary>
    internal static List<VDCContact> Build(VDSSearchClient a_searchClient, List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>> a_data, IAdapterCache a_adapterCache)
    {
      List<VDCContact> contacts = new List<VDCContact>();
      foreach (var subData in a_data)
      {
        var contact = Build(a_searchClient, subData, a_adapterCache);
        if (contact != null)
          contacts.Add(contact);
      }

      return contacts;
    }

    /// <summary>
    ///   Build the contact using the given attributes</summary>
    internal static VDCContact Build(VDSSearchClient a_searchClient, Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int> a_data, IAdapterCache a_adapterCache)
    {
      var attrs = a_data.Item1;
      // Item3 is the adapter id and Item4 its priority; the priority is applied before the adapter
      // is resolved.
      a_adapterCache.SetAdapterPrio(a_data.Item3, a_data.Item4);
      var adapter = a_adapterCache.GetAdapter(a_data.Item3);
      try
      {
        // Reading Result blocks until GetAdapter completes; its failures, like a null
        // distinguishedName, land in the catch and are logged with every attribute.
        if ((adapter.Result.AdapterType == "XPSUSER") && attrs.ContainsKey("distinguishedName"))
        {
          attrs["vdirOriginalDistinguishedName"] = attrs["distinguishedName"];
          attrs["distinguishedName"] =
            GetDistinguishedNameWithWellknownXpsUserAdapter(attrs["distinguishedName"].ToString());
        }

        BuildPicture(attrs, false, true);
        return new VDSContact(a_searchClient, adapter.Result, attrs);
      }
      catch (Exception x)
      {
        var attributeNames = new StringBuilder();
        var attributeValues = new StringBuilder();
        attrs.ToList().ForEach(kvp =>
        {
          attributeNames.AppendFormat("'{0}', ", kvp.Key);
          attributeValues.AppendFormat("'{0}', ", kvp.Value ?? string.Empty);
        });
        DirectorySearchLog.CltLog.ERROR("Exception: {0} - AttributeNames: {1} - AttributeValues: {2}", new List<object>{x, attributeNames.ToString(), attributeValues.ToString()}, ATLogLevel.Error);
      }

      return null;
    }

    /// <summary>
    /// Keeps only the first RDN: 'cn=Ann,ou=x' becomes 'cn=Ann,&lt;well-known adapter DN&gt;'.
    /// </summary>
    internal static string GetDistinguishedNameWithWellknownXpsUserAdapter(string distinguishedName)
    {
      return distinguishedName.Split(',')[0] + "," + VDCAdapter.WellKnownXPhoneServer.AdapterDN;
    }
    #endregion
  }
}
