using System;
using System.Runtime.Serialization;

using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir.Security;


namespace CALBEREL.Atlas.VDir.Exceptions
{
    /// <summary>
    /// Throw if the XML configuration for VDirCltExport classes is wrong.
    /// </summary>
    [Serializable]    
    public class VDInvalidXmlConfigException : VDException
    {
        #region class operations

        /// <summary>
        /// Constructor
        /// </summary>
        public VDInvalidXmlConfigException() : base(GetMessage())
        {
            // do nothing
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_message">Error description</param>
        public VDInvalidXmlConfigException(ATResourceString a_message) : base(a_message) 
        {
            // do nothing
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_message">Error description</param>
        /// <param name="a_innerException">An exception may have an exception caused it.</param>
        public VDInvalidXmlConfigException(ATResourceString a_message, Exception a_innerException)
            : base(a_message, a_innerException) 
        {
            // do nothing
        }

        /// <summary>
        /// Constructor used by de-serialization. <br/> 
        /// <b> Description on MSDN:</b> <br/>
        /// Each derived class must also implement a serialization constructor. The serialization constructor is protected on unsealed classes and private on sealed classes. The constructor should call the base class serialization constructor .
        /// If your derived exception includes new fields, override the GetObjectData method to serialize them. <br/><br/>
        /// 
        /// <b>Description on Codeproject:</b> <br/>
        /// When the exception is thrown the runtime will look for and call this constructor to initialize a new instance. 
        /// This constructor should be marked protected or private depending if the class is sealed. 
        /// If your serializable classes references other child classes you need to be make sure they follow the same rules. 
        /// </summary>
        /// <param name="a_info">Serialization data.</param>
        /// <param name="a_context">Streaming context.</param>        
        protected VDInvalidXmlConfigException(SerializationInfo a_info, StreamingContext a_context)
            : base(a_info, a_context) 
        {
            // do nothing
        }
        #endregion class operations

        #region helper methods

        /// <summary>
        /// Supplies the default localized message for the parameterless constructor; it is static
        /// because it is called before the base constructor runs.
        /// </summary>
        static private ATResourceString GetMessage()
        {
            // code
            return VDirCltResX.Ids_VDInvalidXmlConfigExceptionObj;
        }
        #endregion helper methods
    }
}
