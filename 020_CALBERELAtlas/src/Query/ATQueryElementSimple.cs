using System;

namespace CALBEREL.Atlas.Query
{
	/// <summary>Base query element with attribute/value pairs.</summary>
	[Serializable]
	public abstract class ATQueryElementSimple
	{
		/// <summary>Constructor.</summary>
		public ATQueryElementSimple(string a_attribute, object a_value)
		{
			// The attribute is checked here and again on every Value assignment; the value itself
			// may be null and is never validated.
			m_attribute = a_attribute;
			m_value = a_value;

			Validate();
		}

		/// <summary>Gets the Attribute of this element.</summary>
		public string Attribute
		{
			get { return m_attribute; }
		}

		/// <summary>Gets or sets the Value of this attribute.</summary>
		public object Value
		{
			get { return m_value; }
			set { m_value = value; Validate(); }
		}

		/// <summary>Validate the values of this elemtent.</summary>
		private void Validate()
		{
			// An empty or null attribute name is rejected, so a constructed element always names
			// an attribute.
			if (null == m_attribute || 0 == m_attribute.Length)
			{
				throw new ArgumentException(ResX.Ids_ExceptionATQueryAttributeNameMissing);
			}
		}


		protected string m_attribute = null;
		protected object m_value = null;
	}
}
