/*
 * Presents a list as a read-only IList<T> that relays the list's change notifications. The
 * constructor either adopts the given list, unwrapping an IATCollectionSource to its inner list,
 * or, when no list or a converter is given, builds a private ATObservableCollection<T> of
 * converted items kept in step with the source by HandleCollectionSync. Weak subscriptions feed
 * the inner list's notifications to HandleCollectionChanged and HandlePropertiesChanged. These
 * raise the Ex and batch events at once, and raise the standard events either inline or posted to
 * a SynchronizationContext. Every mutating interface member throws InvalidOperationException, and
 * SmartDispose removes the subscriptions.
 */
namespace CALBEREL.Atlas.Model
{
 using System;
 using System.Collections;
 using System.Collections.Generic;
 using System.Collections.Specialized;
 using System.ComponentModel;
 using System.Diagnostics.Contracts;
 using System.Threading;
 #region Sub types
 #endregion
 /// <summary>
 /// Read only observable collection
 /// </summary>
 [Serializable]
 public class ATReadOnlyObservableCollection<T> : IList<T>, IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged, INotifyCollectionChangedEx, INotifyPropertiesChanged, IATSmartDisposable, IATCollectionSource
 {
  #region Nested types
  #endregion
  #region Public consts
  /// <summary>
  /// Static descriptors naming this type's Count property and its indexer ("Item[]").
  /// </summary>
  public static readonly ATPropertyInfo CountProperty = ATPropertyInfo.Create<ATReadOnlyObservableCollection<T>>("Count");
  public static readonly ATPropertyInfo ItemProperty = ATPropertyInfo.Create<ATReadOnlyObservableCollection<T>>("Item[]");
  #endregion
  #region Events
  /// <summary>
  /// PropertyChanged
  /// </summary>
  [field: NonSerialized]
  public virtual event PropertyChangedEventHandler PropertyChanged;
  /// <summary>
  /// PropertiesChanged
  /// </summary>
  [field: NonSerialized]
  public virtual event EventHandler<PropertiesChangedEventArgs> PropertiesChanged;
  /// <summary>
  /// CollectionChangedEx, Thread safe and with original arguments    
  /// </summary>
  [field: NonSerialized]
  public virtual event NotifyCollectionChangedEventHandler CollectionChangedEx;
  /// <summary>
  /// Thread safe
  /// </summary>
  [field: NonSerialized]
  public virtual event NotifyCollectionChangedEventHandler CollectionChanged;
  #endregion
  #region Private events
  #endregion
  #region Protected events
  #endregion
  #region Virtual event invocators
  /// <summary>
  /// Raises default event "PropertyChanged"
  /// </summary>
  protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
  {
   PropertyChanged.SaveInvoke(this, args);
  }
  /// <summary>
  /// Raises default event  "CollectionChanged"
  /// </summary>
  protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
  {
   CollectionChanged.SaveInvoke(this, args);
  }
  /// <summary>
  /// HandleCollectionSync
  /// </summary>
  private void HandleCollectionSync(object sender, NotifyCollectionChangedEventArgs e)
  {
   try
   {
    // Replays the source change onto the private converted collection through the converter; any
    // exception is discarded here.
    ATObservableCollection<T>.HandleCollectionSync(m_convertSource, (ATObservableCollection<T>)m_collection, e, c => m_convert.Execute(c));
   }
   catch
   {
    // Do nothing
   }
  }
  /// <summary>
  /// HandleCollectionChanged
  /// </summary>
  private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
  {
   // CollectionChangedEx is raised synchronously with the original arguments before any
   // dispatching decision is made.
   CollectionChangedEx.SaveInvoke(this, e);
   SynchronizationContext l_context;
   // Raise collection reset always for UI thread, because automatically generated e  
   if (AutoDispatcherEnabled && ATModelServices.UseDispatcher<T>(out l_context))
   {
    // The lambda captures the reassigned e, so CollectionChanged listeners on the posted context
    // receive a reset instead of the original item change.
    e = ATObservableCollection.CollectionReset;
    l_context.Post(x => OnCollectionChanged(e), null);
   }
   else
    OnCollectionChanged(e);
  }
  /// <summary>
  /// HandlePropertiesChanged
  /// </summary>
  private void HandlePropertiesChanged(object sender, PropertiesChangedEventArgs e)
  {
   // The posted work keeps the original batch and raises one PropertyChanged per property on the
   // context; without dispatching, each is raised inline.
   PropertiesChanged.SaveInvoke(this, e);
   SynchronizationContext l_context;
   if (AutoDispatcherEnabled && ATModelServices.UseDispatcher<T>(out l_context))
   {
    l_context.Post(x =>
    {
     e.Properties.ForEach(p => OnPropertyChanged(p));
    }, null);
   }
   else
    e.Properties.ForEach(p => OnPropertyChanged(p));
  }
  #endregion
  #region Event handlers
  #endregion
  #region Private fields
  /// <summary>
  /// Null when no converter was passed to the constructor.
  /// </summary>
  private readonly ATWeakFunc<object, T> m_convert;
  /// <summary>
  /// The original source list when a private converted copy exists, otherwise null; SmartDispose
  /// uses this to decide whether a sync subscription must be removed.
  /// </summary>
  private readonly IList m_convertSource;
  /// <summary>
  /// Manager type returned by the PropertiesChanged subscription, reused for all three removals in
  /// SmartDispose.
  /// </summary>
  private readonly ATWeakEventManagerServices.ManagerType m_eventManager;
  /// <summary>
  /// The list that every read delegates to: either the adopted source or the private converted
  /// copy.
  /// </summary>
  private readonly IList m_collection;
  #endregion
  #region Private constructor, destructor and factory functions
  #endregion
  #region Public constructor, destructor and factory functions
  public ATReadOnlyObservableCollection(
   INotifyCollectionChangedEx a_collection = null,
   bool a_enableAutoDispatcher = true,
   Func<object, T> a_convert = null,
   object a_owner = null)
  {
   AutoDispatcherEnabled = a_enableAutoDispatcher;
   Owner = a_owner;
   // Wrapping another collection source adopts its inner list, so a wrapper around a wrapper reads
   // the innermost list directly.
   if (a_collection is IATCollectionSource)
    m_collection = (a_collection as IATCollectionSource).GetList();
   else
    m_collection = (IList)a_collection;
   if (a_convert != null)
    m_convert = new ATWeakFunc<object, T>(a_convert, false);
   // Crate separated collection for list conversion
   if (m_collection == null || m_convert != null)
   {
    m_convertSource = m_collection;
    m_collection = new ATObservableCollection<T>(true);
    if (m_convertSource != null)
    {
     foreach (var l_item in m_convertSource)
      m_collection.Add(m_convert.Execute(l_item));
     ATWeakEventManager<INotifyCollectionChangedEx, NotifyCollectionChangedEventArgs>.AddHandler((INotifyCollectionChangedEx)m_convertSource, "CollectionChangedEx", new EventHandler<NotifyCollectionChangedEventArgs>(HandleCollectionSync), ATWeakEventManagerServices.ManagerType.AutoForUIThread);
    }
   }
   // The inner list must implement both INotifyCollectionChangedEx and INotifyPropertiesChanged,
   // or these casts throw.
   ATWeakEventManager<INotifyCollectionChangedEx, NotifyCollectionChangedEventArgs>.AddHandler((INotifyCollectionChangedEx)m_collection, "CollectionChangedEx", new EventHandler<NotifyCollectionChangedEventArgs>(HandleCollectionChanged), ATWeakEventManagerServices.ManagerType.AutoForUIThread);
   m_eventManager = ATWeakEventManager<INotifyPropertiesChanged, PropertiesChangedEventArgs>.AddHandler((INotifyPropertiesChanged)m_collection, "PropertiesChanged", new EventHandler<PropertiesChangedEventArgs>(HandlePropertiesChanged), ATWeakEventManagerServices.ManagerType.AutoForUIThread);
  }
  #endregion
  #region Public methods
  public void RaiseObserverReset()
  {
   // The reset is forwarded to the inner list, which must be one of these two types; any other
   // list type throws InvalidOperationException.
   if (m_collection is ATObservableCollection<T>)
    (m_collection as ATObservableCollection<T>).RaiseObserverReset();
   else if (m_collection is ATReadOnlyObservableCollection<T>)
    (m_collection as ATReadOnlyObservableCollection<T>).RaiseObserverReset();
   else
    throw new InvalidOperationException("Invalid type of collection source");
  }
  /// <summary>
  /// ToList
  /// </summary>
  public List<T> ToList()
  {
   var l_list = new List<T>();
   // Copies through this instance's own enumerator into a new list that later changes do not
   // affect.
   foreach (var item in this)
    l_list.Add(item);
   return l_list;
  }
  #endregion
  #region Properties

