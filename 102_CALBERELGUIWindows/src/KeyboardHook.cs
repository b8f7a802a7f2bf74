/*
 * Declares the handler signature for keyboard hook key events.
 */
using System.Windows;
using System.Windows.Forms;

namespace CALBEREL.GUI.Windows
{
    public delegate void KeyboardHookKeyEventHandler(object sender, KeyboardHookKeyEventArgs e);
}
