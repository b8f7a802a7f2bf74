namespace CALBEREL.Atlas.Document
{
	using System;
	using System.Collections;

	/// <summary>
	/// This class represents a collection of <see cref="ATDocumentRefEntry"/>
	/// </summary>
	[Serializable]
	public class ATDocumentRefEntryCollection : CollectionBase
	{
		/// <summary>
		/// Implements a enumerator interface.
		/// </summary>
		public interface ATDocumentRefEntryEnumerator : IEnumerator
		{
			/// <summary>
			/// Liefert das aktuelle Element.
			/// </summary>
			new ATDocumentRefEntry Current { get; }
		}


		/// <summary>
		/// Implements a enumerator interface
		/// </summary>
		internal class IATDocumentRefEntryEnumerator: ATDocumentRefEntryEnumerator
		{
			/// <summary>
			/// Adapter over the untyped list enumerator that hands out items typed as
			/// ATDocumentRefEntry.
			/// </summary>
			private IEnumerator m_enumerator;
			internal IATDocumentRefEntryEnumerator(IEnumerator a_enumerator)
			{
				this.m_enumerator = a_enumerator;
			}

			/// <summary>
			/// Liefert das aktuelle Element.
			/// </summary>
			/// <value></value>
			public ATDocumentRefEntry Current
			{
				get 
				{
					// The as-cast gives null for a foreign item instead of throwing. OnValidate
					// keeps such items out.
					return this.m_enumerator.Current as ATDocumentRefEntry;
				}
			}

			/// <summary>
			/// Setzt diese Instanz zured.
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
			/// Liefert das aktuelle Element.
			/// </summary>
			/// <value></value>
			object IEnumerator.Current
			{
				get { return this.m_enumerator.Current; }
			}
		}

		#region Properties
		public ATDocumentRefEntry this[int a_index]
		{
			get { return (ATDocumentRefEntry)List[a_index]; }
			// The setter runs OnValidate, so index assignment follows the exact-type rule.
			set { List[a_index] = value; }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Typed wrapper for foreach. Changing the collection while enumerating throws
		/// InvalidOperationException.
		/// </summary>
		public ATDocumentRefEntryEnumerator GetEnumerator()
		{
			return new IATDocumentRefEntryEnumerator(base.GetEnumerator());
		}

		public int Count
		{
			get
			{
				return List.Count;
			}
		}

		public int Add(ATDocumentRefEntry value)
		{
			return List.Add(value);
		}

		public void Clear()
		{
			this.List.Clear();
		}

		public int IndexOf(ATDocumentRefEntry value)
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, ATDocumentRefEntry value)
		{
			List.Insert(index, value);
		}

		public void Remove(ATDocumentRefEntry value)
		{
			// Throws ArgumentException if the entry is absent. Matching is by reference, since
			// ATDocumentRefEntry does not override Equals.
			List.Remove(value);
		}

		public bool Contains(ATDocumentRefEntry value)
		{
			return List.Contains(value);
		}
		#endregion //Public Methods

		/// <summary>
		/// Performs additional custom processes after validating a value.
		/// </summary>
		/// <param name="value">The object to validate.</param>
		protected override void OnValidate(object value)
		{
			// The entry type is sealed, so in practice this rejects other types. A null value
			// throws a NullReferenceException on GetType.
			if(value.GetType()!= typeof(ATDocumentRefEntry))
				throw new System.ArgumentException(ResX.Ids_Ex_wrongCollectionType("ATDocumentRefEntryCollection", "ATDocumentRefEntry"), "value");
		}

	}
}
