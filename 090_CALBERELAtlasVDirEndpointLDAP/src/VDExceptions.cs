using CALBEREL.Atlas.Resource;
using System;
using System.Runtime.Serialization;
using System.Text;

namespace CALBEREL.Atlas.VDir.Endpoint.LDAP
{
	/// <summary>
	/// Common exception based on <see cref="ATException"/> class
	/// </summary>
	[Serializable]		// <FXCop: BaseTypesShouldBeValid>
	public class VDLdapException : ATException
	{
		#region Members

		/// <summary>
		/// Serialization key for error code
		/// </summary>
		protected const string KeyErrorCode = "KeyErrorCode";


		/// <summary>
		/// LDAP error code
		/// </summary>
		protected int m_errorCode;
		#endregion	// Members

		#region Constructors

		/// <summary>
		/// Default contructor
		/// </summary>
		public VDLdapException()
		{ }


		/// <summary>
		/// Constructor with given LDAP error code and <see cref="ATResourceString"/>
		/// </summary>
		/// <param name="err">Error code</param>
		/// <param name="a_msg">Error message</param>
		public VDLdapException(int err, ATResourceString a_msg) : base(a_msg)
		{
			// The code is kept beside the message so it survives serialization under KeyErrorCode.
			m_errorCode = err;
		}


		/// <summary>
		/// Constructor with given LDAP error code and  <see cref="ATResourceString"/> and nested exception
		/// </summary>
		/// <param name="err">Error code</param>
		/// <param name="a_msg">Error message</param>
		/// <param name="a_innerException">Inner, nested exception</param>
		public VDLdapException(int err, ATResourceString a_msg, Exception a_innerException) : base(a_msg, a_innerException)
		{
			m_errorCode = err;
		}


		/// <summary>
		/// Creates a new <see cref="VDLdapException"/> object
		/// </summary>
		/// <param name="a_info">Runtime serialization info</param>
		/// <param name="a_context">Context for serialization</param>
		public VDLdapException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
		{
			// Serialized data without KeyErrorCode makes this constructor throw.
			m_errorCode = a_info.GetInt32(KeyErrorCode);
		}
		#endregion // Constructors

		#region overrides

		/// <summary>
		/// Stores all necessary information in the
		/// <see cref="SerializationInfo"/> object. </summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Streaming context</param>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Base data is written first, then the error code, matching the order the
			// deserializing constructor reads them.
			base.GetObjectData(info, context);
			info.AddValue(KeyErrorCode, m_errorCode);
		}
		#endregion // overrides

		#region Properties

		/// <summary>
		/// Get the error code for this exception
		/// </summary>
		public int ErrorCode
		{
			get
			{
				return m_errorCode;
			}
		}
		#endregion // Properties
	}


	/// <summary>
	/// Exception thrown when something is wrong with the configuration.
	/// </summary>
	[Serializable]
	public class VDLdapInvalidConfigException : ATException
	{
		#region Members

		/// <summary>
		/// Serialization key
		/// </summary>
		protected const string KeyErrorCode = "KeyErrorCode";

		/// <summary>
		/// Serialization key
		/// </summary>
		protected const string KeyErrorDesc = "KeyErrorDesc";

		/// <summary>
		/// Error in configuration
		/// </summary>
		protected string m_errorDesc = "Unknown";
		#endregion// Members

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public VDLdapInvalidConfigException() : base()
		{ }


		/// <summary>
		/// Constructor accepting error message as resource string
		/// </summary>
		/// <param name="a_msg">Error message</param>
		public VDLdapInvalidConfigException(ATResourceString a_msg) : base(a_msg)
		{ }


		/// <summary>
		/// Constructor accepting error message as 'classic' string + resource string.
		/// </summary>
		/// <param name="a_msg">Error message</param>
		/// <param name="a_message">Description of the configuration error</param>
		public VDLdapInvalidConfigException(ATResourceString a_msg, string a_message) : base(a_msg)
		{
			// A null description keeps the "Unknown" default, so ErrorDesc is never null through
			// this constructor.
			if (a_message != null)
			{
				m_errorDesc = a_message;
			}
		}


		/// <summary>
		/// Creates a new <see cref="VDLdapInvalidConfigException"/> object
		/// </summary>
		/// <param name="info">Runtime serialization info</param>
		/// <param name="ctxt">Context for serialization</param>
		public VDLdapInvalidConfigException(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
		{
			// Data without KeyErrorDesc makes this constructor throw; KeyErrorCode is declared but
			// never written or read here.
			m_errorDesc = info.GetString(KeyErrorDesc);
		}


		/// <summary>
		/// Constructor that allows for specifying an inner, nested exception.
		/// </summary>
		/// <param name="message">Error message</param>
		/// <param name="ex">Inner exception</param>
		public VDLdapInvalidConfigException(ATResourceString message, Exception ex)
			: base(message, ex)
		{ }
		#endregion// Constructors

		#region overrides

		/// <summary>
		/// Stores all necessary information in the
		/// <see cref="SerializationInfo"/> object. </summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Streaming context</param>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The description is added after the base data so the deserializing constructor can
			// read it back.
			base.GetObjectData(info, context);
			info.AddValue(KeyErrorDesc, m_errorDesc);
		}
		#endregion // overrides

		#region Properties

		/// <summary>
		/// Get the error description in configuration.
		/// </summary>
		public string ErrorDesc
		{
			get
			{
				return m_errorDesc;
			}
		}
		#endregion // Properties
	}
}
