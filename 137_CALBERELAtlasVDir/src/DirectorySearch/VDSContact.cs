/*
 * Provides a directory contact that fetches its picture and extra properties on demand through the
 * search client it was created with. Each load sends a details search for the contact's
 * distinguished name. Results are merged into the contact only when the search succeeded and
 * returned data; otherwise the contact stays as it was.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.Atlas.VDir.DirectorySearch
{
  [DataContract]
  [KnownType(typeof(VDSAdapterInfo))]
  public class VDSContact : VDCContact
  {
    /// <summary>
    /// Reused by every later load call on this contact.
    /// </summary>
    private readonly VDSSearchClient _searchClient;

    public VDSContact(VDSSearchClient a_searchClient, IVDCAdapter a_adapter, Dictionary<string, object> a_data = null) : base(a_adapter)
    {
      _searchClient = a_searchClient;
      AssignData(a_data);
    }

    /// <summary>
    /// Asks only for the photo flag and the photo itself. On failure it returns the picture already
    /// held, which may be the one from an earlier load.
    /// </summary>
    public override async Task<VDCFieldPicture> LoadPictureAsync(CancellationToken? a_cancellationToken = null)
    {
      ATUri uri = VDContactServices.CreateUri(DistinguishedName);
      VDCRequest request = VDContactServices.CreateRequest(new List<string>() {"hasPhoto", "jpegPhoto"});

      var result = await _searchClient.SearchDetailsAsync(uri, request, a_cancellationToken).ContinueWithThreadPool();

      if (SearchFailed(result))
      {
        return Picture;
      }

      AssignData(VDSContactBuilder.BuildPicture(result.Item2, true));

      return Picture;
    }

    /// <summary>
    /// A search counts as failed when its state is anything but Success, or when it came back with
    /// no data dictionary.
    /// </summary>
    private bool SearchFailed(Tuple<VDSSearchResponse, Dictionary<string, object>> a_response)
    {
      return (a_response.Item1.State != VDCSearchState.Success || a_response.Item2 == null);
    }

    /// <summary>
    /// Loads the given properties into this contact. A failed search returns quietly and leaves the
    /// contact unchanged, so callers cannot tell success from failure by the result.
    /// </summary>
    public override async Task LoadDataAsync(List<string> a_properties, CancellationToken? a_cancellationToken = null)
    {
      ATUri uri = VDContactServices.CreateUri(DistinguishedName);
      VDCRequest request = VDContactServices.CreateRequest(a_properties);

      var result = await _searchClient.SearchDetailsAsync(uri, request, a_cancellationToken).ContinueWithThreadPool();

      if (LoadDataFailed(result))
      {
        return;
      }

      VDSContactBuilder.BuildPicture(result.Item2, false, true);
      AssignData(result.Item2, true, false);
    }

    private bool LoadDataFailed(Tuple<VDSSearchResponse, Dictionary<string, object>> a_response)
    {
      return a_response.Item1.State != VDCSearchState.Success || a_response.Item2 == null;
    }
  }
}
