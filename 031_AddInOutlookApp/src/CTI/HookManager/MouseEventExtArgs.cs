/*
 * Extends the WinForms mouse event arguments with a writable Handled flag, and can copy the
 * button, click count, position and wheel delta of an existing MouseEventArgs into a new instance.
 */
using System.Windows.Forms;

namespace AddInOutlookApp.Common.HookManager
{
    internal class MouseEventExtArgs : MouseEventArgs
    {
        #region Private Fields

        private bool m_Handled;

        #endregion

        #region Construction

        public MouseEventExtArgs(MouseButtons buttons, int clicks, int x, int y, int delta) : base(buttons, clicks, x, y, delta)
        {
        }

        /// <summary>
        /// Copies every value of the given arguments; Handled starts false.
        /// </summary>
        internal MouseEventExtArgs(MouseEventArgs e) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        {
        }

        #endregion

        #region Public Properties

        public bool Handled
        {
            get { return m_Handled; }
            set { m_Handled = value; }
        }

        #endregion
    }
}
