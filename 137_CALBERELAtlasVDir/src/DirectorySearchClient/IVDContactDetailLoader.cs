/*
 * Asynchronously loads a contact's field list or its picture by URI and request, each wrapped in
 * an operation result.
 */
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.VDir.Contacts;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.VDir.DirectorySearchClient
{
    public interface IVDContactDetailLoader
    {
        /// <summary>
        /// The cancellation token is nullable and defaults to null, so callers may omit it.
        /// </summary>
        Task<ATOperationResult<List<VDCField>>> LoadDataAsync(ATUri a_uri, VDCRequest a_request, CancellationToken? a_cancellationToken = null);
        Task<ATOperationResult<VDCFieldPicture>> LoadPictureAsync(ATUri a_uri, VDCRequest a_request, CancellationToken? a_cancellationToken = null);
    }
}
