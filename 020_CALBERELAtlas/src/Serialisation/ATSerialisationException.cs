/*
 * ATException subtype whose internal constructors let only this assembly create it, carrying an
 * ATResourceString message and an optional inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Serialisation
{
    /// <summary>
    /// Exception type for exceptions when serialising or deserialising ATAtlasObject-objects.
    /// </summary>
    [Serializable]
    public class ATSerialisationException : ATException
    {
        internal ATSerialisationException() : base() { }
        internal ATSerialisationException(Resource.ATResourceString a_message)            : base(a_message) { }
        internal ATSerialisationException(Resource.ATResourceString a_message, Exception a_innerException) : base(a_message, a_innerException) { }
        /// <summary>
        /// Lets runtime serialization rebuild the exception from SerializationInfo, to go with the
        /// Serializable attribute.
        /// </summary>
        protected ATSerialisationException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
    }
}
