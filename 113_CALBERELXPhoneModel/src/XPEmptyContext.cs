namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Context object for commands that need none; Instance can be shared as it holds no state.
	/// </summary>
	public class XPEmptyContext
	{
		/// <summary>
		/// constructor
		/// </summary>
		public XPEmptyContext()
		{
		}

		/// <summary>
		/// Singleton
		/// </summary>
		public static readonly XPEmptyContext Instance = new XPEmptyContext();
	}
}
