/*
 * Tells the handler that an image viewer's attachment was cleared, passing the dictionary of open
 * image viewer windows keyed by Guid. The property exposes the same instance the sender passed,
 * and its public setter lets it be replaced.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class ImageViewerAttachmentClearedMessage : ViewControllerMessage
    {
        public Dictionary<Guid, Window> ImageViewerWindows { get; set; }

        public ImageViewerAttachmentClearedMessage(Dictionary<Guid, Window> a_imageViewerWindows) : base(ViewControllerMessageState.ImageViewerAttachmentCleared)
        {
            ImageViewerWindows = a_imageViewerWindows;
        }
    }
}
