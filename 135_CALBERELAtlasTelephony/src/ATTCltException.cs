namespace CALBEREL.Atlas.Telephony {
    using System;
    using System.Runtime.Serialization;
    using CALBEREL.Atlas.Resource;

    /// <summary>
    /// Klasse ATTCltException stellt die Basisklasse für Exceptions im Telephony-Client dar.
    /// </summary>
    [Serializable]
    public class ATTCltException : CALBEREL.Atlas.Telephony.ATTException {

        /// <summary>
        /// Initialisiert die Exception standardmäßig.
        /// </summary>
        public ATTCltException() : base() {
        }

        /// <summary>
        /// Initialisiert die Exception unter zu Hilfenahme einer anderen Exception.
        /// </summary>
        /// <param name="a_innerException">
        /// Exception, welche diese Exception verursacht hat.
        /// </param>
        public ATTCltException(Exception a_innerException) : base(a_innerException) {
        }

        /// <summary>
        /// Initialisiert die Exception mit einer Nachricht.
        /// </summary>
        /// <param name="a_message">
        /// Nachricht, welche die Fehlerbeschreibung enthält.
        /// </param>
        public ATTCltException(ATResourceString a_message) : base(a_message) {
        }

        /// <summary>
        /// Initialisiert die Exception mit Hilfe einer anderen Exception und einer
        /// entsprechenden Nachricht.
        /// </summary>
        /// <param name="a_message">
        /// Nachricht, welche die Fehlerbeschreibung enthält.
        /// </param>
        /// <param name="a_innerException">
        /// Exception, welche diese Exception verursacht hat.
        /// </param>
        public ATTCltException(ATResourceString a_message, Exception a_innerException) : base(a_message, a_innerException) {
        }

        /// <summary>
        /// Protected - Konstruktor
        /// </summary>
        /// <param name="a_info">Object that holds the serialized object data</param>
        /// <param name="a_context">Contextual information about the source or destination</param>
        protected ATTCltException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) {
        }
    }
}
