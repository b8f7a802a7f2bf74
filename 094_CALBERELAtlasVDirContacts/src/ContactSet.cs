/*
 * Keeps a list of contacts filled by searches that go through a ContactSearch, and adds editing on
 * top of that list. Each public search overload follows the same path: mark a search as pending,
 * stamp LastSearchUtc, clear the set unless AppendSearch is set, run the ContactSearch query
 * through a progress wrapper, then call FinishSearch and load reference contacts unless the search
 * was cancelled. Editing depends on EditExtension, which the constructor flag or AddExtension sets
 * and RemoveExtension clears. CreateNewAsync, BeginEdit, SaveAllAsync and IsEditPending all read
 * it. Edit objects are cached per search in m_cacheEdit and released in Dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts.Edit;
using CALBEREL.Atlas.VDir.Contacts.Internal;
using CALBEREL.Atlas.VDir.Contacts.Telephony;
using Unity;

namespace CALBEREL.Atlas.VDir.Contacts
{
	/// <summary>
	/// Implements the IVDCContactEditServices members GetEditAsync, Merge and Delete explicitly, so
	/// callers reach them only through that interface.
	/// </summary>
	public sealed class ContactSet : ContactExtensionSet, IVDCContactEditServices
	{
		/// <summary>
		/// Holds the first VDCContactEditExtension that was added. While it is null, CanCreateNew
		/// is false, CreateNewAsync and BeginEdit throw, SaveAllAsync does nothing and
		/// IsEditPending is false.
		/// </summary>
		internal VDCContactEditExtension EditExtension { get; private set; }

		private readonly ContactSearch m_search;
		/// <summary>
		/// Created on the first GetEditAsync call and holds one edit object per resolved
		/// IVDCSearch. Dispose disposes and clears these entries.
		/// </summary>
		private ConcurrentDictionary<IVDCSearch, IVDCEdit> m_cacheEdit;
		private bool m_disposed;

		public ContactSet(
			ContactSearch a_search,
			IReadOnlyList<IExtension<VDCContact>> a_contactExtensions = null,
			bool a_addEditExtension = false,
			TelephonyFieldExtension a_telephonyExtension = null,
			bool a_hideReferences = true,
			ContactSortMode a_sortMode = ContactSortMode.Off) 
			: base(
				a_contactExtensions, 
				a_telephonyExtension, 
				a_hideReferences, 
				a_sortMode, 
				a_search?.Log)
		{
			// The base constructor has already run at this point, with a_search?.Log, so a null
			// search reaches the base with a null log before this throws.
			if (a_search == null) { throw new ArgumentNullException(nameof(a_search)); }
			m_search = a_search;

			// Extensions
			if (a_addEditExtension) { EditExtension = new VDCContactEditExtension(this, null); AddExtension(EditExtension); }

			// Defaults
			LastSearchUtc = DateTime.MinValue;
		}

		/// <summary>
		/// When false, every search clears the set before querying. When true, the results of later
		/// searches are added to what is already there.
		/// </summary>
		public bool AppendSearch { get; set; }
		/// <summary>
		/// When true, referenced contacts are looked up by direct queries after each search. When
		/// false, each contact is only queued with AutoLoadReferenceExtension.
		/// </summary>
		public bool LoadReferences { get; set; }


		public bool CanCreateNew => EditExtension != null;
		public DateTime LastSearchUtc { get; private set; }
		/// <summary>
		/// Set to true at the start of each search, CreateNewAsync and SaveAllAsync, and set back
		/// to false in their finally blocks, so an exception does not leave it true.
		/// </summary>
		public bool IsSearchPending { get; private set; }

		public async Task<VDCContact> CreateNewAsync(IVDCAdapter a_adapter, VDCContact a_copyFrom = null, bool a_forceSave = false)
		{
			if (a_adapter == null) { throw new ArgumentNullException(nameof(a_adapter)); }
			var e = EditExtension;
			if (e == null) { throw new ApplicationException("Edit not initialized"); }

			// Duplicate?
			VDCContact contact;
			// The copy is cloned against the target adapter, not the adapter of the source
			// contact.
			if (a_copyFrom != null) { contact = a_copyFrom.Clone(a_adapter); }
			// No.. new contact
			else { contact = new VDCContact(a_adapter); }

			// The contact is added before any save. Without a_forceSave, the caller gets back this
			// unsaved, listed contact.
			AddContact(contact, -1, false);
			IsSearchPending = true;
			try
			{
				if (a_forceSave)
				{
					try
					{
						// Returns the contact that SaveAsync produces, which is not necessarily
						// the local instance.
						return await contact.SaveAsync(a_adapter, null, e).ContinueWithThreadPool(false);
					}
					catch
					{
						((IVDCContactEditServices) this).Delete(contact);
						throw;
					}
				}
			}
			finally
			{
				IsSearchPending = false;
			}

			return contact;
		}

		public Tuple<VDCContact, VDCContactEditExtension> BeginEdit(
			VDCContact a_contact,
			bool a_enableUndo = true)
		{
			// Only contacts held in this set's list can be edited here.
			if (!m_contacts.Contains(a_contact))
			{
				throw new ArgumentOutOfRangeException(nameof(a_contact), "Contact not owned by this set");
			}

			var ee = EditExtension;
			if (ee == null) { throw new ApplicationException("Edit not initialized"); }

			return a_contact.BeginEdit(a_enableUndo, ee);
		}

		public async Task SaveAllAsync()
		{
			var edit = EditExtension;
			if (edit == null) { return; }

			IsSearchPending = true;
			try
			{
				// Saves run one at a time in list order. If one save throws, the contacts after it
				// are not saved, and the finally block still resets IsSearchPending.
				foreach (var c in Contacts)
				{
					if (c.IsEditPending(edit))
					{
						await c.SaveAsync(null, null, edit).ContinueWithThreadPool(false);
					}				
				}
			}
			finally
			{
				IsSearchPending = false;
			}
		}

		/// <summary>
		/// True as soon as any contact reports a pending edit for the current edit extension.
		/// </summary>
		public bool IsEditPending
		{
			get
			{
				var edit = EditExtension;
				if (edit == null) { return false; }

				foreach (var c in Contacts)
				{
					if (c.IsEditPending(edit)) { return true; }
				}

				return false;
			}
		}

		public override bool RemoveExtension(IExtension<VDCContact> a_extension)
		{
			if (base.RemoveExtension(a_extension))
			{
				// Only removing the exact edit instance clears EditExtension. Removing any other
				// extension leaves it in place.
				if (ReferenceEquals(a_extension, EditExtension))
				{
					EditExtension = null;
				}
				return true;
			}
			return false;
		}

		public override bool AddExtension(IExtension<VDCContact> a_extension)
		{
			if (base.AddExtension(a_extension))
			{
				// Keeps the first edit extension. A non-edit extension casts to null, and a second
				// edit extension is added to the base without replacing the current one.
				EditExtension = EditExtension ?? a_extension as VDCContactEditExtension;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Searches one URI within a category. On cancellation it returns the raw response,
		/// skipping FinishSearch and reference loading. Any exception is logged and rethrown.
		/// </summary>
		public async Task<VDCSearchResponse> SearchAsync(
			ATUri a_searchValue,
			SearchRequest a_request, 
			VDCCategory a_category,
			CancellationToken? a_cancellationToken = null,
			IProgress<IReadOnlyList<VDCContact>> a_progress = null,
			string a_reason = null)
		{
			IsSearchPending = true;
			try
			{
				LastSearchUtc = DateTime.UtcNow;

				// Clearing happens before the query, so progress reports fill an empty set.
				if (!AppendSearch) { Clear(); }
				var progress = AutoCreateProgressWrapper(a_progress);
				VDCSearchResponse ret =
					await
						m_search.SearchAsync(a_searchValue, a_request, a_category, a_cancellationToken, progress, a_reason)
							.ContinueWithThreadPool(false);

				// A cancelled search returns the response as it came back, without merging it
				// through FinishSearch.
				if (a_cancellationToken.IsCancellationRequested()) { return ret; }
				ret = FinishSearch(ret, progress, a_cancellationToken);

				await LoadReferenceData(a_searchValue, a_request, a_cancellationToken).ContinueWithThreadPool(false);
				return ret;
			}
			catch (Exception ex)
			{
				// Cancellation exceptions are logged here too, before they propagate to the
				// caller.
				Log.ERROR(ex);
				throw;
			}
			finally
			{
				IsSearchPending = false;
			}
		}

		/// <summary>
		/// Same steps as the category overload, but the query is limited to the given adapters.
		/// </summary>
		public async Task<VDCSearchResponse> SearchAsync(
			ATUri a_searchValue,
			SearchRequest a_request = null,
			IEnumerable<IVDCAdapter> a_adaptersToSearch = null,
			CancellationToken? a_cancellationToken = null,
			IProgress<IReadOnlyList<VDCContact>> a_progress = null,
			string a_reason = null)
		{
			IsSearchPending = true;
			try
			{
				LastSearchUtc = DateTime.UtcNow;


				if (!AppendSearch) { Clear(); }
				var progress = AutoCreateProgressWrapper(a_progress);

				VDCSearchResponse ret = await
					m_search.SearchAsync(a_searchValue, a_request, a_adaptersToSearch, a_cancellationToken, progress, a_reason)
						.ContinueWithThreadPool(false);

				if (a_cancellationToken.IsCancellationRequested()) { return ret; }
				ret = FinishSearch(ret, progress, a_cancellationToken);

				await LoadReferenceData(a_searchValue, a_request, a_cancellationToken).ContinueWithThreadPool(false);
				return ret;
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
				throw;
			}
			finally
			{
				IsSearchPending = false;
			}
		}

		/// <summary>
		/// Same steps for several URIs at once within a category.
		/// </summary>
		public async Task<VDCSearchResponse> SearchAsync(
			ATUri[] a_searchValue,
			SearchRequest a_request, 
			VDCCategory a_category,
			CancellationToken? a_cancellationToken = null, 
			IProgress<IReadOnlyList<VDCContact>> a_progress = null,
			string a_reason = null)
		{
			IsSearchPending = true;
			try
			{
				LastSearchUtc = DateTime.UtcNow;

				if (!AppendSearch) { Clear(); }
				var progress = AutoCreateProgressWrapper(a_progress);

				VDCSearchResponse ret =
					await
						m_search.SearchAsync(a_searchValue, a_request, a_category, a_cancellationToken, progress, a_reason)
							.ContinueWithThreadPool(false);

				if (a_cancellationToken.IsCancellationRequested()) { return ret; }
				ret = FinishSearch(ret, progress, a_cancellationToken);

				await LoadReferenceData(a_searchValue, a_request, a_cancellationToken).ContinueWithThreadPool(false);
				return ret;
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
				throw;
			}
			finally
			{
				IsSearchPending = false;
			}
		}

		/// <summary>
		/// Same steps for several URIs limited to the given adapters.
		/// </summary>
		public async Task<VDCSearchResponse> SearchAsync(
			ATUri[] a_searchValue,
			SearchRequest a_request = null,
			IEnumerable<IVDCAdapter> a_adaptersToSearch = null,
			CancellationToken? a_cancellationToken = null,
			IProgress<IReadOnlyList<VDCContact>> a_progress = null,
			string a_reason = null)
		{
			IsSearchPending = true;
			try
			{
				LastSearchUtc = DateTime.UtcNow;

				if (!AppendSearch) { Clear(); }
				var progress = AutoCreateProgressWrapper(a_progress);

				VDCSearchResponse ret = await
					m_search.SearchAsync(a_searchValue, a_request, a_adaptersToSearch, a_cancellationToken, progress, a_reason)
						.ContinueWithThreadPool(false);

				if (a_cancellationToken.IsCancellationRequested()) { return ret; }
				ret = FinishSearch(ret, progress, a_cancellationToken);

				await LoadReferenceData(a_searchValue, a_request, a_cancellationToken).ContinueWithThreadPool(false);
				return ret;
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
				throw;
			}
			finally
			{
				IsSearchPending = false;
			}
		}

		/// <summary>
		/// Free-text variant of the category search. Reference loading goes through the string
		/// overload.
		/// </summary>
		public async Task<VDCSearchResponse> SearchFulltextAsync(
			string a_text,
			SearchRequest a_request, 
			VDCCategory a_category,
			CancellationToken? a_cancellationToken = null, 
			IProgress<IReadOnlyList<VDCContact>> a_progress = null,
			string a_reason = null)
		{
			IsSearchPending = true;
			try
			{
				LastSearchUtc = DateTime.UtcNow;

				if (!AppendSearch) { Clear(); }
				var progress = AutoCreateProgressWrapper(a_progress);

				VDCSearchResponse ret =
					await
						m_search.SearchFulltextAsync(a_text, a_request, a_category, a_cancellationToken, progress, a_reason)
							.ContinueWithThreadPool(false);

				if (a_cancellationToken.IsCancellationRequested()) { return ret; }
				ret = FinishSearch(ret, progress, a_cancellationToken);

				await LoadReferenceData(a_text, a_request, a_cancellationToken).ContinueWithThreadPool(false);
				return ret;
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
				throw;
			}
			finally
			{
				IsSearchPending = false;
			}
		}

		/// <summary>
		/// Free-text variant limited to the given adapters.
		/// </summary>
		public async Task<VDCSearchResponse> SearchFulltextAsync(
			string a_text,
			SearchRequest a_request = null,
			IEnumerable<IVDCAdapter> a_adaptersToSearch = null,
			CancellationToken? a_cancellationToken = null,
			IProgress<IReadOnlyList<VDCContact>> a_progress = null,
			string a_reason = null)
		{
			IsSearchPending = true;
			try
			{
				LastSearchUtc = DateTime.UtcNow;

				if (!AppendSearch) { Clear(); }
				var progress = AutoCreateProgressWrapper(a_progress);

				VDCSearchResponse ret = await
					m_search.SearchFulltextAsync(a_text, a_request, a_adaptersToSearch, a_cancellationToken, progress, a_reason)
						.ContinueWithThreadPool(false);

				if (a_cancellationToken.IsCancellationRequested()) { return ret; }
				ret = FinishSearch(ret, progress, a_cancellationToken);

				await LoadReferenceData(a_text, a_request, a_cancellationToken).ContinueWithThreadPool(false);
				return ret;
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
				throw;
			}
			finally
			{
				IsSearchPending = false;
			}
		}

		protected override int AutoSortVDirPriority => m_search.AutoSortVDirPriority;

		/// <summary>
		/// The three overloads take the search arguments but all forward only the token to the
		/// shared loader.
		/// </summary>
		private Task LoadReferenceData(ATUri a_searchValue, SearchRequest a_request, CancellationToken? a_cancellationToken)
		{
			return LoadReferenceData(a_cancellationToken);
		}

		private Task LoadReferenceData(ATUri[] a_searchValue, SearchRequest a_request, CancellationToken? a_cancellationToken)
		{
			return LoadReferenceData(a_cancellationToken);
		}

		private Task LoadReferenceData(string a_text, SearchRequest a_request, CancellationToken? a_cancellationToken)
		{
			return LoadReferenceData(a_cancellationToken);
		}

		/// <summary>
		/// Either queues every contact for background reference loading, or queries the DN lookups
		/// first and then the UG lookups, one after the other.
		/// </summary>
		private async Task LoadReferenceData(CancellationToken? a_cancellationToken)
		{
			if (!LoadReferences)
			{
				m_contacts.ForEach(
					c =>
					{
						AutoLoadReferenceExtension.QueueLoadReferences(c, true);
					});
				return;
			}

			await LoadReferenceDataDN(a_cancellationToken).ContinueWithThreadPool(false);
			await LoadReferenceDataUG(a_cancellationToken).ContinueWithThreadPool(false);
		}

		/// <summary>
		/// Resolves UG lookup keys by querying only adapters whose Id matches
		/// VDCAdapter.WellKnownXPhoneServer, with one low-priority query per key.
		/// </summary>
		private async Task LoadReferenceDataUG(CancellationToken? a_cancellationToken)
		{
			// Get all UserGuid records that need an update with at least one lookup owner
			var updateList =
				m_lookupReferenceUG.Where(
					k => k.Value != null && k.Value.Any(x => x.NeedsUpdate(m_search.LastConfigChangeUtc))).ToList();
			// Example: with three keys, one mapped to null and one whose items all report no
			// update needed since LastConfigChangeUtc, updateList holds one key and one query is
			// sent.
			if (updateList.Count == 0) { return; }

			List<IVDCAdapter> adapterList = await m_search.GetAdaptersAsync().ContinueWithThreadPool(false);
			adapterList = adapterList.Where(a => a.Id == VDCAdapter.WellKnownXPhoneServer.Id).ToList();

			// No adapters..
			if (adapterList.Count == 0) { return; }

			// Query all
			var taskList = new List<Tuple<VDCFieldUserGuid, Task<VDCSearchResponse>>>();
			foreach (var f in updateList)
			{
				taskList.Add(
					Tuple.Create(
						f.Key,
						m_search.SearchAsync(
							((VDCField<ATUri>)f.Key).Value, 
							new SearchRequest { SchedulerPrio = SearchSchedulerPrio.Low }, 
							adapterList, 
							a_cancellationToken,
							a_reason: "LoadReferenceUG")));
				// Cancellation is checked after each query starts. The method then returns without
				// waiting for the queries already started.
				if (a_cancellationToken.IsCancellationRequested()) { return; }
			}

			// Wait and update
			await Task.WhenAll(taskList.Select(it => it.Item2)).ContinueWithThreadPool(false);
			foreach (var t in taskList)
			{
				if (t.Item2.IsCompleted && t.Item2.Result != null)
				{
					// Only the first contact found becomes the reference contact. Any other
					// contacts in that response are ignored.
					VDCContact c = t.Item2.Result.Contacts.FirstOrDefault();
					if (c != null)
					{
						AddReferenceContact(c, false);
						continue;
					}
					// When nothing was found, each lookup item waiting on this key receives null
					// reference data.
					ATThreadSafeList<ReferenceLookupItem> lookupList = null;

					m_lookupReferenceUG.TryGetValue(t.Item1, out lookupList);
					lookupList?.ForEach(
						rk =>
							{
								rk.AddOrUpdateReferenceData(null, false);
							});
				}
			}
			return;
		}

		/// <summary>
		/// Resolves DN lookup keys against every adapter except those with the MyProfile provider.
		/// Each key's value is wrapped as an ATUri of VDir kind.
		/// </summary>
		private async Task LoadReferenceDataDN(CancellationToken? a_cancellationToken)
		{
			// Get all DN records that need an update with at least one lookup owner
			var updateList =
				m_lookupReferenceDN.Where(
					k => k.Value != null && k.Value.Any(x => x.NeedsUpdate(m_search.LastConfigChangeUtc))).ToList();
			if (updateList.Count == 0) { return; }

			List<IVDCAdapter> adapterList = await m_search.GetAdaptersAsync().ContinueWithThreadPool(false);
			adapterList = adapterList.Where(a => a.Provider != VDCProvider.MyProfile).ToList();

			// No adapters..
			if (adapterList.Count == 0) { return; }

			// Query all
			var taskList = new List<Tuple<VDCField, Task<VDCSearchResponse>>>();
			foreach (var f in updateList)
			{
				taskList.Add(
					Tuple.Create(
						(VDCField)f.Key,
						m_search.SearchAsync(
							new ATUri(f.Key.Value, ATUri.UriKind.VDir),
							new SearchRequest {SchedulerPrio = SearchSchedulerPrio.Low},
							adapterList,
							a_cancellationToken,
							a_reason: "LoadReferenceDN")));
				if (a_cancellationToken.IsCancellationRequested()) { return; }
			}

			// Wait and update
			await Task.WhenAll(taskList.Select(it => it.Item2)).ContinueWithThreadPool(false);
			foreach (var t in taskList)
			{
				if (t.Item2.IsCompleted && t.Item2.Result != null)
				{
					VDCContact c = t.Item2.Result.Contacts.FirstOrDefault();
					if (c != null)
					{
						AddReferenceContact(c, false);
						continue;
					}

					ATThreadSafeList<ReferenceLookupItem> lookupList = null;
					m_lookupReferenceDN.TryGetValue(t.Item1, out lookupList);
					lookupList?.ForEach(
						rk =>
						{
							rk.AddOrUpdateReferenceData(null, false);
						});
				}
			}
			return;
		}


		protected override void Dispose(bool a_disposing)
		{
			// The flag makes a repeated Dispose do nothing. Merge and Delete also check it and
			// ignore calls after disposal.
			if (!m_disposed)
			{
				m_disposed = true;
				if (m_cacheEdit != null)
				{
					foreach (var kv in m_cacheEdit)
					{
						if (kv.Value != null)
						{
							// Each cached edit object is disposed before the cache is cleared, and
							// base disposal runs last.
							ATCSServices.SafeDispose(kv.Value);
						}
					}
					m_cacheEdit.Clear();
				}
				base.Dispose(a_disposing);
			}
		}

		/// <summary>
		/// Returns null when ContactSearch finds no search for the adapter. Otherwise it returns
		/// the cached edit object for that search, creating one the first time.
		/// </summary>
		async Task<IVDCEdit> IVDCContactEditServices.GetEditAsync(IVDCAdapter a_adapter)
		{
			var search = await m_search.FindSearch(a_adapter).ContinueWithThreadPool(false);
			if (search == null)
			{
				return null;
			}

			if (m_cacheEdit == null)
			{
				// CompareExchange installs the dictionary only if it is still null, so concurrent
				// first callers end up sharing one instance.
				Interlocked.CompareExchange(ref m_cacheEdit, new ConcurrentDictionary<IVDCSearch, IVDCEdit>(), null);
			}
			IVDCEdit ret;
			if (m_cacheEdit.TryGetValue(search, out ret))
			{
				return ret;
			}

			ret = await search.CreateEditAsync().ContinueWithThreadPool(false);
			// TryAdd leaves an existing entry in place. The value returned is the one created by
			// this call.
			m_cacheEdit.TryAdd(search, ret);
			return ret;
		}

		void IVDCContactEditServices.Merge(VDCContact a_old, VDCContact a_new)
		{
			if (m_disposed)
			{
				return;
			}

			// Keeps the list position. Example: if a_old sits at index 2, a_new is inserted at
			// index 2. If a_old is not found, a_new is added with index -1 and true.
			int oldIdx = m_contacts.IndexOf(a_old);
			if (oldIdx >= 0 && m_contacts.Remove(a_old))
			{
				AddContact(a_new, oldIdx, false);
			}
			else
			{
				AddContact(a_new, -1, true);
			}
		}

		void IVDCContactEditServices.Delete(VDCContact a_deleted)
		{
			if (m_disposed)
			{
				return;
			}
			// Removing a contact that is not in the list has no effect here.
			m_contacts.Remove(a_deleted);
		}
	}
}
