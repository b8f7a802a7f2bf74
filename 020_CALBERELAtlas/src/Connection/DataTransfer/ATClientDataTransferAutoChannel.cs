using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Connection.DataTransfer
{
  /// <summary>
  /// The ATClientDataTransferAutoChannel allows the client side to do asynchron DataTransferActions using the AT_Dataservice.
  /// Serveral streams will send in an interlacing way.
  /// </summary>
  internal class ATClientDataTransferAutoChannel : ATClientDataTransferAutoChannelBase, IATClientDataTransferAutoChannel, IDisposable
  {
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="ATClientDataTransferAutoChannel" /> class.
    /// </summary>
    /// <param name="a_connectorDataTransferChannelFactory">The DataTransfer channel factory.</param>
    /// <param name="a_maxConcurrencyTransfers">The maximum concurrently running transfer task.</param>
    /// <param name="a_idleTimespan">The max idle timespan a channel is alive, before close the opened channel for communicating with the AT_Dataservice.</param>
    internal ATClientDataTransferAutoChannel(IATClientDataTransferChannelFactory a_connectorDataTransferChannelFactory, int a_maxConcurrencyTransfers, TimeSpan a_idleTimespan) :
      base(a_connectorDataTransferChannelFactory, a_maxConcurrencyTransfers, a_idleTimespan)
    {
    }

    #endregion

    #region Download methods

    /// <summary>
    /// Downloads a file from specific data uri, writes it into the destination file, while monitoring the process.
    /// </summary>
    /// <param name="a_dataUri">The data URI.</param>
    /// <param name="a_destinationFile">The destination file or empty.</param>
    /// <param name="a_cancellationToken">The cancellation token.</param>
    /// <param name="a_progress">The progress monitoring instance.</param>
    /// <returns>The task..</returns>
    public Task DownloadFileAsync(
        ATDataUri a_dataUri,
        string a_destinationFile,
        CancellationToken a_cancellationToken = default,
        IProgress<ATTransferProgressInfo> a_progress = null)
    {
      // When the URI already carries its content, no channel is used and the bytes are written to
      // the file straight from memory on a pool thread.
      if (a_dataUri.HasContent)
      {
        // content is set in data uri, use it
        return Task.Run(() =>
        {
          MemoryStream readableStream = new MemoryStream(a_dataUri.Content);
          ATStreamHelper.SaveStreamToFile(readableStream, a_destinationFile, a_cancellationToken, a_progress, a_dataUri.DownloadDataSize);
        });
      }

      // Otherwise the transfer is queued in the base class and the file is written from the
      // received stream inside the handler, so the returned task completes only after the file is
      // saved.
      return DownloadStreamAsync(a_dataUri, (a_uri, a_stream, a_state) =>
      {
        ATStreamHelper.SaveStreamToFile(a_stream, a_destinationFile, a_cancellationToken, a_progress, a_dataUri.DownloadDataSize);
      });
    }

    /// <summary>
    /// Downloads the bytes from specific data uri.
    /// </summary>
    /// <param name="a_dataUri">The data URI.</param>
    /// <param name="a_cancellationToken">The cancellation token.</param>
    /// <param name="a_progress">The progress monitoring instance.</param>
    /// <returns><see cref="Task&lt;T&gt;" />The result bytes.</returns>
    public Task<byte[]> DownloadBytesAsync(ATDataUri a_dataUri, CancellationToken a_cancellationToken = default, IProgress<ATTransferProgressInfo> a_progress = null)
    {
      if (a_dataUri.HasContent)
      {
        // content is set in data uri, use it
        return Task.Run(() =>
        {
          RaiseFinishedProgressInfo(a_progress, a_dataUri.Content.Length);
          return a_dataUri.Content;
        });
      }

      // The handler stores its result in the state object, which is the transfer task itself, so
      // the bytes can be read back from State once the queued task has completed.
      DownloadTask transferTask = new DownloadTask
      {
        DataUri = a_dataUri,
        HandleDownload = (a_uri, a_stream, a_state) =>
        {
          byte[] result = ATStreamHelper.CopyStreamToBytes(a_stream, a_cancellationToken, a_progress, a_dataUri.DownloadDataSize);
          if (a_state != null)
          {
            a_state.State = result;
          }
        }
      };

      Task t = QueueTask(transferTask);

      // Waiting happens on a pool thread so the caller gets a task at once; cancelling the token
      // ends the wait and cancels the returned task, not necessarily the queued transfer.
      return Task.Run(() =>
      {
        t.Wait(a_cancellationToken);
        // If the handler never ran or failed, State is not a byte array and the result is null.
        return transferTask.State as byte[];
      }, a_cancellationToken);
    }

    /// <summary>
    /// Downloads the stream from specific data uri.
    /// </summary>
    /// <param name="a_dataUri">The data URI.</param>
    /// <param name="a_cancellationToken">The cancellation token.</param>
    /// <param name="a_progress">The progress monitoring instance.</param>
    /// <returns><see cref="ATReadWriteMemoryStream" />The stream instance.</returns>
    /// <exception cref="ATConnectionException">On fatal data connection errors</exception>
    public ATReadWriteMemoryStream DownloadStreamAsync(ATDataUri a_dataUri, CancellationToken a_cancellationToken = default, IProgress<ATTransferProgressInfo> a_progress = null)
    {
      // The stream is returned before any data arrives; the caller reads it while the download
      // writes into it.
      ATReadWriteMemoryStream outstream;
      if (a_dataUri.HasContent)
      {
        // content is set in data uri, use it
        outstream = new ATReadWriteMemoryStream(a_dataUri.Content, true);
        // Pre-filled content is complete, so readers must see end of stream at once instead of
        // waiting for the writer timeout.
        outstream.SetWritingFinished();
        RaiseFinishedProgressInfo(a_progress, a_dataUri.Content.Length);
      }
      else
      {
        outstream = new ATReadWriteMemoryStream();

        Task downloadTask = DownloadStreamAsync(a_dataUri, (a_uri, a_stream, a_state) =>
        {
          // A failure while copying is stored on the stream, so the reader gets it on its next
          // zero-byte read rather than losing it on a background thread.
          try
          {
            ATStreamHelper.CopyStream(a_stream, outstream, a_cancellationToken, a_progress, a_dataUri.DownloadDataSize);
          }
          catch (Exception ex)
          {
            outstream.SetReadException(new ATConnectionException(ResX.Ids_Connection_DataTransfer_ErrorObj(ex.Message), ex));
          }
          finally
          {
            // Writing is always marked finished, even on failure, so a waiting reader is released.
            outstream.SetWritingFinished();
          }
        });

        // This watcher covers failures outside the handler, such as a channel error before the
        // handler ran, which would otherwise leave the reader waiting until the timeout with no
        // error.
        Task.Run(async () =>
        {
          try
          {
            await downloadTask.ContinueWithThreadPool(false);
          }
          catch (Exception)
          {
            // avoid "unobserved task" warning
            // exception is handled below
          }

          // Only the first inner message goes into the text; the full aggregate is kept as the
          // inner exception.
          if (downloadTask.IsFaulted)
          {
            string innerMessage = GetInnerExceptionText(downloadTask.Exception);
            outstream.SetReadException(new ATConnectionException(ResX.Ids_Connection_DataTransfer_ErrorObj(innerMessage), downloadTask.Exception));
          }

          // Marking finished twice is harmless because the event only stays set.
          outstream.SetWritingFinished();
        });
      }

      return outstream;
    }

    #endregion

    #region Upload methods

    /// <summary>
    /// Uploads data from a stream to specific data uri.
    /// </summary>
    /// <param name="a_dataUri">The data URI.</param>
    /// <param name="a_stream">The stream that contains the data.</param>
    /// <param name="a_cancellationToken">The cancellation token.</param>
    /// <param name="a_progress">The progress monitoring instance.</param>
    /// <returns><see cref="Task" />The task.</returns>
    public Task UploadStreamAsync(
        ATDataUri a_dataUri,
        Stream a_stream,
        CancellationToken a_cancellationToken = default,
        IProgress<ATTransferProgressInfo> a_progress = null)
    {
      // The caller's stream is wrapped with false, unlike the byte and file overloads which pass
      // true for streams they created themselves.
      return UploadStreamAsync(a_dataUri, (a_uri, a_o) => new ATUploadProgressStream(a_stream, a_cancellationToken, a_progress, false));
    }

    /// <summary>
    /// Uploads the bytes to specific data uri.
    /// </summary>
    /// <param name="a_dataUri">The data URI.</param>
    /// <param name="a_source">The payload bytes to upload.</param>
    /// <param name="a_cancellationToken">The cancellation token.</param>
    /// <param name="a_progress">The progress monitoring instance.</param>
    /// <returns><see cref="Task" />The task.</returns>
    public Task UploadBytesAsync(ATDataUri a_dataUri, byte[] a_source, CancellationToken a_cancellationToken = default, IProgress<ATTransferProgressInfo> a_progress = null)
    {
      return UploadStreamAsync(a_dataUri, (a_uri, a_o) => new ATUploadProgressStream(new MemoryStream(a_source), a_cancellationToken, a_progress, true));
    }

    /// <summary>
    /// Uploads the file to specific data uri.
    /// </summary>
    /// <param name="a_dataUri">The data URI.</param>
    /// <param name="a_sourceFile">The source file.</param>
    /// <param name="a_cancellationToken">The cancellation token.</param>
    /// <param name="a_progress">The progress monitoring instance.</param>
    /// <returns><see cref="Task" />The task.</returns>
    public Task UploadFileAsync(
        ATDataUri a_dataUri,
        string a_sourceFile,
        CancellationToken a_cancellationToken = default,
        IProgress<ATTransferProgressInfo> a_progress = null)
    {
      // The file is opened only when the factory is called, so a missing file fails the upload
      // task rather than this call.
      return UploadStreamAsync(a_dataUri, (a_uri, a_o) => new ATUploadProgressStream(File.OpenRead(a_sourceFile), a_cancellationToken, a_progress, true));
    }

    #endregion

    #region Helper methods

    /// <summary>
    /// An empty string is returned for a null or empty aggregate, so the message formatter always
    /// gets a string.
    /// </summary>
    private string GetInnerExceptionText(AggregateException a_aggregateException)
    {
      if (a_aggregateException != null && a_aggregateException.InnerExceptions != null && a_aggregateException.InnerExceptions.Count > 0)
      {
        return a_aggregateException.InnerExceptions[0].Message;
      }

      return string.Empty;
    }

    private static void RaiseFinishedProgressInfo(IProgress<ATTransferProgressInfo> a_progress, long a_totalTransferedBytes)
    {
      if (a_progress == null)
      {
        return;
      }

      // A single report marks completion with the full byte count, because no incremental progress
      // exists for content already in memory.
      a_progress.Report(new ATTransferProgressInfo(a_totalTransferedBytes, true, 0L, null));
    }

    #endregion
  }
}
