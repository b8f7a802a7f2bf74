namespace CALBEREL.Atlas.Model
{
  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Linq;
  using System.Linq.Expressions;
  using System.Reflection;
  using System.Runtime.CompilerServices;
  using System.Runtime.Serialization;
  using System.Threading;

  /// <summary>
  ///   Base class adding property changed handling for all child classes.
  /// </summary>
  [DataContract]
  [Serializable]
  public class ATPropertyChangedBase : INotifyPropertyChanged, INotifyPropertiesChanged
  {
    /// <summary>
    ///   Holds the result of a change of an auto generated property.
    /// </summary>
    private class AutoPropertyChange<T>
    {
      /// <summary>
      /// Set only by the update delegates; the event is raised only when this is true, so a value
      /// that compares equal raises nothing.
      /// </summary>
      public bool Changed;
      public T OldValue;
      /// <summary>
      /// One instance is made per call and captured by the delegates, because
      /// ConcurrentDictionary.AddOrUpdate returns the stored value but not whether it changed.
      /// </summary>
      public AutoPropertyChange() { }
    }



    /// <summary>
    ///   PropertyInfo for <see cref="ToStringProperty"/>.
    /// </summary>
    public static readonly ATPropertyInfo ToStringPropertyProperty = ATPropertyInfo.Create<ATPropertyChangedBase>(c => c.ToStringProperty, true, false);

    /// <summary>
    ///   The pending property changes.
    /// </summary>
    [NonSerialized]
    List<PropertyChangedEventArgs> m_pendingChanges;

    /// <summary>
    ///   The auto generated properties.
    /// </summary>
    [NonSerialized]
    private ConcurrentDictionary<string, Object> m_autoProperties;

    /// <summary>
    ///   Bulletin mode  suspends automatically the raise of property changed events until bulletin mode is deactivated.
    /// </summary>
    [NonSerialized]
    ATAutoSuspendChanges m_autoSuspend;
    /// <summary>
    ///   The dispatcher to fire the <see cref="PropertyChanged"/> event on.
    /// </summary>
    [NonSerialized]
    readonly SynchronizationContext m_dispatcher;


    /// <summary>
    ///   The PropertyChanged handlers, which need to be fired on the main thread of UI
    /// </summary>
    [NonSerialized]
    PropertyChangedEventHandler m_PropertyChangedUI;
    
    /// <summary>
    ///   The PropertyChanged handlers, which may be fired from any thread.
    /// </summary>
    [NonSerialized]
    PropertyChangedEventHandler m_PropertyChanged;

    /// <summary>
    ///   The Lock for internal synchronization.
    /// </summary>
    [NonSerialized]
    protected readonly ReaderWriterLockSlim DefaultPropertyLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);





    /// <summary>
    ///   Initializes a new instance of the <see cref="ATPropertyChangedBase"/> class.
    /// </summary>
    public ATPropertyChangedBase()
    {
      // Null here means no own dispatcher; FirePropertyChanged then asks
      // ATModelServices.UseDispatcher whether UI handlers must be posted.
      m_dispatcher = null;
    }



    /// <summary>
    ///   Initializes a new instance of the <see cref="ATPropertyChangedBase"/> class.
    ///   An own dispatcher can be defined which will be used to fire the property event.
    /// </summary>
    /// <param name="a_dispatcher">The dispatcher to use, or <c>null</c>.</param>
    public ATPropertyChangedBase(SynchronizationContext a_dispatcher = null)
    {
      m_dispatcher = a_dispatcher;
    }



    /// <summary>
    ///   On deserialized.
    /// </summary>
    /// <param name="context">
    ///   The context.
    /// </param>
    [OnDeserialized]
    void OnDeserialized(StreamingContext context)
    {
      // Deserialization skips field initializers and constructors, so the readonly lock is null
      // after a round trip and must be created here.
      if (DefaultPropertyLock == null)
      {
        // The field is readonly, so it can only be assigned through reflection once construction
        // is over; the name string must match the field name.
        FieldInfo field = typeof(ATPropertyChangedBase).GetField("DefaultPropertyLock", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        field.SetValue(this, new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion));
      }
    }

    #region Events
    /// <summary>
    ///   When a property has changed a change event is triggered.
    /// </summary>
    [field: NonSerialized]
    public event EventHandler<PropertiesChangedEventArgs> PropertiesChanged;



    /// <summary>
    ///   Indicates if there is any property event subscription at all.
    /// </summary>
    private Boolean HasPropertyEvents
    {
      // Every RaisePropertyChanged overload checks this first, so with no subscriber and no
      // override the OnPropertyChanged hook is not called and nothing is queued while suspended.
      get { return HasPropertyOverride || PropertiesChanged != null || m_PropertyChanged != null || m_PropertyChangedUI != null; }
    }



    /// <summary>
    ///   When a property has changed a change event is triggered.
    ///   This implementation of INotifyPropertyChanged routes the "UI" events via the default dispatcher (<see cref="ATModelServices.Dispatcher"/>
    ///   to the UI thread and all other event subscriptions can be executed from any thread.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
      add
      {
        // A handler is sorted by the thread that subscribes: one added on the UI thread is always
        // called through the dispatcher, one added elsewhere is called on the raising thread.
        if (ATModelServices.IsUIThread)
        {
          m_PropertyChangedUI += value;
        }
        else
        {
          m_PropertyChanged += value;
        }
      }
      remove
      {
        // Removing from both lists is needed because the remove call may run on a different thread
        // than the add did; removing a handler that is not in a list changes nothing.
        m_PropertyChangedUI -= value;
        m_PropertyChanged -= value;
      }
    }
    #endregion Events



    #region Property Logic
    /// <summary>
    ///   Just a "special" property to support local change events for <see cref="ToString"/> overrides.
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public String ToStringProperty
    {
      get { return ToString(); }
    }



    /// <summary>
    ///    Suspends automatically the raise of property changed events until the returned item has been disposed.
    /// </summary>
    /// <returns>The <see cref="IDisposable"/> which controls the suspend of bulletin mode.</returns>
    public IDisposable SuspendPropertyChanged()
    {
      // Lazy creation without a lock; when two threads race, CompareExchange keeps the first
      // instance and the second new object is dropped.
      if (m_autoSuspend == null)
      {
        Interlocked.CompareExchange(ref m_autoSuspend, new ATAutoSuspendChanges(FirePendingChanges, null), null);
      }
      // Each call returns its own scope; pending changes are handed to FirePendingChanges once the
      // suspension ends.
      return m_autoSuspend.Suspend();
    }



    /// <summary>
    /// Invokes a change notification for <see cref="ToStringProperty"/>.
    /// </summary>
    public void RaiseToStringChanged()
    {
      RaisePropertyChanged<String>(ToStringPropertyProperty);
    }



    /// <summary>
    ///   Indicates if derived classes override property handling.
    /// </summary>
    protected virtual Boolean HasPropertyOverride
    {
      get { return false; }
    }



    /// <summary>
    ///   Derived classes may override to handle all property change event in one place.
    /// </summary>
    /// <param name="a_property">The property.</param>
    /// <param name="a_oldValue">The old value.</param>
    /// <param name="a_newValue">The new value.</param>
    protected virtual void OnPropertyChanged(ATPropertyInfo a_property, object a_oldValue, object a_newValue) { }



    /// <summary>
    ///   Derived classes may override to handle all fired events.
    /// </summary>
    /// <param name="a_changes">The a_changes. A list of all fired changes or null if pending changes are fetched.</param>
    protected virtual void OnFiredPropertyChanged(
      Lazy<List<PropertyChangedEventArgs>> a_changes)
    { }



    /// <summary>
    ///   Raises the property changed event on the property defined by a_propertyExpression.
    ///   Does not invoke the event if there are no subscriptions at all.
    /// </summary>
    /// <typeparam name="T">The type of the property.</typeparam>
    /// <param name="a_propertyExpression">The property expression to identify the property. usually directly passed through from the calling property.</param>
    protected void RaisePropertyChanged<T>(Expression<Func<T>> a_propertyExpression)
    {
      if (!HasPropertyEvents)
      {
        return;
      }
      // Only the name is known here, so old and new values are reported as default(T).
      RaisePropertyChanged(ATPropertyInfo.Create(a_propertyExpression), default(T), default(T));
    }



    /// <summary>
    ///   Raises the property changed event on the property defined by a_propertyExpression.
    ///   Does not invoke the event if there are no subscriptions at all.
    /// </summary>
    /// <typeparam name="T">The type of the property.</typeparam>
    /// <param name="a_propertyExpression">The property expression to identify the property. usually directly passed through from the calling property.</param>
    /// <param name="a_oldValue">The old value.</param>
    /// <param name="a_newValue">The new value.</param>
    protected void RaisePropertyChanged<T>(Expression<Func<T>> a_propertyExpression, T a_oldValue, T a_newValue)
    {
      if (!HasPropertyEvents)
      {
        return;
      }

      RaisePropertyChanged(ATPropertyInfo.Create(a_propertyExpression), a_oldValue, a_newValue);
    }



    /// <summary>
    ///   Raises the property changed event on the <paramref name="a_property"/>.
    ///   Does not invoke the event if there are no subscriptions at all.
    /// </summary>
    /// <typeparam name="T">The type of the property.</typeparam>
    /// <param name="a_property">The property to raise the specified change on</param>
    protected void RaisePropertyChanged<T>(ATPropertyInfo a_property)
    {
      if (a_property == null)
      {
        throw new ArgumentNullException("a_property");
      }
      if (!HasPropertyEvents)
      {
        return;
      }

      // This goes through the name-based overload, which looks up the cached property info of the
      // runtime type again instead of reusing a_property.
      RaisePropertyChanged<T>(default(T), default(T), a_property.Name);
    }



    /// <summary>
    ///   Raises the property changed event on the <paramref name="a_property"/>.
    ///   Does not invoke the event if there are no subscriptions at all.
    /// </summary>
    /// <typeparam name="T">The type of the property.</typeparam>
    /// <param name="a_property">The property to raise the specified change on</param>
    /// <param name="a_change">The change event constructed to raise the property change.</param>
    protected void RaisePropertyChanged<T>(ATPropertyInfo a_property, PropertyChangedEventArgs a_change)
    {
      if (!HasPropertyEvents)
      {
        return;
      }
      if (a_change == null)
      {
        RaisePropertyChanged<T>(a_property);
        return;
      }
      // The old and new values are reused only when the args carry the same T; any other or
      // untyped args fall back to a notice with default values.
      PropertyChangedEventArgs<T> source = a_change.OfType<T>();
      if (source == null)
      {
        RaisePropertyChanged<T>(a_property);
        return;
      }

      RaisePropertyChanged(a_property, source.OldValue, source.NewValue);
    }



    /// <summary>
    ///   Raises the property changed event on the <paramref name="a_property"/>.
    ///   Does not invoke the event if there are no subscriptions at all.
    /// </summary>
    /// <typeparam name="T">The type of the property.</typeparam>
    /// <param name="a_property">The property to raise the specified change on</param>
    /// <param name="a_oldValue">The old value.</param>
    /// <param name="a_newValue">The new value.</param>
    protected void RaisePropertyChanged<T>(
      ATPropertyInfo a_property, T a_oldValue, T a_newValue)
    {
      if (a_property == null)
      {
        throw new ArgumentNullException("a_property");
      }
      if (!HasPropertyEvents)
      {
          return;
      }

      // The override hook runs before the suspend check, so it sees every change at once even when
      // the events are held back.
      OnPropertyChanged(a_property, a_oldValue, a_newValue);
      var changed = new PropertyChangedEventArgs<T>(a_property, a_oldValue, a_newValue);

      // Changes are queued only while the current thread holds the upgradeable read lock of the
      // suspend scope; a raise on another thread fires at once even during a suspension.
      if (m_autoSuspend != null && m_autoSuspend.SyncRoot.IsUpgradeableReadLockHeld)
      {
        // The write lock can be taken from the held upgradeable lock, which keeps the pending list
        // stable against GetPendingChanges and FirePendingChanges.
        m_autoSuspend.SyncRoot.EnterWriteLock();
        try
        {
          if (m_autoSuspend.IsSuspendChangesActive)
          {
            // The list is created on the first queued change, so an empty suspension leaves it
            // null and GetPendingChanges reports 0.
            if (m_pendingChanges == null)
            {
              m_pendingChanges = new List<PropertyChangedEventArgs>();
            }
            m_pendingChanges.Add(changed);
            return;
          }
        }
        finally
        {
          m_autoSuspend.SyncRoot.ExitWriteLock();
        }
      }


      // The Lazy builds the list only if some subscriber reads it, so a change with only
      // OnFiredPropertyChanged listening costs no allocation.
      FirePropertyChanged(new Lazy<List<PropertyChangedEventArgs>>(() => new List<PropertyChangedEventArgs> { changed }));
    }



    /// <summary>
    ///   Raises the changed event for the currently executing property.
    ///   Gets the property and the names from the calling property.
    /// </summary>
    /// <typeparam name="T">The type of the property.</typeparam>
    /// <param name="a_propertyName">Name of the property.</param>
    protected void RaisePropertyChanged<T>([CallerMemberName] String a_propertyName = null)
    {
      RaisePropertyChanged<T>(default(T), default(T), a_propertyName);
    }



    /// <summary>
    ///   Raises the changed event for the currently executing property.
    ///   Gets the property and the names from the calling property.
    /// </summary>
    /// <typeparam name="T">The type of the property.</typeparam>
    /// <param name="a_oldValue">The old value.</param>
    /// <param name="a_newValue">The new value.</param>
    /// <param name="a_propertyName">Name of the property.</param>
    protected void RaisePropertyChanged<T>(
      T a_oldValue, T a_newValue, [CallerMemberName] String a_propertyName = null)
    {
      if (!HasPropertyEvents)
      {
        return;
      }
      // The property is looked up by name on the runtime type, so the name from CallerMemberName
      // must match a property of the derived class.
      RaisePropertyChanged(ATPropertyInfo.GetCachedProperty(GetType(), a_propertyName), a_oldValue, a_newValue);
    }



    /// <summary>
    ///   Checks itself for a before-after change on the field.
    ///   Returns true if something has changed.
    ///   Triggers a change event for a_propertyExpression if the property has changed.
    /// </summary>
    /// <typeparam name="T">type of the property</typeparam>
    /// <param name="a_field">field provided as ref</param>
    /// <param name="a_newValue">new value</param>
    /// <param name="a_propertyExpression">LINQ expression, so that we really know the right property affected...</param>
    /// <param name="a_lock">The lock, which is used for synchronization (default <see cref="DefaultPropertyLock" />).</param>
    /// <param name="a_comparer">The comparer used to compare values, or null to use <see cref="IEqualityComparer{T}.Default" />.</param>
    protected Boolean Set<T>(ref T a_field, T a_newValue, Expression<Func<T>> a_propertyExpression, Object a_lock = null,
      IEqualityComparer<T> a_comparer = null)
    {
      if (a_lock == null)
      {
        a_lock = DefaultPropertyLock;
      }
      if (a_comparer == null)
      {
        a_comparer = EqualityComparer<T>.Default;
      }
      T oldValue;
      // The upgradeable read lets concurrent readers in while comparing; the write lock is taken
      // only when the value really changes.
      using (var guard = new ATAutoLock(a_lock, ATAutoLock.LockMode.UpgradableRead, true))
      {
        if (a_comparer.Equals(a_field, a_newValue))
        {
          return false;
        }
        guard.EnterWrite();
        oldValue = a_field;
        a_field = a_newValue;
      }
      // The event is raised after the lock is released, so handlers that read the property again
      // do not run inside this lock.
      RaisePropertyChanged(a_propertyExpression, oldValue, a_newValue);
      return true;
    }



    /// <summary>
    ///   Checks itself for a before-after change on the field.
    ///   Returns true if something has changed.
    ///   Triggers a change event for a_propertyExpression if the property has changed.
    /// </summary>
    /// <typeparam name="T">type of the property</typeparam>
    /// <param name="a_field">field provided as ref</param>
    /// <param name="a_newValue">new value</param>
    /// <param name="a_property">The property, which should be changed.</param>
    /// <param name="a_lock">The lock, which is used for synchronization (default <see cref="DefaultPropertyLock" />).</param>
    /// <param name="a_comparer">The comparer used to compare values, or null to use <see cref="IEqualityComparer{T}.Default" />.</param>
    protected Boolean Set<T>(ref T a_field, T a_newValue, ATPropertyInfo a_property, Object a_lock = null,
      IEqualityComparer<T> a_comparer = null)
    {
      if (a_property == null)
      {
        throw new ArgumentNullException("a_property");
      }

      return Set(ref a_field, a_newValue, a_lock, a_comparer, a_property.Name);
    }



    /// <summary>
    ///   Checks itself for a before-after change on the field.
    ///   Returns true if something has changed.
    ///   Triggers a change event for a_propertyExpression if the property has changed.
    /// </summary>
    /// <typeparam name="T">type of the property</typeparam>
    /// <param name="a_field">field provided as ref</param>
    /// <param name="a_newValue">new value</param>
    /// <param name="a_lock">The lock, which is used for synchronization (default <see cref="DefaultPropertyLock" />).</param>
    /// <param name="a_comparer">The comparer used to compare values, or null to use <see cref="IEqualityComparer{T}.Default" />.</param>
    /// <param name="a_propertyName">Name of the property, by default uses the caller's property name.</param>
    protected Boolean Set<T>(ref T a_field, T a_newValue, Object a_lock = null, IEqualityComparer<T> a_comparer = null,
      [CallerMemberName] String a_propertyName = null)
    {
      if (a_lock == null)
      {
        a_lock = DefaultPropertyLock;
      }
      if (a_comparer == null)
      {
        a_comparer = EqualityComparer<T>.Default;
      }
      T oldValue;
      using (var guard = new ATAutoLock(a_lock, ATAutoLock.LockMode.UpgradableRead, true))
      {
        if (a_comparer.Equals(a_field, a_newValue))
        {
          return false;
        }
        guard.EnterWrite();
        oldValue = a_field;
        a_field = a_newValue;
      }
      RaisePropertyChanged(oldValue, a_newValue, a_propertyName);
      return true;
    }



    /// <summary>
    ///   Sets the a_newValue.
    ///   Returns true if something has changed.
    ///   Triggers a change event for a_propertyExpression if the property has changed.
    ///   (Retrieves and sets the property value using Reflection.)
    /// </summary>
    /// <typeparam name="T">type of the property</typeparam>
    /// <param name="a_newValue">new value</param>
    /// <param name="a_comparer">The comparer used to compare values, or null to use <see cref="IEqualityComparer{T}.Default" />.</param>
    /// <param name="a_property">The property, which should be changed.</param>
    /// <param name="a_lock">The lock, which is used for synchronization (default <see cref="DefaultPropertyLock" />).</param>
    protected Boolean Set<T>(T a_newValue, ATPropertyInfo a_property, Object a_lock = null, IEqualityComparer<T> a_comparer = null)
    {
      if (a_property == null)
      {
        throw new ArgumentNullException("a_property");
      }
      if (a_lock == null)
      {
        a_lock = DefaultPropertyLock;
      }
      if (a_comparer == null)
      {
        a_comparer = EqualityComparer<T>.Default;
      }
      T oldValue;
      using (var guard = new ATAutoLock(a_lock, ATAutoLock.LockMode.UpgradableRead, true))
      {
        // The value is read once under the upgradeable lock for a cheap equality check and read
        // again after the write lock is taken.
        oldValue = (T)a_property.Info.GetValue(this);
        if (a_comparer.Equals(oldValue, a_newValue))
        {
          return false;
        }
        guard.EnterWrite();
        // Read again under the write lock so the reported old value is the one actually replaced.
        oldValue = (T)a_property.Info.GetValue(this);
        a_property.Info.SetValue(this, a_newValue);
      }
      RaisePropertyChanged(oldValue, a_newValue, a_property.Name);
      return true;
    }



    /// <summary>
    ///   Sets the a_newValue.
    ///   Returns true if something has changed.
    ///   Triggers a change event for a_propertyExpression if the property has changed.
    ///   (Retrieves and sets the property value using Reflection.)
    /// </summary>
    /// <typeparam name="T">type of the property</typeparam>
    /// <param name="a_newValue">new value</param>
    /// <param name="a_property">The property, which should be changed.</param>
    /// <param name="a_lock">The lock, which is used for synchronization (default <see cref="DefaultPropertyLock" />).</param>
    /// <param name="a_validateUpdate">
    ///   An optional function which takes the current value as first and the a_newValue as second parameter.
    ///   True is returned, if the update should be executed, the second tuple item should contain the new value to set.
    /// </param>
    protected Boolean SetAndValidateUpdate<T>(T a_newValue, ATPropertyInfo a_property, Object a_lock = null, Func<T, T, Tuple<Boolean, T>> a_validateUpdate = null)
    {
      if (a_validateUpdate == null)
      {
        // Without a validator this is a plain Set using the default comparer.
        return Set(a_newValue, a_property, a_lock);
      }

      if (a_property == null)
      {
        throw new ArgumentNullException("a_property");
      }
      if (a_lock == null)
      {
        a_lock = DefaultPropertyLock;
      }
      T oldValue;
      using (var guard = new ATAutoLock(a_lock, ATAutoLock.LockMode.UpgradableRead, true))
      {
        oldValue = (T)a_property.Info.GetValue(this);
        // The validator runs once under the read lock to leave early; it must be free of side
        // effects because it can run twice.
        Tuple<Boolean, T> validate = a_validateUpdate(oldValue, a_newValue);
        if (validate == null || !validate.Item1)
        {
          return false;
        }

        guard.EnterWrite();

        oldValue = (T)a_property.Info.GetValue(this);
        // Checked again under the write lock; the second result wins and its Item2 is the value
        // stored and reported.
        validate = a_validateUpdate(oldValue, a_newValue);
        if (validate == null || !validate.Item1)
        {
          return false;
        }
        a_newValue = validate.Item2;
        a_property.Info.SetValue(this, a_newValue);
      }
      RaisePropertyChanged(oldValue, a_newValue, a_property.Name);
      return true;
    }



    /// <summary>
    ///   Gets A field in a thread-safe manner.
    /// </summary>
    /// <typeparam name="T">type of the property</typeparam>
    /// <param name="a_field">field provided as ref</param>
    /// <param name="a_lock">The lock, which is used for synchronization (default <see cref="DefaultPropertyLock" />).</param>
    protected T Get<T>(ref T a_field, Object a_lock = null)
    {
      if (a_lock == null)
      {
        a_lock = DefaultPropertyLock;
      }
      using (new ATAutoLock(a_lock, ATAutoLock.LockMode.Read, true))
      {
        return a_field;
      }
    }



    /// <summary>
    ///   Stores the value of the auto generated property of the provided name.
    ///   Sets the <paramref name="a_newValue"/> and invokes the change event, if the value has changed.
    /// </summary>
    /// <typeparam name="T">The property type.</typeparam>
    /// <param name="a_newValue">The new value.</param>
    /// <param name="a_property">The property, which should be changed.</param>
    /// <returns><c>true</c> if value has changed and the event has been fired.</returns>
    protected Boolean AutoSet<T>(T a_newValue, ATPropertyInfo a_property)
    {
      if (a_property == null)
      {
        // The message names a_propertyName, not the actual parameter a_property.
        throw new ArgumentNullException("a_propertyName");
      }
      return AutoSet(a_newValue, null, a_property.Name);
    }



    /// <summary>
    ///   Stores the value of the auto generated property of the provided name.
    ///   Sets the <paramref name="a_newValue"/> and invokes the change event, if the value has changed.
    /// </summary>
    /// <typeparam name="T">The property type.</typeparam>
    /// <param name="a_newValue">The new value.</param>
    /// <param name="a_comparer">The comparer used to compare values, or null to use <see cref="IEqualityComparer{T}.Default" />.</param>
    /// <param name="a_property">The property, which should be changed.</param>
    /// <returns><c>true</c> if value has changed and the event has been fired.</returns>
    protected Boolean AutoSet<T>(T a_newValue, IEqualityComparer<T> a_comparer, ATPropertyInfo a_property)
    {
      if (a_property == null)
      {
        throw new ArgumentNullException("a_propertyName");
      }
      return AutoSet(a_newValue, a_comparer, a_property.Name);
    }



    /// <summary>
    ///   Stores the value of the auto generated property of the provided name.
    ///   Retrieves the property's name using the caller's name.
    ///   Sets the <paramref name="a_newValue"/> and invokes the change event, if the value has changed.
    /// </summary>
    /// <typeparam name="T">The property type.</typeparam>
    /// <param name="a_newValue">The new value.</param>
    /// <param name="a_propertyName">The property name of the property to retrieve or auto-generate.</param>
    /// <returns><c>true</c> if value has changed and the event has been fired.</returns>
    protected Boolean AutoSet<T>(T a_newValue, [CallerMemberName] String a_propertyName = null)
    {
      return AutoSet(a_newValue, null, a_propertyName);
    }



    /// <summary>
    ///   Stores the value of the auto generated property of the provided name.
    ///   Retrieves the property's name using the caller's name.
    ///   Sets the <paramref name="a_newValue"/> and invokes the change event, if the value has changed.
    /// </summary>
    /// <typeparam name="T">The property type.</typeparam>
    /// <param name="a_newValue">The new value.</param>
    /// <param name="a_comparer">The comparer used to compare values, or null to use <see cref="IEqualityComparer{T}.Default" />.</param>
    /// <param name="a_propertyName">The property name of the property to retrieve or auto-generate.</param>
    /// <returns><c>true</c> if value has changed and the event has been fired.</returns>
    protected Boolean AutoSet<T>(T a_newValue, IEqualityComparer<T> a_comparer, [CallerMemberName] String a_propertyName = null)
    {
      // AutoProperties values are boxed objects keyed by property name; a value stored under the
      // same name as another type makes the cast here throw InvalidCastException.
      var change = new AutoPropertyChange<T>();
      if (a_comparer == null)
      {
        a_comparer = EqualityComparer<T>.Default;
      }
      // The add delegate is used only for the first write of a name, which always counts as a
      // change with OldValue left at default(T).
      AutoProperties.AddOrUpdate(a_propertyName, name =>
      {
        change.Changed = true;
        return a_newValue;
      }, (name, oldValue) =>
      {
        // Returning the existing object leaves the entry as it is, so an equal value raises no
        // event.
        if (a_comparer.Equals((T)oldValue, a_newValue))
        {
          return oldValue;
        }
        change.Changed = true;
        change.OldValue = (T)oldValue;
        return a_newValue;
      });
      if (change.Changed)
      {
        RaisePropertyChanged(change.OldValue, a_newValue, a_propertyName);
      }
      return change.Changed;
    }



    /// <summary>
    ///   Sets the <paramref name="a_newValue"/> and invokes the change event, if the value has changed.
    /// </summary>
    /// <typeparam name="T">The property type.</typeparam>
    /// <param name="a_newValue">The new value.</param>
    /// <param name="a_validateUpdate">
    ///   An optional function which takes the current value as first and the a_newValue as second parameter.
    ///   True is returned, if the update should be executed, the second tuple item should contain the new value to set.
    /// </param>
    /// <param name="a_property">The property, which should be changed.</param>
    /// <returns><c>true</c> if value has changed and the event has been fired.</returns>
    protected Boolean AutoSetAndValidateUpdate<T>(T a_newValue, Func<T, T, Tuple<Boolean, T>> a_validateUpdate, ATPropertyInfo a_property)
    {
      if (a_property == null)
      {
        throw new ArgumentNullException("a_propertyName");
      }
      return AutoSetAndValidateUpdate(a_newValue, a_validateUpdate, a_property.Name);
    }



    /// <summary>
    ///   Sets the <paramref name="a_newValue"/> and invokes the change event, if the value has changed.
    /// </summary>
    /// <typeparam name="T">The property type.</typeparam>
    /// <param name="a_newValue">The new value.</param>
    /// <param name="a_validateUpdate">
    ///   An optional function which takes the current value as first and the a_newValue as second parameter.
    ///   True is returned, if the update should be executed, the second tuple item should contain the new value to set.
    /// </param>
    /// <param name="a_propertyName">The property name of the property to retrieve or auto-generate.</param>
    /// <returns><c>true</c> if value has changed and the event has been fired.</returns>
    protected Boolean AutoSetAndValidateUpdate<T>(T a_newValue, Func<T, T, Tuple<Boolean, T>> a_validateUpdate, [CallerMemberName] String a_propertyName = null)
    {
      if (a_validateUpdate == null)
      {
        return AutoSet(a_newValue, a_propertyName);
      }

      var change = new AutoPropertyChange<T>();
      AutoProperties.AddOrUpdate(a_propertyName, name =>
      {
        // A missing entry is validated as if the current value were default(T); if validation
        // fails, default(T) is still stored under the name.
        T oldValue = default(T);
        var validate = a_validateUpdate(oldValue, a_newValue);
        if (validate == null || !validate.Item1)
        {
          return oldValue;
        }
        // The outer a_newValue is overwritten so the raised event reports the value the validator
        // produced, not the requested one.
        a_newValue = validate.Item2;
        change.Changed = true;
        change.OldValue = oldValue;
        return a_newValue;
      }, (name, oldValue) =>
      {
        var validate = a_validateUpdate((T)oldValue, a_newValue);
        if (validate == null || !validate.Item1)
        {
          return oldValue;
        }
        a_newValue = validate.Item2;
        change.Changed = true;
        change.OldValue = (T)oldValue;
        return a_newValue;
      });
      if (change.Changed)
      {
        RaisePropertyChanged(change.OldValue, a_newValue, a_propertyName);
      }
      return change.Changed;
    }
    #endregion Property Logic
    #region Property Storage
    /// <summary>
    ///   Gets the auto generated properties.
    /// </summary>
    private ConcurrentDictionary<String, Object> AutoProperties
    {
      get
      {
        if (m_autoProperties == null)
        {
          // Created without a lock; CompareExchange keeps whichever dictionary was stored first,
          // so every thread uses the same instance.
          Interlocked.CompareExchange(ref m_autoProperties, new ConcurrentDictionary<String, Object>(), null);
        }
        return m_autoProperties;
      }
    }



    /// <summary>
    ///   Tries to retrieve the property with the specified name (doesn't search any base types)
    /// </summary>
    /// <typeparam name="T">The type of the property.</typeparam>
    /// <param name="a_property">The property being auto-generated or retrieved.</param>
    /// <param name="a_value">The value. Default is returned if the property couldn't be found or the type doesn't fit.</param>
    /// <returns><c>true</c> if the value can be found and has the necessary type.</returns>
    protected Boolean TryAutoGet<T>(ATPropertyInfo a_property, out T a_value)
    {
      if (a_property == null)
      {
        throw new ArgumentNullException("a_propertyName");
      }
      return TryAutoGet(out a_value, a_property.Name);
    }



    /// <summary>
    ///   Tries to retrieve the property with the specified name (doesn't search any base types)
    /// </summary>
    /// <typeparam name="T">The type of the property.</typeparam>
    /// <param name="a_propertyName">The property name.</param>
    /// <param name="a_value">The value. Default is returned if the property couldn't be found or the type doesn't fit.</param>
    /// <returns><c>true</c> if the value can be found and has the necessary type.</returns>
    protected Boolean TryAutoGet<T>(out T a_value, [CallerMemberName] String a_propertyName = null)
    {
      a_value = default(T);
      Object value;
      if (!AutoProperties.TryGetValue(a_propertyName, out value))
      {
        return false;
      }
      // A stored null counts as found for any T and returns default(T) with true.
      if (value == null)
      {
        return true;
      }
      // A value of another type returns false rather than throwing, unlike AutoGet.
      if (!(value is T))
      {
        return false;
      }
      a_value = (T)value;
      return true;
    }



    /// <summary>
    ///   Gets the value of the auto generated property.
    /// </summary>
    /// <typeparam name="T">The property type.</typeparam>
    /// <param name="a_property">The property, which gets auto-generated or retrieved.</param>
    /// <param name="a_defaultValue">The default value, which is used to store the newly generated property value.</param>
    protected T AutoGet<T>(ATPropertyInfo a_property, T a_defaultValue = default(T))
    {
      if (a_property == null)
      {
        throw new ArgumentNullException("a_propertyName");
      }
      return AutoGet(a_defaultValue, a_property.Name);
    }



    /// <summary>
    ///   Gets the value of the auto generated property.
    /// </summary>
    /// <typeparam name="T">The property type.</typeparam>
    /// <param name="a_propertyName">The property name of the property, which gets auto-generated or retrieved.</param>
    /// <param name="a_defaultValue">The default value, which is used to store the newly generated property value.</param>
    protected T AutoGet<T>(T a_defaultValue = default(T), [CallerMemberName] String a_propertyName = null)
    {
      // The default value is stored on the first read, so a later AutoSet of an equal value raises
      // no event.
      return (T)AutoProperties.GetOrAdd(a_propertyName, a_defaultValue);
    }



    /// <summary>
    ///   Gets the value of the auto generated property.
    /// </summary>
    /// <typeparam name="T">The property type.</typeparam>
    /// <param name="a_property">The property, which gets auto-generated or retrieved.</param>
    /// <param name="a_createDefaultValue">A function, which creates the default value, which is used to store the newly generated property value.</param>
    protected T AutoGet<T>(ATPropertyInfo a_property, Func<T> a_createDefaultValue)
    {
      if (a_property == null)
      {
        throw new ArgumentNullException("a_propertyName");
      }
      return AutoGet(a_createDefaultValue, a_property.Name);
    }



    /// <summary>
    ///   Gets the value of the auto generated property.
    /// </summary>
    /// <typeparam name="T">The property type.</typeparam>
    /// <param name="a_createDefaultValue">A function, which creates the default value, which is used to store the newly generated property value.</param>
    /// <param name="a_propertyName">The property name of the property, which gets auto-generated or retrieved.</param>
    protected T AutoGet<T>(Func<T> a_createDefaultValue, [CallerMemberName] String a_propertyName = null)
    {
      // GetOrAdd may run the factory more than once under contention and keep only one result; a
      // null factory stores default(T).
      return (T)AutoProperties.GetOrAdd(a_propertyName, k => a_createDefaultValue == null ? default(T) : a_createDefaultValue());
    }


    #endregion Property Storage



    /// <summary>
    ///   Gets the number of pending changed properties.
    /// </summary>
    protected Int32 GetPendingChanges()
    {
      if (m_autoSuspend != null)
      {
        // A zero timeout keeps this from blocking: if the write lock is held, the count is
        // reported as 0.
        if (m_autoSuspend.SyncRoot.TryEnterReadLock(0))
        {
          try
          {
            if (m_pendingChanges != null)
            {
              return m_pendingChanges.Count;
            }
          }
          finally
          {
            m_autoSuspend.SyncRoot.ExitReadLock();
          }
        }

      }
      return 0;
    }



    #region (Property Changed Event Firing)
    /// <summary> 
    ///   Fires all pending changes of <see cref="PropertyChanged"/>.
    /// </summary>
    /// <param name="a_completed">If set to <c>true</c> fires all changes. otherwise the changes are simply flushed and returned.</param>
    /// <param name="a_data">The data, if the change should be fired or not.</param>
    /// <returns>The list of pending changes.</returns>
    private Object FirePendingChanges(Boolean a_completed, Object a_data)
    {
      // Returning the list when not completed lets the suspend scope carry it and pass it back
      // later as a_data.
      List<PropertyChangedEventArgs> changes = null;

      // If a_complete is true a change from last command is done....
      //  ---> a raise of property changed is necessary
      // else the UpgradableReadLock of the SyncRoot could not be activated --> no further property change is done
      if (a_completed)
      {
        // Suspending is active an changes are collected:
        changes = a_data as List<PropertyChangedEventArgs>;
        if (changes != null)
        {
          // Completed path: a_data holds the collected list; anything other than a list is
          // ignored.
          FirePropertyChanged(new Lazy<List<PropertyChangedEventArgs>>(() => changes));
        }
        return null;
      }

      // Flush all changes from pendingChanges --> now property changed is forced!!
      if (m_autoSuspend != null)
      {
        // The write lock makes the handover atomic, so a change queued at the same time lands
        // either in this batch or in a new list.
        m_autoSuspend.SyncRoot.EnterWriteLock();
        try
        {
          changes = m_pendingChanges;
          m_pendingChanges = null;
        }
        finally
        {
          m_autoSuspend.SyncRoot.ExitWriteLock();
        }
      }
      return changes;
    }
    
    
    /// <summary>
    ///   Fires all pending changes of <see cref="PropertyChanged"/>.
    /// </summary>
    /// <param name="a_changes">The a_changes.</param>
    private void FirePropertyChanged(Lazy<List<PropertyChangedEventArgs>> a_changes)
    {
      if (a_changes == null)
      {
        return;
      }

      // PropertiesChanged gets all changes in one call; the PropertyChanged handlers below get one
      // call per change.
      if (PropertiesChanged != null)
      {
        var changes = a_changes.Value;
        // An empty batch returns here, which also skips the per-change handlers and
        // OnFiredPropertyChanged.
        if (changes == null || changes.Count == 0)
        {
          return;
        }
        ATCSServices.SaveInvoke(PropertiesChanged, this, new PropertiesChangedEventArgs(changes));
      }

      if (m_PropertyChanged != null)
      {
        var changes = a_changes.Value;
        if (changes == null)
        {
          return;
        }
        changes.ForEach(arg => ATCSServices.SaveInvoke(m_PropertyChanged, this, arg));
      }

      if (m_PropertyChangedUI != null)
      {
        var changes = a_changes.Value;
        if (changes == null)
        {
          return;
        }

        var dispatcher = m_dispatcher;
        // The own dispatcher wins; otherwise ATModelServices decides for the type whether UI
        // handlers are posted or called here on the raising thread.
        if (dispatcher != null || ATModelServices.UseDispatcher(GetType(), out dispatcher))
        {
          // Post is asynchronous, so UI handlers run after this method has returned and after
          // OnFiredPropertyChanged.
          dispatcher.Post(x =>
          {
            changes.ForEach(arg => ATCSServices.SaveInvoke(m_PropertyChangedUI, this, arg));
          }, null);
        }
        else
        {
          changes.ForEach(arg => ATCSServices.SaveInvoke(m_PropertyChangedUI, this, arg));
        }

      }

      OnFiredPropertyChanged(a_changes);
    }
    #endregion (Property Changed Event Firing)



    #region Helper

    /// <summary>
    ///   Warns the developer if this object does not have
    ///   a public property with the specified name. This 
    ///   method does not exist in a Release build.
    /// </summary>
    [Conditional("DEBUG")]
    [DebuggerStepThrough]
    public void VerifyPropertyName(String a_propertyName)
    {
      if (String.IsNullOrWhiteSpace(a_propertyName))
      {
        return;
      }
      // Verify that the property name matches a real,  
      // public, instance property on this object.
      Type myType = GetType();

      // Check for the standard public/internal instance property
      if (myType.GetProperty(a_propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
      {
        return;
      }

      // Check for the dynamic properties defined by this object instance.
      var customProperties = this as ICustomTypeDescriptor;
      if (customProperties != null)
      {
        // The result of Any is thrown away, so a missing name is not reported here.
        customProperties.GetProperties().Cast<PropertyDescriptor>().Any(property => property.Name == a_propertyName);
      }
    }
    #endregion Helper
  }
}
