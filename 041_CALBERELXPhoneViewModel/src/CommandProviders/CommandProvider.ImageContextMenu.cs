/*
 * Implements the chat context-menu commands for images: cut, copy, paste and delete. Every command
 * starts from the Image stored under ContextMenuTarget in the command data.
 * GetChatTextBoxUserControl then asks, over the MvvmLight messenger, for the chat text box that
 * contains that image. Cut, paste and delete are enabled only when such a box exists and is not
 * read-only. Copy also handles images in received chat items by downloading the attachment and
 * putting the decoded bitmap on the clipboard. Exceptions are caught and logged, never rethrown.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Classes.CommonDeclarations;
using CALBEREL.XPhone.Interfaces;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using System.Windows.Media.Imaging;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewModel.CommandProviders
{
    /// <summary>
    /// Implementing image context menu commands
    /// </summary>
    public partial class CommandProvider
    {
        #region IC: Chat: ContextMenu
        #region IC: Commands

        /// <summary>
        /// Can Execute Cut Image
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static bool CanExecuteCutImage(IATCommandData commandData)
        {
            // Enabled only when the image sits in a chat text box that is not read-only.
            return IsEditableChatTextBox(commandData);
        }
        
        /// <summary>
        /// Executes Cut Image
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static Task ExecuteCutImage(IATCommandData commandData)
        {
            try
            {
                // Null when the context target is not an image or no chat text box was found
                // around it.
                var chatTextBoxUserControl = GetChatTextBoxUserControl(commandData);
                if (chatTextBoxUserControl != null)
                {
                    // The clipboard is set before the image is cleared. If SetImage throws, the
                    // image stays in the box and the catch makes the method return false.
                    Clipboard.SetImage(chatTextBoxUserControl.Attachment.BitmapSource);
                    chatTextBoxUserControl.ClearImage();

                    // True only when the image was both copied and cleared; a missing control or
                    // an exception gives false.
                    return Task.FromResult(true);
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex);
            }

            return Task.FromResult(false);
        }

        /// <summary>
        /// Can Execute Copy Image
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static bool CanExecuteCopyImage(IATCommandData commandData)
        {
            try
            {
                // Unlike cut, copy needs only an image target, so it is also enabled for images
                // outside the editor, such as received chat items. An exception gives false.
                return commandData.GetToolbarData(ContextMenuTarget, out Image image, false) && image != null;
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex);
            }

            return false;
        }

        /// <summary>
        ///  Executes Copy Image
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static async Task ExecuteCopyImage(IATCommandData commandData)
        {
            try
            {
                var chatTextBoxUserControl = GetChatTextBoxUserControl(commandData);
                if (chatTextBoxUserControl != null)
                {
                    // An image in the editor is copied from its local bitmap without any download.
                    Clipboard.SetImage(chatTextBoxUserControl.Attachment.BitmapSource);
                    return;
                }

                // recived chat item
                if (commandData.GetToolbarData(ContextMenuTarget, out Image imgControl, false) && imgControl != null)
                {
                    // For any other image the DataContext is taken as the attachment. If it is not
                    // an XPChatAttachment, `as` yields null and the download returns without
                    // effect.
                    await DownloadAndOpenImage(imgControl.DataContext as XPChatAttachment);
                }
                
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex);
            }
        }
        
        /// <summary>
        /// Download attachment and show the image in Clipboard or external application
        /// </summary>
        /// <param name="chatAttachment"></param>
        private static async Task DownloadAndOpenImage(XPChatAttachment chatAttachment)
        {
            try
            {
                if (chatAttachment == null)
                {
                    return;
                }

                // The using block disposes the stream once the bitmap has been built, which is why
                // the image is decoded eagerly below.
                using (var attachmentContent = await chatAttachment.DownloadAsync<Stream>(null))
                {
                    // A null or zero-length download leaves the clipboard unchanged.
                    if (attachmentContent != null && attachmentContent.Length > 0)
                    {
                        var BSource = new BitmapImage();
                        BSource.BeginInit();
                        BSource.StreamSource = attachmentContent;
                        // OnLoad decodes the whole stream during EndInit, so the bitmap stays
                        // valid after the stream is disposed.
                        BSource.CacheOption = BitmapCacheOption.OnLoad;
                        BSource.EndInit();
                        // Freezing makes the bitmap read-only and usable from any thread before it
                        // goes to the clipboard.
                        BSource.Freeze();

                        Clipboard.SetImage(BSource);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures here are logged at ERROR level, while the other commands log at TRACE.
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Can Execute Paste Image
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static bool CanExecutePasteImage(IATCommandData commandData)
        {
            return IsEditableChatTextBox(commandData);
        }
        
        /// <summary>
        /// Executes Paste image
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static Task ExecutePasteImage(IATCommandData commandData)
        {
            try
            {
                var chatTextBoxUserControl = GetChatTextBoxUserControl(commandData);
                if (chatTextBoxUserControl != null)
                {
                    // The control performs the paste itself, reading the clipboard on its own
                    // terms.
                    chatTextBoxUserControl.PasteFromClipBoard();
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex);
            }

            // Completes with true even when no chat text box was found or the paste threw.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Can Execute Delete Image
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static bool CanExecuteDeleteImage(IATCommandData commandData)
        {
            return IsEditableChatTextBox(commandData);
        }
        
        /// <summary>
        /// Executes Delete Image
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static Task ExecuteDeleteImage(IATCommandData commandData)
        {
            try
            {
                var chatTextBoxUserControl = GetChatTextBoxUserControl(commandData);
                if (chatTextBoxUserControl != null)
                {
                    // Removes the image without touching the clipboard; a missing control gives
                    // false.
                    chatTextBoxUserControl.ClearImage();
                    return Task.FromResult(true);
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex);
            }

            return Task.FromResult(false);
        }
        #endregion

        #region Methods to reduce cyclomatic complexity
        
        /// <summary>
        /// Check if a chat texbox editable control exists and is editable
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static bool IsEditableChatTextBox(IATCommandData commandData)
        {
            try
            {
                var chatTextBoxUserControl = GetChatTextBoxUserControl(commandData);
                // A missing control or a read-only box both count as not editable; an exception
                // also gives false.
                return chatTextBoxUserControl != null && !chatTextBoxUserControl.ChatTextBoxReadOnly;
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex);
            }

            return false;
        }

        /// <summary>
        /// Find image in current visual tree and returns his ChatTextBoxUserControl, if exsits
        /// </summary>
        /// <param name="a_commandData"></param>
        /// <returns></returns>
        private static ICtrlChatTextBox GetChatTextBoxUserControl(IATCommandData a_commandData)
        {
            // The target must be an Image; any other element, or no target at all, yields null.
            if (a_commandData.GetToolbarData(ContextMenuTarget, out Image image, false) && image != null)
            {
                FrameworkElement userControl = null;
                // The finder reports its result through the callback. This relies on the recipient
                // invoking the callback during Send; if it never does, userControl stays null and
                // null is returned.
                Messenger.Default.Send(ControlFinderCallbackMessage.FindCtrlChatTextBox(image, _userControl => { userControl = _userControl; }));

                if (userControl != null)
                {
                    // The cast throws if the found element does not implement ICtrlChatTextBox;
                    // the callers catch and log that.
                    return (ICtrlChatTextBox)userControl;
                }
            }

            return null;
        }
        #endregion  
        #endregion
    }
}
