/*
 * Lets the user pick where recipient contacts come from: Outlook or XPhone. When XPhone Commander
 * is not installed, Outlook is chosen at once without showing a menu. Otherwise a shared context
 * menu on AddinModule is filled once and shown at the mouse cursor. The click handler then either
 * sends a window message to AddinModule for SMS and Fax, or raises Out_SelectedContactSource.
 */
namespace AddInOutlookApp.UM.SearchAndResolveContacts
{
    using AddinOutlookApp;
    using CALBEREL.GetUMSettings.Atlas;
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Consts = AddInOutlookApp.UM.Consts;

    internal class ShowContextMenu2SelectContactSource
    {
        /// <summary>
        /// Set by In_Execute and read later by the click handler, so a click is always interpreted
        /// with the type of the most recent In_Execute call.
        /// </summary>
        private UMType m_umType;
        private const string LogPrefix = "ShowContextMenu2SelectContactSource -";
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(ref System.Drawing.Point lpPoint);

        public void In_Execute(UMType a_umType)
        {
            try
            {
                m_umType = a_umType;
                if (AccessCheck.IsXPhoneCommanderInstalled() == false)
                {
                    Out_SelectedContactSource?.Invoke(ContactSources.Outlook, m_umType);
                    return;
                }

                // The menu lives on AddinModule and outlasts this object, so items are created
                // only while it is still empty.
                if (AddinModule.CurrentInstance.contextMenu2SelectContactSource.Items.Count == 0)
                {
                    CreateMenuItems(x => { AddinModule.CurrentInstance.contextMenu2SelectContactSource.Items.Add(x); });
                }

                // Removing the handler before adding it keeps this instance subscribed once, even
                // when In_Execute runs repeatedly.
                AddinModule.CurrentInstance.contextMenu2SelectContactSource.ItemClicked -= contextMenu2SelectContactSource_ItemClicked;
                AddinModule.CurrentInstance.contextMenu2SelectContactSource.ItemClicked += contextMenu2SelectContactSource_ItemClicked;
                System.Drawing.Point p;
                p = new System.Drawing.Point(); 
                // GetCursorPos fills p with the cursor position in screen coordinates, and the
                // menu opens there.
                GetCursorPos(ref p);
                AddinModule.CurrentInstance.contextMenu2SelectContactSource.Show(p);
            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix} Exception: {ex}");
            }
        }

        private void contextMenu2SelectContactSource_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            Fire_Out_Log_Debug($"{LogPrefix} ContactSource '{e.ClickedItem.Name}' selected.");
            // Items are matched by the Name assigned in CreateMenuItems, not by their localized
            // text. Every item other than XPhone counts as Outlook.
            if (e.ClickedItem.Name == Consts.ContextMenuItems2SelectContactSource.XPhone)
            {
                // XPhoneDlg starten
                if (m_umType == UMType.Sms)
                {
                    // For SMS and Fax the XPhone choice goes to AddinModule as a window message
                    // and Out_SelectedContactSource is not raised. Only other UM types reach the
                    // event below.
                    AddinModule.CurrentInstance.SendMessage(UMModule.WM_UM_GET_SMS_TOBTN_WINHANDLE);
                    return;
                }
                else if (m_umType == UMType.Fax)
                {
                    AddinModule.CurrentInstance.SendMessage(UMModule.WM_UM_GET_FAX_TOBTN_WINHANDLE);
                    return;
                }
                Out_SelectedContactSource?.Invoke(ContactSources.XPhone, m_umType);
            }
            else
            {
                Out_SelectedContactSource?.Invoke(ContactSources.Outlook, m_umType);
            }
        }

        /// <summary>
        /// Adds the Outlook item first and the XPhone item second. Each gets localized text and a
        /// Name constant that the click handler compares against.
        /// </summary>
        private void CreateMenuItems(Action<ToolStripMenuItem> out_menuItem)
        {
            Fire_Out_Log_Debug($"{LogPrefix} create contextmenu to select ContactSource.");
            out_menuItem.Invoke(new ToolStripMenuItem()
            {
                Text = ResX.CntMenu_SelectSource_MenuItem_OL,
                Name = Consts.ContextMenuItems2SelectContactSource.Outlook
            });

            out_menuItem.Invoke(new ToolStripMenuItem()
            {
                Text = ResX.CntMenu_SelectSource_MenuItem_XPhone,
                Name = Consts.ContextMenuItems2SelectContactSource.XPhone
            });
        }

        public event Action<ContactSources, UMType> Out_SelectedContactSource;
        private void Fire_Out_Log_Error(string a_msg)
        {
            Out_Log_Error?.Invoke(a_msg);
        }

        private void Fire_Out_Log_Debug(string a_msg)
        {
            Out_Log_Debug?.Invoke(a_msg);
        }
    }
}
