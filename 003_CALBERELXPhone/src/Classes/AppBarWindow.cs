using System;
using System.Windows;
using System.Windows.Media;
using CALBEREL.GUI.Windows.Screen;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.Classes
{
    /// <summary>
    /// Thin topmost window registered as an application bar on one edge of the shared screen, so
    /// other windows keep clear of it. WdsHelper frames the shared screen with four of them; the
    /// colour shows whether a viewer is connected.
    /// </summary>
    public class AppBarWindow : Window
    {
        private const int FrameThickness = 4;

        private readonly ABEdge m_edge;
        private readonly string m_windowMessage;
        private readonly ScreenInfo m_screen;
        private bool m_connected;

        /// <summary>
        /// True while a viewer is connected to the shared screen (red frame), else orange.
        /// </summary>
        public bool Connected
        {
            get { return m_connected; }
            set
            {
                m_connected = value;
                Background = value ? Brushes.Red : Brushes.Orange;
            }
        }

        private AppBarWindow(ABEdge a_edge, string a_windowMessage, ScreenInfo a_screen)
        {
            m_edge = a_edge;
            m_windowMessage = a_windowMessage;
            m_screen = a_screen;
            Title = a_windowMessage;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            ShowActivated = false;
            Topmost = true;
            Connected = false;

            var area = GetArea();
            bool vertical = a_edge == ABEdge.Left || a_edge == ABEdge.Right;
            Left = a_edge == ABEdge.Right ? area.Right - FrameThickness : area.Left;
            Top = a_edge == ABEdge.Bottom ? area.Bottom - FrameThickness : area.Top;
            Width = vertical ? FrameThickness : area.Width;
            Height = vertical ? area.Height : FrameThickness;

            var physical = a_screen.PhysicalMonitorArea;
            var screenBounds = new Rect(physical.Left, physical.Top, physical.Width, physical.Height);
            SourceInitialized += (s, e) => AppBarFunctions.SetAppBar(this, m_edge, false, screenBounds, m_windowMessage);
            Closing += (s, e) => AppBarFunctions.SetAppBar(this, ABEdge.None, false, screenBounds, m_windowMessage);
        }

        /// <summary>
        /// Creates and shows the frame window for one edge of the shared screen.
        /// </summary>
        public static AppBarWindow Create(ABEdge a_edge, string a_windowMessage, ScreenInfo a_sharedScreenInfo)
        {
            var window = new AppBarWindow(a_edge, a_windowMessage, a_sharedScreenInfo);
            window.Show();
            return window;
        }

        private Rect GetArea()
        {
            var area = m_screen.LogicalMonitorArea;
            return new Rect(area.Left, area.Top, area.Width, area.Height);
        }
    }
}
