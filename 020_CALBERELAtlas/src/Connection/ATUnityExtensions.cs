using System;
using System.Collections.Generic;
using System.Linq;
using Unity;
using Unity.Injection;
using Unity.Lifetime;

namespace CALBEREL.Atlas.Connection {
	/// <summary>
	/// Help-functions to access a unity-container and access registered instances
	/// </summary>
	/// <remarks>
	/// root at http://stackoverflow.com/questions/3320410/ask-if-a-unity-container-already-contains-a-registered-type
	/// </remarks>
	public static class ATUnityExtensions {
		/// <summary>
		/// Name under which the container's own Guid is registered as Guid?; SetUniqueID writes it
		/// and GetUniqueID reads it.
		/// </summary>
		private const string UniqueID = "AT_UNIQUEID";
		
		/// <summary>
		/// Return current instance for T - instance may NOT be null! 
		/// Before you can call this method ensure that a registration for T is registered.
		/// This may by checked by <see cref="IsValidInstance{T}(Microsoft.Practices.Unity.IUnityContainer)"/>
		/// Before calling an instance must be registered by RegisterInstance(T), RegisterType(T) or <see cref="UnityExtensions.RegisterSingletonType{TFrom, TTo}"/>
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="container"></param>
		/// <param name="a_autoDispose"></param>
		/// <returns>
		/// instance previous returned if resolvable or null
		/// </returns>
		/// <remarks>
		/// Object references will be lost!
		/// Optional also affects lifetimemanager
		/// - set to autoDispose = false if the lifetimemanager is not at least derived from <see cref="DisposingLifetimeManager"/>
		/// Set autoDispose=false if T is only a wrapper with reference to a singleton
		/// </remarks>
		public static object RemoveInstance<T>(this IUnityContainer container, bool a_autoDispose = true) {
			// No name is passed, so only the default (unnamed) registration of T is targeted,
			// together with any registrations that share its instance.
			return (T)container.RemoveInstance(typeof(T), null, a_autoDispose);
		}

		/// <summary>
		/// Return current instance for a_type - instance may NOT be null! 
		/// Before you can call this method ensure that a registration for T is registered.
		/// This may by checked by <see cref="IsValidInstance(Microsoft.Practices.Unity.IUnityContainer,System.Type,string)"/>
		/// Before calling an instance must be registered by RegisterInstance(T), RegisterType(T) or <see cref="UnityExtensions.RegisterSingletonType{TFrom, TTo}"/>
		/// </summary>
		/// <param name="container"></param>
		/// <param name="a_type">type to remove</param>
		/// <param name="a_autoDispose"></param>
		/// <returns>
		/// instance previous returned if resolvable or null
		/// </returns>
		/// <remarks>
		/// Object references will be lost!
		/// Optional also affects lifetimemanager
		/// - set to autoDispose = false if the lifetimemanager is not at least derived from <see cref="DisposingLifetimeManager"/>
		/// Set autoDispose=false if T is only a wrapper with reference to a singleton
		/// </remarks>
		public static object RemoveInstance(this IUnityContainer container, Type a_type, bool a_autoDispose = true) {
			return container.RemoveInstance(a_type, null, a_autoDispose);
		}

		/// <summary>
		/// Return current instance for T - instance may NOT be null! 
		/// Before you can call this method ensure that a registration for T is registered.
		/// This may by checked by <see cref="IsValidInstance{T}(Microsoft.Practices.Unity.IUnityContainer,string)"/>
		/// Before calling an instance must be registered by RegisterInstance(T), RegisterType(T) or <see cref="UnityExtensions.RegisterSingletonType{TFrom, TTo}"/>
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="container"></param>
		/// <param name="a_name">Name that should be used to remove the registration</param>
		/// <param name="a_autoDispose"></param>
		/// <returns>
		/// instance previous returned if resolvable or null
		/// </returns>
		/// <remarks>
		/// Object references will be lost!
		/// Optional also affects lifetimemanager
		/// - set to autoDispose = false if the lifetimemanager is not at least derived from <see cref="DisposingLifetimeManager"/>
		/// Set autoDispose=false if T is only a wrapper with reference to a singleton
		/// </remarks>
		public static object RemoveInstance<T>(this IUnityContainer container, string a_name, bool a_autoDispose = true)
		{
			// Named variant: registrations of other types that share the instance are removed only
			// when they carry the same name.
			return (T)container.RemoveInstance(typeof(T), a_name, a_autoDispose);
		}

