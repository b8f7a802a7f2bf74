using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas
{
	/// <summary>
	/// Base of all Atlas exceptions. The message is kept as ATResourceString, so it can be shown in the
	/// user's language and handed over WCF in all languages; an exception rebuilt from a WCF fault
	/// keeps the fault's texts and the original call stack.
	/// </summary>
	[Serializable]
	public class ATException : Exception
	{
		/// <summary>The message as resource string (with its parameters).</summary>
		protected ATResourceString m_rs;
		[NonSerialized]
		private FaultReason m_originalExceptionMessages;
		private string m_originalCallStack;
		private bool m_isWcfGenerated;

		public ATException()
		{
		}

		public ATException(string a_message)
			: this(ATResourceString.CreateFormatString(a_message))
		{
		}

		public ATException(string a_message, Exception a_innerException)
			: this(ATResourceString.CreateFormatString(a_message), a_innerException)
		{
		}

		public ATException(Exception a_innerException)
			: base(a_innerException?.Message, a_innerException)
		{
		}

		public ATException(ATResourceString a_message)
			: base(a_message?.Value)
		{
			m_rs = a_message;
		}

		public ATException(ATResourceString a_message, Exception a_innerException)
			: base(a_message?.Value, a_innerException)
		{
			m_rs = a_message;
		}

		protected ATException(SerializationInfo a_info, StreamingContext a_context)
			: base(a_info, a_context)
		{
			m_rs = (ATResourceString)a_info.GetValue("ATOriginalResourceString", typeof(ATResourceString));
			m_originalCallStack = a_info.GetString("ATOriginalCallStack");
			m_isWcfGenerated = a_info.GetBoolean("ATIsWcfGenerated");
		}

		public override void GetObjectData(SerializationInfo a_info, StreamingContext a_context)
		{
			base.GetObjectData(a_info, a_context);
			a_info.AddValue("ATOriginalResourceString", m_rs, typeof(ATResourceString));
			a_info.AddValue("ATOriginalCallStack", m_originalCallStack);
			a_info.AddValue("ATIsWcfGenerated", m_isWcfGenerated);
		}

		/// <summary>
		/// The localizable message, or null for a message that came as plain text.
		/// </summary>
		public ATResourceString OriginalResourceString => m_rs;

		public void ClearOriginalResourceString()
		{
			m_rs = null;
		}

		/// <summary>
		/// The texts of a WCF fault this exception was rebuilt from.
		/// </summary>
		public FaultReason OriginalExceptionMessages
		{
			get => m_originalExceptionMessages;
			set => m_originalExceptionMessages = value;
		}

		/// <summary>
		/// Call stack on the side that threw the exception first.
		/// </summary>
		public string OriginalCallStack
		{
			get => m_originalCallStack;
			set => m_originalCallStack = value;
		}

		/// <summary>
		/// True when the exception was rebuilt from a WCF fault.
		/// </summary>
		public bool IsWcfGenerated
		{
			get => m_isWcfGenerated;
			set => m_isWcfGenerated = value;
		}

		/// <summary>
		/// The error code; it is the Exception's HResult too.
		/// </summary>
		public new ATHResult HResult
		{
			get => new ATHResult(base.HResult);
			set => base.HResult = value.Value;
		}

		/// <summary>
		/// The message in the current UI language.
		/// </summary>
		public override string Message
		{
			get
			{
				if (m_rs != null)
					return m_rs.GetLocalValue();
				if (m_originalExceptionMessages != null)
					return m_originalExceptionMessages.GetMatchingTranslation().Text;
				return base.Message;
			}
		}
	}
}
