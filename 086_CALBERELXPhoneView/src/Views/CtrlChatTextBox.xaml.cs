/*
 * Holds the chat input and an Attachment dependency property bound to the DataContext, so a pasted
 * or dropped image reaches the data context. Paste and drop both check ChatTextBoxReadOnly first,
 * and the drag handlers use the same image-file test as drop, so the cursor matches what a drop
 * would do.
 */
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Interfaces;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Chat input of a conversation: message text plus an image attachment taken from the clipboard or dropped on the conversation.
    /// </summary>
    public partial class CtrlChatTextBox : ICtrlChatTextBox
    {
        /// <summary>
        /// Two-way by default, so an attachment set here, or cleared by ClearImage, is written back
        /// to the bound source.
        /// </summary>
        public static readonly DependencyProperty AttachmentProperty = DependencyProperty.Register(nameof(Attachment), typeof(Attachment), typeof(CtrlChatTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public CtrlChatTextBox()
        {
            InitializeComponent();
            // The path is relative to the DataContext, so the control needs one that has an
            // Attachment property.
            SetBinding(AttachmentProperty, new Binding(nameof(Attachment)));
        }

        public Attachment Attachment
        {
            get { return (Attachment)GetValue(AttachmentProperty); }
            set { SetValue(AttachmentProperty, value); }
        }

        /// <summary>
        /// A disabled input counts as read-only too.
        /// </summary>
        public bool ChatTextBoxReadOnly => ChatInput.IsReadOnly || !ChatInput.IsEnabled;

        public bool PasteFromClipBoard()
        {
            if (ChatTextBoxReadOnly)
            {
                return false;
            }

            // A clipboard image replaces any earlier attachment, and nothing is pasted into the
            // text.
            if (Clipboard.ContainsImage())
            {
                Attachment = new Attachment(null, false, Clipboard.GetImage());
                return true;
            }

            // Without an image, the ordinary paste of ChatInput takes over.
            ChatInput.Paste();
            return true;
        }

        public void ClearImage() => Attachment = null;

        public void Cleanup()
        {
            ChatInput.ClearAllBindings();
            this.ClearAllBindings();
        }

        public void HandleDragEnter(DragEventArgs a_e) => SetDragEffects(a_e);

        public void HandleDragOver(DragEventArgs a_e) => SetDragEffects(a_e);

        public void HandleDragLeave()
        {
        }

        public void HandleDrop(DragEventArgs a_e)
        {
            string file = GetDroppedImageFile(a_e);
            // The file is looked up first; a drop with no image file or on a read-only input is
            // left unhandled.
            if (file == null || ChatTextBoxReadOnly)
            {
                return;
            }

            // The path is kept in the attachment and the bitmap is loaded from a file URI.
            Attachment = new Attachment(file, false, new BitmapImage(new System.Uri(file)));
            a_e.Handled = true;
        }

        private void SetDragEffects(DragEventArgs a_e)
        {
            // Copy shows the drop as accepted; None refuses it.
            a_e.Effects = GetDroppedImageFile(a_e) != null && !ChatTextBoxReadOnly ? DragDropEffects.Copy : DragDropEffects.None;
            a_e.Handled = true;
        }

        private static string GetDroppedImageFile(DragEventArgs a_e)
        {
            string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };
            // Only the first image file is used, compared in lowercase; e.g. dropping "a.txt" and
            // "b.JPG" picks "b.JPG", and a non-file drag gives null.
            return (a_e.Data.GetData(DataFormats.FileDrop) as string[])?
                .FirstOrDefault(a_file => imageExtensions.Contains(System.IO.Path.GetExtension(a_file).ToLowerInvariant()));
        }
    }
}
