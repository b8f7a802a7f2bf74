namespace CALBEREL.Atlas.VDir.Endpoint.XPS
{
    using System;
    using System.Runtime.Serialization;
    using CALBEREL.Atlas.Resource;

    /// <summary>
    /// This class contains XPS endpoint configuration exceptions
    /// </summary>
    [Serializable()]
    public class VDEndpointXPSInvalidConfigParameterException : VDEndpointXPSException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VDEndpointXPSInvalidConfigParameterException()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="ctxt">StreamingContext</param>
        public VDEndpointXPSInvalidConfigParameterException(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Error message.</param>
        public VDEndpointXPSInvalidConfigParameterException(ATResourceString message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="ex">inner exception</param>
        public VDEndpointXPSInvalidConfigParameterException(ATResourceString message, Exception ex)
            : base(message, ex)
        {
        }
    }
}
