using System.Windows;
using System.Windows.Controls;


namespace CALBEREL.GUI.Windows.Screen
{
    // связанные пространства имён
    using CALBEREL.GUI.Windows.Win32;

    /// <summary>
    /// Возможные позиции панели задач Windows.
    /// </summary>
    public enum TaskBarPositions
    {
        /// <summary>
        /// Панель задач находится слева.
        /// </summary>
        Left    = Native.ABE_LEFT,

        /// <summary>
        /// Панель задач находится вверху.
        /// </summary>
        Top     = Native.ABE_TOP,

        /// <summary>
        /// Панель задач находится справа.
        /// </summary>
        Right   = Native.ABE_RIGHT,

        /// <summary>
        /// Панель задач находится внизу.
        /// </summary>
        Bottom  = Native.ABE_BOTTOM,

        /// <summary>
        /// Панель задач отсутствует.
        /// </summary>
        None
    }
}
