namespace CALBEREL.Atlas.VDir.Endpoint.XPS
{
    using System;
    using System.Runtime.Serialization;
    using CALBEREL.Atlas.Resource;

    /// <summary>
    /// This class contains XPS endpoint configuration exceptions
    /// </summary>
    [Serializable()]
    public class VDEndpointXPSWebServerException : VDEndpointXPSException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VDEndpointXPSWebServerException()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="ctxt">StreamingContext</param>
        public VDEndpointXPSWebServerException(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Error message.</param>
        public VDEndpointXPSWebServerException(ATResourceString message) : base(message)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="ex">inner exception</param>
        public VDEndpointXPSWebServerException(ATResourceString message, Exception ex)
            : base(message, ex)
        {
        }
    }
}
