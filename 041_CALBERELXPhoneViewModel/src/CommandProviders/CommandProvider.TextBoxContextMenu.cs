/*
 * Implements the undo, cut, copy, paste, delete and select-all commands for the text box a context
 * menu was opened on. Each command has an Execute and a CanExecute method, and both fetch the
 * TextBoxBase stored under ContextMenuTarget in the command data. CanExecute decides whether the
 * menu item is enabled. Execute acts on the WPF control directly, except paste, which is forwarded
 * as a messenger message. Every method catches and logs exceptions at TRACE level, and the Execute
 * methods always complete with true.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Classes.CommonDeclarations;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Messaging;
using Color = System.Windows.Media.Color;
using CALBEREL.XPhone.ViewModel.MessengerArgs;
using System.Windows;
using Application = System.Windows.Application;


namespace CALBEREL.XPhone.ViewModel.CommandProviders
{
    /// <summary>
    /// Implementing member commands
    /// </summary>
    public partial class CommandProvider
    {
        #region IC: Chat: ContextMenu
        #region IC: Commands

        #region Undo

        /// <summary>
        /// Executes Undo
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static Task ExecuteUndo(IATCommandData commandData)
        {
            try
            {
                // CanUndo is checked again here rather than relying on CanExecuteUndo having run
                // first.
                if (commandData.GetToolbarData(ContextMenuTarget, out TextBoxBase textBox, false) && textBox != null && textBox.CanUndo)
                {
                    textBox.Undo();
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex);
            }

            // Completes with true even when nothing was undone.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Undo Enabled?
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static bool CanExecuteUndo(IATCommandData commandData)
        {
            try
            {
                // Enabled only for a text box that has undo history.
                return commandData.GetToolbarData(ContextMenuTarget, out TextBoxBase textBox, false) && textBox != null && textBox.CanUndo;
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex);
            }

            return false;
        }
        #endregion

        #region Cut

        /// <summary>
        /// Executes Cut
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static Task ExecuteCut(IATCommandData commandData)
        {
            try
            {
                if (commandData.GetToolbarData(ContextMenuTarget, out TextBoxBase textBox, false) && textBox != null)
                {

                    // Only TextBox and RichTextBox are handled; any other TextBoxBase subtype is
                    // left unchanged.
                    if (textBox is TextBox tbox)
                    {
                        tbox.Cut();
                    }
                    else if (textBox is RichTextBox rbox)
                    {
                        rbox.Cut();
                    }
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Can Execute Cut
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static bool CanExecuteCut(IATCommandData commandData)
        {
            try
            {
                // IsSelectionActive is true only when the box has focus and contains selected
                // text, so cut is disabled without a selection.
                return commandData.GetToolbarData(ContextMenuTarget, out TextBoxBase textBox, false) && textBox != null && textBox.IsSelectionActive;
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex);
            }

            return false;
        }
        #endregion

        #region Copy

        /// <summary>
        /// Executes Copy
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static Task ExecuteCopy(IATCommandData commandData)
        {
            try
            {
                if (commandData.GetToolbarData(ContextMenuTarget, out TextBoxBase textBox, false) && textBox != null)
                {
                    // The same type split as cut, so other TextBoxBase subtypes copy nothing.
                    if (textBox is TextBox tbox)
                    {
                        tbox.Copy();
                    }
                    else if (textBox is RichTextBox rbox)
                    {
                        rbox.Copy();
                    }
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Can Execute Copy
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static bool CanExecuteCopy(IATCommandData commandData)
        {
            try
            {
                // Copy is enabled under the same condition as cut.
                return commandData.GetToolbarData(ContextMenuTarget, out TextBoxBase textBox, false) && textBox != null && textBox.IsSelectionActive;
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex);
            }

            return false;
        }
        #endregion

        #region Paste

        /// <summary>
        ///  Executes Paste
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static Task ExecutePaste(IATCommandData commandData)
        {
            try
            {
                if (commandData.GetToolbarData(ContextMenuTarget, out TextBoxBase textBox, false) && textBox != null)
                {
                    // The paste itself is not done here. The text box is sent in a
                    // TextBoxContextMenuExecutePasteMessage, and whatever recipient is registered
                    // for that message decides how to paste.
                    Messenger.Default.Send(new TextBoxContextMenuExecutePasteMessage(textBox));
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Can Execute Paste
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static bool CanExecutePaste(IATCommandData commandData)
        {
            // Paste is always enabled, regardless of the target or of what the clipboard holds.
            return true;
        }

        private static bool CanExecutePasteExecute(IATCommandData commandData)
        {
            // Returns false for any command data, so whatever this gates is never enabled.
            return false;
        }
        #endregion

        #region Delete

        /// <summary>
        ///  Executes Delete
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static Task ExecuteDelete(IATCommandData commandData)
        {
            try
            {
                if (commandData.GetToolbarData(ContextMenuTarget, out TextBoxBase textBox, false) && textBox != null)
                {
                    // Assigning an empty string replaces the selection with nothing. With no
                    // selection, the text stays as it was.
                    if (textBox is TextBox tbox)
                    {
                        // Delete removes only the selected text.
                        tbox.SelectedText = string.Empty;
                    }
                    else if (textBox is RichTextBox rbox)
                    {
                        // Clearing the selection text removes only the selected content.
                        rbox.Selection.Text = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed delete is logged and still reported as true.
                MasterViewModel.Instance.Logger.TRACE(ex);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Can Execute Delete
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static bool CanExecuteDelete(IATCommandData commandData)
        {
            try
            {
                return commandData.GetToolbarData(ContextMenuTarget, out TextBoxBase textBox, false) && textBox != null && textBox.IsSelectionActive;
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex);
            }

            return false;
        }
        #endregion

        #region Select All
        
        /// <summary>
        /// Executes Select All
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static Task ExecuteSelectAll(IATCommandData commandData)
        {
            try
            {
                if (commandData.GetToolbarData(ContextMenuTarget, out TextBoxBase textBox, false) && textBox != null)
                {
                    // SelectAll is called on the TextBoxBase itself, so unlike cut, copy and
                    // delete it works for every subtype.
                    textBox.SelectAll();
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex);
            }

            return Task.FromResult(true);
        }
        
        /// <summary>
        /// Can Execute SelectAll
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        private static bool CanExecuteSelectAll(IATCommandData commandData)
        {
            try
            {
                // This uses the same condition as copy, so Select All is enabled only when some
                // text is already selected in a focused box.
                return commandData.GetToolbarData(ContextMenuTarget, out TextBoxBase textBox, false) && textBox != null && textBox.IsSelectionActive;
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex);
            }

            return false;
        }
        #endregion

        #endregion
        #endregion
    }
}
