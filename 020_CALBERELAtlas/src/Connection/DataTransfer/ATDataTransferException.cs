/*
 * Serializable exception type for data transfer errors. Each static factory pairs a resource
 * message with a fixed ATHResult code: 1569 through 1572 for invalid ticket, missing access right,
 * unknown download type and unknown upload type.
 */
using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.Connection.DataTransfer
{
    [Serializable]
    public class ATDataTransferException : ATException
    {
        public ATDataTransferException()
        {
        }

        public ATDataTransferException(ATResourceString a_message) : base(a_message)
        {
        }

        public ATDataTransferException(ATResourceString a_message, Exception a_innerException) : base(a_message, a_innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor; it also calls SetType on the info with the instance's
        /// runtime type.
        /// </summary>
        protected ATDataTransferException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
        {
            a_info.SetType(GetType());
        }

        public static ATDataTransferException CreateInvalidTicket()
        {
            #pragma warning disable 0618
            // Warning 0618 (use of an obsolete member) is suppressed only around this statement,
            // which sets HResult through ATHResult.
            return new ATDataTransferException(ResX.Ids_Connection_DataTransfer_InvalidTicketObj) { HResult = new ATHResult(1569) };
            #pragma warning restore 0618
        }

        public static ATDataTransferException CreateNoAccessRight()
        {
            #pragma warning disable 0618
            return new ATDataTransferException(ResX.Ids_Connection_DataTransfer_NoAccessRightObj) { HResult = new ATHResult(1570) };
            #pragma warning restore 0618
        }

        public static ATDataTransferException CreateUnknownDownloadType()
        {
            #pragma warning disable 0618
            return new ATDataTransferException(ResX.Ids_Connection_DataTransfer_UnknownDownloadTypeObj) { HResult = new ATHResult(1571) };
            #pragma warning restore 0618
        }

        public static ATDataTransferException CreateUnknownUploadType()
        {
            #pragma warning disable 0618
            return new ATDataTransferException(ResX.Ids_Connection_DataTransfer_UnknownUploadTypeObj) { HResult = new ATHResult(1572) };
            #pragma warning restore 0618
        }
    }
}
