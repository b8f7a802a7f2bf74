using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml;


namespace CALBEREL.Atlas.Document
{
	/// <summary>
	/// This class represents a collection of datatypes <see cref="ATDocumentRef"/>.
	/// </summary>
	[Serializable]
	public class ATDocumentRefCollection : CollectionBase
	{
		/// <summary>
		/// Implements a enumerator interface.
		/// </summary>
		public interface ATDocumentRefEnumerator : IEnumerator
		{
			/// <summary>
			/// Gets the current ATDocumentRef.
			/// </summary>
			new ATDocumentRef Current { get; }
		}


		/// <summary>
		/// Implements a enumerator interface
		/// </summary>
		internal class IATDocumentRefEnumerator : ATDocumentRefEnumerator
		{
			/// <summary>
			/// Adapter over the untyped list enumerator that hands out items typed as
			/// ATDocumentRef.
			/// </summary>
			private IEnumerator m_enumerator;
			internal IATDocumentRefEnumerator(IEnumerator a_enumerator)
			{
				this.m_enumerator = a_enumerator;
			}

			/// <summary>
			/// Gets the current Element.
			/// </summary>
			public ATDocumentRef Current
			{
				get
				{
					return this.m_enumerator.Current as ATDocumentRef;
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
			/// Gets the current Element.
			/// </summary>
			object IEnumerator.Current
			{
				get { return this.m_enumerator.Current; }
			}
		}


		#region Properties
		public ATDocumentRef this[int a_index]
		{
			get { return (ATDocumentRef)List[a_index]; }
			// The setter runs OnValidate, so only exact ATDocumentRef instances can be stored by
			// index.
			set { List[a_index] = value; }
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Gets the enumerator.
		/// </summary>
		/// <returns></returns>
        public ATDocumentRefEnumerator GetEnumerator()
		{
            // Typed wrapper for foreach. Modifying the collection during enumeration throws
            // InvalidOperationException.
            return new IATDocumentRefEnumerator(base.GetEnumerator());
        }

		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value></value>
		public int Count
		{
			get
			{
				return List.Count;
			}
		}

		/// <summary>
		/// Adds specified value.
		/// </summary>
		/// <param name="value">Input value.</param>
		/// <returns></returns>
		public int Add(ATDocumentRef value)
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
		/// <param name="value">Input value.</param>
		/// <returns></returns>
		public int IndexOf(ATDocumentRef value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// Inserts the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="value">The value.</param>
		public void Insert(int index, ATDocumentRef value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Removes the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		public void Remove(ATDocumentRef value)
		{
			// Throws ArgumentException if the value is absent. Matching is by reference, since
			// ATDocumentRef does not override Equals.
			List.Remove(value);
		}

		/// <summary>
		/// Determines whether the specified value contains value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>
		/// 	<c>true</c> if the specified value contains value; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(ATDocumentRef value)
		{
			return List.Contains(value);
		}

		#endregion //Public Methods

		#region Serialisierung
		/// <summary>
		/// Serializes <see cref="ATDocumentRefCollection"/> to XML representation
		/// </summary>
		/// <param name="a_docRefCollection">ATDocumentRefCollection</param>
		/// <returns>XML representation</returns>
		public static string ATDocumentRefCollection2Xml(ATDocumentRefCollection a_docRefCollection)
		{
			// ------------------- E L I M I N A T I O N S - P A R T --------------------
			if (a_docRefCollection == null)
			{
				return string.Empty;
			}

			// ------------------------- C O D E - P A R T -----------------------------
			try
			{
				// Same writer pattern as ATDocumentRef2Xml. The declaration names utf-16, and any
				// exception gives an empty string.
				StringBuilder l_stringBuilder = new StringBuilder();
				XmlWriter l_xmlWriter = XmlWriter.Create(l_stringBuilder);

				// Fire
				l_xmlWriter.WriteStartDocument();
				ATDocumentRefCollection2Xml(a_docRefCollection, l_xmlWriter);
				l_xmlWriter.WriteEndDocument();
				// Must run before ToString, or buffered elements are missing from the result.
				l_xmlWriter.Flush();
				// Report back
				return l_stringBuilder.ToString();
			}
			catch (Exception)
			{
			}
			// failure
			return string.Empty;
		}
		#endregion Serialisierung

		#region Utilities
        /// <summary>
        /// Writes <see cref="ATDocumentRefCollection"/> to the given XML writer.
        /// </summary>
        /// <param name="a_docRefCollection"></param>
        /// <param name="a_xmlWriter"></param>
		public static void ATDocumentRefCollection2Xml(ATDocumentRefCollection a_docRefCollection, XmlWriter a_xmlWriter)
		{
			// A null collection writes nothing at all, not even an empty root element.
			if (a_docRefCollection == null)
			{
				return;
			}

			a_xmlWriter.WriteStartElement("ATDocumentRefCollection");
			foreach(ATDocumentRef docRef in a_docRefCollection)
			{
                // Each item is written in the full single-reference layout, so this output and
                // ATDocumentRef2Xml output share one element format.
                ATDocumentRef.ATDocumentRef2Xml(docRef, a_xmlWriter);
            }
            a_xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Rebuild a <see cref="ATDocumentRefCollection"/> from an XML string using ATLINQ.
		/// </summary>
        /// <param name="a_xml">String in XML format</param>
        /// <returns>Rebuild ATDocumentRefCollection class</returns>
		public static ATDocumentRefCollection Xml2ATDocumentRefCollection(string a_xml)
		{
			// ------------------- E L I M I N A T I O N S - P A R T --------------------
			ATDocumentRefCollection refCol = new ATDocumentRefCollection();
			
			// Null or empty input gives null. Unparseable XML or an unknown root gives an empty
			// collection instead.
			if (string.IsNullOrEmpty(a_xml))
				return null;
			// ------------------------- C O D E - P A R T -----------------------------
			try
			{
				XDocument xd = XDocument.Parse(a_xml);

                // Both a collection root and a single ATDocumentRef root are accepted, so
                // ATDocumentRef2Xml output loads as a one-item collection.
                if (xd.Element("ATDocumentRefCollection") != null)
				{
                    foreach (XElement simpleRef in xd.Element("ATDocumentRefCollection").Elements("ATDocumentRef"))
                    {
                        // A bad element gives null, and Add(null) then throws in OnValidate. Items
                        // read before it are kept and the rest are dropped. Example: with three
                        // refs where the second lacks Description, only the first is returned.
                        refCol.Add(ATDocumentRef.Xml2ATDocumentRef(simpleRef));
                    }
                }
                else if (xd.Element("ATDocumentRef") != null)
                {
                    XElement simpleRef = xd.Element("ATDocumentRef");
				    refCol.Add(ATDocumentRef.Xml2ATDocumentRef(simpleRef));
                }
		
				return refCol;
			}
			catch (Exception)
			{
			}
			return refCol;
		}
		#endregion Utilities


		/// <summary>
		/// Performs additional custom processes after validating a value.
		/// </summary>
		/// <param name="value">The object to validate.</param>
		protected override void OnValidate(object value)
		{
			// Exact type match. ATDocumentLink derives from ATDocumentRef but is rejected here,
			// and null throws a NullReferenceException on GetType.
			if(value.GetType()!= typeof(ATDocumentRef))
				throw new System.ArgumentException(ResX.Ids_Ex_wrongCollectionType("ATDocumentRefCollection", "ATDocumentRef"), "value");
		}

	}
}
