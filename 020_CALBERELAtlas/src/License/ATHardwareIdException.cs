using System;

namespace CALBEREL.Atlas.License
{

    /// <summary>Exception thrown when a HardwareId error occurs.</summary>
    public class ATHardwareIdException : ATException
    {
        /// <summary>Initializes a new instance of the <see cref="ATHardwareIdException"/> class.</summary>
        public ATHardwareIdException() { }


        /// <summary>Initializes a new instance of the <see cref="ATHardwareIdException"/> class.</summary>
        public ATHardwareIdException(string message, Exception exception) : base(ResX.Ids_ExceptionGetHardwareIdObj(message), exception) { }


        /// <summary>Initializes a new instance of the <see cref="ATHardwareIdException"/> class.</summary>
        public ATHardwareIdException(string message) : base(message) { }


        /// <summary>Initializes a new instance of the <see cref="ATHardwareIdException"/> class.</summary>
        public ATHardwareIdException(Exception innerException) : base(innerException) { }


        /// <summary>Initializes a new instance of the <see cref="ATHardwareIdException"/> class with serialized data.</summary>
        public ATHardwareIdException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

}
