using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using CALBEREL.Atlas.Serialisation;

namespace CALBEREL.Atlas.Document
{
	/// <summary>
	/// This datatype dient als generischer Datencontainer für alle Informationen,
	/// die der ECM Adapter benötigt, um ein Dokument exportieren bzw. von einer anderen
	/// Anwendung aus öffnen und bearbeiten zu können.
	/// </summary>
	[Serializable]
	public class ATDocumentRef : ISerializable
	{
		#region Declarations

		/// <summary>
		/// Stored as passed, with no copy. A null collection makes AddRefEntry, RefEntryCount and
		/// the XML writer throw.
		/// </summary>
		private ATDocumentRefEntryCollection m_refEntry;
		private string m_description;

		/// <summary>
		/// Gets the class version.
		/// </summary>
		/// <value>The class version.</value>
		public Version ClassVersion
		{
			// Set to 2.0.0 by every normal constructor. After deserialization it holds the stored
			// value, so it shows the version that wrote the data.
			get;
			private set;
		}

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description
		{
			get { return m_description; }
		}

		#endregion Declarations

		#region Public Properties
		/// <summary>
		///	add an ATDocumentRefEntry into ATDocumentRef
		/// </summary>
		/// <param name="a_refEntry">the ATDocumentRefEntry to added</param>
		public void AddRefEntry(ATDocumentRefEntry a_refEntry)
		{
			m_refEntry.Add(a_refEntry);
		}

		/// <summary>
		/// Number of ATDocumentEntries
		/// </summary>
		public int RefEntryCount
		{
			get
			{
				return m_refEntry.Count;
			}
		}

		/// <summary>
		/// Gets RefEntryCollection from ATDocumentRef
		/// </summary>
		public ATDocumentRefEntryCollection RefEntryCollection
		{
			get
			{
				// Returns the live collection, so changes made through it change this reference.
				return m_refEntry;
			}
		}

