/*
 * Tells the handler to refresh an image viewer with an attachment. It passes the open viewer
 * windows keyed by Guid, the Guid of the attachment concerned and the attachment itself. No reply
 * is expected.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class ImageViewerUpdateAttachmentMessage : ViewControllerMessage
    {
        public Dictionary<Guid, Window> ImageViewerWindows { get; }

        public Guid AttachmentGuid { get; }

        public Attachment Attachment { get; }

        public ImageViewerUpdateAttachmentMessage(Dictionary<Guid, Window> a_imageViewerWindows, Guid a_attachmentGuid, Attachment a_attachment) : base(ViewControllerMessageState.ImageViewerUpdateAttachment)
        {
            ImageViewerWindows = a_imageViewerWindows;
            AttachmentGuid = a_attachmentGuid;
            Attachment = a_attachment;
        }
    }
}
