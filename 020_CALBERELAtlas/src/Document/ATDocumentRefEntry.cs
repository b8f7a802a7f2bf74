namespace CALBEREL.Atlas.Document
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Serialization;


	/// <summary>
	/// This class represents an entry of a document reference.
	/// </summary>
	[Serializable]
	public sealed class ATDocumentRefEntry
	{
		private string m_reftype;
		private string m_reference;

		/// <summary>
		/// Lets data written before these fields existed still deserialize. The fields are then
		/// null, and Action reads as VIEW.
		/// </summary>
		[OptionalField]
		private string m_source;
		[OptionalField]
		private string m_action;
		[OptionalField]
		private string m_actionDesc;

		#region Public properties
        /// <summary>
        /// The type of a reference. E.g. SAP, ZIP or VKN.
        /// </summary>
        public string RefType
		{
			get
			{
				return m_reftype;
			}
		}

		/// <summary>
		/// Gets the reference.
		/// </summary>
		/// <value>The reference.</value>
		public string Reference
		{
			get { return m_reference; }
		}

		/// <summary>
		/// Gets or sets the source.
		/// </summary>
		/// <value>The source.</value>
		public string Source
		{
			get
			{
				return m_source;
			}
			set
			{
				m_source = value;
			}
		}

		/// <summary>
		/// Gets the action.
		/// </summary>
		/// <value>The action.</value>
		public string Action
		{
			get
			{
				// The default is written back into the field, so a read changes the stored value
				// from empty to VIEW.
				if (string.IsNullOrEmpty(m_action))
					m_action = ATDocumentRefEntryAction.DEFAULT;

				return m_action;
			}
			// Not used by the constructors, which assign m_action directly. Through this setter,
			// "edit" becomes "EDIT" and an unknown value such as "open" becomes VIEW. A null value
			// throws on ToUpper.
			private set
			{
				string upperInput = value.ToUpper();
				if (!ATDocumentRefEntryAction.ALL_ACTIONS.Contains(upperInput))
				{
					m_action = ATDocumentRefEntryAction.DEFAULT;
					return;
				}

				m_action = upperInput.ToUpper();
			}
		}

		/// <summary>
		/// Gets the action description.
		/// </summary>
		/// <value>The action desc.</value>
		public string ActionDesc
		{
			get
			{
				return m_actionDesc;
			}
			private set
			{
				m_actionDesc = value;
			}
		}
		#endregion Public properties
		#region Konstruktoren

		/// <summary>
		/// Initializes a new instance of the <see cref="ATDocumentRefEntry"/> class.
		/// </summary>
		/// <param name="a_refType">Type of ref.</param>
		/// <param name="a_reference">The reference.</param>
		public ATDocumentRefEntry(string a_refType, string a_reference)
			: this(a_refType, a_reference, string.Empty, ATDocumentRefEntryAction.DEFAULT)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ATDocumentRefEntry"/> class.
		/// </summary>
		/// <param name="a_refType">Type of ref.</param>
		/// <param name="a_reference">The reference.</param>
		/// <param name="a_source">The source.</param>
		/// <param name="a_action">The action.</param>
		public ATDocumentRefEntry(string a_refType, string a_reference, string a_source, string a_action)
			: this(a_refType, a_reference, a_source, a_action, string.Empty)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ATDocumentRefEntry"/> class.
		/// </summary>
		/// <param name="a_refType">Type of ref.</param>
		/// <param name="a_reference">The reference.</param>
		/// <param name="a_source">The source.</param>
		/// <param name="a_action">The action.</param>
		/// <param name="a_actionDesc">The action desc.</param>
		public ATDocumentRefEntry(string a_refType, string a_reference, string a_source, string a_action, string a_actionDesc)
		{
			// The comparison is case-sensitive: only exactly "GENERIC" requires a description, and
			// the action is stored as given.
			if (a_action == ATDocumentRefEntryAction.GENERIC && string.IsNullOrEmpty(a_actionDesc))
			{
				string errorMessage = "a_actionDesc darf nicht leer sein, wenn eAction = GENERIC";
				throw new ArgumentException(errorMessage);
			}

			m_reference = a_reference;
			m_reftype = a_refType;
			m_source = a_source;
			m_action = a_action;
			m_actionDesc = a_actionDesc;
		}
		#endregion
	}


	/// <summary>
	/// Known actions of a document reference entry.
	/// </summary>
	public static class ATDocumentRefEntryAction
	{
		public const string VIEW = "VIEW";
		public const string EDIT = "EDIT";
		public const string DELETE = "DELETE";
		public const string CREATE = "CREATE";
		public const string GENERIC = "GENERIC";

		public const string DEFAULT = VIEW;

		/// <summary>
		/// Uses the default case-sensitive comparer, which is why the setter upper-cases before the
		/// lookup.
		/// </summary>
		public static readonly HashSet<string> ALL_ACTIONS = new HashSet<string>()
		{
			VIEW, EDIT, DELETE, CREATE,
			GENERIC
		};
	}
}
