namespace CALBEREL.Atlas.VDir.Endpoint.XPS
{
    using System;
    using System.Runtime.Serialization;
    using CALBEREL.Atlas.Resource;

    /// <summary>
    /// VirtDir XPS endpoint exception
    /// </summary>
    [Serializable()]
    public class VDEndpointXPSException : VDException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VDEndpointXPSException()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="ctxt">StreamingContext</param>
        public VDEndpointXPSException(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Error message.</param>
        public VDEndpointXPSException(ATResourceString message) : base(message)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="ex">inner exception</param>
        public VDEndpointXPSException(ATResourceString message, Exception ex)
            : base(message, ex)
        {
        }
    }
}
