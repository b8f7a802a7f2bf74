using System;

namespace CALBEREL.Atlas.Visualization
{
	/// <summary>
	/// ATVisualParamChangeFormatterAttribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field,
					AllowMultiple = false,
					Inherited = true)]
	public class ATVisualParamChangeFormatterAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the ATVisualParamChangeFormatterAttribute class.
		/// </summary>
		/// <param name="formatterType">Type of the formatter.</param>
		public ATVisualParamChangeFormatterAttribute(ATVisualParamChangeFormatterTypes formatterType)
		{
			// Only one formatter attribute is allowed per member, and it is inherited by
			// overriding members.
			this.FormatterType = formatterType;
		}

		/// <summary>
		/// Gets the type of the formatter.
		/// </summary>
		/// <value>
		/// The type of the formatter.
		/// </value>
		public ATVisualParamChangeFormatterTypes FormatterType { get; private set; }
	}
}
