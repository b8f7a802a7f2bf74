using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Threading;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Model
{
    /// <summary>
    /// Handler implementation to observe source property changes
    /// </summary>
    /// <remarks>
    /// The implementation uses a ConditionalWeakTable to observe for observable sources.
    /// This offers the advantage that the observer doesn't have keep the sources alive.
    /// Important (!!!), the ConditionalWeakTable does not detect sources that are dead but unreachable.\n
    /// How to cleanup a observer/release all value handlers and sources\n
    /// <code>
    /// eObserver.ClearSource();
    /// m_observerHandlers.SafeDispose();
    /// </code>
    /// For more information on usage see the ATPropertyObserverTest.cs file
    /// </remarks>
    public class ATPropertyObserver : IATSmartDisposable
    {
        /// <summary>
        /// Round robin Value to signal use the default reference
        /// of the registry or the global default <see cref="ATPropertyObserver.SourceReference.Strong"/>
        /// </summary>
        public enum SourceReference
        {
            /// <summary>
            /// Use the default reference of the registration extensions
            /// <see cref="RegisterAutoObservableCollectionHandler{TPropertySource,TCollectionItem}"/>
            /// <see cref="AddCollectionSource(object,CALBEREL.Atlas.Model.ATPropertyObserver.SourceReference)"/>
            /// <see cref="AddAutoCollectionSource"/>
            /// or the registry global default with value <see cref="Strong"/>
            /// Registration: <see cref="ATEventObserver.DefaultReference"/>
            /// Registration per type <see cref="ATPropertyObserver.RegisterHandler{TPropertySource}(CALBEREL.Atlas.Model.ATPropertyInfo,System.Action{TPropertySource,System.ComponentModel.PropertyChangedEventArgs})"/>
            /// </summary>
            Default = 0,

            /// <summary>
            /// Ignore registration alltogether
            /// </summary>
            Off = 1,

            /// <summary>
            /// Use a strong reference for the registered object
            /// The owner of resource need to manually cleanup this reference
            /// </summary>
            Strong = 2,

            /// <summary>
            /// Use a weak reference for the registered object.
            /// This doesn't required the cleanup as strong references do.
            /// And it doesn't require any invocation of delegates as long as there is no handler registered.
            /// </summary>
            Weak = 3,
        }

        private static MethodInfo m_RegisterHandlerMethod = null;
        private static MethodInfo m_RegisterPropertiesHandlerMethod = null;

        private static readonly ConcurrentDictionary<Type, MethodInfo> m_RegisterHandlerGenericMethod = new ConcurrentDictionary<Type, MethodInfo> ();
        private static readonly ConcurrentDictionary<Type, MethodInfo> m_RegisterPropertiesHandlerGenericMethod = new ConcurrentDictionary<Type, MethodInfo> ();

        /// <summary>
        /// Handler for source change event
        /// </summary>
        private ConditionalWeakTable<object, IATObservableObserver> m_source;

        /// <summary>
        /// Dispatcher for observer actions during event handling
        /// </summary>
        private readonly Action<Action> m_dispatcher;

        /// <summary>
        /// List of all registered handler mapped by type and
        /// </summary>
        private readonly Dictionary<Type, IATObservableHandler> m_handler = new Dictionary<Type, IATObservableHandler>();

        /// <summary>
        /// List of all registred sources. The list is used to avoid that the handler get collected
        /// </summary>
        private readonly List<IATObservableObserver> m_sourceValues = new List<IATObservableObserver>();

        /// <summary>
        /// lock the whole observer instance
        /// </summary>
        private readonly object m_lock = new object();

        /// <summary>
        /// Base construction
        /// </summary>
        /// <param name="a_weakHandler">If true we do use weak references by default for source and source handler and invocation list</param>
        /// <param name="a_defaultSourceReference">Defines if we want to use a strong reference by default or a weak reference</param>
        /// <param name="a_context">The synchronization context that is needed to dispatch on specific threads context</param>
        /// <param name="a_asyncContext">False if we are using the context synchroneous, this is needed to avoid deadlocks</param>
        /// <param name="a_autoComplete">Automatically completes the registration on the first <see cref="AddSource{TPropertySource}"/> or <see cref="AddCollectionSource"/></param>
        private ATPropertyObserver(bool a_weakHandler = false, SourceReference a_defaultSourceReference = SourceReference.Default, SynchronizationContext a_context = null, bool a_asyncContext = true, bool a_autoComplete = true)
        {
            // Off means no registration at all, which makes no sense as a default for the whole
            // observer.
            if (a_defaultSourceReference == SourceReference.Off) throw new ArgumentOutOfRangeException(nameof(a_defaultSourceReference));

            IsRegistrationCompleted = false;
            WeakHandler = a_weakHandler;
            DefaultSourceReference = a_defaultSourceReference;
            // Default resolves from the handler mode: weak handlers default to weak sources,
            // strong handlers to strong sources. After this line DefaultSourceReference is never
            // Default.
            if (DefaultSourceReference == SourceReference.Default) DefaultSourceReference = WeakHandler ? SourceReference.Weak : SourceReference.Strong;
            Context = a_context;
            AsyncContext = a_asyncContext;
            m_autoComplete = a_autoComplete;

            // Without a context the dispatcher stays null, and the observer implementations
            // receive a null dispatcher.
            if (Context != null)
            {
                m_dispatcher = new Action<Action>(DoDispatch);
            }
        }

        public static ATPropertyObserver Create(SourceReference a_defaultSourceReference = SourceReference.Strong, SynchronizationContext a_context = null, bool a_asyncContext = true, bool a_autoStart = true)
        {
            return new ATPropertyObserver(false, a_defaultSourceReference, a_context, a_asyncContext, a_autoStart);
        }

        public static ATPropertyObserver CreateWeak(SourceReference a_defaultSourceReference = SourceReference.Weak, SynchronizationContext a_context = null, bool a_asyncContext = true, bool a_autoStart = true)
        {
            return new ATPropertyObserver(true, a_defaultSourceReference, a_context, a_asyncContext, a_autoStart);
        }

        /// <summary>
        /// True to use a weak reference for the handler and all its invocation targets
        /// </summary>
        /// <remarks>
        /// Can only be defined via constructor
        /// </remarks>
        public bool WeakHandler { get; private set; }

        /// <summary>
        /// The reference type of the sources that is used by default for source registration
        /// Can only be defined via constructor
        /// </summary>
        public SourceReference DefaultSourceReference { get; private set; }

        /// <summary>
        /// The synchronization context for the handler to execute the action within a certain context e.g. UI Thread
        /// On some occasions we may need to set this to null if we don programmatically register handler but the owner
        /// doesn't belong to the same context e.g. register handler for a background thread.
        /// </summary>
        public SynchronizationContext Context { get; private set; }

        /// <summary>
        /// False to use the context send function to avoid dead locks
        /// </summary>
        public bool AsyncContext { get; private set; }

        /// <summary>
        /// Indicates that we won't accept future registrations, most likely because we already received events
        /// </summary>
        public bool IsRegistrationCompleted
        {
            get { lock (m_lock) return m_completed; }
            private set { lock (m_lock) m_completed = value; }
        }

        private bool m_completed;
        private readonly bool m_autoComplete;
        private bool m_disposed;

        #region Observer Handler

        /// <summary>
        /// Empty event handler that can be used incases that you just need the "source" property
        /// <see cref="ATPropertyObserver.CollectionChanged{TCollection,TCollectionItem}(TCollection,object,System.Collections.Specialized.NotifyCollectionChangedEventArgs)"/>
        /// </summary>
        public static void EmptyHandler(object a_source, PropertyChangedEventArgs a_change)
        { }

        /// <summary>
        /// Empty event handler that can be used incases that you just need the "source" property
        /// <see cref="ATPropertyObserver.CollectionChanged{TCollection,TCollectionItem}(TCollection,PropertyChangedEventArgs)"/>
        /// </summary>
        public static void EmptyHandler(object a_source, PropertiesChangedEventArgs a_change)
        { }

        #endregion Observer Handler

        #region Observer Registration

        /// <summary>
        /// After having all handlers registered the API may invoke "CompleteRegistration" to avoid future registration and thus speeded up the source
        /// registration
        /// </summary>
        public void CompleteRegistration()
        {
            // Completing twice would replace the source table and lose every source added so far.
            if (IsRegistrationCompleted) return;
            // Creating the table here starts source registration with an empty set; registrations
            // after this point are rejected by VerifyRegister.
            m_source = new ConditionalWeakTable<object, IATObservableObserver>();
            IsRegistrationCompleted = true;
        }

        /// <summary>
        /// Allows to reset all registered sources. Sometimes the owner may need that for refresh scenarios.
        /// After doing so the observer can accept new sources.
        /// </summary>
        public void ClearSource()
        {
            // Each collection observer and its item observer are disposed, but the registered key
            // entries stay, so the collection handlers can accept new collection sources
            // afterwards.
            lock (m_collectionSource)
            {
                foreach (var val in m_collectionSource.ToList())
                {
                    foreach (var source in val.Value.Item1)
                    {
                        source.Value.Item1.SafeDispose();
                        source.Value.Item2.SafeDispose();
                    }
                    val.Value.Item1.Clear();
                }
            }
            lock (m_sourceValues)
            {
                // Setting the table to null drops every entry at once; VerifyAddSource recreates
                // it on the next add.
                m_source = null;
                foreach (var item in m_sourceValues) item.SafeDispose();
                m_sourceValues.Clear();
            }
        }

        /// <summary>
        /// Event handler that are executed on any changed property.
        /// Can be used for instance logging.
        /// </summary>
        /// <param name="a_handler"></param>
        public void RegisterAnyChangeHandler(Action a_handler)
        {
            // Only handlers already created by an earlier registration receive this handler; types
            // registered later do not get it.
            m_handler.ForEach((x) => x.Value.RegisterAnyChangeHandler(a_handler));
        }

        /// <summary>
        /// Event handler that are executed on any changed property gives you the source where the change happens.
        /// Can be used for instance logging.
        /// </summary>
        public void RegisterAnyChangeHandler(Action<object> a_handler)
        {
            m_handler.ForEach((x) => x.Value.RegisterAnyChangeHandler(a_handler));
        }

        /// <summary>
        /// Event handler that are executed on any changed property gives you the source where the change happens.
        /// Can be used for instance logging.
        /// </summary>
        public void RegisterAnyChangeHandler(Action<object, object> a_handler)
        {
            m_handler.ForEach((x) => x.Value.RegisterAnyChangeHandler(a_handler));
        }

        /// <summary>
        /// Register an observer handler for a property of the observed source class
        /// </summary>
        /// <typeparam name="TPropertySource">The source class type implements <see cref="INotifyPropertyChanged"/>.</typeparam>
        /// <param name="a_propertyExpression">Expression to the property of the source class</param>
        /// <param name="a_handler">Common `OnPropertyChanged` event handler</param>
        public void RegisterHandler<TPropertySource>(Expression<Func<TPropertySource, object>> a_propertyExpression, Action<TPropertySource, PropertyChangedEventArgs> a_handler) where TPropertySource : class, INotifyPropertyChanged
        {
            RegisterHandler(ATPropertyInfo.Create(a_propertyExpression, false, true), a_handler);
        }

        /// <summary>
        /// Register an observer handler for a property of the observed source class
        /// </summary>
        /// <typeparam name="TPropertySource">The source class type implements <see cref="INotifyPropertyChanged"/>.</typeparam>
        /// <param name="a_property">Meta information about the property interecepted</param>
        /// <param name="a_handler">Common `OnPropertyChanged` event handler</param>
        public void RegisterHandler<TPropertySource>(ATPropertyInfo a_property, Action<TPropertySource, PropertyChangedEventArgs> a_handler) where TPropertySource : class, INotifyPropertyChanged
        {
            VerifyRegister();
            GetOrCreateHandler<TPropertySource>().RegisterPropertyHandler(a_property, a_handler);
        }

        /// <summary>
        /// Register an observer handler for a property of the observed source class
        /// </summary>
        /// <typeparam name="TPropertySource">The source class type implements <see cref="INotifyPropertyChanged"/>.</typeparam>
        /// <param name="a_property">Meta information about the property interecepted</param>
        /// <param name="a_handler">Common `OnPropertyChanged` event handler</param>
        public void TryRegisterHandler<TPropertySource>(ATPropertyInfo a_property, Action<TPropertySource, PropertyChangedEventArgs> a_handler)
        {
            VerifyRegister();

            // Reflection is used because TPropertySource carries no INotifyPropertyChanged
            // constraint here, while RegisterHandler requires it.
            MethodInfo minfo = GetMethodRegisterHandler(typeof(TPropertySource));
            // A null method means the type does not implement INotifyPropertyChanged, and the
            // registration is refused with an exception.
            if (minfo == null) throw new OperationCanceledException();
            minfo.Invoke(this, new object[] { a_property, a_handler });
        }

        /// <summary>
        /// Registers a observer handler for an entire class and fires changes for any property defined in that class <see cref="TPropertySource"/>
        /// </summary>
        /// <typeparam name="TPropertySource">The source class type implements <see cref="INotifyPropertyChanged"/>.</typeparam>
        /// <param name="a_handler">Common `OnPropertyChanged` event handler</param>
        public void RegisterPropertiesHandler<TPropertySource>(Action<TPropertySource, PropertiesChangedEventArgs> a_handler) where TPropertySource : class, INotifyPropertyChanged
        {
            VerifyRegister();
            GetOrCreateHandler<TPropertySource>().RegisterPropertiesHandler(a_handler);
        }

        /// <summary>
        /// Registers a observer handler for an entire class and fires changes for any property defined in that class <see cref="TPropertySource"/>
        /// </summary>
        /// <typeparam name="TPropertySource">The source class type implements <see cref="INotifyPropertyChanged"/>.</typeparam>
        /// <param name="a_handler">Common `OnPropertyChanged` event handler</param>
        public void TryRegisterPropertiesHandler<TPropertySource>(Action<TPropertySource, PropertyChangedEventArgs> a_handler)
        {
            VerifyRegister();

            // Same pattern as TryRegisterHandler: the constrained generic method is built at run
            // time for the given type.
            MethodInfo minfo = GetMethodRegisterPropertiesHandler(typeof(TPropertySource));
            if (minfo == null) throw new OperationCanceledException();
            minfo.Invoke(this, new object[] { a_handler });
        }

        /// <summary>
        /// Register a handler for collection change events and collection property change events
        /// </summary>
        /// <typeparam name="TCollection">The collection class type (also an observable object)</typeparam>
        /// <typeparam name="TCollectionItem">The type for the items in the collection</typeparam>
        /// <param name="a_collectionPropertyHandler">An event handler for collection property changes like `Count`</param>
        /// <param name="a_collectionChangedHandler">An event handler for collection change events like 'Add', 'Remove', etc... </param>
        /// <param name="a_autoAddItemSource">If true then the observer automatically observes all items of the <see cref="TCollection"/></param>
        /// <param name="a_registerItemObserver">An additional observer instance that is used by the observer for the collection items. There may custom changes required</param>
        public void RegisterObservableCollectionHandler<TCollection, TCollectionItem>(Action<TCollection, object, PropertiesChangedEventArgs> a_collectionPropertyHandler, Action<TCollection, object, NotifyCollectionChangedEventArgs> a_collectionChangedHandler, SourceReference a_autoAddItemSource = SourceReference.Default, Action<ATPropertyObserver> a_registerItemObserver = null) where TCollection : class, INotifyPropertyChanged
        {
            // Off for the collection source means no attach or detach handler is installed; the
            // collection itself has to be added manually.
            RegisterAutoObservableCollectionHandler<TCollection, TCollectionItem>(ATPropertyInfo.Empty, a_collectionPropertyHandler, a_collectionChangedHandler, SourceReference.Off, a_autoAddItemSource, a_registerItemObserver);
        }

        /// <summary>
        /// Register a handler for collection change events and collection property change events
        /// </summary>
        /// <typeparam name="TCollection">The collection class type (also an observable object)</typeparam>
        /// <typeparam name="TCollectionItem">The type for the items in the collection</typeparam>
        /// <param name="a_collectionPropertyHandler">An event handler for collection property changes like `Count`</param>
        /// <param name="a_collectionChangedHandler">An event handler for collection change events like 'Add', 'Remove', etc... </param>
        /// <param name="a_autoAddItemSource">If true then the observer automatically observes all items of the <see cref="TCollection"/></param>
        /// <param name="a_registerItemObserver">An additional observer instance that is used by the observer for the collection items. There may custom changes required</param>
        public void RegisterAutoObservableCollectionHandler<TPropertySource, TCollectionItem>(ATPropertyInfo a_property, Action<TPropertySource, object, PropertiesChangedEventArgs> a_collectionPropertyHandler, Action<TPropertySource, object, NotifyCollectionChangedEventArgs> a_collectionChangedHandler, SourceReference a_autoAddCollectionSource = SourceReference.Default, SourceReference a_autoAddItemSource = SourceReference.Default, Action<ATPropertyObserver> a_registerItemObserver = null) where TPropertySource : class, INotifyPropertyChanged
        {
            VerifyRegister();

            if (a_property == null) throw new ArgumentNullException(nameof(a_property));

            // Default for the collection resolves to the observer default; Default for the items
            // resolves to Off when the item type cannot raise PropertyChanged.
            if (a_autoAddCollectionSource == SourceReference.Default) a_autoAddCollectionSource = DefaultSourceReference;
            if (a_autoAddItemSource == SourceReference.Default)
            {
                if (typeof(INotifyPropertyChanged).IsAssignableFrom(typeof(TCollectionItem))) a_autoAddItemSource = DefaultSourceReference;
                else a_autoAddItemSource = SourceReference.Off;
            }

            var handler = GetOrCreateHandler<TPropertySource>();
            handler.RegisterCollectionHandler(a_property, a_collectionPropertyHandler, a_collectionChangedHandler);

            if (a_autoAddCollectionSource != SourceReference.Off)
            {
                // Automatic collection attach reads the collection from a property, so an empty
                // property cannot be used here.
                if (a_property.IsEmpty)
                {
                    throw new ArgumentNullException(nameof(a_property));
                }
                ((IATObservableHandler)handler).RegisterAttachDetachHandler((a_handler, a_source, a_reset) =>
                {
                    // A reset attach reads the collection from the property. A non-empty
                    // collection first gets a Reset event, and then the collection is observed,
                    // replacing any earlier observation.
                    if (a_reset)
                    {
                        var collection = a_property.Info.GetValue(a_source.GetSource());

                        if (collection != null)
                        {
                            if (((collection as IATCollectionSource)?.GetList()?.Count ?? 0) > 0)
                            {
                                a_handler.RaiseCollectionEvent(a_source.GetSource(), a_property, collection, ATObservableCollection.CollectionReset);
                            }

                            AddCollectionSource((TPropertySource)a_source.GetSource(), a_property, true, true, a_autoAddCollectionSource);
                        }
                    }
                    else
                    {
                        // On detach only the collection observer for this owner object is removed.
                        RemoveCollectionSource(a_property, (TPropertySource)a_source.GetSource());
                    }
                }, false);
            }

            Func<ATPropertyObserver, SourceReference, IATObservableHandler> registerItemObserver = null;
            var sourceKey = GetCollectionSourceKey(a_property, typeof(TPropertySource));

            // Item observation needs both an active reference kind and a callback that registers
            // the item handlers; otherwise only the collection itself is watched.
            if (a_autoAddItemSource != SourceReference.Off && a_registerItemObserver != null)
            {

                // Auto add collection source if property of the source has changed
                if (!a_property.IsEmpty)
                {
                    // When the owner property gets a new value, the collection observer is
                    // replaced, or removed when the new value is null.
                    RegisterHandler<TPropertySource>(a_property, (s, p) =>
                    {
                        var collection = a_property.Info.GetValue(s);
                        if (collection != null)
                        {
                            AddCollectionSource(s, a_property, true, true, a_autoAddCollectionSource);
                        }
                        else
                        {
                            RemoveCollectionSource(a_property, s);
                        }
                    });
                }

                // Builds, for each collection, a private handler that keeps the item observer o in
                // step with the collection: Reset rebuilds every item source, Add and Remove
                // update them one by one, and Move changes nothing because the membership stays
                // the same.
                registerItemObserver = (o, r) =>
                    {
                        IATObservableHandler<TPropertySource> eHandler;
                        if (WeakHandler) eHandler = new ATWeakObservableHandlerImpl<TPropertySource>();
                        else eHandler = new ATStrongObservableHandlerImpl<TPropertySource>();

                        eHandler.RegisterCollectionHandler(a_property, null, (s, c, a) =>
                        {
                            if (a.Action == NotifyCollectionChangedAction.Reset)
                            {
                                // Clearing first means items that left during the reset are no
                                // longer observed.
                                o.ClearSource();
                                var collection = (IEnumerable)c;
                                if (collection != null) collection.ForEach<TCollectionItem>((d) => o.TryAddSource(d, r), false);
                            }
                            else if (a.Action != NotifyCollectionChangedAction.Move)
                            {
                                if (a.OldItems != null)
                                {
                                    foreach (var x in a.OldItems) { o.RemoveSource(x); }
                                }
                                if (a.NewItems != null)
                                {
                                    foreach (var x in a.NewItems) { o.TryAddSource(x, r); }
                                }
                            }
                        });

                        return eHandler;
                    };
            }
            else a_registerItemObserver = null;

            // Registering again for the same key replaces the entry, and every collection source
            // already added under that key is dropped without being disposed.
            m_collectionSource[sourceKey] = new Tuple<Dictionary<object, Tuple<IATObservableObserver, ATPropertyObserver>>, Func<ATPropertyObserver, SourceReference, IATObservableHandler>, Action<ATPropertyObserver>>(
                new Dictionary<object, Tuple<IATObservableObserver, ATPropertyObserver>>(),
                registerItemObserver,
                a_registerItemObserver
            );
        }


        #endregion Observer Registration

        #region Trigger/Event Source

        /// <summary>
        /// Replace existing sources or add new one
        /// </summary>
        /// <typeparam name="TPropertySource">The type of the source implements <see cref="INotifyPropertyChanged"/></typeparam>
        /// <param name="a_source">The new source to add</param>
        /// <returns>True if added</returns>
        public bool AddOrReplaceSource<TPropertySource>(TPropertySource a_source, SourceReference a_sourceReference = SourceReference.Default)
        {
            int existedCount = 0;
            if (a_source != null)
            {
                // Resolve Default before comparing, because the ignore predicate compares against
                // the concrete Weak or Strong value recorded for existing observers.
                if (a_sourceReference == SourceReference.Default) a_sourceReference = DefaultSourceReference;

                int ignores = 0;
                (existedCount, ignores) = DoRemoveSource(typeof(TPropertySource), x => x.Item1 == (object)a_source && x.Item2 == a_sourceReference);

                // If there was already a source and it's the same reference nothing to do
                if (ignores == 1) return existedCount > 0;
            }
            else
            {
                // If we pass a null source we want to remove existing source (Example LogonManager.Logon event)
                existedCount = RemoveSource<TPropertySource>();
            }

            // If the observer doesn't accept further registrations we will just add the item if it doesn't belong to an invalid model object.
            return AddSource(a_source, typeof(TPropertySource), a_sourceReference, true) || existedCount > 0;
        }

        /// <summary>
        /// Add a property changed event source
        /// </summary>
        /// <typeparam name="TPropertySource">The type of the source implements <see cref="INotifyPropertyChanged"/></typeparam>
        /// <param name="a_source">The new source to add</param>
        /// <returns>True if added</returns>
        public bool AddSource<TPropertySource>(TPropertySource a_source, SourceReference a_sourceReference = SourceReference.Default)
        {
            return AddSource(a_source, typeof(TPropertySource), a_sourceReference, false);
        }

        /// <summary>
        /// Add a property changed event source
        /// </summary>
        /// <typeparam name="TPropertySource">The type of the source implements <see cref="INotifyPropertyChanged"/></typeparam>
        /// <param name="a_source">The new source to add</param>
        /// <returns>True if added</returns>
        public bool TryAddSource<TPropertySource>(TPropertySource a_source, SourceReference a_sourceReference = SourceReference.Default)
        {
            return AddSource(a_source, typeof(TPropertySource), a_sourceReference, true);
        }

        /// <summary>
        /// Add weak or strong source
        /// </summary>
        /// <param name="a_source"></param>
        /// <param name="a_primaryType">Type an interface or any generic contracts that the source may not have implemented explicitly but implicitly (e.g. <see cref="IList"/>)</param>
        /// <param name="a_tryAdd">False to throw if the add fails, otherwise return false or true</param>
        /// <returns>True on success otherwise false (only if a_tryAdd==true)</returns>
        private bool AddSource(object a_source, Type a_primaryType, SourceReference a_sourceReference, bool a_tryAdd)
        {
            if (a_source == null || a_sourceReference == SourceReference.Off)
                return false;

            // If the observer doesn't accept further registrations we will just ignore the item because this is most likely an issue in the
            // code layout but nothing critical.
            if (!VerifyAddSource(!a_tryAdd)) return false;
            if (a_sourceReference == SourceReference.Default) a_sourceReference = DefaultSourceReference;

            // Read m_source once into a local, because ClearSource can set the field to null on
            // another thread between the check and the use.
            ConditionalWeakTable<object, IATObservableObserver> sourceRef = m_source;

            // After ClearSource the table is null until VerifyAddSource recreates it; a null here
            // means no registration is possible and the add reports false.
            if (sourceRef == null) return false;
            if (!(a_source is INotifyPropertyChanged)) return false;

            var handler = LookupHandler(a_source.GetType(), a_primaryType);

            // Nothing to register
            if (handler == null) return false;

            // Lazy so the observer is only constructed when the table really creates a new entry,
            // and so its creation can be detected afterwards.
            var observer = new Lazy<IATObservableObserver>(() =>
            {
                if (a_sourceReference == SourceReference.Weak) return new ATWeakObservablePropertyObserverImpl(a_source, handler, m_dispatcher);
                else return new ATStrongObservablePropertyObserverImpl(a_source, handler, m_dispatcher);
            });

            // GetValue only runs the factory when the source is not yet in the table, so
            // IsValueCreated afterwards tells whether this call inserted the observer. A source
            // already present keeps its old observer and the new one is never built.
            sourceRef.GetValue(a_source, (x) => observer.Value);

            // The source was already registered: a try-add reports false, a plain add throws. The
            // table is keyed by reference, so two equal but distinct objects are both accepted.
            if (!observer.IsValueCreated)
            {
                if (a_tryAdd) return false;
                throw new InvalidOperationException($"Source object {a_source.GetType()} was already added to the observer");
            }

            // The table holds its values only as long as the key is alive; this list is what keeps
            // each observer and its handler reachable until it is removed or cleared.
            lock (m_sourceValues)
            {
                m_sourceValues.Add(observer.Value);
            }

            return true;
        }

        /// <summary>
        /// Remove the specified source
        /// </summary>
        /// <param name="a_source">The source to remove</param>
        /// <returns>True if found otherwise false</returns>
        public bool RemoveSource(object a_source)
        {
            ConditionalWeakTable<object, IATObservableObserver> sourceRef = m_source;
            if (a_source == null || sourceRef == null) return false;

            // The observer is disposed and dropped from the list before the table entry goes, so
            // no observer stays alive in the list without a table entry.
            if (sourceRef.TryGetValue(a_source, out var existingObserver))
            {
                existingObserver.SafeDispose();
                lock (m_sourceValues) { m_sourceValues.Remove(existingObserver); }
            }

            // The result reflects only whether the table still had an entry for this object.
            return sourceRef.Remove(a_source);
        }

        /// <summary>
        /// Remove all sources of type
        /// </summary>
        /// <typeparam name="TPropertySource">The type of the source implements <see cref="INotifyPropertyChanged"/> and was added previously</typeparam>
        public int RemoveSource<TPropertySource>()
        {
            return DoRemoveSource(typeof(TPropertySource)).Item1;
        }

        /// <summary>
        /// Remove all sources of type
        /// </summary>
        /// <param name="a_type">The type of the source implements <see cref="INotifyPropertyChanged"/> and was added previously</param>
        public int RemoveSource(Type a_type)
        {
            return DoRemoveSource(a_type).Item1;
        }

        private (int, int) DoRemoveSource(Type a_type, Func<(object, SourceReference), bool> a_ignore = null)
        {
            ConditionalWeakTable<object, IATObservableObserver> sourceContainer = m_source;

            if (sourceContainer == null) return (0, 0);

            List<object> removedSourceTasks = new List<object>();
            List<IATObservableObserver> removeList = new List<IATObservableObserver>();

            int ignoreCount = 0;
            lock (m_sourceValues)
            {
                foreach (var val in m_sourceValues)
                {
                    var sourceVal = val.GetSource();

                    // Only exact runtime type matches are removed; sources of derived types
                    // registered under a base type stay in place.
                    if (sourceVal != null && sourceVal.GetType() == a_type)
                    {
                        // The reference kind is inferred from the observer implementation:
                        // anything that is not the weak implementation counts as Strong.
                        SourceReference r = (val is ATWeakObservablePropertyObserverImpl) ? SourceReference.Weak : SourceReference.Strong;
                        if (a_ignore != null && a_ignore((sourceVal, r)))
                        {
                            ignoreCount++;
                            continue;
                        }

                        val.SafeDispose();
                        removeList.Add(val);
                        removedSourceTasks.Add(sourceVal);
                    }
                }
                // Removal happens after the loop because the list cannot be changed while it is
                // being enumerated.
                removeList.ForEach((x) => m_sourceValues.Remove(x));
            }
            // Table entries are removed outside the list lock; the local copy of the table is used
            // so a concurrent ClearSource does not lead to a null access.
            removedSourceTasks.ForEach((x) => sourceContainer.Remove(x));
            // Item1 is the number of removed sources, Item2 the number kept by the ignore
            // predicate. Example: three sources of the type, one matching the predicate, gives (2,
            // 1).
            return (removedSourceTasks.Count, ignoreCount);
        }

        /// <summary>
        /// Try to add a collection source
        /// </summary>
        /// <param name="a_source">The source to add must implement <see cref="IEnumerable"/>. Otherwise no error and no event raising!</param>
        public bool TryAddCollectionSource(object a_source, SourceReference a_sourceReference = SourceReference.Default)
        {
            return AddCollectionSource(a_source, ATPropertyInfo.Empty, false, true, a_sourceReference);
        }

        /// <summary>
        /// Manually adds collection event source to the automatic observer
        /// </summary>
        /// <param name="a_source">The source to add must implement <see cref="IEnumerable"/>. Otherwise no error and no event raising!</param>
        public bool AddCollectionSource(object a_source, SourceReference a_sourceReference = SourceReference.Default)
        {
            return AddCollectionSource(a_source, ATPropertyInfo.Empty, false, false, a_sourceReference);
        }

        /// <summary>
        /// Replace an existing collection source and host for instance the observer for all items of the collection
        /// </summary>
        /// <param name="a_source">The collection that is added or replacd</param>
        /// <param name="a_sourceReference">The reference used for the the collection itself and all observer items</param>
        /// <returns></returns>
        public bool AddOrReplaceCollectionSource(object a_source, SourceReference a_sourceReference = SourceReference.Default)
        {
            return AddCollectionSource(a_source, ATPropertyInfo.Empty, true, true, a_sourceReference);
        }

        /// <summary>
        /// Try to add a collection source if the collection is observable proeprty of another object
        /// </summary>
        public bool TryAddAutoCollectionSource(object a_source, ATPropertyInfo a_property, SourceReference a_sourceReference = SourceReference.Default)
        {
            if (a_property == null) throw new ArgumentNullException(nameof(a_property));
            return AddCollectionSource(a_source, a_property, false, true, a_sourceReference);
        }

        /// <summary>
        /// Adds a collection source if the collection is observable proeprty of another object
        /// </summary>
        public bool AddAutoCollectionSource(object a_source, ATPropertyInfo a_property, SourceReference a_sourceReference = SourceReference.Default)
        {
            if (a_property == null) throw new ArgumentNullException(nameof(a_property));
            return AddCollectionSource(a_source, a_property, false, false, a_sourceReference);
        }

        /// <summary>
        /// Replace/Add a collection source if the collection is observable proeprty of another object
        /// </summary>
        public bool AddOrReplaceAutoCollectionSource(object a_source, ATPropertyInfo a_property, SourceReference a_sourceReference = SourceReference.Default)
        {
            if (a_property == null) throw new ArgumentNullException(nameof(a_property));
            return AddCollectionSource(a_source, a_property, true, true, a_sourceReference);
        }

        /// <summary>
        /// Adds a collection source, a_property can be ignored if the source is always the same
        /// </summary>
        private bool AddCollectionSource(object a_source, ATPropertyInfo a_property, bool a_replace, bool a_tryAdd, SourceReference a_sourceReference)
        {
            // Off or null means nothing to observe; this is reported as false, never as an
            // exception.
            if (a_source == null || a_sourceReference == SourceReference.Off) return false;

            if (!VerifyAddSource(!a_tryAdd)) return false;
            if (a_property == null) throw new ArgumentNullException(nameof(a_property));

            var handler = LookupHandler(a_source.GetType());
            if (handler == null) return false;

            if (a_sourceReference == SourceReference.Default) a_sourceReference = DefaultSourceReference;
            IATObservableHandler privateHandler = null;


            lock (m_collectionSource)
            {
                if (a_replace)
                {
                    // An empty property means the collection is keyed by its own type; otherwise
                    // it is keyed by the property.
                    if (a_property.IsEmpty) RemoveCollectionSource(a_source);
                    else RemoveCollectionSource(a_property, a_source);
                }

                IATObservableObserver observer;
                var sourceKey = GetCollectionSourceKey(a_property, a_source.GetType()); // the sourcekey can be property (e.g. the invoice itself) or the type of the item (e.g. the debitor of the invoice)

                // A collection is only accepted when a handler was registered for its key before;
                // otherwise the add reports false.
                if (!m_collectionSource.TryGetValue(sourceKey, out var collectionHandler)) return false;
                if (collectionHandler.Item1.ContainsKey(a_source))
                {
                    if (a_tryAdd) return false;
                    throw new InvalidOperationException($"Source object {a_source.GetType()} was already added to the observer");
                }

                ATPropertyObserver itemObserver = null;

                if (collectionHandler.Item3 != null)
                {
                    if (collectionHandler.Item3 != null)
                    {
                        // Each collection gets its own item observer. It inherits this observer's
                        // settings, its handlers come from the registration callback, and it is
                        // completed right away so items can be added at once.
                        itemObserver = new ATPropertyObserver(WeakHandler, DefaultSourceReference, Context, AsyncContext, true);
                        collectionHandler.Item3(itemObserver);
                        itemObserver.CompleteRegistration();
                    }
                    if (itemObserver != null)
                    {
                        // The private handler connects the collection events to the item observer
                        // using the reference kind of this collection.
                        privateHandler = collectionHandler.Item2(itemObserver, a_sourceReference);
                    }
                }

                if (a_sourceReference == SourceReference.Weak)
                    observer = new ATWeakObservableCollectionObserverImpl(a_source, a_property, privateHandler, handler, m_dispatcher);
                else
                    observer = new ATStrongObservableCollectionObserverImpl(a_source, a_property, privateHandler, handler, m_dispatcher);

                if (privateHandler != null)
                {
                    // Disposing the collection observer also disposes its private handler.
                    observer.AddCleanUpAction(() =>
                    {
                        privateHandler.SafeDispose();
                    });
                }

                collectionHandler.Item1[a_source] = new Tuple<IATObservableObserver, ATPropertyObserver>(observer, itemObserver);
            }

            // Raised after the lock is released so the handler runs without holding
            // m_collectionSource. The synthetic Reset fills the item observer with the items
            // present when the collection is added.
            if (privateHandler != null)
            {
                object eventSource = a_source;
                try
                {
                    // When the property cannot be read, the error is asserted and the owner object
                    // itself is used as the event source.
                    if (!a_property.IsEmpty) eventSource = a_property.Info.GetValue(a_source);
                }
                catch (Exception e)
                {
                    ATLogFactory.Default.ASSERT(e);
                }
                privateHandler.RaiseCollectionEvent(a_source, a_property, eventSource, ATObservableCollection.CollectionReset);
            }

            return true;
        }

        /// <summary>
        /// Remove collection source(s) by property info
        /// </summary>
        /// <param name="a_source">Remove the collection source for the object. If null we will remove all object with the property as collection</param>
        public bool RemoveCollectionSource(ATPropertyInfo a_property, object a_source = null)
        {
            if (a_property == null || m_disposed) return false;
            bool removed = false;

            lock (m_collectionSource)
            {
                // The lookup key is the property itself, so this only finds collections registered
                // with a non-empty property.
                if (!m_collectionSource.TryGetValue(a_property, out var collectionHandler)) return false;

                // A null source removes every collection observed through this property.
                if (a_source == null)
                {
                    removed = collectionHandler.Item1.Count > 0;
                    foreach (var val in collectionHandler.Item1.ToList())
                    {
                        val.Value.Item1.SafeDispose();
                        val.Value.Item2.SafeDispose();
                    }
                    collectionHandler.Item1.Clear();
                }
                else
                {
                    if (collectionHandler.Item1.TryGetValue(a_source, out var collectionObserver))
                    {
                        collectionObserver.Item1.SafeDispose();
                        collectionObserver.Item2.SafeDispose();
                        collectionHandler.Item1.Remove(a_source);
                        removed = true;
                    }
                }
            }

            return removed;
        }

        /// <summary>
        /// Remove all observers collection source of the source object type
        /// </summary>
        /// <param name="a_source">The source collections is of type <see cref="TPropertySource"/></param>
        /// <returns>True and disposed the observer if found otherwise false</returns>
        public bool RemoveCollectionSource(object a_source)
        {
            if (a_source == null || m_disposed) return false;
            bool removed = false;

            Type t = a_source.GetType();
            lock (m_collectionSource)
            {
                // The lookup is by exact runtime type, matching the key used for collection
                // sources with an empty property.
                if (!m_collectionSource.TryGetValue(t, out var collectionHandler)) return false;

                if (collectionHandler.Item1.TryGetValue(a_source, out var collectionObserver))
                {
                    collectionObserver.Item1.SafeDispose();
                    collectionObserver.Item2.SafeDispose();
                    collectionHandler.Item1.Remove(a_source);
                    removed = true;
                }
            }

            return removed;
        }

        #endregion Trigger/Event Source


        #region Initialization

        /// <summary>
        /// Lookup handler for RegisterHandler versus RegisterPropertiesHandler
        /// </summary>
        private static MethodInfo MethodRegisterHandler
        {
            get
            {
                if (m_RegisterHandlerMethod != null) return m_RegisterHandlerMethod;

                // Picks the RegisterHandler overload whose first parameter is ATPropertyInfo; the
                // expression overload does not match. The result is cached without a lock, so two
                // threads may both do the lookup, which gives the same result.
                m_RegisterHandlerMethod = typeof(ATPropertyObserver).GetMethods().FirstOrDefault(m => m.Name == "RegisterHandler"
                    && m.GetParameters().ElementAt(0).ParameterType == typeof(ATPropertyInfo));
                return m_RegisterHandlerMethod;
            }
        }

        /// <summary>
        /// Cached lookup for handling RegisterHandler versus RegisterPropertiesHandler
        /// </summary>
        private static MethodInfo MethodRegisterPropertiesHandler
        {
            get
            {
                if (m_RegisterPropertiesHandlerMethod != null) return m_RegisterPropertiesHandlerMethod;

                m_RegisterPropertiesHandlerMethod = typeof(ATPropertyObserver).GetMethod("RegisterPropertiesHandler");
                return m_RegisterPropertiesHandlerMethod;
            }
        }

        /// <summary>
        /// Gets the generic method for adding source objects
        /// </summary>
        private MethodInfo GetMethodRegisterHandler(Type a_propertySource)
        {
            MethodInfo method = null;
            // Cached per type, including types served before; a type that fails the interface
            // check is not cached and is checked again on each call.
            if (m_RegisterHandlerGenericMethod.TryGetValue(a_propertySource, out method)) return method;

            if (typeof(INotifyPropertyChanged).IsAssignableFrom(a_propertySource) == false) return null;
            method = MethodRegisterHandler; // Method of type and instance
            if (method == null) return null;

            // Using the method without explicit cast results in _method_ is ambiguous ... strange!
            // The registration is only available for classes that implement INotifyPropertyChanged
            // It's intended to accept models without the INotifyPropertyChanged interface preparation also.
            method = method.MakeGenericMethod(new Type[] { (Type)a_propertySource });
            if (method == null) return null;
            m_RegisterHandlerGenericMethod.TryAdd(a_propertySource, method); // Cache the method

            return method;
        }

        /// <summary>
        /// Gets the generic method for adding properties changed handler
        /// </summary>
        private MethodInfo GetMethodRegisterPropertiesHandler(Type a_propertySource)
        {
            MethodInfo method = null;
            if (m_RegisterPropertiesHandlerGenericMethod.TryGetValue(a_propertySource, out method)) return method;
            if (typeof(INotifyPropertyChanged).IsAssignableFrom(a_propertySource) == false) return null;
            method = MethodRegisterPropertiesHandler; // Method of type and instance
            if (method == null) return null;

            // Using the method without explicit cast results in _method_ is ambiguous ... strange!
            // The registration is only available for classes that implement INotifyPropertyChanged
            // It's intended to accept models without the INotifyPropertyChanged interface preparation also.
            method = method.MakeGenericMethod(new Type[] { (Type)a_propertySource });
            if (method == null) return null;
            m_RegisterPropertiesHandlerGenericMethod.TryAdd(a_propertySource, method); // Cache the method

            return method;
        }

        private void VerifyRegister()
        {
            if (m_disposed) throw new InvalidOperationException("Disposed");
            if (IsRegistrationCompleted) throw new InvalidOperationException("Registration already completed");
        }

        private bool VerifyAddSource(bool a_throw = true)
        {
            if (m_disposed)
            {
                if (a_throw) throw new InvalidOperationException("Disposed");
                return false;
            }

            if (!IsRegistrationCompleted)
            {
                // Auto-complete closes registration on the first source. The check is repeated
                // under the lock so only one thread completes.
                if (m_autoComplete)
                {
                    lock (m_lock)
                    {
                        // Retest if registration is completed on different thread
                        if (IsRegistrationCompleted) return true;

                        CompleteRegistration();
                    }
                }

                if (!IsRegistrationCompleted)
                {
                    if (a_throw) throw new InvalidOperationException("Registration needs to be completed to add sources");
                    return false;
                }
            }

            // The table may be null after ClearSource; it is recreated with a double-checked lock.
            if (m_source == null)
            {
                lock (m_lock)
                {
                    if (m_source == null)
                    {
                        m_source = new ConditionalWeakTable<object, IATObservableObserver>();
                    }
                }
            }

            return true; // Native registration possible
        }

        /// <summary>
        /// Creates or returns an existing handler the the source
        /// </summary>
        /// <typeparam name="TPropertySource"></typeparam>
        /// <returns></returns>
        private IATObservableHandler<TPropertySource> GetOrCreateHandler<TPropertySource>() where TPropertySource : class, INotifyPropertyChanged
        {
            IATObservableHandler handler;
            // The handler dictionary has no lock; registration is expected to run on one thread
            // before sources are added.
            if (m_handler.TryGetValue(typeof(TPropertySource), out handler)) return (IATObservableHandler<TPropertySource>)handler;

            if (WeakHandler) handler = new ATWeakObservableHandlerImpl<TPropertySource>();
            else handler = new ATStrongObservableHandlerImpl<TPropertySource>();

            m_handler.Add(typeof(TPropertySource), handler);
            return (IATObservableHandler<TPropertySource>)handler;
        }

        /// <summary>
        /// Lookup up the handler that offers the interest
        /// </summary>
        /// <param name="a_sourceType">The source type to we have registerd for</param>
        /// <param name="a_primaryType">An additional type to either explicitly use or if the type of the objects doesn't inherit that type e.g. IList</param>
        private List<IATObservableHandler> LookupHandler(Type a_sourceType, Type a_primaryType = null)
        {
            if (a_sourceType == null) return null;

            var handlerList = new Lazy<List<IATObservableHandler>>(() => new List<IATObservableHandler>());
            IATObservableHandler handler;
            // Walks the base-type chain so a source also gets handlers registered for its base
            // classes, most derived first.
            while (a_sourceType != null && a_sourceType != typeof(Object))
            {
                if (m_handler.TryGetValue(a_sourceType, out handler))
                {
                    handlerList.Value.Add(handler);
                }

                // The primary type is a separate fallback only when it is not already part of the
                // class chain, so it is never added twice.
                if (a_primaryType != null && a_primaryType == a_sourceType) a_primaryType = null; // we have a direct source type registration don't use the underlying
                a_sourceType = a_sourceType.BaseType;
            }

            if (a_primaryType != null && m_handler.TryGetValue(a_primaryType, out handler))
            {
                handlerList.Value.Add(handler);
            }

            // Null, not an empty list, means that no handler matched.
            if (!handlerList.IsValueCreated) return null;

            return handlerList.Value;
        }

        /// <summary>
        /// Dispatch globaly
        /// </summary>
        /// <param name="a_action"></param>
        private void DoDispatch(Action a_action)
        {
            if (a_action == null) return;

            try
            {
                // On the UI thread, or with no context, the action runs inline. Send blocks until
                // the context runs it, Post queues it. Errors are logged and not passed on.
                if (Context == null || ATModelServices.IsUIThread)
                {
                    // We are on the same thread
                    a_action();
                    return;
                }

                if (AsyncContext)
                {
                    Context.Post(new SendOrPostCallback((x) => { a_action(); }), null);
                }
                else
                {
                    Context.Send(new SendOrPostCallback((x) => { a_action(); }), null);
                }
            }
            catch (Exception e)
            {
                ATLogFactory.Default.ERROR(e);
            }
        }

        #endregion Initialization

        #region Collection source

        private readonly Dictionary<object, Tuple<Dictionary<object, Tuple<IATObservableObserver, ATPropertyObserver>>, Func<ATPropertyObserver, SourceReference, IATObservableHandler>, Action<ATPropertyObserver>>> m_collectionSource = new Dictionary<object, Tuple<Dictionary<object, Tuple<IATObservableObserver, ATPropertyObserver>>, Func<ATPropertyObserver, SourceReference, IATObservableHandler>, Action<ATPropertyObserver>>>();

        private object GetCollectionSourceKey(ATPropertyInfo a_property, Type a_sourceType)
        {
            // An empty property keys the collection by the owner type; otherwise the property
            // itself is the key.
            if (a_property.IsEmpty) return a_sourceType;
            return a_property;
        }

        #endregion Collection source


        #region SmartDispose

        /// <summary>
        /// Shutdown the observer. After the the observer will not accept any registration and sources
        /// </summary>
        public virtual void SmartDispose()
        {
            if (m_disposed == false)
            {
                m_disposed = true;
                // Completion is reset, but m_disposed makes every later registration and add fail.
                IsRegistrationCompleted = false;

                var t = m_collectionSource.ToList();
                foreach (var collectionHandler in t)
                {
                    foreach (var val in collectionHandler.Value.Item1)
                    {
                        val.Value.Item1.SafeDispose();
                        val.Value.Item2.SafeDispose();
                    }
                    // Item2 is the factory delegate; delegates are not disposable, so this call
                    // leaves it unchanged.
                    collectionHandler.Value.Item2.SafeDispose();
                }
                m_collectionSource.Clear();
                // Runs after m_collectionSource is emptied, so only the property sources are
                // released here.
                ClearSource();

                foreach (var handler in m_handler)
                {
                    handler.Value.SafeDispose();
                }
                m_handler.Clear();
            }
        }

        #endregion SmartDispose
    }
}
