using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization
{
	/// <summary>
	/// class for action results
	/// </summary>
	[DataContract]
	public abstract class ATVisualActionResult : IATVisualActionResult, IExtensibleDataObject
	{
		/// <summary>
		/// standard constructor
		/// </summary>
		protected ATVisualActionResult()
		{
			// MinValue marks a result that has no modification time.
			this.ModifyTimeStamp = DateTime.MinValue;
			this.Param = null;
		}

		/// <summary>
		/// standard constructor
		/// </summary>
		/// <param name="param">Parameter object</param>
		public ATVisualActionResult(IATVisualParamObject param)
		{
			this.ModifyTimeStamp = DateTime.MinValue;
			this.Param = param;
		}

		/// <summary>
		/// standard constructor
		/// </summary>
		/// <param name="param">Parameter object</param>
		/// <param name="modifyTimeStamp">time when object modifyired</param>
		public ATVisualActionResult(IATVisualParamObject param, DateTime modifyTimeStamp) : this(param)
		{
			// The time is set after the chained constructor, which first sets it to MinValue.
			this.ModifyTimeStamp = modifyTimeStamp;
		}

		/// <summary>Gets or sets the extension data.</summary>
		/// <value>The extension data.</value>
		public ExtensionDataObject ExtensionData { get; set; }

		/// <summary>
		/// state of object
		/// </summary>
		[DataMember]
		public DateTime ModifyTimeStamp { get; set; }

		/// <summary>
		/// Autonomic parameter object
		/// </summary>
		[DataMember]
		public IATVisualParamObject Param { get; set; }

		/// <summary>
		/// Gets the result.
		/// </summary>
		/// <value>
		/// The result.
		/// </value>
		public abstract ATVisualServices.EnActionResult Result { get; }
	}
}
