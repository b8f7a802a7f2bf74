/*
 * Defines the VDir exception hierarchy: VDException derives from ATException and carries a
 * resource-string message, and three subclasses cover general failures, duplicate object names and
 * missing objects. The convenience constructors build their messages from resource strings through
 * private static GetMessage helpers, because the base call must run before the constructor body
 * does. Each type has a protected serialization constructor so it can be rebuilt after being
 * serialized.
 */
using System;
using System.Runtime.Serialization;

using CALBEREL.Atlas.Resource;


namespace CALBEREL.Atlas.VDir
{
	///*************************************************************************
	/// <summary>
	/// General exception class for VDir library
	/// </summary>
	[Serializable]
	public class VDException: ATException
	{
		public VDException() : base()
		{
		}
		public VDException(ATResourceString a_message)
			: base(a_message)
		{
		}
        public VDException(ATResourceString a_message, Exception a_innerException) : base (a_message, a_innerException)
        {}
        /// <summary>
        /// Serialization constructor used by the runtime to rebuild the exception; each subclass
        /// chains its own serialization constructor into this one.
        /// </summary>
        protected VDException(SerializationInfo a_info, StreamingContext a_context) : base (a_info, a_context)
        {}
	}

    ///*************************************************************************
    /// <summary>
    /// General exception class for VDir library
    /// </summary>
    [Serializable]
    public class VDGeneralException : VDException
    {
        public VDGeneralException() : base()
        {
        }
        public VDGeneralException(ATResourceString a_message)
            : base(a_message)
        {
        }
        /// <summary>
        /// Only the wrapped exception's Message is kept, formatted into the general resource
        /// message. The exception itself is not passed on as InnerException, and a null argument
        /// throws inside GetMessage.
        /// </summary>
        public VDGeneralException(Exception a_exception)
            : base(VDGeneralException.GetMessage(a_exception))
        {
        }
        public VDGeneralException(ATResourceString a_message, Exception a_innerException) : base(a_message, a_innerException)
        {}
        protected VDGeneralException (SerializationInfo a_info, StreamingContext a_context) : base (a_info, a_context) 
        {}
        private static ATResourceString GetMessage(Exception a_exc)
        {
            return VDirCltResX.Ids_VDExceptionGeneralObj(a_exc.Message);
        }
    }

    /// <summary>
    /// This exception is thrown if an object name is used twice within a limited
    /// scope, for example the name must be unique for a given user or organization.
    /// </summary>
    [Serializable]
    public class VDObjectNameExistsException : VDException
    {
        public VDObjectNameExistsException()
            : base()
        {
        }
        public VDObjectNameExistsException(ATResourceString a_message)
            : base(a_message)
        {
        }
        /// <param name="a_objectType">type identifier for the object, not internationalized, NON DISPLAY!</param>
        /// <param name="a_name">the name of the object</param>
        public VDObjectNameExistsException(string a_objectType, string a_name) : base(GetMessage(a_objectType, a_name))
        {
        }
        public VDObjectNameExistsException(ATResourceString a_message, Exception a_innerException) : base(a_message, a_innerException)
        {}
        protected VDObjectNameExistsException (SerializationInfo a_info, StreamingContext a_context) : base (a_info, a_context) 
        {}

        /// <summary>
        /// a_objectType is an internal type identifier, not display text, and is passed as it is,
        /// together with the name, into the resource message.
        /// </summary>
        private static ATResourceString GetMessage(string a_objectType, string a_name)
        {
            return VDirCltResX.Ids_VDNameExistsExceptionObj(a_objectType, a_name);
        }
    }

    /// <summary>
    /// Carries a not-found message, either given directly or built from an object description and
    /// its guid.
    /// </summary>
    [Serializable]
    public class VDObjectNotFoundException : VDException
    {
        public VDObjectNotFoundException()
            : base()
        {
        }
        public VDObjectNotFoundException(ATResourceString a_message)
            : base(a_message)
        {
        }

        /// <summary>
        /// The guid is formatted through its ToString result into the not-found message, together
        /// with the object description.
        /// </summary>
        public VDObjectNotFoundException(string a_object, ATGuid a_guid) : base(GetMessage(a_object, a_guid))
        {
        }
        public VDObjectNotFoundException(ATResourceString a_message, Exception a_innerException) : base(a_message, a_innerException)
        {}
        protected VDObjectNotFoundException (SerializationInfo a_info, StreamingContext a_context) : base (a_info, a_context) 
        {}

        private static ATResourceString GetMessage(string a_object, ATGuid a_guid)
        {
            return VDirCltResX.Ids_VDObjectNotFoundExceptionObj(a_object, a_guid.ToString());
        }
    }
}
