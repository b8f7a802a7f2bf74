using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using CALBEREL.Atlas.Log;
using CALBEREL.Common;

namespace CALBEREL.Atlas.Model
{
	
	#region ATReadOnlyObservableCollectionVM
	[Serializable]
	public class ATReadOnlyObservableCollectionVM<T> : ReadOnlyObservableCollection<T>, INotifyCollectionChangedEx, INotifyPropertiesChanged, IATCollectionSource, IATSmartDisposable
	{
		public static readonly ATPropertyInfo CountProperty = ATPropertyInfo.Create<ATReadOnlyObservableCollectionVM<T>>( "Count" );
		public static readonly ATPropertyInfo ItemProperty = ATPropertyInfo.Create<ATReadOnlyObservableCollectionVM<T>>( "Item[]" );

		/// <summary>
		/// The items are always held in a private ObservableCollection. The source, or a copy of a
		/// plain enumerable, is copied into it once, and later only source events change it.
		/// </summary>
		public ATReadOnlyObservableCollectionVM( IEnumerable<T> a_collection = null, SynchronizationContext a_dispatcher = null ) : base( new ObservableCollection<T>() )
		{
			m_dispatcher = a_dispatcher;
			m_collection = (ObservableCollection<T>) Items;
			// An IATCollectionSource is unwrapped to the list it exposes, so wrapping another
			// collection of this type mirrors that collection's source directly.
			var source = a_collection as IATCollectionSource;
			if ( source != null )
				m_collectionSource = source.GetList();
			else
				m_collectionSource = a_collection as IList;
			// Only a list supplied by the caller is subscribed to. The private copy built below
			// never changes, so it needs no handler.
			bool hasSrc = m_collectionSource != null;
			if ( m_collectionSource == null )
			{
				if ( a_collection == null )
					m_collectionSource = new ObservableCollection<T>();
				else
					m_collectionSource = new ObservableCollection<T>( a_collection );
			}
			foreach ( T item in m_collectionSource )
				m_collection.Add( item );
			if ( hasSrc )
			{
				if ( m_collectionSource is INotifyCollectionChangedEx src )
				{
					m_eventManager = ATWeakEventManager<INotifyCollectionChangedEx, NotifyCollectionChangedEventArgs>.AddHandler( src, nameof( INotifyCollectionChangedEx.CollectionChangedEx ), HandleCollectionChanged, ATWeakEventManagerServices.ManagerType.Auto );
				}
				else if ( m_collectionSource is INotifyCollectionChanged src2 )
				{
					m_eventManager = ATWeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler( src2, nameof( INotifyCollectionChanged.CollectionChanged ), HandleCollectionChanged, ATWeakEventManagerServices.ManagerType.Auto );
				}
			}
		}

		/// <summary>
		/// Use it to get all items with a CollectionViewSource
		/// </summary>
		public List<T> ToList()
		{
			return Snapshot();
		}

		/// <summary>
		/// Provides data access to the collection.
		/// If this is a wrapper for an other list it may be this returns non-current items (only thread-sync).
		/// </summary>
		/// <param name="index">index</param>
		/// <returns>The item</returns>
		[ATSupportPropertyChanged]
		public T this[ int index ] => base[ index ];

		/// <summary>
		/// Returns the number of currently loaded items in the collection.
		/// If this is a wrapper for an other list it may be this returns non-current items (only thread-sync).
		/// </summary>
		[ATSupportPropertyChanged]
		public new int Count => base.Count;

		/// <summary>
		/// Returns all elements synchronized.
		/// If you want to loop through the elements this function should be used.
		/// </summary>
		public List<T> Snapshot()
		{
			// This takes the same lock as HandleCollectionSync, so a caller never copies a
			// half-rebuilt list.
			lock ( m_sync )
			{
				List<T> lst = new List<T>();
				foreach ( T item in this )
					lst.Add( item );
				return lst;
			}
		}

