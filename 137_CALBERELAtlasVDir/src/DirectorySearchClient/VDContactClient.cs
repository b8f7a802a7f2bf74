/*
 * Represents a directory contact inside the client process whose extra fields and photo are
 * fetched on demand through an injected detail loader. Both constructors refuse use outside the
 * client process and require a loader and an adapter. Each load method turns the contact's
 * distinguished name into a URI, builds a request for the wanted properties, awaits the loader and
 * merges a successful result into the contact's own data.
 */
using CALBEREL.Atlas.ExternalProcess;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.DirectorySearch;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.VDir.DirectorySearchClient
{
    public class VDContactClient: VDCContact
    {
        private readonly IVDContactDetailLoader _detailLoader;

        public VDContactClient(IVDContactDetailLoader a_detailLoader, IVDCAdapter a_adapter, IReadOnlyDictionary<string, object> a_data = null)
            : base(a_adapter, a_data)
        {
            // These checks run only after the base constructor has already received a_adapter and
            // a_data, since C# runs the base initializer first.
            if (!ATProcessInfo.IsClientProcess)
                throw new InvalidOperationException("Diese Klasse darf nur genutzt werden, wenn VDir im Prozess des Clients Verwendung findet.");
            if (a_detailLoader == null)
                throw new ArgumentNullException("Parameter 'IVDContactDetailLoader' is null");
            if (a_adapter == null)
                throw new ArgumentNullException("Parameter 'IVDCAdapter' is null");
            this._detailLoader = a_detailLoader;
        }

        public VDContactClient(IVDContactDetailLoader a_detailLoader, IVDCAdapter a_adapter, IEnumerable<VDCField> a_data)
            : base(a_adapter, a_data)
        {
            if (!ATProcessInfo.IsClientProcess)
                throw new InvalidOperationException("Diese Klasse darf nur genutzt werden, wenn VDir im Prozess des Clients Verwendung findet.");
            if (a_detailLoader == null)
                throw new ArgumentNullException("Parameter 'IVDContactDetailLoader' is null");
            if (a_adapter == null)
                throw new ArgumentNullException("Parameter 'IVDCAdapter' is null");
            this._detailLoader = a_detailLoader;
        }

        public override async Task LoadDataAsync(List<string> a_properties, CancellationToken? a_cancellationToken = null)
        {
            ATUri uri = VDContactServices.CreateUri(this.DistinguishedName);
            VDCRequest request = VDContactServices.CreateRequest(a_properties);
            ATOperationResult<List<VDCField>> operationResult = await _detailLoader.LoadDataAsync(uri, request, a_cancellationToken).ContinueWithThreadPool(false);
            // On failure the contact keeps its current data and the caller gets no error.
            if (operationResult.Failed)
                return;
            AssignData(operationResult.Data, true);
        }

        public override async Task<VDCFieldPicture> LoadPictureAsync(CancellationToken? a_cancellationToken = null)
        {
            ATUri uri = VDContactServices.CreateUri(this.DistinguishedName);
            // Both the photo flag and the image itself are requested in one call.
            VDCRequest request = VDContactServices.CreateRequest(new List<string>() { "hasPhoto", "jpegPhoto" });
            ATOperationResult<VDCFieldPicture> operationResult = await _detailLoader.LoadPictureAsync(uri, request, a_cancellationToken).ContinueWithThreadPool(false);
            // A failed load yields an empty jpegPhoto picture with a null value, and that picture
            // is not merged into the contact.
            if (operationResult.Failed)
                return new VDCFieldPicture("jpegPhoto", (string)null);
            // On success the same picture object is both merged into the contact and returned.
            AssignData(operationResult.Data, true);
            return operationResult.Data;
        }
    }
}
