using CALBEREL.Atlas.Resource;
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// Derivation of the UMSWorkflowException for UMSWorkflow file system operations
    /// </summary>
	[System.Serializable]
	public class UMSWorkflowFilesystemException : UMSWorkflowException
	{
		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_code">Custom-specific Exception Code</param>
		/// <param name="a_rs">Resource with an error message</param>
		public UMSWorkflowFilesystemException(uint a_code, ATResourceString a_rs)
			: base(a_code, a_rs)
		{

		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_code">Custom-specific Exception Code</param>
		/// <param name="a_rs">Resource with an error message</param>
		/// <param name="a_inner">Inner exception</param>
		public UMSWorkflowFilesystemException(uint a_code, ATResourceString a_rs, Exception a_inner)
			: base(a_code, a_rs, a_inner)
		{

		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_code">Custom-specific Exception Code</param>
		/// <param name="a_inner">Inner exception</param>
		public UMSWorkflowFilesystemException(uint a_code, Exception a_inner)
			: base(a_code, ResX.Ids_ExceptionFilesystemObj, a_inner)
		{

		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_info">Serialization info</param>
		/// <param name="a_context">Streaming context</param>
		protected UMSWorkflowFilesystemException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
		{

		}
        #endregion

        #region UMSWorkflowFilesystemException.Code

        /// <summary>
        /// Specific codes
        /// </summary>
        public class Code
		{
			/// <summary>
			/// Read access to workflow not possible
			/// </summary>
			public const uint ReadWorkflow = 100;

            /// <summary>
            /// Unable to copy workflow
            /// </summary>
            public const uint CopyWorkflow = 101;

			/// <summary>
			/// Write access to workflow not possible
			/// </summary>
			public const uint UpdateWorkflow = 102;

			/// <summary>
			/// Unable to outsource/move workflow
			/// </summary>
			public const uint MoveWorkflow = 103;

            /// <summary>
            /// Unable to copy template
            /// </summary>
            public const uint CopyTemplate = 104;

            /// <summary>
            /// Write access to template not possible
            /// </summary>
            public const uint UpdateTemplate = 105;

			/// <summary>
			/// Unable to save system-specific prompt
			/// </summary>
			public const uint UpdateSystemPrompt = 106;

			/// <summary>
			/// Unable to build reader
			/// </summary>
			public const uint GetReader = 107;

			/// <summary>
			/// Unable to build writer
			/// </summary>
			public const uint GetWriter = 108;

			/// <summary>
			/// Unable to read greeting of user with session guid
			/// </summary>
			public const uint ReadGreeting = 109;

			/// <summary>
			/// Unable to save greeting of user with session guid
			/// </summary>
			public const uint UpdateGreeting = 110;
		}
		#endregion
	}
}