		private void HandleCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
			SynchronizationContext dispatcher = m_dispatcher;
			// Dispatch when a context was given. Otherwise dispatch only when UI handlers are
			// attached and ATModelServices supplies a context. Without subscribers the sync runs
			// inline on the raising thread.
			if ( dispatcher != null || HasUIEvents() && ATModelServices.UseDispatcher<T>( out dispatcher ) )
			{
				// The source is copied on the thread that raised the event, before posting. The
				// posted sync then compares against the state at event time, not whatever the
				// source holds when the dispatcher runs it.
				dispatcher.Post( x => HandleCollectionSync( e, (List<T>) x ), m_collectionSource.Cast<T>().ToList() );
				return;
			}
			HandleCollectionSync( e, null );
		}

		private bool HasUIEvents()
		{
			return m_CollectionChanged != null && m_CollectionChanged.GetInvocationList().Length > 0 || m_PropertyChanged != null && m_PropertyChanged.GetInvocationList().Length > 0;
		}

		private readonly object m_sync = new object();
		[field: NonSerialized]
		public virtual event EventHandler<PropertiesChangedEventArgs> PropertiesChanged;
		[field: NonSerialized]
		public virtual event NotifyCollectionChangedEventHandler CollectionChangedEx;
		IList IATCollectionSource.GetList()
		{
			return m_collectionSource;
		}

		#region PropertyChanged Events / Event Checkers
		/// <summary>
		/// Handlers are also recorded locally so HasUIEvents can tell whether anyone listens to the
		/// base events.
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

		protected override void OnPropertyChanged( PropertyChangedEventArgs args )
		{
			// While a rebuild is running, neither PropertiesChanged nor the base event is raised.
			if ( m_supsendEvents )
				return;
			PropertiesChanged.SaveInvoke( this, new PropertiesChangedEventArgs( args ) );
			base.OnPropertyChanged( args );
		}

		protected override void OnCollectionChanged( NotifyCollectionChangedEventArgs args )
		{
			if ( m_supsendEvents )
				return;
			CollectionChangedEx.SaveInvoke( this, args );
			base.OnCollectionChanged( args );
		}
		#endregion PropertyChanged Events / Event Checkers

		private void HandleCollectionSync( NotifyCollectionChangedEventArgs e, List<T> sourceSnapshot )
		{
			lock ( m_sync )
			{
				try
				{
					// Inline calls pass no snapshot, so the source is read now, under the lock.
					if ( sourceSnapshot == null )
						sourceSnapshot = m_collectionSource.Cast<T>().ToList();
					bool defaultActionRequired = true;
					int ndx;
					switch ( e.Action )
					{
						case NotifyCollectionChangedAction.Move:
							ndx = e.OldStartingIndex;
							// Only single-item moves are applied in place. Multi-item moves skip
							// the comparison below and fall through to the full rebuild.
							if ( e.OldItems.Count == 1 )
								m_collection.Move( e.OldStartingIndex, e.NewStartingIndex );
							else
								defaultActionRequired = false;
							break;

						case NotifyCollectionChangedAction.Add:
							ndx = e.NewStartingIndex;
							foreach ( T item in e.NewItems )
								m_collection.Insert( ndx++, item );
							break;

						case NotifyCollectionChangedAction.Remove:
							ndx = e.OldStartingIndex;
							// The same index is removed once per old item because later items
							// shift down. Removing 3 items at index 2 clears positions 2, 3 and 4
							// of the original list.
							foreach ( T item in e.OldItems )
								m_collection.RemoveAt( ndx );
							break;

						case NotifyCollectionChangedAction.Replace:
							ndx = e.OldStartingIndex;
							// Multi-item replaces are not applied in place and end in a full
							// rebuild.
							if ( e.OldItems.Count == 1 )
							{
								foreach ( T item in e.OldItems )
									m_collection.RemoveAt( ndx );
								foreach ( T item in e.NewItems )
									m_collection.Insert( ndx++, item );
							}
							else
								defaultActionRequired = false;
							break;

						case NotifyCollectionChangedAction.Reset:
							defaultActionRequired = false;
							break;
						default: break;
					}

					// Compare new collection state with the original collection state given in the event args if no unclear action is performed (Move / Reset)
					if ( defaultActionRequired )
					{
						// Value types use default equality. Reference types compare by identity,
						// so a swapped instance that is equal by value still forces a rebuild.
						if ( typeof( T ).IsValueType )
						{
							if ( this.SequenceEqual( sourceSnapshot ) )
								return; // equal - done
						}
						else if ( this.SequenceEqual( sourceSnapshot, m_compareByReference ) )
							return; // equal - done
						defaultActionRequired = false;
					}

					// If the handling was not successfull o that the collections are not equal
					// The fallback: Reset the collection to the items of the WVM
				}
				catch ( Exception x )
				{
					ATLogFactory.Default.ASSERT( x );
				}
				// Reached when applying or comparing failed or gave a mismatch. A null snapshot
				// means the source could not be read, so the current items are kept.
				if ( sourceSnapshot == null )
					return;

				// Replace all elements
				m_supsendEvents = true;
				try
				{
					m_collection.Clear();
					foreach ( T item in sourceSnapshot )
						m_collection.Add( item );
				}
				finally
				{
					m_supsendEvents = false;
				}
			}
			// Notifications are raised after the lock is released, so handlers never run while
			// m_sync is held.
			OnPropertyChanged( new PropertyChangedEventArgs( CountString ) );
			OnPropertyChanged( new PropertyChangedEventArgs( IndexerName ) );
			OnCollectionChanged( ATObservableCollection.CollectionReset );
			return;
		}

