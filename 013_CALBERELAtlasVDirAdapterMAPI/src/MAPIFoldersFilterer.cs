/*
 * Prunes a folder tree with a restriction. Each node is passed to DoInclude and replaced by the
 * folder it returns, while a null return or an exception drops that node and its whole subtree.
 * Filtering rewrites the SubFolders list of each kept node, so a restriction that returns its
 * input modifies the original tree.
 */
using System;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	public class MAPIFoldersFilterer
	{
		public static MAPIFolders Filter(MAPIFolders unfiltered, IMAPIFoldersRestriction restriction)
		{
			if (unfiltered == null)
			{
				return null;
			}

			if (restriction == null)
			{
				// With no restriction, every folder is kept and the same instance is returned.
				return unfiltered;
			}

			MAPIFolders folder = callRestriction(unfiltered, restriction);

			if (folder == null)
			{
				return null;
			}

			filterNodes(folder, restriction);

			return folder;
		}

		private static MAPIFolders callRestriction(MAPIFolders folder, IMAPIFoldersRestriction restriction)
		{
			if (folder == null)
			{
				return null;
			}

			// Any exception from DoInclude is swallowed and treated as exclusion.
			try
			{
				return (restriction.DoInclude(folder));
			}
			catch
			{ }

			return null;
		}

		private static void filterNodes(MAPIFolders rootFolder, IMAPIFoldersRestriction restriction)
		{
			System.Collections.ArrayList oSubfolders = rootFolder.SubFolders;

			if (oSubfolders == null)
			{
				return;
			}

			if (oSubfolders.Count < 1)
			{
				return;
			}

			System.Collections.ArrayList oNewSubFolders = new System.Collections.ArrayList();

			foreach (object oFolder in oSubfolders)
			{
				MAPIFolders xMAPIFolder = oFolder as MAPIFolders;

				if (xMAPIFolder != null)
				{
					MAPIFolders newFolder = callRestriction(xMAPIFolder, restriction);

					// Folder wurde eingeschlossen
					if (newFolder != null)
					{
						filterNodes(newFolder, restriction);
						oNewSubFolders.Add(newFolder);
					}
				}
			}

			rootFolder.SubFolders = oNewSubFolders;

		}
	}
}
