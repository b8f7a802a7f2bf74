using System;
using System.Collections;
using System.Collections.Specialized;

namespace CALBEREL.Atlas.Query
{
	/// <summary>A Collection for <see cref="ATQueryOrderElement"/>s.</summary>
	[Serializable]
	public class ATQueryOrderElementCollection : CollectionBase
	{
		/// <summary>Returns an enumerator that can iterate through the collection.</summary>
		/// <returns>An enumerator for the collection.</returns>
		public new IATQueryOrderElementEnumerator GetEnumerator()
		{
			// Wraps the base enumerator so callers get a typed Current without casting.
			return new ATQueryOrderElementEnumerator(base.GetEnumerator());
		}

		/// <summary>Adds an element to the end of the collection.</summary>
		/// <param name="value">The element to be added to the end of the collection.</param>
		/// <returns>The collection index at which <paramref name="value"/> has been added.</returns>
		public int Add(ATQueryOrderElement value)
		{
			return List.Add(value);
		}

		/// <summary>Gets the index of the specified element in the collection.</summary>
		/// <param name="value">The element to locate in the collection. The value can be null.</param>
		/// <returns>The zero-based index of the specified element, or -1 if the element is not found in the collection.</returns>
		public int IndexOf(ATQueryOrderElement value)
		{
			return List.IndexOf(value);
		}

		/// <summary>Inserts an element into the collection at the specified index.</summary>
		/// <param name="index">The zero-based index at which the new element is inserted.</param>
		/// <param name="value">The new element.</param>
		public void Insert(int index, ATQueryOrderElement value)
		{
			List.Insert(index, value);
		}

		/// <summary>Removes an element from the collection.</summary>
		/// <param name="value">The element to be removed. The value can be null.</param>
		public void Remove(ATQueryOrderElement value)
		{
			List.Remove(value);
		}

		/// <summary>Gets a value indicating whether the collection contains the specified element.</summary>
		/// <param name="value">The element to locate in the collection. The value can be null.</param>
		/// <returns>true if the collection contains the specified element; otherwise, false.</returns>
		public bool Contains(ATQueryOrderElement value)
		{
			return List.Contains(value);
		}

		/// <summary>Gets or sets the element at the specified index.</summary>
		public ATQueryOrderElement this[int index]
		{
			get { return (ATQueryOrderElement) List[index]; }
			set { List[index] = value; }
		}

		/// <summary>Gets the element for the specified attribute.</summary>
		public ATQueryOrderElement this[string a_attribute]
		{
			get
			{
				foreach (ATQueryOrderElement element in List)
				{
					// The lookup ignores case and surrounding whitespace, so " Name" matches
					// "name". The first match wins when several elements share an attribute. A
					// null element attribute or argument throws.
					if (element.Attribute.ToLower().Trim() == a_attribute.ToLower().Trim())
					{
						return element;
					}
				}

				// Returns null rather than throwing when no element matches.
				return null;
			}
		}

		/// <summary>Get sort elements.</summary>
		public StringCollection GetSortingElements()
		{
			StringCollection oStrings = new StringCollection();

			// Attribute names are returned in collection order, which is the sort priority order.
			foreach (ATQueryOrderElement oElement in List)
			{
				oStrings.Add(oElement.Attribute);
			}

			return oStrings;
		}

		/// <summary>Accept a visitor.</summary>
		public void ReceiveVisitor(IATQueryVisitor a_visitor)
		{
			// Elements are visited in list order, so the visitor sees sort keys by priority.
			foreach (ATQueryOrderElement element in List)
			{
				element.ReceiveVisitor(a_visitor);
			}
		}

		/// <summary>Return a deep copy of this collection.</summary>
		public object Clone()
		{
			ATQueryOrderElementCollection coll = new ATQueryOrderElementCollection();

			foreach (ATQueryOrderElement element in List)
			{
				// Each element is cloned, so the new collection holds separate element objects.
				coll.Add((ATQueryOrderElement) element.Clone());
			}

			return coll;
		}

		/// <summary>Constructor.</summary>
		/// <param name="a_args">Unlimited args.</param>
		public ATQueryOrderElementCollection(params Object[] a_args)
		{
			foreach (Object arg in a_args)
			{
				// Every argument goes through OnValidate, so a non-order element throws during
				// construction.
				List.Add(arg);
			}
		}

		/// <summary>Constructor.</summary>
		public ATQueryOrderElementCollection()
		{
		}

		#region IATQueryOrderElementEnumerator public interface ...................................

		/// <summary>A type-safe enumerator.</summary>
		public interface IATQueryOrderElementEnumerator : IEnumerator
		{
			/// <summary>Returns the current element in the collection.</summary>
			ATQueryOrderElement Current { get; }
		}

		#endregion
	
		/// <summary>A type-safe enumerator.</summary>
		internal class ATQueryOrderElementEnumerator : IATQueryOrderElementEnumerator
		{
			#region IEnumerator members ................................................................

			/// <summary>Returns the current element in the collection.</summary>
			public ATQueryOrderElement Current
			{
				get { return (ATQueryOrderElement) m_enumerator.Current; }
			}

			/// <summary>Sets the enumerator to its initial position, which is before the first element in the collection.</summary>
			public void Reset()
			{
				m_enumerator.Reset();
			}

			/// <summary>Advances the enumerator to the next element of the collection.</summary>
			/// <returns>true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.</returns>
			public bool MoveNext()
			{
				return m_enumerator.MoveNext();
			}

			object IEnumerator.Current
			{
				get { return m_enumerator.Current; }
			}

			#endregion
		
			IEnumerator m_enumerator;

			internal ATQueryOrderElementEnumerator(IEnumerator a_enumerator)
			{
				m_enumerator = a_enumerator;
			}
		}
			
		/// <summary>Called by <see cref="CollectionBase"/>.</summary>
		/// <param name="value">The value to validate.</param>
		protected override void OnValidate(Object value)
		{
			// Type check is by name text, so any type whose full name contains
			// "ATQueryOrderElement" passes, including this collection type. A null value throws on
			// GetType.
			if (-1 == value.GetType().ToString().IndexOf("ATQueryOrderElement"))
			{
				throw new ArgumentException(ResX.Ids_ExceptionWrongValueTypeForCollection("ATQueryOrderElementCollection", "ATQueryOrderElement"), "value");
			}		
		}
	}
}
