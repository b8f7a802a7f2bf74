namespace CALBEREL.Atlas.Document
{
	using System;
	using System.Collections;

	/// <summary>
	/// This class represents a collection of ATDocumentLinks.
	/// </summary>
	[Serializable]
	public class ATDocumentLinkCollection : CollectionBase
	{
		/// <summary>
		/// Implements a enumerator interface.
		/// </summary>
		public interface ATDocumentLinkEnumerator : IEnumerator
		{
			/// <summary>
			/// Gets the current ATDocumentLink.
			/// </summary>
			/// <value>The current.</value>
			new ATDocumentLink Current { get; }
		}


		/// <summary>
		/// Implements a enumerator interface
		/// </summary>
		internal class IATDocumentLinkEnumerator : ATDocumentLinkEnumerator
		{
			/// <summary>
			/// Adapter over the untyped list enumerator that hands out items typed as
			/// ATDocumentLink.
			/// </summary>
			private IEnumerator m_enumerator;
			internal IATDocumentLinkEnumerator(IEnumerator a_enumerator)
			{
				this.m_enumerator = a_enumerator;
			}

			/// <summary>
			/// Gets the current Element.
			/// </summary>
			/// <value></value>
			public ATDocumentLink Current
			{
				get
				{
					// The as-cast gives null instead of throwing on a foreign item, though
					// OnValidate keeps such items out.
					return this.m_enumerator.Current as ATDocumentLink;
				}
			}

			/// <summary>
			/// Resets this instance.
			/// </summary>
			public void Reset()
			{
				this.m_enumerator.Reset();
			}

			/// <summary>
			/// Moves the next.
			/// </summary>
			/// <returns></returns>
			public bool MoveNext()
			{
				return this.m_enumerator.MoveNext();
			}

			/// <summary>
			/// Gets the current.
			/// </summary>
			/// <value></value>
			object IEnumerator.Current
			{
				get { return this.m_enumerator.Current; }
			}
		}

		#region Properties

		/// <summary>
		/// Gets or sets the ATDocumentLink for given index.
		/// </summary>
		/// <param name="a_index">Index.</param>
		/// <returns></returns>
		public ATDocumentLink this[int a_index]
		{
			// The setter also runs OnValidate, so replacing an item follows the same exact-type
			// rule as Add.
			get { return (ATDocumentLink)List[a_index]; }
			set { List[a_index] = value; }
		}

		#endregion

		#region Public methods
		/// <summary>
		/// Gets the enumerator.
		/// </summary>
		/// <returns></returns>
		public ATDocumentLinkEnumerator GetEnumerator()
		{
			// Typed wrapper so foreach yields ATDocumentLink. Changing the collection during the
			// loop makes the underlying enumerator throw InvalidOperationException.
			return new IATDocumentLinkEnumerator(base.GetEnumerator());
		}

		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value></value>
		public int Count
		{
			// Same value as CollectionBase.Count; it only hides it.
			get
			{
				return List.Count;
			}
		}

		/// <summary>
		/// Adds specified ATDocumentLink.
		/// </summary>
		/// <param name="value">ATDocumentLink to add.</param>
		/// <returns></returns>
		public int Add(ATDocumentLink value)
		{
			return List.Add(value);
		}

		/// <summary>
		/// Removes all elements.
		/// </summary>
		public void Clear()
		{
			this.List.Clear();
		}

		/// <summary>
		/// Returns the index.
		/// </summary>
		/// <param name="value">ATDocumentLink Input.</param>
		/// <returns></returns>
		public int IndexOf(ATDocumentLink value)
		{
			// Matching is by reference, since neither ATDocumentLink nor ATDocumentRef overrides
			// Equals.
			return List.IndexOf(value);
		}

		/// <summary>
		/// Inserts the specified a_index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="value">The value.</param>
		public void Insert(int index, ATDocumentLink value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Removes the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		public void Remove(ATDocumentLink value)
		{
			// CollectionBase throws ArgumentException when the value is not in the list.
			List.Remove(value);
		}

		/// <summary>
		/// Determines whether the specified value contains value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>
		/// 	<c>true</c> if the specified value contains value; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(ATDocumentLink value)
		{
			return List.Contains(value);
		}
		#endregion

		/// <summary>
		/// Performs additional custom processes after validating a value.
		/// </summary>
		/// <param name="value">The object to validate.</param>
		protected override void OnValidate(object value)
		{
			// Exact type match, so subclasses of ATDocumentLink are rejected. A null value fails
			// on GetType with a NullReferenceException before the check.
			if(value.GetType()!= typeof(ATDocumentLink))
				throw new System.ArgumentException(ResX.Ids_Ex_wrongCollectionType("ATDocumentLinkCollection", "ATDocumentLink."), "value");
		}
	}
}
