using System;
using System.Runtime.Serialization;

using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.VDir.Endpoint.LDAP
{
	/// <summary>
	///   <para>Represents an exception thrown on an additional interface.</para>
	/// </summary>
	[Serializable]
	public class VDLdapAdditionalInterfaceException : VDLdapException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public VDLdapAdditionalInterfaceException() : base()
		{
		}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="a_msg">String describing the internal error resource.</param>
		/// <param name="a_innerException">An internal Exception.</param>
		public VDLdapAdditionalInterfaceException( ATResourceString  a_msg, Exception a_innerException ) : base( 0 /* no error code */ , a_msg, a_innerException )
		{
		}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="a_msg">String describing the internal error resource.</param>
		public VDLdapAdditionalInterfaceException( ATResourceString  a_msg) : base( 0 /*no error code */ , a_msg							 )
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="a_info">Serialization object data.</param>
		/// <param name="a_context">Serialization stream context.</param>
		public VDLdapAdditionalInterfaceException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
		{
		}
		
		/// <summary>
		/// GetObjectData.
		/// </summary>
		/// <param name="info">Serialization object data.</param>
		/// <param name="context">Serialization stream context.</param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// This type adds no fields, so it only forwards to the base. If a field is added, it
			// must be written here and read back in the serialization constructor.
			base.GetObjectData(info, context);
		}
	}
}
