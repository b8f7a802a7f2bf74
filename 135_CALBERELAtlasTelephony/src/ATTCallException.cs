namespace CALBEREL.Atlas.Telephony {
    using System;
    using System.Runtime.Serialization;
    using CALBEREL.Atlas.Resource;

    /// <summary>
    /// Klasse ATTCallException stellt Exceptions der Anrufsteuerung im Telephony-Client dar.
    /// </summary>
    [Serializable]
    public class ATTCallException : ATTCltException {

        /// <summary>
        /// Initialisiert die Exception mit einer Nachricht.
        /// </summary>
        public ATTCallException(ATResourceString a_message) : base(a_message) {
        }

        /// <summary>
        /// Initialisiert die Exception mit Hilfe einer anderen Exception und einer
        /// entsprechenden Nachricht.
        /// </summary>
        public ATTCallException(ATResourceString a_message, Exception a_innerException) : base(a_message, a_innerException) {
        }

        /// <summary>
        /// Protected - Konstruktor
        /// </summary>
        protected ATTCallException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) {
        }
    }
}
