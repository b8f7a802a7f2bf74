using System;

namespace CALBEREL.Atlas.Query
{
	/// <summary>Query element for attribute unequal value.</summary>
	[Serializable]
	public class ATQueryElementUnequal : ATQueryElementSimple, IATQueryElement
	{
		/// <summary>Constructor.</summary>
		public ATQueryElementUnequal(string a_attribute, object a_value) : base(a_attribute, a_value) { /* Empty */ }

		/// <summary>Return a deep copy of this element.</summary>
		public object Clone()
		{
			// The value object is handed over as is; a reference-type value is shared by both
			// copies.
			return new ATQueryElementUnequal(m_attribute, m_value);
		}

		/// <summary>Take a visitor.</summary>
		public void ReceiveVisitor(IATQueryVisitor a_visitor)
		{
			// Dispatches to the visitor method for the unequal condition.
			a_visitor.VisitATQueryElementUnequal(this);
		}
	}
}
