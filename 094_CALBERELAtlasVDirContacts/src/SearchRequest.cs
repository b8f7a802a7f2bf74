namespace CALBEREL.Atlas.VDir.Contacts
{
	/// <summary>
	/// Search request.
	/// Used for <see cref="M:IVDirectory.Search(SearchRequest)"/> methods.
	/// </summary>
	public class SearchRequest : VDCRequest
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public SearchRequest() { }

		/// <summary>
		/// Priority of scheduler events to be considered for search
		/// </summary>
		/// <remarks>
		/// Modeled according to MAPI Rules with removal of MAPI Flags, from: https://msdn.microsoft.com/en-us/library/cc842372.aspx
		/// </remarks>
		public SearchSchedulerPrio SchedulerPrio { get; set; }

		/// <summary>
		/// Search mode used for scheduler event properties which are actually reference IDs (e.g. title, location)
		/// </summary>
		public SearchSchedulerMatchMode SchedulerMatchMode { get; set; }

		/// <summary>
		/// Checks/corrects the set <see cref="SchedulerMatchMode"/> against the desired <see cref="VDCRequest.SearchFilter"/>.
		/// </summary>
		/// <remarks>
		/// - for string values, the flag <see cref="SearchSchedulerMatchMode.ReferenceUri"/> will be cleared, i.e. regular search
		/// - for single uri values, the flag <see cref="SearchSchedulerMatchMode.ReferenceUri"/> will be left untouched
		/// - for multiple uri values, the flag <see cref="SearchSchedulerMatchMode.ReferenceUri"/> will be cleared, i.e. regular search
		/// </remarks>
		/// <returns></returns>
		public bool ValidateSchedulerMatchMode(object a_searchValue)
		{
			// A value that fails IsValidSearchValue leaves SchedulerMatchMode unchanged and still
			// reports success.
			if (!IsValidSearchValue(a_searchValue))
				return true;

			// The order of type checks matters only for readability: an ATUri[] is not an ATUri,
			// so each value reaches exactly one branch. Any other type falls through with the mode
			// unchanged.
			if (a_searchValue is string)
				SchedulerMatchMode &= ~SearchSchedulerMatchMode.ReferenceUri;
			else if (a_searchValue is ATUri) { } // nothing to do
			else if (a_searchValue is ATUri[])
				SchedulerMatchMode &= ~SearchSchedulerMatchMode.ReferenceUri;

			// Callers may test the result, but this method never returns false.
			return true; // always successful
		}

		/// <summary>
		/// Convert a request of one runtime type to another so they are compatible, e.g.
		/// from VDCRequest to SearchRequest.
		/// </summary>
		/// <param name="a_request">The request to convert (can be null).</param>
		/// <param name="a_force">Set to true to clone request always, even if its already of where it should be converted to.</param>
		/// <returns>The converted request.</returns>
		public static T Convert<T>(VDCRequest a_request, bool a_force = false) where T : VDCRequest
		{
			if (a_request == null)
				return default(T);

			// Without a_force, a request already of exactly type T is returned as the same
			// instance, so changes to the result also change a_request. A subclass of T does not
			// match and is copied.
			if (!a_force && a_request.GetType() == typeof(T))
				return (T)a_request;

			// T must have a public parameterless constructor, otherwise CreateInstance throws at
			// run time.
			T tRequestOut = System.Activator.CreateInstance<T>();
			tRequestOut.MatchMode = a_request.MatchMode;
			tRequestOut.SizeLimit = a_request.SizeLimit;
			// Reference-typed properties such as SpecificFields, SearchFilter and SearchFields are
			// assigned, not copied, so the new request shares them with a_request.
			tRequestOut.SpecificFields = a_request.SpecificFields;
			tRequestOut.TimeOut = a_request.TimeOut;
			tRequestOut.RequestMode = a_request.RequestMode;
			tRequestOut.SearchFilter = a_request.SearchFilter;
			tRequestOut.SearchFields = a_request.SearchFields;

			// Scheduler settings are copied only when both sides are SearchRequest; converting a
			// plain VDCRequest into a SearchRequest leaves them at their defaults.
			if (tRequestOut is SearchRequest && a_request is SearchRequest)
			{
				SearchRequest srRequest = tRequestOut as SearchRequest;
				srRequest.SchedulerPrio = (a_request as SearchRequest).SchedulerPrio;
				srRequest.SchedulerMatchMode = (a_request as SearchRequest).SchedulerMatchMode;
			}

			return tRequestOut;
		}

		/// <summary>
		/// Clone this user service search request into a new one
		/// </summary>
		/// <returns>The new exact copy of this search request</returns>
		public new SearchRequest Clone()
		{
			return (SearchRequest)DoClone();
		}
	}
}
