using System.Windows.Threading;

namespace VALMEBEX.IceLink.Wpf
{
	/// <summary>
	/// Utility.
	/// </summary>
	public class Utility
	{
		/// <summary>
		/// Dispatches an action to the main UI thread.
		/// </summary>
		public static void DispatchToMainThread(Dispatcher dispatcher, Action0 action)
		{
			DispatchToMainThread(dispatcher, action, false);
		}

		/// <summary>
		/// Dispatches an action to the main UI thread.
		/// </summary>
		public static void DispatchToMainThread(Dispatcher dispatcher, Action0 action, bool forceSync)
		{
			// no dispatcher, ignore
			if (dispatcher == null)
			{
				return;
			}

			// if require, dispatch
			if (!dispatcher.CheckAccess())
			{
				// dispatch across thread
				if (forceSync)
				{
					dispatcher.Invoke(action);
				}
				else
				{
					dispatcher.BeginInvoke(action);
				}
			}
			else
			{
				// on main thread, just invoke
				action();
			}
		}
	}
}
