namespace System.Threading.Tasks.Schedulers {
	/// <summary>
	/// Task scheduler that runs at most one task at a time.
	/// </summary>
	internal sealed class OrderedTaskScheduler : LimitedConcurrencyLevelTaskScheduler {
		/// <summary>
		/// A concurrency level of 1 means queued tasks run one after another.
		/// </summary>
		public OrderedTaskScheduler() : base(1)
		{
		}
	}
}
