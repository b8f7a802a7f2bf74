using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Model;
using System;
using System.Windows;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// ImageViewerWindow with accessibility support
    /// </summary>
    public partial class ImageViewerWindow : GUI.Windows.Themes.XPhoneWindow, IDisposable
    {
        private Attachment attachment;
        private bool disposed;

        public ImageViewerWindow()
        {
            InitializeComponent();
            
            // Initialize enhanced accessibility from MasterViewModel
            IsEnhancedAccessibility = ViewModel.MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
        }

        public bool IsEnhancedAccessibility { get; }

        /// <summary>
        /// Setting a new attachment first disposes the viewer's current original image, then shows
        /// the new one; null clears the viewer.
        /// </summary>
        public Attachment Attachment
        {
            get
            {
                return this.attachment;
            }
            set
            {
                this.attachment = value;

                // Defensive dispose of ImageViewer Image
                DisposeImageViewerImage();

                this.ImageViewer.Image = value?.Image;
            }
        }

        public void Dispose()
        {
            // Close() below runs Window_Closing again, so this flag keeps a second pass from
            // repeating the teardown.
            if (this.disposed)
            {
                // A click on X button will be triggered by Close(): 
                return;
            }

            // Set before Close(), so Window_Closing lets the close go ahead instead of hiding the
            // window.
            this.disposed = true;

            // Disabled Apply button to prevent event after closing:
            this.ImageViewer.ViewerAllowApply = false;

            // Dispose Window: An X button Click event will be triggered: 
            this.Close();
        }

        private void ImageViewer_Apply(object sender, EventArgs e)
        {
            // Save modified image to Attachment and close window:
            using (var image = this.ImageViewer.Image)
            {
                // The image is handed to the attachment inside a using block, so the attachment
                // must keep its own copy, not this reference.
                this.Attachment.Image = image;
            }

            // Hidden rather than closed, so the window can be shown again for another attachment.
            this.Hide();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(this.disposed)
            {
                // The original image is disposed only on the real close that Dispose triggers.
                DisposeImageViewerImage();
            }
            else
            {
                // Cancel close Window and hide window instead: 
                e.Cancel = true;

                // Before Dispose, a user close only hides the window so the instance can be
                // reused.
                this.Hide();
            }
        }

        private void DisposeImageViewerImage()
        {
            try
            {
                this.ImageViewer.OriginalImage?.Dispose();
            }
            catch (Exception ex)
            {
                // Dispose failures are logged and swallowed so closing or reassigning the
                // attachment always continues.
                Log.Write.ERROR(() => ex);
            }
        }
    }
}
