namespace CALBEREL.Atlas.VDir.Contacts.Internal
{
	/// <summary>
	/// Do NOT include extension methods in namespace CALBEREL.Atlas.VDir.Contacts.
	/// </summary>
	public static class VDCFieldInternalExtensionMethods
	{
		/// <summary>
		/// Exposes VDCField.MakeExtensionsReadonly to callers in this namespace as an extension
		/// method.
		/// </summary>
		public static void MakeExtensionsReadonly(this VDCField a_this)
		{
			VDCField.MakeExtensionsReadonly(a_this);
		}

		/// <summary>
		/// Assigns all values of a_other to a_this.
		/// </summary>
		public static void Assign(this VDCField a_this, VDCField a_other)
		{
			a_this.Assign(a_other);
		}
	}
}
