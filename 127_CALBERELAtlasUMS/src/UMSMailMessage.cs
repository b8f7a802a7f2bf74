/*
 * Turns a MailItem into a LumiSoft MIME message and uploads its bytes through the shared channel
 * of the data transfer manager resolved from the Unity container, either blocking (Send) or
 * awaited (SendAsync). The two GetMessageAsync overloads go the other way: they read the current
 * user's Guid from the resolved connection state and build a data name from the download prefix, a
 * message id and that Guid. They then return whatever stream the same shared channel gives back.
 * Failures inside the try blocks become an error text plus false or null, while argument checks
 * throw to the caller.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using LumiSoft.Net.Mail;
using LumiSoft.Net;
using LumiSoft.Net.MIME;
using Unity;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Connection.DataTransfer;
using CALBEREL.Atlas.MessageStore;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// A class for sending e-mails, modified from DSPMailMessage
    /// Note: the sender class has no sub comps!
    /// </summary>
    
    public static class UMSMailMessage
    {
        /// <summary>
        /// Prefix of the data name used by both GetMessageAsync overloads; uploads use their own
        /// literal prefix instead.
        /// </summary>
        private const string sm_DownloadStreamUri = "UMSModule.DownloadStream";

        /// <summary>
        /// Blocking send that returns true only after the upload task has finished. A null a_mail
        /// throws before the try, but any later failure, including a failed Resolve, yields false
        /// and the exception message in a_error.
        /// </summary>
        public static bool Send(IUnityContainer a_container, MailItem a_mail, out string a_error)
        {
            a_error = string.Empty;

            #region paranet test
            if (a_mail == null)
            {
                throw new ArgumentNullException("a_mail");
            }
            #endregion

            try
            {
                // The MailItem-to-MIME conversion is shared with SendAsync, so both paths upload
                // the same bytes for the same item.
                Mail_Message message = MailSenderHelper.CreateMailMessageFromMailItem(a_mail);

                IATClientDataTransferManager clientDataTransferManager = a_container.Resolve<IATClientDataTransferManager>();
                IATClientDataTransferAutoChannel clientDataTransferAutoChannel = clientDataTransferManager.SharedChannel;
                // A new Guid as the second part gives every upload a distinct data name, even when
                // the same mail is sent twice. The body is the whole message serialized with UTF-8
                // as the charset argument.
                Task uploadTask = clientDataTransferAutoChannel.UploadBytesAsync(new ATDataUri("UMSModule.UploadBytes", Guid.NewGuid().ToString()), message.ToByte(null, Encoding.UTF8));
                // Wait rethrows a faulted upload as an AggregateException, so a_error then holds
                // the aggregate's message rather than the inner one.
                uploadTask.Wait();

                return true;
            }
            catch (Exception e)
            {
                a_error = e.Message;

                return false;
            }
        }

        /// <summary>
        /// Same conversion and upload as Send, but with no try block: the null check and every
        /// later failure surface as exceptions to whoever awaits the task.
        /// </summary>
        public async static Task SendAsync(IUnityContainer a_container, MailItem a_mail)
        {
            #region paranet test
            if (a_mail == null)
            {
                throw new ArgumentNullException("a_mail");
            }
            #endregion

            Mail_Message message = MailSenderHelper.CreateMailMessageFromMailItem(a_mail);

            IATClientDataTransferManager clientDataTransferManager = a_container.Resolve<IATClientDataTransferManager>();
            IATClientDataTransferAutoChannel clientDataTransferAutoChannel = clientDataTransferManager.SharedChannel;
            await clientDataTransferAutoChannel.UploadBytesAsync(new ATDataUri("UMSModule.UploadBytes", Guid.NewGuid().ToString()), message.ToByte(null, Encoding.UTF8)).ContinueWithThreadPool(false);
        }

        /// <summary>
        /// Returns imap email from imap serve as ATReadWriteMemoryStream. Name of email is like "UMSModule_DownloadStream_imapId_Guid" 
        /// Function return email only from communitycenter of current logged logged user
        /// </summary>
        /// <param name="a_container">The container.</param>
        /// <param name="a_imapId">The imap identifier.</param>
        /// <param name="a_error">The error.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">a_container</exception>
        public static ATReadWriteMemoryStream GetMessageAsync(IUnityContainer a_container, int a_imapId, out string a_error)
        {
            a_error = string.Empty;

            #region paranet test
            if (a_container == null)
            {
                throw new ArgumentNullException("a_container");
            }
            #endregion

            try
            {
                // The current user's Guid is part of the data name, so the same id gives a
                // different name for another logged-in user.
                IATClientConnectionStateInfo atClientConnectionStateInfo = a_container.Resolve<IATClientConnectionStateInfo>();
                ATGuid userGuid = atClientConnectionStateInfo.UserInfo.Guid;

                IATClientDataTransferManager clientDataTransferManager = a_container.Resolve<IATClientDataTransferManager>();
                IATClientDataTransferAutoChannel clientDataTransferAutoChannel = clientDataTransferManager.SharedChannel;

                // For a_imapId 42 the name is built from sm_DownloadStreamUri, "42" and the text
                // of the user Guid.
                ATDataUri dataName = new ATDataUri(sm_DownloadStreamUri, a_imapId.ToString(), userGuid.ToString());

                // The result of DownloadStreamAsync is passed straight back unchecked; if the call
                // throws, the catch below returns null instead.
                return clientDataTransferAutoChannel.DownloadStreamAsync(dataName);
            }
            catch (Exception e)
            {
                a_error = e.Message;

                return null;
            }
        }

        /// <summary>
        /// Returns imap email from imap serve as ATReadWriteMemoryStream. Name of email is like "UMSModule_DownloadStream_LumiMessageId_Guid" 
        /// Function return email only from communitycenter of current logged logged user
        /// </summary>
        /// <param name="a_container">The container.</param>
        /// <param name="a_lumiMessageId">The lumi message identifier of email. LumiMessageId_1.eml</param>
        /// <param name="a_error">The error.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">a_container</exception>
        public static ATReadWriteMemoryStream GetMessageAsync(IUnityContainer a_container, string a_lumiMessageId, out string a_error)
        {
            a_error = string.Empty;

            #region paranet test
            if (a_container == null)
            {
                throw new ArgumentNullException("a_container");
            }
            // Checked before the try, so an empty id throws ArgumentException to the caller
            // instead of being reported through a_error.
            if (string.IsNullOrEmpty(a_lumiMessageId))
            {
                throw new ArgumentException("a_lumiMessageId can't be null or empty");
            }
            #endregion

            try
            {
                IATClientConnectionStateInfo atClientConnectionStateInfo = a_container.Resolve<IATClientConnectionStateInfo>();
                ATGuid userGuid = atClientConnectionStateInfo.UserInfo.Guid;

                IATClientDataTransferManager clientDataTransferManager = a_container.Resolve<IATClientDataTransferManager>();
                IATClientDataTransferAutoChannel clientDataTransferAutoChannel = clientDataTransferManager.SharedChannel;

                // Differs from the int overload only in this middle part, which takes the message
                // id string unchanged.
                ATDataUri dataName = new ATDataUri(sm_DownloadStreamUri, a_lumiMessageId, userGuid.ToString());

                return clientDataTransferAutoChannel.DownloadStreamAsync(dataName);
            }
            catch (Exception e)
            {
                a_error = e.Message;

                return null;
            }
        }
    }
}
