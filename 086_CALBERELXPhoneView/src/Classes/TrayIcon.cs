/*
 * Owns the Windows Forms tray icon of the WPF client. It builds the icon's context menu, picks an
 * icon file to suit the OS version and theme, and forwards user actions to MasterViewModel or the
 * messenger. The constructor creates the NotifyIcon, sets the plain icon and the menu, and makes
 * the icon visible. Later callers can swap in the badge icon, update the presence entry's text and
 * image, set the tooltip, or show a balloon. Icons and presence images are read as pack resources,
 * and when no stream or image is produced the current one is kept.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using Environment = System.Environment;
using Application = System.Windows.Application;
using Resource = CALBEREL.XPhone.Properties.Resource;
using Size = System.Drawing.Size;
using UriKind = System.UriKind;

namespace CALBEREL.XPhone.View.Classes
{
    internal class TrayIcon : IDisposable
    {
        private readonly NotifyIcon m_notifyIcon;    //!< tray icon

        /// <summary>
        /// First menu entry. Its text and image follow the status passed to ChangePresenceStatus,
        /// and clicking it sends the open-presence-drop-down message.
        /// </summary>
        private ToolStripMenuItem m_presenceStatusMenuItem;

        /// <summary>
        /// Container the NotifyIcon is registered with during construction.
        /// </summary>
        private readonly System.ComponentModel.IContainer m_components;

        #region constructor / destructor
        internal TrayIcon()
        {
            m_components = new System.ComponentModel.Container();
            //
            // trayMenu
            //
            m_notifyIcon = new NotifyIcon(m_components);
            // SetIcon writes to m_notifyIcon, so the NotifyIcon must be created first.
            SetIcon();
            m_notifyIcon.ContextMenuStrip = BuildContextMenu();
            m_notifyIcon.Text = Resource.Application_Title;
            m_notifyIcon.Visible = true;
            m_notifyIcon.DoubleClick += NotifyIcon_DoubleClick;
        }

        private ContextMenuStrip BuildContextMenu()
        {
            var contextMenu = new ContextMenuStrip();
            m_presenceStatusMenuItem = new ToolStripMenuItem();
            var showMenuItem = new ToolStripMenuItem();
            var connectionSettingsMenuItem = new ToolStripMenuItem();
            var exitMenuItem = new ToolStripMenuItem();
            contextMenu.Renderer = ATCustomToolStripRenderer.GetRenderer(contextMenu);
            // Menu order is presence, show, connection settings, exit, with a separator between
            // each pair.
            contextMenu.Items.AddRange(new ToolStripItem[] {
                m_presenceStatusMenuItem, new ToolStripSeparator(),
                showMenuItem, new ToolStripSeparator(),
                connectionSettingsMenuItem, new ToolStripSeparator(),
                exitMenuItem
            });
            // The presence entry starts empty until ChangePresenceStatus supplies text.
            m_presenceStatusMenuItem.Text = "";
            m_presenceStatusMenuItem.Click += ChangePresenceStatusMenuItem_Click;
            showMenuItem.Text = Resource.ConfigurationHotkey_ActivatePrincipal;
            showMenuItem.Click += ShowMenuItem_Click;
            connectionSettingsMenuItem.Text = Resource.UCSingleSignOn_ConnectionSettings;
            connectionSettingsMenuItem.Click += ShowConnectionSettingsMenuItem_Click;
            exitMenuItem.Text = Resource.Principal_ApplicationClose;
            exitMenuItem.Click += ExitMenuItem_Click;

            return contextMenu;
        }
        #endregion

        #region SetIcon

        internal void SetIcon()
        {
            SetIcon("Tray");
        }

        internal void SetIconWithBadge()
        {
            SetIcon("TrayBadge");
        }

        internal void ChangePresenceStatus(AUPAppointmentInfo a_presenceStatus)
        {
            // The status text is shortened with TrimTail, using a limit of 25 and a " ..." tail.
            m_presenceStatusMenuItem.Text = a_presenceStatus.TeamStatusText.TrimTail(25, " ...");

            var presenceIcon = ToIconFile(a_presenceStatus.Status?.Icon);
            var presenceStatusIcon = GetPresenseStatusIcon(presenceIcon);

            // Without a known icon kind or a readable image, the previous image is kept.
            if (presenceStatusIcon != null)
            {
                m_presenceStatusMenuItem.Image = presenceStatusIcon;
            }
        }

        /// <summary>
        /// Maps the status icon kind to an image file name. A null input or any unlisted kind gives
        /// null, which GetPresenseStatusIcon turns into no image.
        /// </summary>
        private string ToIconFile(AUPStatusIcon? a_iconType)
        {
            switch (a_iconType)
            {
                case AUPStatusIcon.Offline:
                    return "StatusNotAvailableMin.jpg";
                case AUPStatusIcon.Online:
                    return "StatusAvailableMin.jpg";
                case AUPStatusIcon.DoNotDisturb:
                    return "StatusDoNotDisturbMin.jpg";
                case AUPStatusIcon.Busy:
                    return "StatusBusyMin.jpg";
                case AUPStatusIcon.Away:
                    return "StatusAbsentMin.jpg";
                default:
                    return null;
            }
        }

        private Bitmap GetPresenseStatusIcon(string a_iconFileName)
        {
            if (string.IsNullOrEmpty(a_iconFileName))
            {
                return null;
            }

            using (var stream = Application.GetResourceStream(new Uri($"pack://application:,,,/CALBEREL.XPhone.Resources;component/Assets/{a_iconFileName}", UriKind.Absolute))?.Stream)
            {
                if (stream != null)
                {
                    using (var source = new Bitmap(stream))
                    {
                        // A GDI+ Bitmap made from a stream needs that stream for its whole
                        // lifetime, so a copy is returned before the using blocks dispose the
                        // stream.
                        return new Bitmap(source);
                    }
                }
            }

            return null;
        }

        internal void ShowBalloonTip()
        {

            // The balloon is requested with a timeout of 5000 milliseconds.
            m_notifyIcon.ShowBalloonTip(5000, Resource.Application_Title, Resource.TrayIcon_DoubleClickToOpen, ToolTipIcon.Info);
        }

        private void SetIcon(string a_iconName)
        {
            try
            {
                // The icon is no longer changed once application exit has started.
                if (MasterViewModel.Instance.IsApplicationExitInitiated)
                {
                    return;
                }

                // check os
                a_iconName += GetIconNameSuffix();

                // set icon
                using (Stream stream = Application.GetResourceStream(new Uri($"pack://application:,,,/CALBEREL.XPhone.Resources;component/Resources/{a_iconName}.ico", UriKind.Absolute))?.Stream)
                {
                    // If no resource stream is returned, the current icon stays.
                    if (stream != null)
                    {
                        this.m_notifyIcon.Icon = new Icon(stream);
                    }
                }
            }
            catch (Exception a_exception)
            {
                // Errors while loading or setting the icon are logged at Information level and not
                // rethrown.
                MasterViewModel.Instance.Logger.ERROR(a_exception, null, ATLogLevel.Information);
            }
        }

        /// <summary>
        /// Picks the icon variant: "Vintage" below major version 10; otherwise "Dark" when the
        /// system uses a light theme, and no suffix when it does not. For example, SetIconWithBadge
        /// on version 10 with a light theme loads TrayBadgeDark.ico.
        /// </summary>
        private string GetIconNameSuffix()
        {
            if (Environment.OSVersion.Version.Major < 10)
            {
                return "Vintage";
            }

            return ATSystemInfo.SystemUsesLightTheme() ? "Dark" : string.Empty;
        }

        #endregion SetIcon

        #region event methods

        private void NotifyIcon_DoubleClick(object a_sender, EventArgs a_e)
        {
            MasterViewModel.Instance.ShowClient();
        }

        private void ShowMenuItem_Click(object a_sender, EventArgs a_e)
        {
            MasterViewModel.Instance.ShowClient();
        }

        private void ShowConnectionSettingsMenuItem_Click(object a_sender, EventArgs a_e)
        {
            MasterViewModel.Instance.ShowConnectionSettings();
        }

        private void ChangePresenceStatusMenuItem_Click(object a_sender, EventArgs a_e)
        {
            // Sends true with the OpenPresenceStatusDropDown token; recipients registered for that
            // token decide what to open.
            Messenger.Default.Send(true, MessengerToken.OpenPresenceStatusDropDown);
        }

        /// <summary>
        /// As an async void handler, the click returns at the await, before the shutdown finishes.
        /// </summary>
        private async void ExitMenuItem_Click(object a_sender, EventArgs a_e)
        {
            await MasterViewModel.Instance.ShutdownClientAndDisableAppbarMode();
        }
        #endregion event methods

        /// <summary>
        /// The tooltip keeps only the first 63 characters, while the balloon text keeps the full
        /// string; for example, an 80-character status shows 63 characters in the tooltip. A null
        /// or empty value goes unchanged to both.
        /// </summary>
        internal void SetTooltipText(string a_newTooltip)
        {
            var mainText = a_newTooltip;
            var balloonText = a_newTooltip;

            if (!string.IsNullOrEmpty(mainText))
            {
                // cut text -> max 63 characters
                if (mainText.Length > 63)
                {
                    mainText = mainText.Substring(0, 63);
                }
            }

            this.m_notifyIcon.Text = mainText;
            this.m_notifyIcon.BalloonTipText = balloonText;
        }

        #region IDisposable Member

        /// <summary>
        /// Exceptions during disposal are swallowed. The NotifyIcon was registered with
        /// m_components, so it is disposed through the container as well as directly.
        /// </summary>
        public void Dispose()
        {
            try
            {
                this.m_components?.Dispose();
                this.m_notifyIcon?.Dispose();
            }
            catch { }

        }

        #endregion IDisposable Member
    }
}
