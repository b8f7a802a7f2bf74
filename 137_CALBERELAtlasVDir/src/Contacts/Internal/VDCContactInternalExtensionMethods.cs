using System.Collections.Generic;

namespace CALBEREL.Atlas.VDir.Contacts.Internal
{
	/// <summary>
	/// Do NOT include extension methods in namespace CALBEREL.Atlas.VDir.Contacts.
	/// </summary>
	public static class VDCContactInternalExtensionMethods
	{
		/// <summary>
		/// These overloads only forward to the contact's own AssignData; a_fireChanged decides
		/// whether change notifications are raised.
		/// </summary>
		public static void AssignData(this VDCContact a_this, string a_name, object a_value, bool a_fireChanged = true)
		{
			a_this.AssignData(a_name, a_value, a_fireChanged);
		}

		public static void AssignData(this VDCContact a_this, VDCField a_data, bool a_fireChanged = true)
		{
			a_this.AssignData(a_data, a_fireChanged);
		}

		/// <summary>
		/// Unlike the other overloads, this one passes false as an extra third argument to the
		/// contact's AssignData.
		/// </summary>
		public static void AssignData(this VDCContact a_this, IReadOnlyDictionary<string, object> a_data, bool a_fireChanged = true)
		{
			a_this.AssignData(a_data, a_fireChanged, false);
		}

		public static void AssignData(this VDCContact a_this, IEnumerable<VDCField> a_data, bool a_fireChanged = true)
		{
			a_this.AssignData(a_data, a_fireChanged);
		}

		public static void AssignData(this VDCContact a_this, IReadOnlyDictionary<string, VDCField> a_data, bool a_fireChanged = true)
		{
			a_this.AssignData(a_data, a_fireChanged);
		}

		/// <summary>
		/// Adds all managed field extensions to the VDCField objects within contact a_this if they do not have it already.
		/// a_fields is an optional list of fieldsnames that is used to limit the number.
		/// </summary>
		/// <param name="a_this"></param>
		public static void AddFieldExtensions(this VDCContact a_this, List<string> a_fields = null)
		{
			VDCContactInternalExtension internalExt = VDCContactInternalExtension.Lookup(a_this);

			if (internalExt != null)
			{
				internalExt.AddFieldExtensions(a_this, a_fields);
			}
		}

		/// <summary>
		/// a_includeNull is passed through unchanged to the contact's own RaiseFieldsChanged.
		/// </summary>
		public static void RaiseFieldsChanged(this VDCContact a_this, IEnumerable<string> a_fieldNames, bool a_includeNull = false)
		{
			a_this.RaiseFieldsChanged(a_fieldNames, a_includeNull);
		}

		public static void RaiseFieldChanged(this VDCContact a_this, string a_fieldName, bool a_includeNull = false)
		{
			a_this.RaiseFieldChanged(a_fieldName, a_includeNull);
		}
	}
}
