/*
 * Holds one adapter error as a type, a numeric code and a description that Append can extend and
 * Clear can reset.
 */
using System;
using System.Text;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// class to store an error type, an error code + an error description.
    /// </summary>
    internal class CLTMAPIAdapterError
    {
        private CLTMAPIAdapterErrorType m_errorType = 0;
        private int m_error = 0;
        private StringBuilder m_errorDescription = null;

        /// <summary>
        /// initialize this object
        /// </summary>
        public CLTMAPIAdapterError(CLTMAPIAdapterErrorType a_type, int a_error, string a_desc)
        {
            this.m_errorType = a_type;
            this.m_error = a_error;
            // The builder is created even for a null description, so Append can add to it without
            // checking the builder first.
            this.m_errorDescription = new StringBuilder();
            if (null != a_desc)
            {
                this.m_errorDescription.Append(a_desc);
            }
        }

        public CLTMAPIAdapterErrorType Type
        {
            get { return this.m_errorType; }
        }

        public int Error
        {
            get { return this.m_error; }
        }

        public string Description
        {
            get 
            {
                if (null == this.m_errorDescription)
                {
                    this.m_errorDescription = new StringBuilder();
                }
                // Returns the builder's current text. For example, constructor text "a" followed
                // by Append("b") gives "ab".
                return this.m_errorDescription.ToString(); 
            }
        }

        public void Append(string a_desc)
        {
            // A null text is ignored, so the description keeps its earlier content.
            if ( null == a_desc )
            { return; }

            this.m_errorDescription.Append(a_desc);
        }

        public void Clear()
        {
            // Clear leaves the same state as constructing with type None, code 0 and a null
            // description.
            this.m_errorType = CLTMAPIAdapterErrorType.None;
            this.m_error = 0;
            this.m_errorDescription = new StringBuilder();
        }
    }
}
