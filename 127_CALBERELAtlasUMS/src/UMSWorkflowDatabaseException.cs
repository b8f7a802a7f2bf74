using CALBEREL.Atlas.Resource;
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// Derivation of the UMSWorkflowException for UMSWorkflow database operations
    /// </summary>
	[System.Serializable]
	public class UMSWorkflowDatabaseException : UMSWorkflowException
	{
		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_code">Custom-specific Exception Code</param>
		/// <param name="a_rs">Resource with an error message</param>
		public UMSWorkflowDatabaseException(uint a_code, ATResourceString a_rs)
			: base(a_code, a_rs)
		{

		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_code">Custom-specific Exception Code</param>
		/// <param name="a_rs">Resource with an error message</param>
		/// <param name="a_inner">Inner exception</param>
		public UMSWorkflowDatabaseException(uint a_code, ATResourceString a_rs, Exception a_inner)
			: base(a_code, a_rs, a_inner)
		{

		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_code">Custom-specific Exception Code</param>
		/// <param name="a_inner">Inner exception</param>
		public UMSWorkflowDatabaseException(uint a_code, Exception a_inner)
			: base(a_code, ResX.Ids_ExceptionDatabaseObj, a_inner)
		{

		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_info">Serialization info</param>
		/// <param name="a_context">Streaming context</param>
		protected UMSWorkflowDatabaseException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
		{

		}
        #endregion

        #region UMSWorkflowDatabaseException.Code

        /// <summary>
        /// Specific codes
        /// </summary>
        public class Code
        {
            /// <summary>
            /// Error when inserting a new workflow object
            /// </summary>
            public const uint Insert = 200;

			/// <summary>
			/// Specified object not found
			/// </summary>
			public const uint NotFound = 201;

            /// <summary>
            /// Error when updating a workflow object
            /// </summary>
            public const uint Update = 202;

			/// <summary>
			/// Error when renaming a workflow object
			/// </summary>
			public const uint Rename = 203;

			/// <summary>
			/// Error when deleting a workflow object
			/// </summary>
			public const uint Delete = 204;


			/// <summary>
			/// Error when deleting a workflow object in use
			/// </summary>
			public const uint DeleteInUse = 205;

			/// <summary>
			/// Error when deleting a well known workflow object
			/// </summary>
			public const uint DeleteWellKnown = 206;

			/// <summary>
			/// Error on enumeration
			/// </summary>
			public const uint Enumerate = 207;
		}
		#endregion
	}
}
