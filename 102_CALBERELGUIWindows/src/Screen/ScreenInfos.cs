/*
 * Builds one ScreenInfo per display monitor from Win32 calls. The task bar position is read once.
 * EnumDisplayMonitors then visits each monitor, and GetScreenInfo turns its bounds, work area and
 * DPI into physical rectangles and DPI-scaled logical rectangles. The task bar data applies only
 * to the monitor whose handle matches it. On that monitor it trims the monitor area unless the bar
 * auto-hides. GetAllScreensAsync runs the same work on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace CALBEREL.GUI.Windows.Screen
{
    using CALBEREL.GUI.Windows.Win32;

    /// <summary>
    /// Reads all display monitors with their areas, scaling and task bar.
    /// </summary>
    public static class ScreenInfos
    {
        /// <summary>
        /// Win32 RECT.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Rect
        {
            /// <summary>
            /// The field order must match the Win32 RECT layout, because this struct is marshalled
            /// inside APPBARDATA, MONITORINFOEX and the enumeration callback.
            /// </summary>
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        public static Task<List<ScreenInfo>> GetAllScreensAsync()
        {
            return Task.Run(() => GetAllScreens());
        }

        public static List<ScreenInfo> GetAllScreens()
        {
            List<ScreenInfo> result = new List<ScreenInfo>();
            TaskBarInfo taskBarInfo = GetTaskBarInfo();

            // The callback runs synchronously for each monitor before EnumDisplayMonitors returns,
            // so result is complete at the return. Returning true keeps the enumeration going.
            Native.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero,
                (IntPtr a_hMonitor, IntPtr a_hdc, ref Rect a_rect, IntPtr a_data) =>
                {
                    result.Add(GetScreenInfo(a_hMonitor, taskBarInfo));
                    return true;
                },
                IntPtr.Zero);

            return result;
        }

        private static TaskBarInfo GetTaskBarInfo()
        {
            Native.APPBARDATA data = new Native.APPBARDATA { cbSize = Marshal.SizeOf(typeof(Native.APPBARDATA)) };
            // A zero return means the task bar position could not be read. In that case the
            // default TaskBarInfo is passed to every monitor.
            if (Native.SHAppBarMessage(Native.ABM_GETTASKBARPOS, ref data) == IntPtr.Zero)
            {
                return new TaskBarInfo();
            }

            Rect rect = data.rc;
            // MonitorFromRect with the nearest-monitor flag ties the bar to a monitor handle even
            // if its rectangle lies partly outside that monitor. The second message reuses the
            // same data block to read the auto-hide bit.
            return new TaskBarInfo(Native.MonitorFromRect(ref rect, Native.MONITOR_DEFAULTTONEAREST), rect)
            {
                AutoHide = (Native.SHAppBarMessage(Native.ABM_GETSTATE, ref data).ToInt64() & Native.ABS_AUTOHIDE) != 0,
                Position = (TaskBarPositions)data.uEdge
            };
        }

        private static ScreenInfo GetScreenInfo(IntPtr a_hMonitor, TaskBarInfo a_taskBarInfo)
        {
            Native.MONITORINFOEX info = new Native.MONITORINFOEX { cbSize = Marshal.SizeOf(typeof(Native.MONITORINFOEX)) };
            Native.GetMonitorInfo(a_hMonitor, ref info);

            // A non-zero HRESULT falls back to 96 DPI, which gives a scale of 1. At 144 DPI the
            // scale is 1.5.
            if (Native.GetDpiForMonitor(a_hMonitor, Native.MDT_EFFECTIVE_DPI, out uint dpiX, out uint dpiY) != 0)
            {
                dpiX = dpiY = 96;
            }
            double scaleX = dpiX / 96D;
            double scaleY = dpiY / 96D;

            // Der Taskleiste gehört nur zu dem Monitor, auf dem sie steht
            TaskBarInfo taskBarInfo = (a_taskBarInfo.MonitorHandle == a_hMonitor) ? a_taskBarInfo : new TaskBarInfo(a_hMonitor, new Rect());
            Rectangle monitorArea = Rectangle.FromLTRB(info.rcMonitor.Left, info.rcMonitor.Top, info.rcMonitor.Right, info.rcMonitor.Bottom);
            Rectangle workArea = Rectangle.FromLTRB(info.rcWork.Left, info.rcWork.Top, info.rcWork.Right, info.rcWork.Bottom);
            Rectangle withoutTaskBar = monitorArea;

            // Example: a bottom bar from top 1040 to bottom 1080 is 40 physical pixels thick, and
            // at scale 1.25 its logical size is 32.
            if (taskBarInfo.Position != TaskBarPositions.None)
            {
                bool horizontal = (taskBarInfo.Position == TaskBarPositions.Top) || (taskBarInfo.Position == TaskBarPositions.Bottom);
                int size = horizontal ? taskBarInfo.Rect.Bottom - taskBarInfo.Rect.Top : taskBarInfo.Rect.Right - taskBarInfo.Rect.Left;
                taskBarInfo.PhysicalSize = size;
                taskBarInfo.LogicalSize = size / (horizontal ? scaleY : scaleX);

                // An auto-hidden bar takes no lasting space, so withoutTaskBar stays the full
                // monitor area. Otherwise the bar's thickness is cut from its edge: for example,
                // 0,0,1920,1080 with a 40-pixel bottom bar becomes 0,0,1920,1040.
                if (taskBarInfo.AutoHide == false)
                {
                    switch (taskBarInfo.Position)
                    {
                        case TaskBarPositions.Left: withoutTaskBar = Rectangle.FromLTRB(monitorArea.Left + size, monitorArea.Top, monitorArea.Right, monitorArea.Bottom); break;
                        case TaskBarPositions.Top: withoutTaskBar = Rectangle.FromLTRB(monitorArea.Left, monitorArea.Top + size, monitorArea.Right, monitorArea.Bottom); break;
                        case TaskBarPositions.Right: withoutTaskBar = Rectangle.FromLTRB(monitorArea.Left, monitorArea.Top, monitorArea.Right - size, monitorArea.Bottom); break;
                        case TaskBarPositions.Bottom: withoutTaskBar = Rectangle.FromLTRB(monitorArea.Left, monitorArea.Top, monitorArea.Right, monitorArea.Bottom - size); break;
                    }
                }
            }

            // FriendlyName repeats the device name, and VirtualMonitorArea repeats the physical
            // monitor area.
            return new ScreenInfo
            {
                DeviceName = info.szDevice,
                FriendlyName = info.szDevice,
                IsPrimary = (info.dwFlags & Native.MONITORINFOF_PRIMARY) != 0,
                MonitorHandle = a_hMonitor,
                ScaleX = scaleX,
                ScaleY = scaleY,
                PhysicalMonitorArea = monitorArea,
                PhysicalMonitorAreaWithoutTaskBar = withoutTaskBar,
                PhysicalWorkArea = workArea,
                VirtualMonitorArea = monitorArea,
                LogicalMonitorArea = ToLogical(monitorArea, scaleX, scaleY),
                LogicalMonitorAreaWithoutTaskBar = ToLogical(withoutTaskBar, scaleX, scaleY),
                LogicalWorkArea = ToLogical(workArea, scaleX, scaleY),
                TaskBarInfo = taskBarInfo
            };
        }

        private static Rectangle ToLogical(Rectangle a_area, double a_scaleX, double a_scaleY)
        {
            // Position and size are both divided by the scale and truncated toward zero. For
            // example, a monitor at X 1920 with scale 1.5 lies at logical X 1280.
            return new Rectangle((int)(a_area.X / a_scaleX), (int)(a_area.Y / a_scaleY), (int)(a_area.Width / a_scaleX), (int)(a_area.Height / a_scaleY));
        }
    }
}
