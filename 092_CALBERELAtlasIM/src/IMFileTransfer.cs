/*
 * Moves IM attachment content to and from the server over the shared data-transfer channel, which
 * is resolved from the Unity container on each call. Every call builds an ATDataUri from a
 * transfer type, the attachment's file GUID and, for downloads, the current user's GUID. It then
 * hands the URI to the channel method that matches the source or target kind: a file path, a byte
 * array or a stream. The synchronous methods block on the asynchronous ones, and DownloadAsync
 * picks the channel method from its type argument.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Connection.DataTransfer;
using CALBEREL.Atlas.TPL;
using Unity;
using IConAtUnityMgr = CALBEREL.Atlas.Connection.DataTransfer.IATClientDataTransferManager;

namespace CALBEREL.Atlas.IM
{
    public static class IMFileTransfer
    {
        public static void Upload(IUnityContainer a_unity,
                                  IMAttachment a_attachment,
                                  Object a_source)
        {
            // Blocks the calling thread until the upload ends; as with Task.Wait, a failure
            // arrives wrapped in an AggregateException.
            UploadAsync(a_unity, a_attachment, a_source).Wait();
        }

        public static Task UploadAsync(IUnityContainer a_unity,
                                       IMAttachment a_attachment,
                                       Object a_source,
                                       CancellationToken a_cancellationToken = default,
                                       IProgress<ATTransferProgressInfo> a_progress = default)
        {
            // The method is not async, so a null argument throws directly to the caller instead of
            // through a returned task.
            if (a_unity == null)
                throw new ArgumentNullException("a_unity");
            if (a_attachment == null)
                throw new ArgumentNullException("a_attachment");
            if (a_source == null)
                throw new ArgumentNullException("a_source");

            var channel = a_unity.Resolve<IConAtUnityMgr>().SharedChannel;
            // Uploads leave the third URI part empty; downloads put the user GUID there.
            var uri     = new ATDataUri(IMCltDefines.FileTransferTypes.UploadBytes, a_attachment.FileGuid.ToString(), "");

            // Dispatch goes by the runtime type of a_source: a String goes to UploadFileAsync, a
            // byte array to UploadBytesAsync and any Stream to UploadStreamAsync. Any other type
            // throws ArgumentOutOfRangeException.
            switch (a_source) {
                case String _:
                    return channel.UploadFileAsync(uri, (String) a_source, a_cancellationToken, a_progress);

                case Byte[] _:
                    return channel.UploadBytesAsync(uri, (Byte[]) a_source, a_cancellationToken, a_progress);

                case Stream _:
                    return channel.UploadStreamAsync(uri, (Stream) a_source, a_cancellationToken, a_progress);

                default:
                    throw new ArgumentOutOfRangeException("a_source", "Invalid type of source");
            }
        }

        public static void DownloadFile(IUnityContainer a_unity,
                                        IMAttachment a_attachment,
                                        String a_fileName)
        {
            // Blocks like Upload; errors arrive wrapped in an AggregateException.
            DownloadFileAsync(a_unity, a_attachment, a_fileName).Wait();
        }

        public static Byte[] DownloadBytes(IUnityContainer a_unity,
                                           IMAttachment a_attachment)
        {
            // Reading Result blocks until the bytes arrive and rethrows a failure wrapped in an
            // AggregateException.
            return DownloadBytesAsync(a_unity, a_attachment).Result;
        }

        public static Task DownloadFileAsync(IUnityContainer a_unity,
                                             IMAttachment a_attachment,
                                             String a_fileName,
                                             CancellationToken a_cancellationToken = default,
                                             IProgress<ATTransferProgressInfo> a_progress = default)
        {
            if (a_unity == null)
                throw new ArgumentNullException("a_unity");
            if (a_attachment == null)
                throw new ArgumentNullException("a_attachment");

            // The current user's GUID from the connection state goes into the URI. a_fileName is
            // not checked here and goes straight to the channel.
            var userGuid = a_unity.Resolve<IATClientConnectionStateInfo>().UserInfo.Guid;
            var channel  = a_unity.Resolve<IConAtUnityMgr>().SharedChannel;

            // Every download variant uses the DownloadStream transfer type and passes the
            // attachment's Size as DownloadDataSize; only the channel method differs.
            var uri = new ATDataUri(IMCltDefines.FileTransferTypes.DownloadStream, a_attachment.FileGuid.ToString(), userGuid.ToString()) { DownloadDataSize = a_attachment.Size };

            return channel.DownloadFileAsync(uri, a_fileName, a_cancellationToken, a_progress);
        }

        public static Task<Byte[]> DownloadBytesAsync(IUnityContainer a_unity,
                                                      IMAttachment a_attachment,
                                                      CancellationToken a_cancellationToken = default,
                                                      IProgress<ATTransferProgressInfo> a_progress = default)
        {
            if (a_unity == null)
                throw new ArgumentNullException("a_unity");
            if (a_attachment == null)
                throw new ArgumentNullException("a_attachment");

            var userGuid = a_unity.Resolve<IATClientConnectionStateInfo>().UserInfo.Guid;
            var channel  = a_unity.Resolve<IConAtUnityMgr>().SharedChannel;

            var uri = new ATDataUri(IMCltDefines.FileTransferTypes.DownloadStream, a_attachment.FileGuid.ToString(), userGuid.ToString()) { DownloadDataSize = a_attachment.Size };

            return channel.DownloadBytesAsync(uri, a_cancellationToken, a_progress);
        }

        public static ATReadWriteMemoryStream DownloadAsyncStream(IUnityContainer a_unity,
                                                                  IMAttachment a_attachment,
                                                                  CancellationToken a_cancellationToken = default,
                                                                  IProgress<ATTransferProgressInfo> a_progress = default)
        {
            if (a_unity == null)
                throw new ArgumentNullException("a_unity");
            if (a_attachment == null)
                throw new ArgumentNullException("a_attachment");

            var userGuid = a_unity.Resolve<IATClientConnectionStateInfo>().UserInfo.Guid;
            var channel  = a_unity.Resolve<IConAtUnityMgr>().SharedChannel;

            var uri = new ATDataUri(IMCltDefines.FileTransferTypes.DownloadStream, a_attachment.FileGuid.ToString(), userGuid.ToString()) { DownloadDataSize = a_attachment.Size };

            // The stream comes back as soon as the download starts, without waiting for writing to
            // finish. DownloadAsync with a Stream type waits first.
            return channel.DownloadStreamAsync(uri, a_cancellationToken, a_progress);
        }

        /// <summary>
        /// The download form is chosen from T, not from a_target. For String, a_target is the
        /// destination file name and is returned unchanged after the download. For byte arrays and
        /// stream types, a_target must be null and the downloaded data is returned.
        /// </summary>
        public static async Task<T> DownloadAsync<T>(IUnityContainer a_unity,
                                                     IMAttachment a_attachment,
                                                     Object a_target,
                                                     CancellationToken a_cancellationToken = default,
                                                     IProgress<ATTransferProgressInfo> a_progress = default)
            where T : class
        {
            if (a_unity == null)
                throw new ArgumentNullException("a_unity");
            if (a_attachment == null)
                throw new ArgumentNullException("a_attachment");

            var userGuid = a_unity.Resolve<IATClientConnectionStateInfo>().UserInfo.Guid;
            var connAtMgr = a_unity.Resolve<IConAtUnityMgr>();
            var channel = connAtMgr.SharedChannel;
            var dataUri = new ATDataUri(IMCltDefines.FileTransferTypes.DownloadStream, a_attachment.FileGuid.ToString(), userGuid.ToString()) { DownloadDataSize = a_attachment.Size };

            switch (typeof(T)) {
                case Type type when type == typeof(String):
                    // Awaiting the download lets its own error or cancellation reach the caller.
                    await channel.DownloadFileAsync(dataUri, (String) a_target, a_cancellationToken, a_progress).ContinueWithThreadPool();
                    return (T)a_target;

                case Type type when type == typeof(Byte[]):
                    // A non-null target is rejected because the bytes are returned, not written
                    // into it.
                    if (a_target != null)
                        throw new ArgumentOutOfRangeException("a_target", "Target should be null");
                    return (T) (Object) await channel.DownloadBytesAsync(dataUri, a_cancellationToken, a_progress).ContinueWithThreadPool();

                // Matches Stream and any type derived from it.
                case { } type when typeof(Stream).IsAssignableFrom(type):
                    if (a_target != null)
                        throw new ArgumentOutOfRangeException("a_target", "Target should be null");
                    var ret = channel.DownloadStreamAsync(dataUri, a_cancellationToken, a_progress);
                    // Waits until the channel has finished writing into the returned stream, so
                    // the caller gets the full content; the wait uses the same cancellation token
                    // as the download.
                    await ret.WaitForFinishedWritingAsync(a_cancellationToken).ContinueWithThreadPool();
                    return (T) (Object) ret;
                default:
                    // Any other T is rejected here, after the user GUID and channel have already
                    // been resolved.
                    throw new ArgumentOutOfRangeException("a_target", "Invalid type of target");
            }
        }
    }
}
