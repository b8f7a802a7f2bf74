/*
 * Defines the WCF upload message: DataUri travels in a header and Data forms the streamed body.
 */
using System.IO;
using System.ServiceModel;

namespace CALBEREL.Atlas.Connection.DataTransfer
{
    [MessageContract]
    public class ATUploadStreamData
    {
        [MessageHeader]
        public ATDataUri DataUri;

        [MessageBodyMember]
        public Stream Data;
    }
}
