using System;
using CALBEREL.Atlas.Log;
using Monitor = System.Threading.Monitor;

namespace CALBEREL.Atlas.Resource
{
    /// <summary>
    /// Localizable format string.
    /// </summary>
    [Serializable]
    public class ATFormatString
    {
        /// <summary>
        /// Pattern string. This string can either represent a resource identifier or a format pattern.
        /// </summary>
        protected string m_value;

        /// <summary>
        /// Is used to format the format string.
        /// </summary>
        [NonSerialized]
        protected object[] m_params;

        /// <summary>
        /// args are not stored, and this method has no effect on any object.
        /// </summary>
        protected void CheckSerializable(params object[] args)
        {
            if (args == null)
            {
                return;
            }

            foreach (var t in args)
            {
                try
                {
                }
                catch (Exception)
                {
                }
            }
        }

        #region Constructors

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public ATFormatString()
        {
            m_value = "";
            m_params = null;
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public ATFormatString(string a_format)
        {
            m_value = a_format;
            m_params = null;
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public ATFormatString(string a_format, params object[] args)
        {
            m_value = a_format;
            // Parameters are not serialized, so after deserialization Value returns the raw
            // pattern without formatting.
            m_params = args;
        }

        #endregion

        /// <summary>
        /// Creates a format string for log messages.
        /// </summary>
        /// <remarks>
        /// Returns null if the format is null or empty.
        /// </remarks>
        public static ATFormatString CreateForLogging(string a_format, params object[] args)
        {
            // Null or empty formats yield null rather than an empty instance, so callers must
            // allow a null result.
            if (string.IsNullOrEmpty(a_format))
            {
                return null;
            }

            var fs = new ATFormatString(a_format);
            fs.m_params = args;
            return fs;
        }

        /// <summary>
        /// Creates a format string for log messages.
        /// </summary>
        /// <remarks>
        /// Returns null if the format is null or empty.
        /// </remarks>
        public static ATFormatString CreateForLogging(string a_format)
        {
            if (string.IsNullOrEmpty(a_format))
            {
                return null;
            }

            var fs = new ATFormatString(a_format);
            return fs;
        }

        /// <summary>
        /// Create null for safety for any log messages.
        /// </summary>
        /// <remarks>
        /// This safety function always returns null since because of performance reasons we have decided to only localize functions
        /// that need to be localized but not the log messages.
        /// </remarks>
        public static ATFormatString CreateForLogging()
        {
            return null;
        }

        /// <summary>
        /// Returns the string value.
        /// </summary>
        public virtual string Value
        {
            get
            {
                // Formatting is done on each read, so changes to objects in the params array show
                // in later values.
                if (m_params != null)
                {
                    return ATResourceServices.StringFormat(m_value, m_params);
                }

                // A null pattern reads as an empty string.
                return m_value ?? "";
            }
        }

        /// <summary>
        /// Returns string representation.
        /// </summary>
        public override string ToString()
        {
            return Value;
        }

        public static string GetValueForLogging(ATFormatString a_msg, bool a_debug)
        {
            // A null message yields an empty string, as does a null result from the instance
            // method.
            return a_msg?.GetValueForLogging(a_debug) ?? "";
        }

        public virtual string GetValueForLogging(bool a_debug)
        {
            if (m_params != null)
            {
                // Logging takes a separate formatting path with a debug flag, distinct from Value.
                return ATResourceServices.StringFormatForLogging(m_value, a_debug, m_params);
            }

            return m_value ?? "";
        }
    }
}
