/*
 * Serializable container holding a document's own reference entries, a collection of further
 * document references and a free-text link description. Every constructor chains into the
 * three-argument one, which fills all three fields. Omitted arguments become an empty entry
 * collection, an empty description or an empty reference collection.
 */
using System;

namespace CALBEREL.Atlas.Document
{
	/// <summary>
	/// Dieser Objekttyp dient als Generischer Datencontainer für alle Informationen,
	/// die der ECM Adapter benötigt, um ein Dokument exportieren bzw. von einer anderen
	/// Anwendung aus öffnen und bearbeiten zu können.
	/// </summary>
	[Serializable]
	public class ATDocument : IATDocument
	{
		private ATDocumentRefEntryCollection m_ownRefEntry;
		private ATDocumentRefCollection m_refs;
        private string m_linkDecription;

        public ATDocumentRefEntryCollection OwnReferenceEntry
        {
            get
            {
                return m_ownRefEntry;
            }
            set
            {
                m_ownRefEntry = value;
            }
        }

        public ATDocumentRefCollection References
        {
            get
            {
                // The field is null only if null was assigned or passed to the constructor; it is
                // recreated empty here, so callers can always add to the result.
                if (m_refs == null)
                    m_refs = new ATDocumentRefCollection();
                return m_refs;
            }
            set
            {
                m_refs = value;
            }
        }

        public string LinkDescription
        {
            get
            {
                return m_linkDecription;
            }
            set
            {
                m_linkDecription = value;
            }
        }

        public ATDocument()
            : this(new ATDocumentRefEntryCollection(), "")
		{
		}

		public ATDocument(ATDocumentRefEntryCollection a_ownRef, string a_subject)
            : this(a_ownRef, a_subject, new ATDocumentRefCollection())
		{
		}

		public ATDocument(ATDocumentRefEntryCollection a_ownRef)
            : this(a_ownRef, "", new ATDocumentRefCollection())
		{
		}

        public ATDocument(ATDocumentRefEntryCollection a_ownRef, string a_subject, ATDocumentRefCollection a_refs)
        {
            // The subject argument is what LinkDescription returns; there is no separate subject
            // field.
            m_linkDecription = a_subject;
            m_ownRefEntry = a_ownRef;
            m_refs = a_refs;
        }
    }
}
