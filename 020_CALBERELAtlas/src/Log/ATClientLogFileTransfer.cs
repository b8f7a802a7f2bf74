using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection.DataTransfer;
using Unity;

namespace CALBEREL.Atlas.Log
{
    /// <summary>
    /// Uploads a client log file (e.g. the log archive) to the server through the shared data
    /// transfer channel registered in the Unity container.
    /// </summary>
    public static class ATClientLogFileTransfer
    {
        public static Task UploadAsync(IUnityContainer a_unity, string a_filePath, CancellationToken a_cancellationToken = default, IProgress<ATTransferProgressInfo> a_progress = null)
        {
            if (a_unity == null)
                throw new ArgumentNullException(nameof(a_unity));
            if (string.IsNullOrEmpty(a_filePath))
                throw new ArgumentNullException(nameof(a_filePath));

            var channel = a_unity.Resolve<IATClientDataTransferManager>().SharedChannel;
            var uri = new ATDataUri(ATCltDefines.Logging.FileTransferTypes.UploadBytes, Path.GetFileName(a_filePath));
            return channel.UploadFileAsync(uri, a_filePath, a_cancellationToken, a_progress);
        }
    }
}