		/// <summary>
		/// Return current instance for a_type and a_name with checks
		/// Before you can call this method ensure that a registration for T is registered.
		/// This may by checked by <see cref="IsValidInstance(Microsoft.Practices.Unity.IUnityContainer,System.Type,string)"/>
		/// Before calling an instance must be registered by RegisterInstance(T), RegisterType(T) or <see cref="UnityExtensions.RegisterSingletonType{TFrom, TTo}"/>
		/// </summary>
		/// <param name="container"></param>
		/// <param name="a_type">type to remove</param>
		/// <param name="a_name">name to remove</param>
		/// <param name="a_autoDispose">if true also call the dispose method of the lifetime manager</param>
		/// <returns>
		/// instance previous returned if resolvable or null
		/// </returns>
		/// <remarks>
		/// Object references will be lost!
		/// Optional also affects lifetimemanager
		/// - set to autoDispose = false if the lifetimemanager is not at least derived from <see cref="DisposingLifetimeManager"/>
		/// Set autoDispose=false if T is only a wrapper with reference to a singleton
		/// </remarks>
		public static object RemoveInstance(this IUnityContainer container, Type a_type, string a_name, bool a_autoDispose = true) {
			// Stays null when nothing is registered, when no matching registration is found or
			// when the registration holds no value; null is then returned.
			object ret = null;
			try {
				// Not registered at all: nothing to remove, and no registration is touched.
				if (!container.IsRegisteredEx(a_type, a_name))
					return null;
				// Null and empty names both select the default registration, so "" behaves like no
				// name.
				if (String.IsNullOrEmpty(a_name)) {
					var reg = container.Registrations.FirstOrDefault(x => x.RegisteredType == a_type && String.IsNullOrEmpty(x.Name));
					if (reg != null) {
						// The value must be read before RemoveValueEx, which sets it to null;
						// otherwise it could not be returned or matched against other
						// registrations.
						ret = reg.LifetimeManager.GetValueEx();
						reg.LifetimeManager.RemoveValueEx(a_autoDispose);
						// The value is cleared first and the registration dropped second. On a
						// container other than ATThreadSafeUnityContainer, UnregisterType only
						// overwrites the registration with a null factory.
						container.UnregisterType(a_type);
					}

					// remove other registrations on that instance
					if (ret != null) {
						// Matches by reference across every type and every name. For example, one
						// object registered both as an interface and as its class loses both
						// registrations.
						var other = container.Registrations.Where(x => x.LifetimeManager.GetValueEx() == ret);
						foreach (var otherReg in other) {
							otherReg.LifetimeManager.RemoveValueEx(a_autoDispose);
							container.UnregisterType(otherReg.RegisteredType, otherReg.Name);
						}
					}
				}
				else {
					var reg = container.Registrations.FirstOrDefault(x => x.RegisteredType == a_type && String.Equals(x.Name, a_name));
					if (reg != null) {
						ret = reg.LifetimeManager.GetValueEx();
						reg.LifetimeManager.RemoveValueEx(a_autoDispose);
						container.UnregisterType(a_type, a_name);
					}

					// remove other registrations on that instance
					if (ret != null) {
						// Unlike the unnamed branch, this only matches registrations with the same
						// name, so the same object under another name stays registered.
						var other = container.Registrations.Where(x => String.Equals(x.Name, a_name) && x.LifetimeManager.GetValueEx() == ret);
						foreach (var otherReg in other) {
							otherReg.LifetimeManager.RemoveValueEx(a_autoDispose);
							container.UnregisterType(otherReg.RegisteredType, a_name);
						}
					}
				}
			}
			catch {} // never throw
			return ret;
		}

