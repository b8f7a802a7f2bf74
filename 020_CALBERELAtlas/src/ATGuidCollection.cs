using System;
using System.Collections;
using System.Collections.Generic;

namespace CALBEREL.Atlas
{
	/// <summary>
	/// Typed list of ATGuid values with a typed enumerator.
	/// </summary>
	[Serializable]
	public class ATGuidCollection : List<ATGuid>
	{
		public ATGuidCollection()
		{
		}

		public ATGuidCollection(IEnumerable<ATGuid> a_guids) : base(a_guids)
		{
		}

		/// <summary>
		/// Returns a typed enumerator, so foreach gets ATGuid items.
		/// </summary>
		public new IATGuidEnumerator GetEnumerator()
		{
			return new ATGuidEnumerator(base.GetEnumerator());
		}

		/// <summary>
		/// Typed enumerator over the collection.
		/// </summary>
		public interface IATGuidEnumerator : IEnumerator
		{
			new ATGuid Current { get; }
		}

		private sealed class ATGuidEnumerator : IATGuidEnumerator, IDisposable
		{
			private readonly IEnumerator<ATGuid> m_enumerator;

			internal ATGuidEnumerator(IEnumerator<ATGuid> a_enumerator)
			{
				m_enumerator = a_enumerator;
			}

			public ATGuid Current => m_enumerator.Current;

			object IEnumerator.Current => m_enumerator.Current;

			public bool MoveNext()
			{
				return m_enumerator.MoveNext();
			}

			public void Reset()
			{
				m_enumerator.Reset();
			}

			public void Dispose()
			{
				m_enumerator.Dispose();
			}
		}
	}
}
