using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Model
{
	/// <summary>
	/// Wraps an ObservableCollection and converts (d.h. verpackt) all its items to specific type specified as a Converter function. 
	/// </summary>
	/// <typeparam name="TSource">Type of source items</typeparam>
	/// <typeparam name="TDestination">Type of destination items</typeparam>
	public class ATReadOnlyObservableCollectionConvertableVM<TSource, TDestination> : ReadOnlyObservableCollection<TDestination>, INotifyCollectionChangedEx, INotifyPropertiesChanged, IATCollectionSource, IATSmartDisposable
	{
		private readonly ObservableCollection<TDestination> m_collection;
		private readonly object m_sync = new object();

		private readonly SynchronizationContext m_dispatcher;
		private readonly IList m_collectionSource;
		private readonly ATWeakEventManagerServices.ManagerType m_eventManager;
		private readonly Func<TSource, TDestination, bool> m_compareIsEqual;
		private readonly Func<TSource, TDestination> m_convert;

		private NotifyCollectionChangedEventHandler m_CollectionChanged;

		[field: NonSerialized]
		public virtual event EventHandler<PropertiesChangedEventArgs> PropertiesChanged;

		[field: NonSerialized]
		public virtual event NotifyCollectionChangedEventHandler CollectionChangedEx;

		private PropertyChangedEventHandler m_PropertyChanged;

		private bool m_supsendEvents;

		private const string CountString = "Count";
		private const string IndexerName = "Item[]";

		/// <summary> Property Info for Count <seealso cref="Count"/> </summary>
		public static readonly ATPropertyInfo CountProperty = ATPropertyInfo.Create<ATReadOnlyObservableCollectionConvertableVM<TSource, TDestination>>(CountString);

		/// <summary> Property Info for the indexer <seealso cref="this[int]"/></summary>
		public static readonly ATPropertyInfo ItemProperty = ATPropertyInfo.Create<ATReadOnlyObservableCollectionConvertableVM<TSource, TDestination>>(IndexerName);

		public ATReadOnlyObservableCollectionConvertableVM(IEnumerable<TSource> a_collection,
			Func<TSource, TDestination> a_convert, Func<TSource, TDestination, bool> a_compareIsEqual,
			SynchronizationContext a_dispatcher = null)
			: base(new ObservableCollection<TDestination>())
		{
			m_compareIsEqual = a_compareIsEqual;
			m_convert = a_convert;
			m_dispatcher = a_dispatcher;

			// Items is the ObservableCollection handed to the base constructor, so this cast
			// always holds. Changes made through m_collection raise the base class events.
			m_collection = (ObservableCollection<TDestination>)Items;

			IATCollectionSource source = a_collection as IATCollectionSource;
			if (source != null)
			{
				m_collectionSource = source.GetList();
			}
			else
			{
				m_collectionSource = a_collection as IList;
			}

			// True only when the input already was a list or an IATCollectionSource. A private
			// copy made from another enumerable, or an empty one for null input, is never
			// subscribed to, so this view keeps its construction-time content.
			bool sourceListExists = (m_collectionSource != null);
			if (m_collectionSource == null)
			{
				m_collectionSource = a_collection == null ? new ObservableCollection<TSource>() : new ObservableCollection<TSource>(a_collection);
			}

			// Filled before any subscriber can exist, so no change events are raised here.
			foreach (TSource sourceItem in m_collectionSource)
			{
				m_collection.Add(Convert(sourceItem));
			}

			// CollectionChangedEx takes precedence over CollectionChanged, so a source offering
			// both is handled only once. If neither exists, m_eventManager stays Auto, which
			// SmartDispose reads as "nothing registered".
			if (sourceListExists)
			{
				// handle updates of source collection
				INotifyCollectionChangedEx sourceCollection1 = m_collectionSource as INotifyCollectionChangedEx;
				if (sourceCollection1 != null)
				{
					m_eventManager = ATWeakEventManager<INotifyCollectionChangedEx, NotifyCollectionChangedEventArgs>.AddHandler(sourceCollection1, nameof(INotifyCollectionChangedEx.CollectionChangedEx), HandleCollectionChanged, ATWeakEventManagerServices.ManagerType.Auto);
				}
				else
				{
					INotifyCollectionChanged sourceCollection2 = m_collectionSource as INotifyCollectionChanged;
					if (sourceCollection2 != null)
					{
						m_eventManager = ATWeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(sourceCollection2, nameof(INotifyCollectionChanged.CollectionChanged), HandleCollectionChanged, ATWeakEventManagerServices.ManagerType.Auto);
					}
				}
			}
		}

		/// <summary>
		/// A failing converter yields default(TDestination) rather than skipping the item, so
		/// indices stay aligned with the source.
		/// </summary>
		private TDestination Convert(TSource a_source)
		{
			try
			{
				return m_convert(a_source);
			}
			catch (Exception)
			{
				return default(TDestination);
			}
		}

		/// <summary>
		/// Returns a list of all items of this instance. This is a copy of the inner collection at the current time.
		/// Concurrency safety: The items are enumerated under lock and the result is returned as method's a list at the end of the method.
		/// The client should never read the items from modifying thread because it creates uncertainty. This method is the recommended way
		/// of reading items from another thread.
		/// </summary>
		/// <returns></returns>
		[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "ToList")]
		public List<TDestination> ToList()
		{
			// Same as Snapshot; both hold the lock that HandleCollectionSync takes while it
			// changes items.
			return Snapshot();
		}

		/// <summary>
		/// Returns item of a particalar index.
		/// Concurrency safety: The indexer do not takes the lock and should be ued only if you are sure that the collection will not changed.
		/// If the collection will be changed (by another thread), then the index may be inaccurate and out ouf range exception may be thrown.
		/// </summary>
		/// <param name="index">index</param>
		/// <returns>item at a particular index</returns>
		[ATSupportPropertyChanged(true)]
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int")]
		public new TDestination this[int index] { get { return base[index]; } }

		[ATSupportPropertyChanged(true)]
		public new int Count { get { return base.Count; } }

		/// <summary>
		/// Returns a list of all items at the current time. It's a threadsafe implementation. It's recommended to use it in all multithreading scenarios.
		/// </summary>
		/// <returns>
		/// A copy of all items.
		/// </returns>
		public List<TDestination> Snapshot()
		{
			lock (m_sync)
			{
				List<TDestination> result = new List<TDestination>();
				foreach (TDestination item in this)
				{
					result.Add(item);
				}
				return result;
			}
		}

		/// <summary>
		/// The source is copied on the raising thread before posting. The posted sync then compares
		/// against the source as it was when this event fired, not as it is when the callback runs.
		/// </summary>
		private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// see whether we need to marshal to dispatcher thread
			SynchronizationContext context = m_dispatcher;
			if (context != null || (HasUIEvents() && ATModelServices.UseDispatcher<TDestination>(out context)))
			{
				// uses SendOrPost because event ordering semantics must be kept (recall that Send is synchronous)
				context.Post(x => HandleCollectionSync(e, (List<TSource>)x), m_collectionSource.Cast<TSource>().ToList());
			}
			else
			{
				HandleCollectionSync(e, null);
			}
		}

		/// <summary>
		/// Counts only subscribers of the overridden CollectionChanged and PropertyChanged events.
		/// CollectionChangedEx and PropertiesChanged listeners never force marshalling.
		/// </summary>
		private bool HasUIEvents()
		{
			return (m_CollectionChanged != null && m_CollectionChanged.GetInvocationList().Length > 0) ||
				(m_PropertyChanged != null && m_PropertyChanged.GetInvocationList().Length > 0);
		}

		IList IATCollectionSource.GetList()
		{
			return m_collectionSource;
		}

		/// <summary>
		/// Each delegate is stored twice. The base raises the event, and m_CollectionChanged lets
		/// HasUIEvents see whether anyone listens.
		/// </summary>
		protected override event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add
			{
				base.CollectionChanged += value;
				m_CollectionChanged += value;
			}
			remove
			{
				m_CollectionChanged -= value;
				base.CollectionChanged -= value;
			}
		}

		protected override event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				base.PropertyChanged += value;
				m_PropertyChanged += value;
			}
			remove
			{
				m_PropertyChanged -= value;
				base.PropertyChanged -= value;
			}
		}

		/// <summary>
		/// Suppressed while a reset rebuilds the list, so Clear and the Adds raise no per-item
		/// notifications. PropertiesChanged fires before the base event.
		/// </summary>
		protected override void OnPropertyChanged(PropertyChangedEventArgs args)
		{
			if (m_supsendEvents)
				return;

			ATCSServices.SaveInvoke(PropertiesChanged, this, new PropertiesChangedEventArgs(args));
			base.OnPropertyChanged(args);
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
		{
			if (m_supsendEvents)
				return;

			ATCSServices.SaveInvoke(CollectionChangedEx, this, args);
			base.OnCollectionChanged(args);
		}

		/// <summary>
		/// Applies the change incrementally, then checks the result against the snapshot using
		/// m_compareIsEqual. Reset, multi-item Move or Replace, a mismatch or an exception fall
		/// through to a full rebuild. That rebuild raises Count, Item[] and Reset after the lock is
		/// released.
		/// </summary>
		private void HandleCollectionSync(NotifyCollectionChangedEventArgs e, List<TSource> sourceSnapshot)
		{
			lock (m_sync)
			{
				try
				{
					if (sourceSnapshot == null) sourceSnapshot = m_collectionSource.Cast<TSource>().ToList();

					// try to sync (to get changes minimal) the collection in m_wrapper with the incoming e
					bool success = true;
					int newIndex;
					switch (e.Action)
					{
						case NotifyCollectionChangedAction.Move:
							newIndex = e.OldStartingIndex;
							if (e.OldItems.Count == 1)
								m_collection.Move(e.OldStartingIndex, e.NewStartingIndex);
							else
								success = false;
							break;
						case NotifyCollectionChangedAction.Add:
							newIndex = e.NewStartingIndex;
							// Items are inserted at consecutive positions. For example,
							// NewStartingIndex 2 with two items inserts at 2 and 3.
							foreach (TSource newItem in e.NewItems)
								m_collection.Insert(newIndex++, Convert(newItem));
							break;
						case NotifyCollectionChangedAction.Remove:
							newIndex = e.OldStartingIndex;
							// Each removal shifts later items down, so a contiguous block is
							// removed. For example, index 1 with three old items removes what were
							// positions 1, 2 and 3.
							foreach (TSource removingItem in e.OldItems)
								m_collection.RemoveAt(newIndex); // yes, remove at the same position several times
							break;
						case NotifyCollectionChangedAction.Replace:
							newIndex = e.OldStartingIndex;
							// Only a single old item is handled; the new item count may differ
							// from one.
							if (e.OldItems.Count == 1)
							{
								foreach (TSource removingItem in e.OldItems)
									m_collection.RemoveAt(newIndex); // yes, remove at the same position several times
								foreach (TSource newItem in e.NewItems)
									m_collection.Insert(newIndex++, Convert(newItem));
							}
							else
								success = false;
							break;
						case NotifyCollectionChangedAction.Reset:
							// Reset carries no items, so it always forces a rebuild.
							success = false;
							break;
						default:
							break;
					}

					// if succesfull, then we verify the result; otherwise a collection reset is performed
					if (success && SequenceEqual(sourceSnapshot, this, m_compareIsEqual))
						return;
				}
				catch (Exception ex)
				{
					// After logging, control falls through to the rebuild. The snapshot is still
					// null there only if reading the source failed.
					ATLogFactory.Default.ASSERT(ex);
				}

				// fall back: replace entire content of wrapper collection with new content of source collection
				if (sourceSnapshot == null) return;

				m_supsendEvents = true;
				m_collection.Clear();
				foreach (TSource item in sourceSnapshot)
				{
					m_collection.Add(Convert(item));
				}
				m_supsendEvents = false;
			}

			// Raised outside the lock, so handlers can call Snapshot without blocking on m_sync.
			OnPropertyChanged(new PropertyChangedEventArgs(CountString));
			OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
			OnCollectionChanged(ATObservableCollection.CollectionReset);
		}

		/// <summary>
		/// Determines whether two sequences are equal by comparing each elements and the count of elements by using a special comparision function.
		/// </summary>
		/// <param name="a_first">A sequence to compare to second.</param>
		/// <param name="a_second">A sequence to compare to the first sequence.</param>
		/// <remarks>This special implementation of sequence comparition uses a special comparison function to determine wheter two items corresponds each other. </remarks>
		/// <returns><c>true</c> if the two source sequences  equal; otherwise, <c>false</c>.</returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "false positive", MessageId = "a_second")]
		public static bool SequenceEqual(IEnumerable<TSource> a_first, IEnumerable<TDestination> a_second,
			Func<TSource, TDestination, bool> a_compareFunc)
		{
			// The counts must match as well. For example, 3 source items against 4 destination
			// items returns false at the final MoveNext check.
			if (a_first == null) throw new ArgumentNullException("a_first");
			if (a_second == null) throw new ArgumentNullException("a_second");
			if (a_compareFunc == null) throw new ArgumentNullException("a_compareFunc");

			using (IEnumerator<TSource> enumerator_a = a_first.GetEnumerator())
			using (IEnumerator<TDestination> enumerator_b = a_second.GetEnumerator())
			{
				while (enumerator_a.MoveNext())
				{
					if (!enumerator_b.MoveNext()) return false;
					if (!a_compareFunc(enumerator_a.Current, enumerator_b.Current)) return false;
				}
				if (enumerator_b.MoveNext()) return false;
			}
			return true;
		}

		/// <summary>
		/// AddHandler never returns Auto, so Auto here means the constructor registered no handler.
		/// The interface check follows the same order as the constructor.
		/// </summary>
		public void SmartDispose()
		{
			// remove weak event handler from source list
			if (m_eventManager != ATWeakEventManagerServices.ManagerType.Auto)
			{
				INotifyCollectionChangedEx sourceCollection1 = m_collectionSource as INotifyCollectionChangedEx;
				if (sourceCollection1 != null)
				{
					ATWeakEventManager<INotifyCollectionChangedEx, NotifyCollectionChangedEventArgs>.RemoveHandler(sourceCollection1, nameof(INotifyCollectionChangedEx.CollectionChangedEx), HandleCollectionChanged, m_eventManager);
				}
				else
				{
					INotifyCollectionChanged sourceCollection2 = m_collectionSource as INotifyCollectionChanged;
					if (sourceCollection2 != null)
					{
						ATWeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler(sourceCollection2, nameof(INotifyCollectionChanged.CollectionChanged), HandleCollectionChanged, m_eventManager);
					}
				}
			}
		}
	}
}