		/// <summary>
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="container"></param>
		/// <returns>
		/// true if a instance is registered with current type-set
		/// </returns>
		/// <remarks>
		/// This also returns true if IsRegistered(T) and RegisterType(T) but not RegisterInstance(T) was used to register
		/// (the current container contains a valid <see cref="LifetimeManager"/>
		/// </remarks>
		/// <see cref="RemoveInstance{T}"/>
		public static bool IsValidInstance<T>(this IUnityContainer container) {
			// No name: checks the default registration of T.
			return container.IsValidInstance(typeof(T), null);
		}

		/// <summary>
		/// Is instance valid for a_type
		/// </summary>
		/// <param name="container"></param>
		/// <param name="a_type"></param>
		/// <param name="a_name"></param>
		/// <returns>
		/// true if a non-null entry was found in the registrations ( #<see cref="LifetimeManager.GetValueEx"/> != null)
		/// Do not use <see cref="IUnityContainer.IsRegistered"/> because a entry may be present but the object was dispos= null
		/// </returns>
		/// <remarks>
		/// This also returns true if IsRegistered(T) and RegisterType(T) but not RegisterInstance(T) was used to register
		/// (the current container contains a valid <see cref="LifetimeManager"/>
		/// </remarks>
		/// <see cref="RemoveInstance{T}"/>
		public static bool IsValidInstance<T>(this IUnityContainer container, string a_name) {
			return container.IsValidInstance(typeof(T), a_name);
		}

