using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// Base class for telephony exception.
    /// </summary>
    [Serializable]
    public class ATTException : ATException
    {
        /// <summary>
        /// This key is shared by the append and read methods, and by anyone reading Exception.Data
        /// across remoting.
        /// </summary>
        private const string DiagnosticDataKey = "tel:diagnostic";

        /// <summary>
        /// Records additional diagnostic information in the exception's <see cref="Exception.Data"/> collection.
        /// Such data will become available to consumers that wish to retrieve it, even across remoting boundaries.
        /// </summary>
        /// <param name="a_exception">Exception obtained via "catch", must not be <b>null</b>.</param>
        /// <param name="a_diagnostic">Diagnostic data e.g. "device=abcd, protocol=V2". If <b>null</b> or empty, no action will be taken.</param>
        public static void AppendDiagnosticData(Exception a_exception, string a_diagnostic)
        {
            // A null exception or blank diagnostic text is ignored, not treated as an error.
            if (a_exception == null || string.IsNullOrWhiteSpace(a_diagnostic))
                return;

            try
            {
                // Each appended entry goes on a new line below the earlier text, so repeated calls
                // add to the history and do not replace it.
                string existing = a_exception.Data[DiagnosticDataKey] as string;
                if (existing != null)
                    a_diagnostic = existing + Environment.NewLine + a_diagnostic;
                a_exception.Data[DiagnosticDataKey] = a_diagnostic;
            }
            catch { }
        }

        /// <summary>
        /// Retrieves diagnostic information from the exception's <see cref="Exception.Data"/> collection.
        /// </summary>
        /// <param name="a_exception">Exception instance, must not be <b>null</b>.</param>
        /// <returns>The diagnostic string previously recorded via <see cref="AppendDiagnosticData"/>, or <b>null</b> if nothing was recorded.</returns>
        public static string GetDiagnosticData(Exception a_exception)
        {
            if (a_exception == null)
                return null;

            try
            {
                string rawData = a_exception.Data[DiagnosticDataKey] as string;
                if (rawData != null)
                    return DiagnosticDataKey + ":" + Environment.NewLine + rawData;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Returns default error message used if no options are given.
        /// </summary>
        public static ATResourceString DefaultErrorMessage
        {
            get
            {
                return ResX.Ids_Ex_CommonObj;
            }
        }

        /// <inheritdoc cref="ATTException"/>
        public ATTException() : base(DefaultErrorMessage)
        {
        }

        /// <inheritdoc cref="ATTException"/>
        public ATTException(Exception a_innerException) : base(DefaultErrorMessage, a_innerException)
        {
        }

        /// <inheritdoc cref="ATTException"/>
        public ATTException(ATResourceString a_message) : base(a_message)
        {
        }

        /// <inheritdoc cref="ATTException"/>
        public ATTException(string a_message) : base(a_message)
        {
        }

        /// <inheritdoc cref="ATTException"/>
        public ATTException(ATResourceString a_message, Exception a_innerException) : base(a_message, a_innerException)
        {
        }

        /// <inheritdoc cref="ATTException"/>
        public ATTException(string a_message, Exception a_innerException) : base(a_message, a_innerException)
        {
        }

        /// <inheritdoc cref="ATTException"/>
        protected ATTException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
        {
            // SetType makes the deserialized object keep its runtime type, so derived types do not
            // come back as this base type.
            a_info.SetType(this.GetType());
        }

        /// <inheritdoc cref="ATTException"/>
        public override string ToString()
        {
            string diag = GetDiagnosticData(this);
            if (string.IsNullOrWhiteSpace(diag))
                return base.ToString();
            // With diagnostics present, the message and the diagnostic block are placed before the
            // usual ToString text.
            return this.Message + Environment.NewLine + diag + Environment.NewLine + base.ToString();
        }
    }
}
