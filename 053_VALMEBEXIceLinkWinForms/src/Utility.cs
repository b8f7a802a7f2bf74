using System.Windows.Forms;

namespace VALMEBEX.IceLink.WinForms
{
	/// <summary>
	/// Utility methods.
	/// </summary>
	public class Utility
	{
        /// <summary>
        /// Dispatch to main thread.
        /// </summary>
        /// <param name="control">A control. This control will be tested to see if 
        /// invoke is required, and if necessary, invoke will be called against it.</param>
        /// <param name="action">An action.</param>
		public static void DispatchToMainThread(Control control, Action0 action)
		{
			DispatchToMainThread(control, action, false);
		}

        /// <summary>
        /// Dispatch to main thread.
        /// </summary>
        /// <param name="control">A control. This control will be tested to see if 
        /// invoke is required, and if necessary, invoke will be called against it.</param>
        /// <param name="action">An action.</param>
        /// <param name="forceSync">Whether or not to invoke synchronously.</param>
        public static void DispatchToMainThread(Control control, Action0 action, bool forceSync)
        {
            // Does nothing when the control is null, disposed, or has no handle and neither has
            // its form, because Invoke and BeginInvoke need a window handle; the action is then
            // silently dropped.
            if (control == null || control.IsDisposed || (!control.IsHandleCreated && (control.FindForm() == null || !control.FindForm().IsHandleCreated)))
            {
                return;
            }

            if (control.InvokeRequired)
            {
                if (forceSync)
                {
                    control.Invoke(action);
                }
                else
                {
                    // Without forceSync the action is queued and this returns at once, so the
                    // caller cannot observe its exceptions or its completion.
                    control.BeginInvoke(action);
                }
            }
            else
            {
                // Already on the control's thread, so the action runs inline even when forceSync
                // is false.
                action();
            }
        }
	}
}
