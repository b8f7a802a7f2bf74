/*
 * Holds the task bar state of one monitor. Handle and rectangle are fixed when it is built.
 * Auto-hide, edge position and logical and physical size can be set only inside the assembly. The
 * parameterless constructor sets defaults, and the other constructor chains to it and then
 * overrides the handle and rectangle.
 */
using System;

namespace CALBEREL.GUI.Windows.Screen
{
		// NOTE: Dispose not neccessary
    public class TaskBarInfo
    {
        internal TaskBarInfo()
        {
            MonitorHandle = IntPtr.Zero;

            Rect = new ScreenInfos.Rect();

            AutoHide = false;
            Position = TaskBarPositions.None;

            LogicalSize  = 0;
            PhysicalSize = 0;
        }

        internal TaskBarInfo(IntPtr monitorHandle,
                             ScreenInfos.Rect rect)
            : this()
        {
            MonitorHandle = monitorHandle;

            Rect = rect;
        }


        public bool AutoHide { get; internal set; }


        internal IntPtr MonitorHandle { get; private set; }

        public TaskBarPositions Position { get; internal set; }

        public double LogicalSize { get; internal set; }

        public double PhysicalSize { get; internal set; }


        internal ScreenInfos.Rect Rect { get; private set; }
    }
}
