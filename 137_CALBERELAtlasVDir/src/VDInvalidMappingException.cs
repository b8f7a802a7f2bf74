using System;
using CALBEREL.Atlas.Resource;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// The exception that is thrown when a mapping is invalid.
	/// </summary>
	[Serializable]
	public class VDInvalidMappingException : VDException
	{
		/// <summary>
		/// Initializes the new instance of the <see cref="VDInvalidMappingException"/> class with default message.
		/// </summary>
		public VDInvalidMappingException() : base( GetMessage() ) { }
			
		/// <summary>
		/// Initializes the new instance of the <see cref="VDInvalidMappingException"/> class with a specified error message.
		/// </summary>
		/// <param name="a_message">The message that describes the error.</param>
		public VDInvalidMappingException( ATResourceString a_message ) : base( a_message ) { }

		/// <summary>
		/// Initializes the new instance of the <see cref="VDInvalidMappingException"/> class with a specified error 
		/// message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="a_message">The error message that explains the reason for the exception.</param>
		/// <param name="a_innerException">The exception that is the cause of the current exception.
		/// If the a_innerException parameter is not a null reference, the current exception is raised in a catch
		/// block that handles the inner exception.</param>
		public VDInvalidMappingException( ATResourceString a_message, Exception a_innerException )
            : base( a_message, a_innerException ) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="VDInvalidMappingException"/> class with serialized data.
		/// </summary>
		/// <param name="a_info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> that holds
		/// the serialized object data about the exception being thrown.</param>
		/// <param name="a_context">The <see cref="T:System.Runtime.Serialization.StreamingContext"></see>
		/// that contains contextual information about the source or destination.</param>
		/// <exception cref="T:System.ArgumentNullException">The <paramref name="a_info" /> parameter is null.</exception>
		/// <exception cref="T:System.Runtime.Serialization.SerializationException">The class name is null or <see cref="System.Exception.HResult" /> is zero (0).</exception>
		protected VDInvalidMappingException( SerializationInfo a_info, StreamingContext a_context )
            : base( a_info, a_context )
		{
			// nothing to do here.
		}

		/// <summary>
		/// Provides the default message used by the parameterless constructor; it must be static
		/// because it runs inside the base() call, before the instance exists.
		/// </summary>
		private static ATResourceString GetMessage()
		{
			// A resource identifier object passed on to VDException.
			return VDirCltResX.Ids_VDMappingInvalidExceptionObj;
		}
	}
}