  /// <summary>
  /// Set once by the constructor; when false, events are always raised on the calling thread.
  /// </summary>
  public bool AutoDispatcherEnabled { get; private set; }

  public object Owner { get; private set; }
  #endregion
  #region Explicit methods
  private void ThrowAccessDenied()
  {
   throw new InvalidOperationException("Modifications are not allowd");
  }
  #endregion
  #region IATCollectionSource
  /// <summary>
  /// Exposes the inner list so that another instance's constructor can unwrap this one.
  /// </summary>
  IList IATCollectionSource.GetList()
  {
   return m_collection;
  }
  #endregion
  #region IList<T> Members
  public int IndexOf(T item)
  {
   return m_collection.IndexOf(item);
  }
  /// <summary>
  /// Mutating members are explicit interface implementations that always throw, so they can only be
  /// reached through IList&lt;T&gt; or ICollection&lt;T&gt; references.
  /// </summary>
  void IList<T>.Insert(int index, T item)
  {
   ThrowAccessDenied();
  }
  void IList<T>.RemoveAt(int index)
  {
   ThrowAccessDenied();
  }
  [ATSupportPropertyChanged(true)]
  public T this[int index]
  {
   // The cast to T throws if the inner list holds an item of an incompatible type.
   get { return (T)m_collection[index]; }
  }
  T IList<T>.this[int index]
  {
   get
   {
    return (T)m_collection[index];
   }
   set
   {
    ThrowAccessDenied();
   }
  }
  #endregion
  #region ICollection<T> Members
  void ICollection<T>.Add(T item)
  {
   ThrowAccessDenied();
  }
  void ICollection<T>.Clear()
  {
   ThrowAccessDenied();
  }
  public bool Contains(T item)
  {
   return m_collection.Contains(item);
  }
  public void CopyTo(T[] array, int arrayIndex)
  {
   m_collection.CopyTo(array, arrayIndex);
  }
  [ATSupportPropertyChanged(true)]
  public int Count
  {
   get { return m_collection.Count; }
  }
  public bool IsReadOnly
  {
   get { return true; }
  }
  bool ICollection<T>.Remove(T item)
  {
   // ThrowAccessDenied always throws, so this false is never returned.
   ThrowAccessDenied();
   return false;
  }
  #endregion
  #region IEnumerable<T> Members
  public IEnumerator<T> GetEnumerator()
  {
   // The inner list's enumerator must also implement IEnumerator<T>, or this cast throws
   // InvalidCastException.
   return (IEnumerator<T>)m_collection.GetEnumerator();
  }
  #endregion
  #region IEnumerable Members
  IEnumerator IEnumerable.GetEnumerator()
  {
   return m_collection.GetEnumerator();
  }
  #endregion
  #region ATSmartDisposeableBase
  /// <summary>
  /// Removes the subscriptions using the stored manager type; the sync subscription exists only
  /// when a source was converted, hence the check, and the inner list itself is not disposed.
  /// </summary>
  public void SmartDispose()
  {
   if (m_convertSource != null)
    ATWeakEventManager<INotifyCollectionChangedEx, NotifyCollectionChangedEventArgs>.RemoveHandler((INotifyCollectionChangedEx)m_convertSource, "CollectionChangedEx", new EventHandler<NotifyCollectionChangedEventArgs>(HandleCollectionSync), m_eventManager);
   ATWeakEventManager<INotifyCollectionChangedEx, NotifyCollectionChangedEventArgs>.RemoveHandler((INotifyCollectionChangedEx)m_collection, "CollectionChangedEx", new EventHandler<NotifyCollectionChangedEventArgs>(HandleCollectionChanged), m_eventManager);
   ATWeakEventManager<INotifyPropertiesChanged, PropertiesChangedEventArgs>.RemoveHandler((INotifyPropertiesChanged)m_collection, "PropertiesChanged", new EventHandler<PropertiesChangedEventArgs>(HandlePropertiesChanged), m_eventManager);
  }
  #endregion
 }
}
