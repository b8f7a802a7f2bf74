/*
 * Serializable settings holder with one flag, ShowOpenOtherUsersMailboxDialog, which is false
 * until set.
 */
using System;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	[Serializable()]
	public class MAPIUISettings
	{
		private bool m_bShowOpenOtherUsersMailboxDialog;

		public MAPIUISettings()
		{
		}

		public bool ShowOpenOtherUsersMailboxDialog
		{
			get { return m_bShowOpenOtherUsersMailboxDialog; }
			set { m_bShowOpenOtherUsersMailboxDialog = value; }
		}
	}
}
