/*
 * Holds one mailbox folder as a serializable tree node with identifiers, display data, a MAPI
 * attribute bitmask and a list of child nodes. Callers build the tree with AddSubFolder and walk
 * it with GetNextSubFolder, which yields only the MAPIFolders entries of the untyped list. Clone
 * copies field values but shares the child list and parent reference with the original, so changes
 * to children show through both copies. The Is* properties each read one flag out of
 * MAPIAttributes.
 */
using System;

using System.Collections.Generic;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	[Serializable()]
	public class MAPIFolders
	{
		string m_providerName;
		string m_storeId;
		string m_folderId;
		string m_parentId;
		string m_displayName;
		string m_containerClass;
		bool m_hasSubfolders;
		int m_folderType;
		MAPIFolders m_parent;
		MAPIDefaultFolders m_defaultFolders;
		eMapiObjectType m_objectType;
		int m_mapiAttributes;
		int m_sortColumn;
		string m_profileName;
		
		/// <summary>
		/// Starts as an empty list, but the SubFolders setter may replace it with null;
		/// AddSubFolder and GetNextSubFolder both handle that case.
		/// </summary>
		System.Collections.ArrayList m_subFolders = new System.Collections.ArrayList();

		public MAPIFolders()
		{
		}

		public CALBEREL.Atlas.VDir.Adapter.MAPI.eMapiObjectType ObjectType
		{
			get { return m_objectType; }
			set { m_objectType = value; }
		}

		public int Type
		{
			get { return m_folderType; }
			set { m_folderType = value; }
		}

		public string ProviderName
		{
			get { return m_providerName; }
			set { m_providerName = value; }
		}

		public string DisplayName
		{
			get { return m_displayName; }
			set { m_displayName = value; }
		}

		public string ContainerClass
		{
			get { return m_containerClass; }
			set { m_containerClass = value; }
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

		public bool HasSubfolders
		{
			get { return m_hasSubfolders; }
			set { m_hasSubfolders = value; }
		}

		public System.Collections.ArrayList SubFolders
		{
			get
			{
				return m_subFolders;
			}
			set
			{
				m_subFolders = value;
			}
		}

		public string ParentId
		{
			get { return m_parentId; }
			set { m_parentId = value; }
		}
		public MAPIFolders ParentFolder
		{
			get { return m_parent; }
			set { m_parent = value; }
		}
		public MAPIDefaultFolders DefaultFolders
		{
			get { return m_defaultFolders; }
			set { m_defaultFolders = value; }
		}
		public int MAPIAttributes
		{
			get { return m_mapiAttributes; }
			set { m_mapiAttributes = value; }
		}
		public bool IsHidden
		{
			get
			{
				int u = m_mapiAttributes;
				// Masks out every bit except the flag's and compares the result, so this is true
				// only when every bit of MAPIAttrFlags.Hidden is set; IsReadOnly and IsSystem use
				// the same test.
				u &= MAPIAttrFlags.Hidden;

				if (MAPIAttrFlags.Hidden == u)
				{
					return true;
				}

				return false;
			}
		}
		public bool IsReadOnly
		{
			get
			{
				int u = m_mapiAttributes;
				u &= MAPIAttrFlags.ReadOnly;

				if (MAPIAttrFlags.ReadOnly == u)
				{
					return true;
				}

				return false;
			}
		}
		public bool IsSystem
		{
			get
			{
				int u = m_mapiAttributes;
				u &= MAPIAttrFlags.System;

				if (MAPIAttrFlags.System == u)
				{
					return true;
				}

				return false;
			}
		}
		public int SortColumn
		{
			get
			{
				return m_sortColumn;
			}
			set
			{
				m_sortColumn = value;
			}
		}
		public string ProfileName
		{
			get { return m_profileName; }
			set { m_profileName = value; }
		}

		public MAPIFolders Clone()
		{
			MAPIFolders folder = new MAPIFolders();

			folder.m_containerClass = m_containerClass;
			folder.m_displayName = m_displayName;
			folder.m_folderId = m_folderId;
			folder.m_folderType = m_folderType;
			folder.m_hasSubfolders = m_hasSubfolders;
			folder.m_objectType = m_objectType;
			folder.m_parent = m_parent;
			folder.m_parentId = m_parentId;
			folder.m_providerName = m_providerName;
			folder.m_storeId = m_storeId;
			// Copies the reference, not the list, so AddSubFolder on the clone also adds to the
			// original.
			folder.m_subFolders = m_subFolders;
			folder.m_mapiAttributes = m_mapiAttributes;
			folder.m_sortColumn = m_sortColumn;
			folder.m_profileName = m_profileName;

			return folder;
		}

		public void AddSubFolder(MAPIFolders folder)
		{
			// A null folder is ignored without error, and a list dropped through the SubFolders
			// setter is recreated before the add.
			if (folder == null)
			{
				return;
			}

			if (m_subFolders == null)
			{
				m_subFolders = new System.Collections.ArrayList();
			}

			m_subFolders.Add(folder);
		}

		/// <summary>
		/// Lazy iterator that runs only when enumerated; it yields nothing for a null list and
		/// skips entries that are not MAPIFolders.
		/// </summary>
		public IEnumerable<MAPIFolders> GetNextSubFolder()
		{
			if (m_subFolders == null)
			{
				yield break;
			}

			foreach (object oFolder in m_subFolders)
			{
				MAPIFolders xMAPIFolder = oFolder as MAPIFolders;

				if (xMAPIFolder != null)
				{
					yield return xMAPIFolder;
				}
			}
		}
	}
}