		/// <summary>
		/// Is instance valid for a_type
		/// </summary>
		/// <param name="container"></param>
		/// <param name="a_type"></param>
		/// <param name="a_name"></param>
		/// <returns>
		/// true if a non-null entry was found in the registrations ( #<see cref="LifetimeManager.GetValueEx"/> != null)
		/// Do not use <see cref="IUnityContainer.IsRegistered"/> because a entry may be present but the object was disposed = null
		/// </returns>
		/// <remarks>
		/// This also returns true if IsRegistered(T) and RegisterType(T) but not RegisterInstance(T) was used to register
		/// (the current container contains a valid <see cref="LifetimeManager"/>
		/// </remarks>
		/// <see cref="RemoveInstance{T}"/>
		public static bool IsValidInstance(this IUnityContainer container, Type a_type, string a_name) {
			// True only if the registration exists and its lifetime manager currently holds a
			// value. A registration whose value was never created, or was cleared by
			// RemoveValueEx, gives false.
			try {
				if (!container.IsRegisteredEx(a_type, a_name))
					return false;
				if (String.IsNullOrEmpty(a_name)) {
					var reg = container.Registrations.FirstOrDefault(x => x.RegisteredType == a_type && String.IsNullOrEmpty(x.Name));
					if (reg != null) {
						return reg.LifetimeManager.GetValueEx() != null;
					}
				}
				else {
					var reg = container.Registrations.FirstOrDefault(x => x.RegisteredType == a_type && String.Equals(x.Name, a_name));
					if (reg != null) {
						return reg.LifetimeManager.GetValueEx() != null;
					}
				}
			}
			catch { } // never throw
			return false;
		}

		
		/// <summary>
		/// Return all registered instances, empties the container
		/// </summary>
		/// <param name="container"></param>
		/// <param name="a_remove">
		/// (set to false to search)
		/// if true remove all the instances from registration - only instances are removed
		/// </param>
		/// <param name="a_autoDispose">after removing value also call disposing can be set to false</param>
		/// <returns>
		/// registered type, (object-instance, name), 
		/// where object = returned value and name is the name of the instance or null if no name was used (instances can only be along a name)
		/// </returns>
		/// <remarks>
		/// A Wrapper object may hold references to the type - use <see cref="a_remove"/> to control the items that are removed!
		/// </remarks>
		public static IEnumerable<KeyValuePair<Type /*type*/ , KeyValuePair<object /*object*/, string /*name*/> /*instance*/>> InstanceAll(this IUnityContainer container, bool a_remove, bool a_autoDispose = true) {
			// Results are collected in a list of their own, so they stay complete after the
			// registrations are removed.
			List<KeyValuePair<Type, KeyValuePair<object, string>>> ret = new List<KeyValuePair<Type, KeyValuePair<object, string>>>();

			foreach (var reg in container.Registrations) {
				// Registrations without a value, such as type registrations not yet resolved, are
				// neither reported nor removed.
				if (reg.LifetimeManager.GetValueEx() != null) {
					ret.Add(new KeyValuePair<Type, KeyValuePair<object, string>>(reg.RegisteredType, new KeyValuePair<object, string>(reg.LifetimeManager.GetValueEx(), reg.Name)));
					// The container's own IUnityContainer registration is reported but never
					// removed, so the container can still resolve itself.
					if (a_remove && reg.RegisteredType != typeof(IUnityContainer)) {// do not remove main container
						reg.LifetimeManager.RemoveValueEx(a_autoDispose);
						container.UnregisterType(reg.RegisteredType, reg.Name);
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Unregister a type - functionality currently NOT supported by UnityContainter, but implemented in thread-safe container
		/// </summary>
		/// <param name="container"></param>
		/// <param name="a_type"></param>
		/// <param name="a_name"></param>
		/// <remarks>
		/// Use <see cref="ATThreadSafeUnityContainer"/> to handle the function
		/// </remarks>
		public static void UnregisterType(this IUnityContainer container, Type a_type, string a_name = null) {
			try {
				// Only ATThreadSafeUnityContainer can really remove a registration; it is asked
				// first, and that ends the call.
				var casted = container as ATThreadSafeUnityContainer;
				if (casted != null) {
					casted.UnregisterType(a_type, a_name);
					return;
				}
				// only 'unregister' by registering default lifetime with a zero instance - so IsRegistered does not return true (does not differ for referenceType = true or false)
				// on UnityContainer 6.0.1304.2017 this does not work
				if (String.IsNullOrEmpty(a_name))
					container.RegisterType(a_type, new ContainerControlledLifetimeManager(), new InjectionFactory(c => null));
				else
					container.RegisterType(a_type, a_name, new ContainerControlledLifetimeManager(), new InjectionFactory(c => null));
			}
			catch { } // never throw
		}
		

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_container"></param>
		/// <param name="a_typeToCheck"></param>
		/// <param name="a_nameToCheck"></param>
		/// <returns>
		/// true if <see cref="UnityExtensions.Resolve(Microsoft.Practices.Unity.IUnityContainer,System.Type)"/> can be called without an exception (otherwise false)
		/// Result is influenced by:
		/// - RegsiterType(T) = true
		/// - RegisterInstance = true
		/// - RegisterSingletonType = true
		/// and if nothing is registered the result will be false.
		/// 
		/// Further more the return value is not effected by register-any-existing-instance (i.e. RegisterInstance with existing instance does not remove the error and return true)
		/// </returns>
		public static bool IsRegisteredEx(this IUnityContainer a_container, Type a_typeToCheck, string a_nameToCheck) {
			// An ATThreadSafeUnityContainer is asked through its own IsRegistered; any other
			// container through IUnityContainer.IsRegistered.
			var casted = a_container as ATThreadSafeUnityContainer;
			if (casted != null)
				return casted.IsRegistered(a_typeToCheck, a_nameToCheck);
			return a_container.IsRegistered(a_typeToCheck, a_nameToCheck);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="a_container"></param>
		/// <param name="a_nameToCheck"></param>
		/// <returns>
		/// true if <see cref="UnityExtensions.Resolve{T}(Microsoft.Practices.Unity.IUnityContainer)"/> can be called without an exception (otherwise false)
		/// Result is influenced by:
		/// - RegsiterType(T) = true
		/// - RegisterInstance = true
		/// - RegisterSingletonType = true
		/// and if nothing is registered the result will be false.
		/// 
		/// Further more the return value is not effected by register-any-existing-instance (i.e. RegisterInstance with existing instance does not remove the error and return true)
		/// </returns>
		public static bool IsRegisteredEx<T>(this IUnityContainer a_container, string a_nameToCheck) {
			return a_container.IsRegisteredEx(typeof(T), a_nameToCheck);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_container"></param>
		/// <param name="a_typeToCheck"></param>
		/// <returns>
		/// true if <see cref="UnityExtensions.Resolve(Microsoft.Practices.Unity.IUnityContainer,System.Type)"/> can be called without an exception (otherwise false)
		/// Result is influenced by:
		/// - RegsiterType(T) = true
		/// - RegisterInstance = true
		/// - RegisterSingletonType = true
		/// and if nothing is registered the result will be false.
		/// 
		/// Further more the return value is not effected by register-any-existing-instance (i.e. RegisterInstance with existing instance does not remove the error and return true)
		/// </returns>
		public static bool IsRegisteredEx(this IUnityContainer a_container, Type a_typeToCheck) {
			return a_container.IsRegisteredEx(a_typeToCheck, null);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="a_container"></param>
		/// <returns>
		/// true if <see cref="UnityExtensions.Resolve{T}(Microsoft.Practices.Unity.IUnityContainer)"/> can be called without an exception (otherwise false)
		/// Result is influenced by:
		/// - RegsiterType(T) = true
		/// - RegisterInstance = true
		/// - RegisterSingletonType = true
		/// and if nothing is registered the result will be false.
		/// 
		/// Further more the return value is not effected by register-any-existing-instance (i.e. RegisterInstance with existing instance does not remove the error and return true)
		/// </returns>
		public static bool IsRegisteredEx<T>(this IUnityContainer a_container) {
			return a_container.IsRegisteredEx(typeof(T), null);
		}
		
		/// <summary>
		/// Returns false if cast failed (i.e. no Main Container is bound to the current thread)
		/// Pay attention that no previous stored value is overwritten!
		/// </summary>
		/// <returns></returns>
		public static bool SetToCallContext(this IUnityContainer a_container) {
			return CallContextUnityWrapper.SetToCallContext(a_container);
		}
		/// <summary>
		/// May throw!
		/// </summary>
		/// <returns></returns>
		public static IUnityContainer GetFromCallContext() {
			return CallContextUnityWrapper.GetFromCallContext();
		}

		/// <summary>
		/// The argument is not used; whatever container is stored in the call context is removed.
		/// </summary>
		public static void RemoveFromCallContext(this IUnityContainer a_container) {
			CallContextUnityWrapper.RemoveFromCallContext();
		}

		public static Guid GetUniqueID(this IUnityContainer a_container) {
			Guid? ret = null;
			try {
				// A failed resolve is swallowed here and reported as the ApplicationException
				// below, so callers get either a Guid or that one exception.
				ret = a_container.Resolve<Guid?>(UniqueID);
			}
			catch {} // never throw
			// A registration holding null also ends up here.
			if (!ret.HasValue)
				throw new ApplicationException("No valid Guid 'AT_UNIQUEID' in Unity-Container. Please check application design.");
			return ret.Value;
		}
		internal static void SetUniqueID(this IUnityContainer a_container, Guid a_id) {
			// The first ID stays; later calls with a different Guid are ignored, so the stored ID
			// is never replaced by this method.
			if (a_container.IsValidInstance<Guid?>(UniqueID))
				return;
			a_container.RegisterInstance<Guid?>(UniqueID, a_id); // string do not work - write as object Guid or null (stored in Nullable<Guid>)
		}

		/// <summary>
		/// Call RemoveValue and SetValue(null)
		/// </summary>
		/// <param name="lifetimeManager"></param>
		/// <param name="a_autoDispose"></param>
		public static void RemoveValueEx(this LifetimeManager lifetimeManager, bool a_autoDispose = true) {
			// RemoveValue (the disposing step) runs only with a_autoDispose. SetValue(null) always
			// runs, so GetValueEx reports no value afterwards.
			if (a_autoDispose)
				lifetimeManager.RemoveValue();
			lifetimeManager.SetValue(null);
		}

		/// <summary>
		/// Fix GetValue with SynchronizedLifetimeManager to return null if not initialized
		/// </summary>
		/// <param name="lifetimeManager"></param>
		/// <returns></returns>
		public static object GetValueEx(this LifetimeManager lifetimeManager) {
			object ret = lifetimeManager.GetValue();
			if (ret == LifetimeManager.NoValue) // Unity 5 marks a missing value with NoValue instead of null
				ret = null;
			// A SynchronizedLifetimeManager expects a SetValue after a GetValue that found no
			// value; writing null back completes that pair, so a plain read does not leave it
			// waiting.
			if (ret == null && lifetimeManager is SynchronizedLifetimeManager)
				lifetimeManager.SetValue(null);
			return ret;
		}
	}
}
