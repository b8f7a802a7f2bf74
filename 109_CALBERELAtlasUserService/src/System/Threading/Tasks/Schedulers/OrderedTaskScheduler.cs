namespace System.Threading.Tasks.Schedulers
{
	/// <summary>
	/// A scheduler which orders all scheduled tasks in a first-in-first-out basis.
	/// </summary>
	internal sealed class OrderedTaskScheduler : LimitedConcurrencyLevelTaskScheduler
	{
		/// <summary>
		///     Creates a scheduler that runs one task at a time
		/// </summary>
		public OrderedTaskScheduler() : base(1)
		{
		}
	}
}
