using System;
using System.Windows.Forms;

namespace CALBEREL.GUI.Windows
{
    /// <summary>
    /// Key raised by the keyboard hook.
    /// </summary>
    public class KeyboardHookKeyEventArgs : EventArgs
    {
        public KeyboardHookKeyEventArgs(Keys a_key)
        {
            Key = a_key;
        }

        public Keys Key { get; }
    }
}