        /// <summary>
        /// Example:
        /// <code>
        /// ATDocumentRefEntryCollection l_ids = ...
        /// ATDocumentRef l_docRef = new ATDocumentRef(l_ids, 8332);
        /// <br></br>
        /// IEnumerator l_enumerator = l_docRef.GetEnumerator()
        /// foreach (ATDocumentRefEntry l_res in l_enumerator)
        /// { 
        ///     MessageBox.Show("Reference: " + l_res.Reference + " - " + "ReferenceType: " + l_res.RefType);
        /// }	
        /// </code>		
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetRefEntries()
		{
			return m_refEntry.GetEnumerator();
		}
		#endregion

		
		/// <summary>
		/// Initializes a new instance of the <see cref="ATDocumentRef"/> class.
		/// </summary>
		public ATDocumentRef()
            : this(new ATDocumentRefEntryCollection(), "")
		{			
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ATDocumentRef"/> class.
		/// </summary>
		/// <param name="a_description">The a_description.</param>
		public ATDocumentRef(string a_description)
            : this(new ATDocumentRefEntryCollection(), a_description)
		{
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="ATDocumentRef"/> class.
		/// </summary>
		/// <param name="a_refEntry">The a_ref entry.</param>
		public ATDocumentRef(ATDocumentRefEntryCollection a_refEntry)
			: this(a_refEntry, "")
		{
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="ATDocumentRef"/> class.
		/// </summary>
		/// <param name="a_refEntry">The ref entry.</param>
		/// <param name="a_description">The description.</param>
		public ATDocumentRef(ATDocumentRefEntryCollection a_refEntry, string a_description)
		{
			m_refEntry = a_refEntry;
            m_description = a_description;
			SetClassVersion();
		}

		#region Deserialisation
		/// <summary>
		/// The special constructor is used to deserialize values from ATDocumentRef.
		/// </summary>
		/// <param name="info">Die Daten enthaltende Objekt.</param>
		/// <param name="context">Die Serialisierungsinformationen der Quelle.</param>
		public ATDocumentRef(SerializationInfo info, StreamingContext context)
		{
            // ClassVersion is read first. If any of the three values is missing or has the wrong
            // type, everything read so far is replaced by empty entries, an empty description and
            // version 2.0.0.
            try
            {
				ClassVersion = (Version)info.GetValue("ClassVersion", typeof(Version));
                m_refEntry = (ATDocumentRefEntryCollection)info.GetValue("m_refEntry", typeof(ATDocumentRefEntryCollection));
                m_description = (string)info.GetValue("m_description", typeof(string));
            }
            catch(Exception)
            {
                m_refEntry = new ATDocumentRefEntryCollection();
                m_description = string.Empty;
                SetClassVersion();
            }
		}

		/// <summary>
		/// Sets the class version.
		/// </summary>
		private void SetClassVersion()
		{
			this.ClassVersion = new Version(2, 0, 0);
		}
		#endregion

		#region Serialisation
		/// <summary>
		/// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
		/// </summary>
		/// <param name="info">The information.</param>
		/// <param name="context">The context.</param>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
            try
            {
				// These keys must match those read by the deserialization constructor. Renaming
				// one side makes old data fall back to the empty defaults.
				info.AddValue("ClassVersion", this.ClassVersion);
                info.AddValue("m_refEntry", this.m_refEntry);
                info.AddValue("m_description", this.m_description);
			}
            catch (Exception)
            {
            }
		}
		#endregion Serialisation

		#region Serialisierung
		/// <summary>
		/// Serializes <see cref="ATDocumentRef"/> to XML representation
		/// </summary>
		/// <param name="a_docRef">ATDocumentRef</param>
		/// <returns>XML representation</returns>
		public static string ATDocumentRef2Xml(ATDocumentRef a_docRef)
		{
			// ------------------- E L I M I N A T I O N S - P A R T --------------------
			if (a_docRef == null)
			{
				return string.Empty;
			}

			// ------------------- D E K L A R A T I O N S - P A R T -------------------
			StringBuilder l_stringBuilder = new StringBuilder();
			// Writing to a StringBuilder makes the XML declaration name utf-16, whatever encoding
			// the caller stores the string in.
			XmlWriter l_xmlWriter = XmlWriter.Create(l_stringBuilder);
			// ------------------------- C O D E - P A R T -----------------------------
			try
			{
				// Init ass well as reset all things
				// and empty the string builder.
				l_xmlWriter.Flush();
				l_stringBuilder.Length = 0;

				// Fire
				l_xmlWriter.WriteStartDocument();
				// Any exception while writing gives an empty string, the same result as null
				// input.
				ATDocumentRef2Xml(a_docRef, l_xmlWriter);
				l_xmlWriter.WriteEndDocument();
				// Needed before ToString, because the writer buffers output and is not disposed
				// here.
				l_xmlWriter.Flush();
				// Report back
				return l_stringBuilder.ToString();
			}
			catch(Exception)
			{
	
			}
			// failure
			return string.Empty;
		}

		/// <summary>
		/// Rebuild a <see cref="ATDocumentRef"/> from an XML string using ATLINQ.
		/// </summary>
        /// <param name="a_xml">String in XML format</param>
        /// <returns>Rebuild ATDocumentRef class</returns>
		public static ATDocumentRef Xml2ATDocumentRef(string a_xml)
		{
			return Xml2ATDocumentRef(a_xml, true);
		}
        /// <summary>
        /// Rebuild a <see cref="ATDocumentRef"/> from an XML string using ATLINQ.
        /// </summary>
        /// <param name="a_xml">String in XML format</param>
        /// <param name="a_emitException">no used!</param>
        /// <returns>Rebuild ATDocumentRef class</returns>
        public static ATDocumentRef Xml2ATDocumentRef(string a_xml, bool a_emitException)
		{
			// ------------------- E L I M I N A T I O N S - P A R T --------------------
			ATDocumentRef retVal = null;
			// Null or empty input gives null. Malformed XML, or a root element not named exactly
			// ATDocumentRef, also ends in null.
			if (string.IsNullOrEmpty(a_xml))
				return null;
			// ------------------------- C O D E - P A R T -----------------------------
			try
			{
                XDocument xd = XDocument.Parse(a_xml);
                XElement xElement = xd.Element("ATDocumentRef");
	 
				retVal = Xml2ATDocumentRef(xElement);
				return retVal;
			}
			catch (Exception)
			{
			}
			return retVal; //failed
		}
		#endregion Serialisierung

		#region Utilities
        /// <summary>
        /// Writes <see cref="ATDocumentRef"/> to the given XML writer.
        /// </summary>
        /// <param name="a_docRef"></param>
        /// <param name="a_xmlWriter"></param>
		public static void ATDocumentRef2Xml(ATDocumentRef a_docRef, XmlWriter a_xmlWriter)
		{
			// Layout: ATDocumentRef > Description (text) + ATDocumentRefEntries >
			// ATDocumentRefEntry with attributes RefType, Reference, Source, Action, ActionDesc.
			// The reader below and ATDocumentRefCollection depend on these names.
			a_xmlWriter.WriteStartElement("ATDocumentRef");
                a_xmlWriter.WriteStartElement("Description");
                    a_xmlWriter.WriteValue(a_docRef.Description);
                a_xmlWriter.WriteEndElement(); // Description
                a_xmlWriter.WriteStartElement("ATDocumentRefEntries");
                    IEnumerator l_referenceEnum = a_docRef.GetRefEntries();
                    while (l_referenceEnum.MoveNext())
                    {
                        a_xmlWriter.WriteStartElement("ATDocumentRefEntry");
                            // Each attribute reads a property. An empty Action is written as VIEW,
                            // because the getter substitutes the default.
                            a_xmlWriter.WriteAttributeString("RefType", ((ATDocumentRefEntry)l_referenceEnum.Current).RefType);
                            a_xmlWriter.WriteAttributeString("Reference", ((ATDocumentRefEntry)l_referenceEnum.Current).Reference);
                            a_xmlWriter.WriteAttributeString("Source", ((ATDocumentRefEntry)l_referenceEnum.Current).Source);
                            a_xmlWriter.WriteAttributeString("Action", ((ATDocumentRefEntry)l_referenceEnum.Current).Action);
                            a_xmlWriter.WriteAttributeString("ActionDesc", ((ATDocumentRefEntry)l_referenceEnum.Current).ActionDesc);
                        a_xmlWriter.WriteEndElement(); // ATDocumentRefEntry
                    }
                a_xmlWriter.WriteEndElement(); // ATDocumentRefEntries
			a_xmlWriter.WriteEndElement(); // ATDocumentRef
        }

        /// <summary>
        /// Rebuild a <see cref="ATDocumentRef"/> from a XML object using ATLinq
        /// </summary>
        /// <param name="a_xElement">XML object</param>
        /// <returns>Rebuild ATDocumentRef class</returns>
        internal static ATDocumentRef Xml2ATDocumentRef(XElement a_xElement)
		{
			// ------------------- E L I M I N A T I O N S - P A R T --------------------

			ATDocumentRef retVal = null;

			if (a_xElement == null)
				return null;
			
			try
			{
				ATDocumentRefEntryCollection refCol = new ATDocumentRefEntryCollection();
                // A missing ATDocumentRefEntries element throws here and makes the whole result
                // null. A present but empty one gives zero entries.
                var ents = from entries in a_xElement.Element("ATDocumentRefEntries").Elements("ATDocumentRefEntry")
                           select entries;

				if (ents != null)
				{
					foreach (XElement entry in ents)
					{
						// Missing attributes become empty strings. An empty Action later reads as
						// VIEW. Action exactly GENERIC with no ActionDesc makes the entry
						// constructor throw, and the whole reference is lost.
						string refType = entry.GetAttributeStringValue("RefType");
						string reference = entry.GetAttributeStringValue("Reference");
						string source = entry.GetAttributeStringValue("Source");
						string action = entry.GetAttributeStringValue("Action");
                        string actionDesc = entry.GetAttributeStringValue("ActionDesc");

                        ATDocumentRefEntry rf = new ATDocumentRefEntry(refType, reference, source, action, actionDesc);
						refCol.Add(rf);
					}
				}

                // A missing Description element throws and yields null. An empty one gives an
                // empty description.
                retVal = new ATDocumentRef(refCol, a_xElement.Element("Description").Value);
			}
			catch (Exception)
			{
			}
	
			// Null here means the element was null or some step above threw.
			return retVal; //failed
		}
		#endregion Utilities
	}
}
