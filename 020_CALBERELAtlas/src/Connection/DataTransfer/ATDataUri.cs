using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Names a piece of data for the data transfer channel: the transfer type (the server handler,
    /// e.g. "AtlasCltExport.UploadBytes"), the data id and the user it belongs to. Data that is
    /// already at hand travels in Content and needs no transfer.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ATDataUri
    {
        public ATDataUri(string a_transferType, string a_id, string a_userId = "")
        {
            TransferType = a_transferType;
            Id = a_id;
            UserId = a_userId ?? "";
        }

        [DataMember]
        public string TransferType { get; set; }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string UserId { get; set; }

        /// <summary>
        /// The data itself, when it is already known.
        /// </summary>
        [DataMember]
        public byte[] Content { get; set; }

        public bool HasContent => Content != null;

        /// <summary>
        /// Expected size of a download in bytes (0: unknown), for the progress reports.
        /// </summary>
        [DataMember]
        public long DownloadDataSize { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(UserId) ? TransferType + "/" + Id : TransferType + "/" + Id + "/" + UserId;
        }
    }
}
