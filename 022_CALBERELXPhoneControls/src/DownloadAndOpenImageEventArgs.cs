/*
 * Carries one chat attachment to event handlers; the constructor stores it in a read-only field
 * exposed through a getter-only property.
 */
using System;
using CALBEREL.XPhone.Model;


namespace CALBEREL.XPhone.Controls
{
    public class DownloadAndOpenImageEventArgs : EventArgs
    {
        private readonly XPChatAttachment _attachment;


        public XPChatAttachment XPChatAttachment { get { return _attachment; } }

        public DownloadAndOpenImageEventArgs(XPChatAttachment attachment)
        {
            _attachment = attachment;
        }
    }
}
