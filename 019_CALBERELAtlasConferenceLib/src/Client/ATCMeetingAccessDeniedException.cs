/*
 * Signals a refused meeting operation with the fixed message "Access denied.", optionally wrapping
 * the exception that caused the refusal.
 */
namespace CALBEREL.Atlas.ConferenceLib.Client
{
	using System;
	using System.Runtime.Serialization;

	[Serializable]
	public class ATCMeetingAccessDeniedException : ATException
	{
		public ATCMeetingAccessDeniedException()
			: base("Access denied.")
		{ }

		public ATCMeetingAccessDeniedException(Exception innerException)
			: base("Access denied.", innerException)
		{ }

#pragma warning disable SYSLIB0051 // Typ oder Element ist veraltet
		/// <summary>
		/// Rebuilds the exception from serialized data, so it can be deserialized as well.
		/// </summary>
		public ATCMeetingAccessDeniedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
#pragma warning restore SYSLIB0051 // Typ oder Element ist veraltet
	}
}
