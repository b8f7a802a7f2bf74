using System;

namespace CALBEREL.Atlas.Query
{
	/// <summary>Query element to search for substrings.</summary>
	[Serializable]
	public class ATQueryElementSubstring : IATQueryElement
	{
		/// <summary>Constructor.</summary>
		public ATQueryElementSubstring(string a_attribute, string a_initial, string[] a_middle, string a_final)
		{
			// Validation runs after all four fields are set because the rule looks at them
			// together.
			m_attribute = a_attribute;
			m_initial = a_initial;
			m_middle = a_middle;
			m_final = a_final;

			Validate();
		}

		/// <summary>Gets the Attribute of this element.</summary>
		public string Attribute
		{
			get { return m_attribute; }
		}

		/// <summary>Returns the Initial of this Element.</summary>
		public string Initial
		{
			get { return m_initial; }
		}

		/// <summary>Returns the Middle of this Element.</summary>
		public string[] Middle
		{
			get { return m_middle; }
		}

		/// <summary>Returns the Final of this Element.</summary>
		public string Final
		{
			get { return m_final; }
		}

		/// <summary>Validates the settings of this element.</summary>
		private void Validate()
		{
			if (null == m_attribute || 0 == m_attribute.Length)
			{
				throw new ArgumentException(ResX.Ids_ExceptionATQueryAttributeNameMissing);
			}

			// At least one part must be given: initial, final, or a non-empty middle array. Empty
			// strings count as given, only null is missing.
			if (null == m_final && null == m_initial)
			{
				if (null == m_middle || 0 == m_middle.Length)
				{
					throw new ArgumentException(ResX.Ids_ExceptionATQueryStringMissing);
				}
			}
		}

		/// <summary>Take a visitor.</summary>
		public void ReceiveVisitor(IATQueryVisitor a_visitor)
		{
			// Double dispatch: the visitor learns the concrete element type without a cast.
			a_visitor.VisitATQueryElementSubstring(this);
		}

		/// <summary>Return a deep copy of this element.</summary>
		public object Clone()
		{
			// The middle array is passed by reference, so the copy shares it with this element.
			return new ATQueryElementSubstring(m_attribute, m_initial, m_middle, m_final);
		}


		private string m_attribute = null;
		private string m_initial = null;
		private string[] m_middle = null;
		private string m_final = null;
	}
}
