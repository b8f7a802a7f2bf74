/*
 * Gathers the IM module's constant identifiers and its exception type. The file-transfer type
 * strings are the transfer types IMFileTransfer puts into its data URIs. IMException adds a way to
 * attach multi-line diagnostic text to any exception through its Data dictionary and to read that
 * text back.
 */
using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.IM
{
    public class IMCltDefines
    {
        public static class FileTransferTypes
        {
            public const String UploadBytes = "IMModule.UploadBytes";

            public const String DownloadStream = "IMModule.DownloadStream";
        }

        /// <summary>
        ///     Defines for the module info of the IM module.
        /// </summary>
        public class ModuleInfo
        {
            public const String ModuleId = "IM";

            /// <summary>
            /// The private constructor keeps this holder of constants from being instantiated;
            /// Logging and ResourceInfo do the same.
            /// </summary>
            private ModuleInfo() { }
        }

        /// <summary>
        ///     Defines for the logging category of the IM module.
        /// </summary>
        public class Logging
        {
            public const String LogCategoryCommon = "General";

            private Logging() { }
        }

        /// <summary>
        ///     Defines for the resource handling of the IM module.
        /// </summary>
        public class ResourceInfo
        {
            public const String SystemResourceIdentifier = "InstantMessaging";
            public const String SystemSatelliteAssemblyBaseName = "IMCltExport";
            /// <summary>
            /// Yields CALBEREL.Atlas.IM.IMCltExport.
            /// </summary>
            public const String SystemResourceBaseName = "CALBEREL.Atlas.IM." + SystemSatelliteAssemblyBaseName;

            private ResourceInfo() { }
        }
    }

    /// <summary>
    /// Because the type is marked Serializable, the protected constructor taking SerializationInfo
    /// is what lets the base class restore the exception.
    /// </summary>
    [Serializable]
    public class IMException :
        ATException
    {
        const string DiagnosticDataKey = "im:diagnostic";

        public IMException() { }

        public IMException(ATResourceString a_message)
            : base(a_message)
        {
        }

        /// <summary>
        /// Wraps an inner exception under the fixed message "IM Exception".
        /// </summary>
        public IMException(Exception a_innerException)
            : base(ATResourceString.CreateFormatString("IM Exception"), a_innerException)
        {
        }

        /// <summary>
        /// A plain string is turned into a resource string through CreateFormatString.
        /// </summary>
        public IMException(String a_message)
            : base(ATResourceString.CreateFormatString(a_message))
        {
        }

        public IMException(ATResourceString a_message,
                           Exception a_innerException)
            : base(a_message, a_innerException)

        {
        }

        protected IMException(SerializationInfo a_info, StreamingContext a_context)
            : base(a_info, a_context)
        {
        }

        /// <summary>
        /// Appends to earlier diagnostics instead of replacing them: if "a" is already stored,
        /// appending "b" stores "a", a newline, then "b". A null exception or blank text does
        /// nothing, and a stored value that is not a string is overwritten.
        /// </summary>
        public static void AppendDiagnosticData(Exception a_exception, string a_diagnostic)
        {
            if (a_exception == null || String.IsNullOrWhiteSpace(a_diagnostic))
            {
                return;
            }

            // Any exception from reading or writing Data is swallowed, so adding diagnostics
            // cannot replace the exception being reported.
            try
            {
                var newValue = a_exception.Data[DiagnosticDataKey] as string;
                if (newValue != null)
                {
                    newValue = newValue + Environment.NewLine + a_diagnostic;
                }

                else
                {
                    newValue = a_diagnostic;
                }

                a_exception.Data[DiagnosticDataKey] = newValue;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the stored text, or null when there is none or reading Data fails. With
        /// a_forTrace, the key, a colon and a newline are put in front of the text.
        /// </summary>
        public static string GetDiagnosticData(Exception a_exception, bool a_forTrace = false)
        {
            if (a_exception == null)
            {
                return null;
            }

            try
            {
                var str = a_exception.Data[DiagnosticDataKey] as string;
                if (str != null && a_forTrace)
                {
                    return string.Concat(DiagnosticDataKey, ":", Environment.NewLine, str);
                }
                return str;
            }
            catch
            {
            }
            return null;
        }

        public class Code
        {
            public const int SessionMemberAlreadyExists = 100;
            public const int SessionDoesNotExist        = 101;
        }
    }
}
