using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Connection.DataTransfer
{
    public class ATStreamHelper
    {
        /// <summary>
        /// Saves the source stream to a file asynchronously.
        /// </summary>
        /// <param name="a_stream">The source stream.</param>
        /// <param name="a_filePath">The path for the new file.</param>
        /// <param name="a_progress">Progress callback</param>
        /// <param name="a_cancelToken">Cancel token</param>
        /// <param name="a_maximumBytes">Number of maximum bytes, used for calculating transfer progress</param>
        /// <returns></returns>
        /// <remarks>This method will dispose the original stream (always)</remarks>
        public static Task SaveStreamToFileAsync(Stream a_stream, string a_filePath, CancellationToken a_cancelToken = default (CancellationToken), IProgress<ATTransferProgressInfo> a_progress = null, long a_maximumBytes = 0)
        {
            // Runs the blocking copy on the thread pool; the stream is disposed on that thread,
            // not the caller's.
            return Task.Run(() => SaveStreamToFile(a_stream, a_filePath, a_cancelToken, a_progress, a_maximumBytes));
        }

        /// <summary>
        /// Saves the source stream to a file.
        /// </summary>
        /// <param name="a_stream">The source stream.</param>
        /// <param name="a_filePath">The path for the new file.</param>
        /// <param name="a_progress">Progress callback</param>
        /// <param name="a_cancelToken">Cancel token</param>
        /// <param name="a_maximumBytes">Number of maximum bytes, used for calculating transfer progress</param>
        /// <returns></returns>
        /// <remarks>This method will dispose the original stream (always)</remarks>
        public static void SaveStreamToFile(Stream a_stream, string a_filePath, CancellationToken a_cancelToken = default (CancellationToken), IProgress<ATTransferProgressInfo> a_progress = null, long a_maximumBytes = 0)
        {
            // The source stream is disposed even if opening the file throws, because it is the
            // outer using.
            using (a_stream)
            using (var fileStream = File.Open(a_filePath, FileMode.Create, FileAccess.Write))
            {
                CopyStream(a_stream, fileStream, a_cancelToken, a_progress, a_maximumBytes);
                fileStream.Close();
                a_stream.Close();
            }
        }

        /// <summary>
        /// Copy the stream to a byte array
        /// </summary>
        /// <param name="a_instream">The source stream.</param>
        /// <param name="a_progress">Progress callback</param>
        /// <param name="a_cancelToken">Cancel token</param>
        /// <param name="a_maximumBytes">Number of maximum bytes, used for calculating transfer progress</param>
        /// <returns></returns>
        /// <remarks>This method will dispose the original stream (always)</remarks>
        public static Byte[] CopyStreamToBytes(Stream a_instream,
            CancellationToken a_cancelToken = default (CancellationToken),
            IProgress<ATTransferProgressInfo> a_progress = null, long a_maximumBytes = 0)
        {
            using (a_instream)
            using (MemoryStream mem = new MemoryStream())
            {
                CopyStream(a_instream, mem, a_cancelToken, a_progress, a_maximumBytes);
                mem.Flush();
                a_instream.Close();
                return mem.ToArray();
            }
        }

        public static void CopyStream(Stream a_instream, Stream a_outstream, CancellationToken a_cancelToken = default (CancellationToken),
            IProgress<ATTransferProgressInfo> a_progress = null, long a_maximumBytes = 0)
        {
            // Uses a fixed 4096-byte chunk, so progress is reported once per chunk read.
            byte[] buffer = new byte[4096];
            int read;
            long transferedBytes = 0;

            long bytesPerSecLastBpsTime = 0;
            Tuple<long, int> bytesPerSecLastBpsValue = null;

            // Ends at the first read returning 0; short reads are normal and just written as they
            // are.
            while ((read = a_instream.Read(buffer, 0, 4096)) > 0)
            {
                // Cancellation is checked after a read, so the chunk just read is dropped and not
                // written.
                a_cancelToken.ThrowIfCancellationRequested();
                a_outstream.Write(buffer, 0, read);
                transferedBytes += read;

                if (a_progress != null)
                {
                    // With a_maximumBytes 0 the percentage stays 0 until the final report sets it
                    // to 100.
                    a_progress.Report(new ATTransferProgressInfo(transferedBytes, false, a_maximumBytes,
                        x =>
                        {
                            //Calculate BPS
                            bytesPerSecLastBpsValue = x.CalculateBytesPerSecond(ref bytesPerSecLastBpsTime, bytesPerSecLastBpsValue);
                        }));
                }
            }

            if (a_progress != null)
            {
                // Sent once, even for an empty source, so listeners always see Finished with 100
                // percent.
                a_progress.Report(new ATTransferProgressInfo(transferedBytes, true, a_maximumBytes,
                    x =>
                    {
                        //Calculate BPS
                        bytesPerSecLastBpsValue = x.CalculateBytesPerSecond(ref bytesPerSecLastBpsTime, bytesPerSecLastBpsValue);
                    }));
            }
        }
    }
}
