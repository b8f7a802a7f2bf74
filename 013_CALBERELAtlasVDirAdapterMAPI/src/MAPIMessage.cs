/*
 * Holds one message entry as a serializable object: subject, class, store and folder ids, link
 * details and an optional nested list of further messages. Entries are appended with AddMessage
 * and read back through GetNextMessageEntry, which skips anything in the untyped list that is not
 * a MAPIMessage. Clone copies field values but shares the nested list.
 */
using System;

using System.Collections.Generic;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	[Serializable()]
	public class MAPIMessage
	{
		eMapiObjectType m_objectType;
		bool m_isWLink;
		string m_subject;
		string m_messageClass;
		string m_storeId;
		string m_folderId;
		/// <summary>
		/// Initialised to None, so a message that was never marked as a link reports no link type.
		/// </summary>
		eWLinkType m_wlinkType = eWLinkType.None;
		int m_wlinkFlags;
		string m_wlinkEntryId;
		string m_wlinkStoreId;
		eMAPIMessageUse m_messageUse;
		/// <summary>
		/// Stays null until AddMessage first needs it or the MessageList setter assigns one.
		/// </summary>
		System.Collections.ArrayList m_messageList;
		string m_profileName;

		public MAPIMessage()
		{
		}

		public CALBEREL.Atlas.VDir.Adapter.MAPI.eMapiObjectType ObjectType
		{
			get { return m_objectType; }
			set { m_objectType = value; }
		}

		public bool IsWLink
		{
			get { return m_isWLink; }
			set { m_isWLink = value; }
		}

		public string Subject
		{
			get { return m_subject; }
			set { m_subject = value; }
		}

		public string MessageClass
		{
			get { return m_messageClass; }
			set { m_messageClass = value; }
		}

		public string StoreId
		{
			get { return m_storeId; }
			set { m_storeId = value; }
		}

		public string FolderId
		{
			get { return m_folderId; }
			set { m_folderId = value; }
		}
		public eWLinkType WLinkType
		{
			get { return m_wlinkType; }
			set { m_wlinkType = value; }
		}
		public int WLinkFlags
		{
			get { return m_wlinkFlags; }
			set { m_wlinkFlags = value; }
		}
		public string WLinkEntryId
		{
			get { return m_wlinkEntryId; }
			set { m_wlinkEntryId = value; }
		}
		public string WLinkStoreId
		{
			get { return m_wlinkStoreId; }
			set { m_wlinkStoreId = value; }
		}
		public eMAPIMessageUse MessageUse
		{
			get { return m_messageUse; }
			set { m_messageUse = value; }
		}
		public System.Collections.ArrayList MessageList
		{
			get
			{
				return m_messageList;
			}
			set
			{
				m_messageList = value;
			}
		}
		public string ProfileName
		{
			get { return m_profileName; }
			set { m_profileName = value; }
		}

		public MAPIMessage Clone()
		{
			MAPIMessage message = new MAPIMessage();

			message.m_objectType = m_objectType;
			message.m_isWLink = m_isWLink;
			message.m_messageClass = m_messageClass;
			message.m_subject = m_subject;
			message.m_storeId = m_storeId;
			message.m_folderId = m_folderId;
			message.m_wlinkType = m_wlinkType;
			message.m_wlinkFlags = m_wlinkFlags;
			message.m_wlinkEntryId = m_wlinkEntryId;
			message.m_wlinkStoreId = m_wlinkStoreId;
			message.m_messageUse = m_messageUse;
			// Shares the list instance, so entries added through either copy appear in both.
			message.m_messageList = m_messageList;
			message.m_profileName = m_profileName;

			return message;
		}
		public void AddMessage(MAPIMessage message)
		{
			// Null messages are ignored and never stored.
			if (message == null)
			{
				return;
			}

			if (m_messageList == null)
			{
				m_messageList = new System.Collections.ArrayList();
			}

			m_messageList.Add(message);
		}

		/// <summary>
		/// Lazy iterator that yields nothing while the list is null and skips entries that are not
		/// MAPIMessage, for example objects put into MessageList directly.
		/// </summary>
		public IEnumerable<MAPIMessage> GetNextMessageEntry()
		{
			if (m_messageList == null)
			{
				yield break;
			}

			foreach (object oEntry in m_messageList)
			{
				MAPIMessage xMAPIMessageEntry = oEntry as MAPIMessage;

				if (xMAPIMessageEntry != null)
				{
					yield return xMAPIMessageEntry;
				}
			}
		}
	}
}
