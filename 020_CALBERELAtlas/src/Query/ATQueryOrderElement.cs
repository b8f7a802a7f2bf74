using System;

namespace CALBEREL.Atlas.Query
{
	/// <summary>A search order element.</summary>
	[Serializable]
	public class ATQueryOrderElement
	{
		/// <summary>The order direction.</summary>
		public enum enumOrderDirection
		{
			ascending,  // Sorts the objects in ascending order (a-z, 0-9)
			descending, // Sorts the objects in descending order (z-a, 9-0)
		}


		/// <summary>Deep clone.</summary>
		/// <returns>The cloned element.</returns>
		public object Clone()
		{
			// Both properties have private setters, so a new instance is the only way to copy one.
			return new ATQueryOrderElement(Attribute, OrderDirection);
		}

		/// <summary>The name of the object type.</summary>
		public string Attribute { get; private set; }

		/// <summary>The order direction.</summary>
		public enumOrderDirection OrderDirection { get; private set; }

		/// <summary>Take a visitor.</summary>
		public void ReceiveVisitor(IATQueryVisitor a_visitor)
		{
			// Order elements are visited one at a time by the owning collection.
			a_visitor.VisitATQueryOrderElement(this);
		}

		/// <summary>Constructor.</summary>
		/// <param name="a_attribute">The attribute to sort by.</param>
		/// <param name="a_orderDirection">The direction to sort by.</param>
		public ATQueryOrderElement(string a_attribute, enumOrderDirection a_orderDirection)
		{
			Attribute = a_attribute;
			OrderDirection = a_orderDirection;
		}
	}
}
