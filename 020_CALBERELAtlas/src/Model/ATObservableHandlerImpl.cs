/*
 * Routes change notifications from an observed source to registered handlers, in a strong variant
 * that holds plain delegates and a weak variant that wraps each delegate in ATWeakAction. Handlers
 * can be registered per property, per collection-valued property, or once for whole multi-property
 * batches. The Raise overrides cast the sender to TPropertySource and ignore senders of any other
 * type. They then look up the matching handler and, after a successful call, raise
 * RaiseAnyChangeEvent. Handler exceptions are logged rather than rethrown, GetObservedProperties
 * reports what the registrations cover, and SmartDispose drops them all.
 */
namespace CALBEREL.Atlas.Model
{
 using System;
 using System.ComponentModel;
 using System.Collections.Generic;
 using System.Collections.Specialized;
 using System.Linq;
 using CALBEREL.Atlas.Log;
 /// <summary>
 /// Implementation of observable handler
 /// </summary> 
 public class ATStrongObservableHandlerImpl<TPropertySource> : ATObservableHandler, IATObservableHandler<TPropertySource>
  where TPropertySource : class,INotifyPropertyChanged
 {
  #region Sub types
  #endregion
  #region Nested types
  #endregion
  #region Private fields
  /// <summary>
  /// At most one plain handler per property; RegisterPropertyHandler enforces this through
  /// Dictionary.Add.
  /// </summary>
  private readonly Dictionary<ATPropertyInfo, Action<TPropertySource, PropertyChangedEventArgs>> m_handler = new Dictionary<ATPropertyInfo, Action<TPropertySource, PropertyChangedEventArgs>>();
  /// <summary>
  /// Item1 handles property changes on the collection-valued property and Item2 handles changes to
  /// the collection's contents; either may be null.
  /// </summary>
  private readonly Dictionary<ATPropertyInfo, Tuple<Action<TPropertySource, object, PropertiesChangedEventArgs>, Action<TPropertySource, object, NotifyCollectionChangedEventArgs>>> m_collectionHandler = new Dictionary<ATPropertyInfo, Tuple<Action<TPropertySource, object, PropertiesChangedEventArgs>, Action<TPropertySource, object, NotifyCollectionChangedEventArgs>>>();
  /// <summary>
  /// Single handler for PropertiesChangedEventArgs batches; while it is set, GetObservedProperties
  /// returns an empty list.
  /// </summary>
  private Action<TPropertySource, PropertiesChangedEventArgs> m_defaultPropertiesHandler;
  #endregion
  #region Private properties
  #endregion
  #region Protected types
  #endregion
  #region Public properties
  /// <summary>
  /// OverJump
  /// </summary>
  public override bool IsWeak
  {
   get { return false; }
  }
  #endregion
  #region Public methods
  /// <summary>
  /// Register handler
  /// </summary>
  public void RegisterPropertyHandler(ATPropertyInfo a_property, Action<TPropertySource, PropertyChangedEventArgs> a_handler)
  {
   if (a_property == null)
    throw new ArgumentNullException("a_property");
   if (a_handler == null)
    throw new ArgumentNullException("a_handler");
   // Dictionary.Add throws on a duplicate key, and the bare catch turns that (or any other failure
   // of Add) into InvalidOperationException, so a second registration for a property is rejected
   // instead of replacing the first.
   try
   {
    m_handler.Add(a_property, a_handler);
   }
   catch
   {
    throw new InvalidOperationException("Multiple handler for same property are not allowed");
   }
  }
  /// <summary>
  /// Neither handler is null-checked here, unlike RegisterPropertyHandler; RaiseCollectionEvent
  /// skips a null one instead.
  /// </summary>
  public void RegisterCollectionHandler(ATPropertyInfo a_property, Action<TPropertySource, object, PropertiesChangedEventArgs> a_propertyHandler, Action<TPropertySource, object, NotifyCollectionChangedEventArgs> a_collectionHandler)
  {
   if (a_property == null)
    throw new ArgumentNullException("a_property");
   try
   {
    m_collectionHandler.Add(a_property, new Tuple<Action<TPropertySource, object, PropertiesChangedEventArgs>, Action<TPropertySource, object, NotifyCollectionChangedEventArgs>>(a_propertyHandler, a_collectionHandler));
   }
   catch
   {
    throw new InvalidOperationException("Multiple handler for same property are not allowed");
   }
  }
  /// <summary>
  /// Register handler
  /// </summary>
  public void RegisterPropertiesHandler(Action<TPropertySource, PropertiesChangedEventArgs> a_handler)
  {
   if (a_handler == null)
    throw new ArgumentNullException("a_handler");
   // Only one batch handler is allowed; a second call throws even if it passes the same delegate.
   if (m_defaultPropertiesHandler != null)
    throw new InvalidOperationException("Multiple handler are not allowed");
   // The generic constraint only demands INotifyPropertyChanged, so the batch interface is checked
   // at run time and a source type without it throws InvalidCastException.
   if (!typeof(INotifyPropertiesChanged).IsAssignableFrom(typeof(TPropertySource)))
    throw new InvalidCastException(string.Format("Class {0} does not implement INotifyPropertiesChanged", typeof(TPropertySource)));
   m_defaultPropertiesHandler = a_handler;
  }
  public override void RaisePropertyEvent(object a_source, PropertyChangedEventArgs a_args)
  {
   if (a_source == null)
    throw new ArgumentNullException("a_source");
   if (a_args == null)
    throw new ArgumentNullException("a_args");
   // A sender of another type returns quietly, whereas a null sender has already thrown above.
   var l_source = a_source as TPropertySource;
   if (l_source == null)
    return;
   try
   {
    Action<TPropertySource, PropertyChangedEventArgs> handledDelegate;
    // The args are resolved to an ATPropertyInfo for this source type and used as the key; for an
    // unregistered property nothing runs and RaiseAnyChangeEvent is not raised.
    if (m_handler.TryGetValue(a_args.GetProperty<TPropertySource>(a_source), out handledDelegate))
    {
     handledDelegate(l_source, a_args);
     // Runs only if the handler returned normally; if it throws, the catch logs the exception and
     // the any-change notification is skipped.
     RaiseAnyChangeEvent(l_source, a_args);
    }
   }
   catch (Exception ex)
   {
    ATLogFactory.Default.ERROR(ex, null, ATLogLevel.Error);
   }
  }
  public override void RaisePropertiesEvent(object a_source, PropertiesChangedEventArgs a_args)
  {
   if (a_source == null)
    throw new ArgumentNullException("a_source");
   if (a_args == null)
    throw new ArgumentNullException("a_args");
   var l_source = a_source as TPropertySource;
   if (l_source == null)
    return;
   try
   {
    if (m_defaultPropertiesHandler != null)
    {
     m_defaultPropertiesHandler(l_source, a_args);
     RaiseAnyChangeEvent(l_source, a_args);
    }
   }
   catch (Exception ex)
   {
    ATLogFactory.Default.ERROR(ex, null, ATLogLevel.Error);
   }
   // After the batch handler, each property in the batch is dispatched on its own, outside the
   // try. For example, a batch of A and B with a batch handler and a handler for B calls the batch
   // handler, then B's handler, and RaiseAnyChangeEvent twice.
   foreach (var propInfo in a_args.Properties)
    RaisePropertyEvent(a_source, propInfo);
  }
  public override void RaiseCollectionEvent<T>(object a_source, ATPropertyInfo a_property, object a_collection, T a_args)
  {
   // a_source may be null only when the property is empty, because in that case the source is
   // taken from a_collection.
   if (a_source == null && a_property != null && !a_property.IsEmpty)
    throw new ArgumentNullException("a_source");
   if (a_property == null)
    throw new ArgumentNullException("a_property");
   if (a_args == null)
    throw new ArgumentNullException("a_args");
   TPropertySource l_source;
   // An empty property means the collection itself is the observed object and must be a
   // TPropertySource; otherwise the owner a_source must be one.
   if (a_property.IsEmpty)
    l_source = a_collection as TPropertySource;
   else
    l_source = a_source as TPropertySource;
   if (l_source == null)
    return;
   try
   {
    Tuple<Action<TPropertySource, object, PropertiesChangedEventArgs>, Action<TPropertySource, object, NotifyCollectionChangedEventArgs>> handledDelegate;
    if (m_collectionHandler.TryGetValue(a_property, out handledDelegate))
    {
     // A PropertiesChangedEventArgs goes to Item1 unchanged, a single PropertyChangedEventArgs is
     // wrapped into a PropertiesChangedEventArgs for Item1, and a NotifyCollectionChangedEventArgs
     // goes to Item2; args of any other type, or a null matching handler, invoke nothing.
     if (a_args is PropertiesChangedEventArgs && handledDelegate.Item1 != null)
      handledDelegate.Item1(l_source, a_collection, a_args as PropertiesChangedEventArgs);
     else if (a_args is PropertyChangedEventArgs && handledDelegate.Item1 != null)
      handledDelegate.Item1(l_source, a_collection, new PropertiesChangedEventArgs(a_args as PropertyChangedEventArgs));
     else if (a_args is NotifyCollectionChangedEventArgs && handledDelegate.Item2 != null)
      handledDelegate.Item2(l_source, a_collection, a_args as NotifyCollectionChangedEventArgs);
     // Raised whenever a registration exists for the property, even if none of the branches above
     // invoked a handler.
     RaiseAnyChangeEvent(l_source, a_args);
    }
   }
   catch (Exception ex)
   {
    ATLogFactory.Default.ERROR(ex, null, ATLogLevel.Error);
   }
  }
  /// <summary>
  /// There are three outcomes: an empty list when a batch handler exists, null when nothing is
  /// registered, and otherwise the distinct union of keys (handlers for A and B plus a collection
  /// handler for B give [A, B]).
  /// </summary>
  public override List<ATPropertyInfo> GetObservedProperties()
  {
   if (m_defaultPropertiesHandler != null)
    return new List<ATPropertyInfo>();
   if (m_handler.Count == 0 && m_collectionHandler.Count == 0)
    return null;
   return m_handler.Keys.Union(m_collectionHandler.Keys).ToList();
  }
  /// <summary>
  /// Only the registrations are dropped; afterwards every Raise call finds nothing to invoke, and
  /// the Register methods accept new handlers again.
  /// </summary>
  public override void SmartDispose()
  {
   m_handler.Clear();
   m_collectionHandler.Clear();
   m_defaultPropertiesHandler = null;
  }
  #endregion Public methods
 }
 /// <summary>
 /// Follows the same registration and dispatch rules as the strong handler, but stores each
 /// delegate inside an ATWeakAction and invokes it through Execute.
 /// </summary>
 public class ATWeakObservableHandlerImpl<TPropertySource> : ATObservableHandler, IATObservableHandler<TPropertySource>
  where TPropertySource : class,INotifyPropertyChanged
 {
  #region Sub types
  #endregion
  #region Nested types
  #endregion
  #region Private fields
  private readonly Dictionary<ATPropertyInfo, ATWeakAction<TPropertySource, PropertyChangedEventArgs>> m_handler = new Dictionary<ATPropertyInfo, ATWeakAction<TPropertySource, PropertyChangedEventArgs>>();
  private readonly Dictionary<ATPropertyInfo, Tuple<ATWeakAction<TPropertySource, object, PropertiesChangedEventArgs>, ATWeakAction<TPropertySource, object, NotifyCollectionChangedEventArgs>>> m_collectionHandler = new Dictionary<ATPropertyInfo, Tuple<ATWeakAction<TPropertySource, object, PropertiesChangedEventArgs>, ATWeakAction<TPropertySource, object, NotifyCollectionChangedEventArgs>>>();
  private ATWeakAction<TPropertySource, PropertiesChangedEventArgs> m_defaultPropertiesHandler;
  #endregion
  #region Private properties
  #endregion
  #region Protected types
  #endregion
  #region Public properties
  /// <summary>
  /// OverJump
  /// </summary>
  public override bool IsWeak
  {
   get { return true; }
  }
  #endregion
  #region Public methods
  /// <summary>
  /// Register handler
  /// </summary>
  public void RegisterPropertyHandler(ATPropertyInfo a_property, Action<TPropertySource, PropertyChangedEventArgs> a_handler)
  {
   if (a_property == null)
    throw new ArgumentNullException("a_property");
   if (a_handler == null)
    throw new ArgumentNullException("a_handler");
   try
   {
    // The delegate is wrapped at registration, and dispatch later calls Execute on the wrapper
    // rather than calling the delegate itself.
    m_handler.Add(a_property, new ATWeakAction<TPropertySource, PropertyChangedEventArgs>(a_handler, false));
   }
   catch
   {
    throw new InvalidOperationException("Multiple handler for same property are not allowed");
   }
  }
  public void RegisterCollectionHandler(ATPropertyInfo a_property, Action<TPropertySource, object, PropertiesChangedEventArgs> a_propertyHandler, Action<TPropertySource, object, NotifyCollectionChangedEventArgs> a_collectionHandler)
  {
   if (a_property == null)
    throw new ArgumentNullException("a_property");
   try
   {
    // Each of the two handlers gets its own wrapper, and SmartDispose disposes each one
    // separately.
    m_collectionHandler.Add(a_property, new Tuple<ATWeakAction<TPropertySource, object, PropertiesChangedEventArgs>, ATWeakAction<TPropertySource, object, NotifyCollectionChangedEventArgs>>(new ATWeakAction<TPropertySource, object, PropertiesChangedEventArgs>(a_propertyHandler, false), new ATWeakAction<TPropertySource, object, NotifyCollectionChangedEventArgs>(a_collectionHandler, false)));
   }
   catch
   {
    throw new InvalidOperationException("Multiple handler for same property are not allowed");
   }
  }
  /// <summary>
  /// Register handler
  /// </summary>
  public void RegisterPropertiesHandler(Action<TPropertySource, PropertiesChangedEventArgs> a_handler)
  {
   if (a_handler == null)
    throw new ArgumentNullException("a_handler");
   if (m_defaultPropertiesHandler != null)
    throw new InvalidOperationException("Multiple handler are not allowed");
   if (!typeof(INotifyPropertiesChanged).IsAssignableFrom(typeof(TPropertySource)))
    throw new InvalidCastException(string.Format("Class {0} does not implement INotifyPropertiesChanged", typeof(TPropertySource)));
   m_defaultPropertiesHandler = new ATWeakAction<TPropertySource, PropertiesChangedEventArgs>(a_handler, false);
  }
  public override void RaisePropertyEvent(object a_source, PropertyChangedEventArgs a_args)
  {
   if (a_source == null)
    throw new ArgumentNullException("a_source");
   if (a_args == null)
    throw new ArgumentNullException("a_args");
   var l_source = a_source as TPropertySource;
   if (l_source == null)
    return;
   try
   {
    ATWeakAction<TPropertySource, PropertyChangedEventArgs> handledDelegate;
    // The key lookup is the same as in the strong variant; an unregistered property runs nothing
    // and raises no any-change event.
    if (m_handler.TryGetValue(a_args.GetProperty<TPropertySource>(a_source), out handledDelegate))
    {
     handledDelegate.Execute(l_source, a_args); 
     RaiseAnyChangeEvent(l_source, a_args);
    }
   }
   catch (Exception ex)
   {
    ATLogFactory.Default.ERROR(ex, null, ATLogLevel.Error);
   }
  }
  public override void RaisePropertiesEvent(object a_source, PropertiesChangedEventArgs a_args)
  {
   if (a_source == null)
    throw new ArgumentNullException("a_source");
   if (a_args == null)
    throw new ArgumentNullException("a_args");
   var l_source = a_source as TPropertySource;
   if (l_source == null)
    return;
   try
   {
    if (m_defaultPropertiesHandler != null)
    {
     m_defaultPropertiesHandler.Execute(l_source, a_args);
     RaiseAnyChangeEvent(l_source, a_args);
    }
   }
   catch (Exception ex)
   {
    ATLogFactory.Default.ERROR(ex, null, ATLogLevel.Error);
   }
   // As in the strong variant, each property in the batch is also dispatched to its own handler
   // after the batch handler runs.
   foreach (var propInfo in a_args.Properties)
    RaisePropertyEvent(a_source, propInfo);
  }
  public override void RaiseCollectionEvent<T>(object a_source, ATPropertyInfo a_property, object a_collection, T a_args)
  {
   if (a_source == null && a_property != null && !a_property.IsEmpty)
    throw new ArgumentNullException("a_source");
   if (a_property == null)
    throw new ArgumentNullException("a_property");
   if (a_args == null)
    throw new ArgumentNullException("a_args");
   TPropertySource l_source;
   if (a_property.IsEmpty)
    l_source = a_collection as TPropertySource;
   else
    l_source = a_source as TPropertySource;
   if (l_source == null)
    return;
   try
   {
    Tuple<ATWeakAction<TPropertySource, object, PropertiesChangedEventArgs>, ATWeakAction<TPropertySource, object, NotifyCollectionChangedEventArgs>> handledDelegate;
    if (m_collectionHandler.TryGetValue(a_property, out handledDelegate))
    {
     if (a_args is PropertiesChangedEventArgs && handledDelegate.Item1 != null)
      handledDelegate.Item1.Execute(l_source, a_collection, a_args as PropertiesChangedEventArgs);
     else if (a_args is PropertyChangedEventArgs && handledDelegate.Item1 != null)
      handledDelegate.Item1.Execute(l_source, a_collection, new PropertiesChangedEventArgs(a_args as PropertyChangedEventArgs));
     else if (a_args is NotifyCollectionChangedEventArgs && handledDelegate.Item2 != null)
      handledDelegate.Item2.Execute(l_source, a_collection, a_args as NotifyCollectionChangedEventArgs);
     RaiseAnyChangeEvent(l_source, a_args);
    }
   }
   catch (Exception ex)
   {
    ATLogFactory.Default.ERROR(ex, null, ATLogLevel.Error);
   }
  }
  public override List<ATPropertyInfo> GetObservedProperties()
  {
   if (m_defaultPropertiesHandler != null)
    return new List<ATPropertyInfo>();
   if (m_handler.Count == 0 && m_collectionHandler.Count == 0)
    return null;
   return m_handler.Keys.Union(m_collectionHandler.Keys).ToList();
  }
  public override void SmartDispose()
  {
   // Base cleanup runs first; after that, each wrapper is disposed before its dictionary is
   // cleared, since clearing first would leave the wrappers unreachable for disposal.
   base.SmartDispose();
   m_handler.ForEach(x => x.Value.SmartDispose());
   m_handler.Clear();
   m_collectionHandler.ForEach(x => 
   {
    // The two wrappers of a pair are checked and disposed independently.
    if (x.Value.Item1 != null)
     x.Value.Item1.SmartDispose();
    if (x.Value.Item2 != null)
     x.Value.Item2.SmartDispose();
   });
   m_collectionHandler.Clear();
   // Setting the field to null after disposal lets RegisterPropertiesHandler accept a new batch
   // handler.
   if (m_defaultPropertiesHandler != null)
   {
    m_defaultPropertiesHandler.SmartDispose();
    m_defaultPropertiesHandler = null;
   }
  }
  #endregion Public methods
 }
}
