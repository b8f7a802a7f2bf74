namespace CALBEREL.XPhone.Model
{
	/// <summary>
	///   The component state.
	/// </summary>
	public enum XPComponentState
	{
		/// <summary>
		///   Component state is unknown 
		/// </summary>
		Unknown,

		/// <summary>
		///   Component is starting
		/// </summary>
		Starting,

		/// <summary>
		///   Component is running
		/// </summary>
		Running,

		/// <summary>
		///   Component is to be stopped
		/// </summary>
		Stopping,

		/// <summary>
		///   Component is finished
		/// </summary>
		Finished,

		/// <summary>
		///   Error state within the component
		/// </summary>
		Error,
	}
}
