using System;
using System.Data.Common;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.VDir.Exceptions
{
    /// <summary>
    /// Use whenever an object initialization failed
    /// </summary>
    [Serializable]
    public class VDObjectInitializeException : VDException
    {
        #region Constructors


        /// <summary>
        /// Constructor
        /// </summary>
        public VDObjectInitializeException()
        {
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_message">Error description</param>
        public VDObjectInitializeException(ATResourceString a_message) : base(a_message)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_message">Error description</param>
        /// <param name="a_innerException">An exception may have an exception caused it.</param>
        public VDObjectInitializeException(ATResourceString a_message, Exception a_innerException)
            : base(a_message, a_innerException)
        {
        }

        /// <summary>
        /// Constructor used by de-serialization. <br/> 
        /// </summary>
        /// <remarks>
        /// <b> Description on MSDN:</b> <br/>
        /// Each derived class must also implement a serialization constructor. The serialization constructor is protected on unsealed classes and private on sealed classes. The constructor should call the base class serialization constructor .
        /// If your derived exception includes new fields, override the GetObjectData method to serialize them. <br/><br/>
        /// 
        /// <b>Description on Codeproject:</b> <br/>
        /// When the exception is thrown the runtime will look for and call this constructor to initialize a new instance. 
        /// This constructor should be marked protected or private depending if the class is sealed. 
        /// If your serializable classes references other child classes you need to be make sure they follow the same rules. 
        /// </remarks>
        /// <param name="a_info">Serialization data.</param>
        /// <param name="a_context">Streaming context.</param>        
        protected VDObjectInitializeException(SerializationInfo a_info, StreamingContext a_context)
            : base(a_info, a_context)
        {
        }

        #endregion Constructors
    }
}
