/*
 * Carries HID failure details. The first constructor records a HIDP status code with its formatted
 * text, plus the thread's last Win32 error and its system message. The wrapping constructor keeps
 * only the inner exception's message. The Message override picks the most specific text that is
 * set.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace SimpleHID
{
    [Serializable]
    public class HIDDeviceException : Exception
    {

        public int LastWin32Error { get; private set; }

        public string LastWin32ErrorMessage { get; private set; }

        public int HIDPStatus { get; private set; }

        public string HIDPStatusMessage { get; private set; }
        public HIDDeviceException( int HIDP_STATUS = 0)
        {
            HIDPStatus = HIDP_STATUS;
            HIDPStatusMessage = NativeMethods.FormaHIDPStatus( HIDPStatus);
            // Read inside the constructor, so the exception must be created straight after the
            // failing native call, before another call can overwrite the thread's last error.
            LastWin32Error = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
            LastWin32ErrorMessage = new Win32Exception( LastWin32Error).Message;
        }

        public HIDDeviceException(Exception ex) : base( ex.Message, ex)
        {
            // Marks the status as success so that Message falls through to the wrapped exception's
            // message.
            HIDPStatus = (int) NativeMethods.HidError.Success;
            HIDPStatusMessage = NativeMethods.FormaHIDPStatus( HIDPStatus);
            LastWin32Error = 0;
            LastWin32ErrorMessage = string.Empty;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        [System.Security.SecuritySafeCritical]
        protected HIDDeviceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override string Message
        {
            get
            {
                // Precedence is a non-success HIDP status first, then a nonzero Win32 error, then
                // the base message; when all of these are empty, the status text is returned.
                if ( HIDPStatus != (int) NativeMethods.HidError.Success)
                    return HIDPStatusMessage;
                if ( LastWin32Error != 0)
                    return LastWin32ErrorMessage;
                if ( ! string.IsNullOrEmpty( base.Message))
                    return base.Message;
                return HIDPStatusMessage;
            }
        }

    }

}
