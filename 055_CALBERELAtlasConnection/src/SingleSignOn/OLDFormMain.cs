/*
 * Builds a hidden Windows Forms window whose only visible part is a tray icon. The icon has a
 * context menu with entries for connecting to the server, connection settings and exiting.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CALBEREL.Atlas.Connection.SingleSignOn
{
	public class OLDFormMain : Form
	{
		private IContainer components;
		private NotifyIcon TrayIcon;
		private ContextMenuStrip contextMenu;
		private ToolStripMenuItem mnuConnectWithUCServer;
		private ToolStripSeparator toolStripMenuSeparator2;
		private ToolStripMenuItem mnuExit;
		private ToolStripSeparator toolStripMenuSeparator;
		private ToolStripMenuItem mnuSavePassword;
		private ToolStripMenuItem mnuClearConnectionSettings;

		public OLDFormMain()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The form is 1x1, fully transparent, borderless, minimized and kept out of the taskbar,
		/// so only the tray icon can be seen.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			var resources = new ComponentResourceManager(typeof(OLDFormMain));
			this.TrayIcon = new NotifyIcon(components);
			this.contextMenu = new ContextMenuStrip(components);
			this.mnuConnectWithUCServer = new ToolStripMenuItem();
			this.toolStripMenuSeparator = new ToolStripSeparator();
			this.mnuClearConnectionSettings = new ToolStripMenuItem();
			this.mnuSavePassword = new ToolStripMenuItem();
			this.toolStripMenuSeparator2 = new ToolStripSeparator();
			this.mnuExit = new ToolStripMenuItem();
			this.contextMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// TrayIcon
			// 
			this.TrayIcon.ContextMenuStrip = this.contextMenu;
			this.TrayIcon.Icon = ((Icon)(resources.GetObject("TrayIcon.Icon")));
			this.TrayIcon.Visible = true;
			// 
			// contextMenu
			// 
			this.contextMenu.Items.AddRange(new ToolStripItem[] {
												this.mnuConnectWithUCServer,
												this.toolStripMenuSeparator,
												this.mnuClearConnectionSettings,
												this.toolStripMenuSeparator2,
												this.mnuExit});
			this.contextMenu.Name = "contextMenu";
			this.contextMenu.Size = new Size(218, 82);
			// 
			// mnuConnectWithUCServer
			// 
			this.mnuConnectWithUCServer.Checked = true;
			this.mnuConnectWithUCServer.CheckOnClick = true;
			this.mnuConnectWithUCServer.CheckState = CheckState.Checked;
			this.mnuConnectWithUCServer.Name = "mnuConnectWithUCServer";
			this.mnuConnectWithUCServer.Size = new Size(217, 22);
			this.mnuConnectWithUCServer.Text = "_Mit UC Server verbinden";
			// 
			// toolStripMenuSeparator
			// 
			this.toolStripMenuSeparator.Name = "toolStripMenuSeparator";
			this.toolStripMenuSeparator.Size = new Size(214, 6);
			// 
			// mnuClearConnectionSettings
			// 
			this.mnuClearConnectionSettings.Name = "mnuClearConnectionSettings";
			this.mnuClearConnectionSettings.Size = new Size(217, 22);
			this.mnuClearConnectionSettings.Text = "_Verbindungseinstellungen";
			// 
			// mnuSavePassword
			// 
			this.mnuSavePassword.CheckOnClick = true;
			this.mnuSavePassword.Name = "mnuSavePassword";
			this.mnuSavePassword.Size = new Size(261, 22);
			this.mnuSavePassword.Text = "_Kennwort speichern";
			// 
			// toolStripMenuSeparator2
			// 
			this.toolStripMenuSeparator2.Name = "toolStripMenuSeparator2";
			this.toolStripMenuSeparator2.Size = new Size(214, 6);
			// 
			// mnuExit
			// 
			this.mnuExit.Name = "mnuExit";
			this.mnuExit.Size = new Size(217, 22);
			this.mnuExit.Text = "_Beenden";
			// 
			// OLDFormMain
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.CausesValidation = false;
			this.ClientSize = new Size(1, 1);
			this.ControlBox = false;
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "OLDFormMain";
			this.Opacity = 0;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "UC SingleSignOn";
			this.WindowState = FormWindowState.Minimized;
			this.contextMenu.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
