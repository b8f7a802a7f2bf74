using CALBEREL.Atlas.Resource;
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// Specific exception of the workflow
    /// </summary>
	[System.Serializable]
	public class UMSWorkflowException : ATException
	{
		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_code">Exception-specific code of the workflow</param>
		/// <param name="a_rs">Resource with the exception message</param>
		public UMSWorkflowException(uint a_code, ATResourceString a_rs)
			: base(a_rs)
		{
			// Every workflow exception gets facility 2057 with the workflow-specific code, so
			// derived classes can only vary the code part, for example 2057 with 100 for
			// ReadWorkflow.
			HResult = new ATHResult(2057u, a_code);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_code">Exception-specific code of the workflow</param>
		/// <param name="a_rs">Resource with the exception message</param>
		/// <param name="a_inner">Inner exception</param>
		public UMSWorkflowException(uint a_code, ATResourceString a_rs, Exception a_inner)
			: base(a_rs, a_inner)
		{
			// Same facility as the constructor without an inner exception, so wrapping another
			// exception does not change the reported HResult.
			HResult = new ATHResult(2057u, a_code);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_info">Serialization info</param>
		/// <param name="a_context">Streaming context</param>
		protected UMSWorkflowException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
		{

		}
		#endregion

		#region UMSWorkflowException.Code

		/// <summary>
		/// Specific codes
		/// </summary>
		public class Code
		{
			/// <summary>
			/// Exception in rights check
			/// </summary>
			public const uint AccessCheck = 1;

			/// <summary>
			/// Empty workflow name was passed
			/// </summary>
			public const uint EmptyObjectName = 2;

			/// <summary>
			/// Invalid workflow name was passed
			/// </summary>
			public const uint InvalidObjectName = 3;

			/// <summary>
			/// Invalid workflow category was passed
			/// </summary>
			public const uint InvalidObjectCategory = 4;

			/// <summary>
			/// Invalid workflow data was passed
			/// </summary>
			public const uint InvalidObjectData = 5;

			/// <summary>
			/// Error in delivering a VXML event
			/// </summary>
			public const uint SendVXMLEvent = 6;
		}
		#endregion
	}
}
