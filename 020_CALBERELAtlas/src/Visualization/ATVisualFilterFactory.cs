namespace CALBEREL.Atlas.Visualization
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	/// <summary>
	/// ATVisualFilterFactory
	/// </summary>
	public static class ATVisualFilterFactory
	{
		/// <summary>
		/// Create new filter element
		/// </summary>
		/// <param name="a_memberName">member name of filter element</param>
		/// <param name="a_displayName">displayname of filter element</param>
		/// <param name="a_elementType">datatype of filter element</param>
		/// <returns>instance of IATVisualFilterElement</returns>       
		public static IATVisualFilterElement CreateFilterElement(string a_memberName, string a_displayName, FilterElementType a_elementType)
		{
			// The short overload allows only the equal operator.
			List<ATVisualFilterService.Operators> valids = new List<ATVisualFilterService.Operators>() { ATVisualFilterService.Operators.equal };     // just equals
			return CreateFilterElement(a_memberName, a_displayName, valids, a_elementType);
		}

		/// <summary>
		/// Create new filter element
		/// </summary>
		/// <param name="a_memberName">member name of filter element</param>
		/// <param name="a_displayName">displayname of filter element</param>
		/// <param name="a_validCompareOperators">list of valid compare operator</param>
		/// <param name="a_elementType">datatype of filter element</param>
		/// <returns>instance of IATVisualFilterElement</returns>       
		public static IATVisualFilterElement CreateFilterElement(string a_memberName, string a_displayName, List<ATVisualFilterService.Operators> a_validCompareOperators, FilterElementType a_elementType)
		{
			// The element type picks the concrete filter element class; every element gets the
			// same operator list.
			switch (a_elementType)
			{
				case FilterElementType.String:
					return new ATVisualFilterElementString(a_memberName, a_displayName, a_validCompareOperators);
				case FilterElementType.Integer:
					return new ATVisualFilterElementInteger(a_memberName, a_displayName, a_validCompareOperators);
				case FilterElementType.DateTime:
					return new ATVisualFilterElementDateTime(a_memberName, a_displayName, a_validCompareOperators);
				case FilterElementType.Guid:
					return new ATVisualFilterElementGuid(a_memberName, a_displayName, a_validCompareOperators);
				default:
					// Throws for any enum value with no case here, so a newly added type needs a
					// case as well.
					throw new System.Exception(ResX.Ids_Ex_notImplementedFilterClass(a_elementType.ToString()));
			}
		}

		/// <summary>
		/// Create new instance of filter
		/// </summary>
		/// <param name="a_name">name of filter</param>
		/// <param name="a_filterElements">list of available filter elements</param>
		/// <returns>instance of IATVisualFilter</returns>
		public static IATVisualFilter CreateFilter(string a_name, Dictionary<string, IATVisualFilterElement> a_filterElements)
		{
			return new ATVisualFilter(a_name, a_filterElements);
		}

		/// <summary>
		/// Filter element data types
		/// </summary>
		[DataContract]
		public enum FilterElementType
		{
			/// <summary>
			/// String
			/// </summary>
			[EnumMember]
			String,
			/// <summary>
			/// DateTime
			/// </summary>
			[EnumMember]
			DateTime,
			/// <summary>
			/// Integer
			/// </summary>
			[EnumMember]
			Integer,
			/// <summary>
			/// Guid
			/// </summary>
			[EnumMember]
			Guid
		}
	}
}
