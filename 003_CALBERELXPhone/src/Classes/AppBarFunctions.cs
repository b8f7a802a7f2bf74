/*
 * Docks a WPF window as a shell application bar and undocks it again. SetAppBar records the
 * window's style, resize mode, topmost flag and bounds in a static dictionary the first time the
 * window is docked. Later docking calls reuse that record, and an ABEdge.None call sends
 * ABM_REMOVE, drops the record and restores those values. Each docking call proposes a rectangle
 * with ABM_QUERYPOS, trims it to the strip thickness, reserves it with ABM_SETPOS and moves the
 * window there, converting between WPF units and device pixels with the window's composition
 * transform.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.Classes
{
    /// <summary>
    /// Docks a WPF window as an application bar (shell32 SHAppBarMessage) at one edge of a screen,
    /// so maximized windows keep clear of it; ABEdge.None undocks it and restores its bounds.
    /// </summary>
    public static class AppBarFunctions
    {
        /// <summary>
        /// Message codes for SHAppBarMessage: NEW registers the bar, REMOVE unregisters it,
        /// QUERYPOS lets the shell adjust a proposed rectangle, and SETPOS reserves the rectangle.
        /// </summary>
        private const int ABM_NEW = 0;
        private const int ABM_REMOVE = 1;
        private const int ABM_QUERYPOS = 2;
        private const int ABM_SETPOS = 3;

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int left, top, right, bottom;
        }

        /// <summary>
        /// The sequential layout must match the shell's APPBARDATA; cbSize is filled from
        /// Marshal.SizeOf, so the size is right in both 32-bit and 64-bit processes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public uint uCallbackMessage;
            public uint uEdge;
            public RECT rc;
            public IntPtr lParam;
        }

        [DllImport("shell32.dll")]
        private static extern IntPtr SHAppBarMessage(int a_message, ref APPBARDATA a_data);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern uint RegisterWindowMessage(string a_message);

        /// <summary>
        /// State of a docked window, kept to undo the docking.
        /// </summary>
        private class RegisterInfo
        {
            public Rect OriginalBounds;
            public WindowStyle OriginalStyle;
            public ResizeMode OriginalResizeMode;
            public bool OriginalTopmost;
        }

        /// <summary>
        /// A window is registered with the shell exactly while it has an entry here; entries leave
        /// only through an ABEdge.None call.
        /// </summary>
        private static readonly Dictionary<Window, RegisterInfo> s_registered = new Dictionary<Window, RegisterInfo>();

        /// <summary>
        /// Docks <paramref name="a_window"/> at <paramref name="a_edge"/> of <paramref name="a_screenBounds"/>
        /// (physical pixels, as Monitor.Bounds) keeping its width (left/right) or height (top/bottom);
        /// ABEdge.None removes the docking. A window that allows transparency keeps its window style.
        /// </summary>
        public static void SetAppBar(Window a_window, ABEdge a_edge, bool a_allowsTransparency, Rect a_screenBounds, string a_callbackMessage = "AppBarMessage")
        {
            var data = new APPBARDATA();
            data.cbSize = Marshal.SizeOf(typeof(APPBARDATA));
            data.hWnd = new WindowInteropHelper(a_window).Handle;

            RegisterInfo info;
            s_registered.TryGetValue(a_window, out info);

            if (a_edge == ABEdge.None)
            {
                // Undocking a window that was never docked does nothing, so ABM_REMOVE is never
                // sent for an unregistered handle.
                if (info == null)
                    return;

                SHAppBarMessage(ABM_REMOVE, ref data);
                s_registered.Remove(a_window);
                if (!a_allowsTransparency)
                    a_window.WindowStyle = info.OriginalStyle;
                a_window.ResizeMode = info.OriginalResizeMode;
                a_window.Topmost = info.OriginalTopmost;
                a_window.Left = info.OriginalBounds.Left;
                a_window.Top = info.OriginalBounds.Top;
                a_window.Width = info.OriginalBounds.Width;
                a_window.Height = info.OriginalBounds.Height;
                return;
            }

            if (info == null)
            {
                // Uses ActualWidth and ActualHeight once the window has been laid out, else the
                // requested Width and Height; a window not yet rendered with Width 300 records
                // 300.
                info = new RegisterInfo
                {
                    OriginalBounds = new Rect(a_window.Left, a_window.Top, a_window.ActualWidth > 0 ? a_window.ActualWidth : a_window.Width,
                        a_window.ActualHeight > 0 ? a_window.ActualHeight : a_window.Height),
                    OriginalStyle = a_window.WindowStyle,
                    OriginalResizeMode = a_window.ResizeMode,
                    OriginalTopmost = a_window.Topmost
                };
                // ABM_NEW is sent only on the first docking; later calls with another edge just
                // move the registered bar.
                data.uCallbackMessage = RegisterWindowMessage(a_callbackMessage);
                SHAppBarMessage(ABM_NEW, ref data);
                s_registered[a_window] = info;
            }

            if (!a_allowsTransparency)
                a_window.WindowStyle = WindowStyle.None;
            a_window.ResizeMode = ResizeMode.NoResize;
            a_window.Topmost = true;

            // The strip along the edge, in device pixels for the shell.
            bool vertical = a_edge == ABEdge.Left || a_edge == ABEdge.Right;
            // The thickness comes from the original bounds, not the current ones: a 200x600 window
            // docked Left gets a 200-wide strip, and redocked Top it gets a 600-high strip.
            double thickness = vertical ? info.OriginalBounds.Width : info.OriginalBounds.Height;
            var source = PresentationSource.FromVisual(a_window);
            // Without a presentation source the identity matrix is used, so WPF units are taken as
            // pixels.
            Matrix toDevice = source?.CompositionTarget != null ? source.CompositionTarget.TransformToDevice : Matrix.Identity;
            // Rounds up to whole pixels; a thickness of 3 at 125% scaling (M11 = 1.25) gives
            // ceil(3.75) = 4 pixels.
            int size = (int)Math.Ceiling(thickness * (vertical ? toDevice.M11 : toDevice.M22));

            data.uEdge = (uint)a_edge;
            data.rc.left = (int)a_screenBounds.Left;
            data.rc.top = (int)a_screenBounds.Top;
            data.rc.right = (int)a_screenBounds.Right;
            data.rc.bottom = (int)a_screenBounds.Bottom;
            // The proposal is the whole screen; the shell moves the docked side inward past other
            // app bars.
            SHAppBarMessage(ABM_QUERYPOS, ref data);

            // The shell may move the docking edge past other app bars; the strip keeps its size.
            switch (a_edge)
            {
                // Recomputes the inner side from the docked side so the strip keeps its size;
                // ABEdge.None never gets here because it returned above.
                case ABEdge.Left: data.rc.right = data.rc.left + size; break;
                case ABEdge.Right: data.rc.left = data.rc.right - size; break;
                case ABEdge.Top: data.rc.bottom = data.rc.top + size; break;
                case ABEdge.Bottom: data.rc.top = data.rc.bottom - size; break;
            }
            // After SETPOS, data.rc holds the rectangle the shell granted, which places the window
            // below.
            SHAppBarMessage(ABM_SETPOS, ref data);

            // Matrix is a struct, so inverting the copy leaves toDevice unchanged; at 150% a
            // device strip 1916..1920 becomes Left 1277.33 and Width 2.67.
            Matrix fromDevice = toDevice;
            fromDevice.Invert();
            Point newTopLeft = fromDevice.Transform(new Point(data.rc.left, data.rc.top));
            Point newBottomRight = fromDevice.Transform(new Point(data.rc.right, data.rc.bottom));
            a_window.Left = newTopLeft.X;
            a_window.Top = newTopLeft.Y;
            a_window.Width = newBottomRight.X - newTopLeft.X;
            a_window.Height = newBottomRight.Y - newTopLeft.Y;
        }
    }
}