		private readonly ObservableCollection<T> m_collection;
		private readonly SynchronizationContext m_dispatcher;
		private readonly IList m_collectionSource;
		private readonly ATWeakEventManagerServices. ManagerType m_eventManager;

		#region Implement PropertyChanged Event - which is protectd in base class
		private const string CountString = nameof( Count );
		private const string IndexerName = "Item[]";

		[NonSerialized]
		private NotifyCollectionChangedEventHandler m_CollectionChanged;

		[NonSerialized]
		private PropertyChangedEventHandler m_PropertyChanged;
		private static readonly IEqualityComparer<T> m_compareByReference = new LambdaEqualityComparer2<T>( ( x, y ) => ReferenceEquals( x, y ) );
		private bool m_supsendEvents;
		#endregion Implement PropertyChanged Event - which is protectd in base class

		#region IATSmartDisposable
		#region IClean
		public void SmartDispose()
		{
			// Disabled means no handler was registered in the constructor, so there is nothing to
			// remove.
			if ( m_eventManager != ATWeakEventManagerServices.ManagerType.Disabled )
			{
				if ( m_collectionSource is INotifyCollectionChangedEx src )
				{
					ATWeakEventManager<INotifyCollectionChangedEx, NotifyCollectionChangedEventArgs>.RemoveHandler( src, nameof( INotifyCollectionChangedEx.CollectionChangedEx ), HandleCollectionChanged, m_eventManager );
				}
				else if ( m_collectionSource is INotifyCollectionChanged obeno )
				{
					ATWeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler( obeno, nameof( INotifyCollectionChanged.CollectionChanged ), HandleCollectionChanged, m_eventManager );
				}
			}
		}
		#endregion IClean
		#endregion IATSmartDisposable
	}
	#endregion ATReadOnlyObservableCollectionVM

	#region ATSupportPropertyChangedAttribute
	/// <summary>
	/// This atrtibute defines whether property change events should be handled or not.
	/// </summary>
	/// <remarks>
	/// Collecting every call of the Property Changed events costs time and memory, so we add an explizit support for more complex scenarios and dont handle an event by defualt.
	/// </remarks>
	[AttributeUsage( AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = false )]
	public class ATSupportPropertyChangedAttribute : Attribute
	{
		/// <summary>
		/// Support defaults to true, so applying the attribute without arguments enables change
		/// notifications.
		/// </summary>
		public ATSupportPropertyChangedAttribute( bool a_support = true )
		{
			Support = a_support;
		}

		public bool Support { get; private set; }
	}
	#endregion ATSupportPropertyChangedAttribute
}
