/*
 * Wraps a Unity container so that concurrent callers share it through one ReaderWriterLockSlim.
 * Registrations, extensions, configuration and child creation take the write lock and wait for it.
 * Resolving, building up, and reading registrations or the parent take an upgradeable read lock
 * with a ten-second timeout, and a timed-out read returns null rather than throwing. After
 * disposal, writes become no-ops and reads go straight to the inner container with exceptions
 * swallowed. Each wrapper, including each child, sets itself as the value of the IUnityContainer
 * registration and answers IsRegistered from a cached-registrations extension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;
using Unity.Extension;
using Unity.Injection;
using Unity.Lifetime;
using Unity.Resolution;
using CALBEREL.Atlas.Resource;
using System.Threading;
using CALBEREL.Atlas;
using System.Globalization;
using System.Runtime.Remoting.Messaging;

namespace CALBEREL.Atlas.Connection
{
	public class ATThreadSafeUnityContainer : IUnityContainer
	{
		readonly IUnityContainer Container;
		bool m_disposed;
		/// <summary>
		/// Recursion support lets a thread re-enter, for example a resolve that triggers another
		/// resolve. Only one thread at a time can hold the upgradeable read lock, so read
		/// operations are serialized with each other as well as with writes. A holder may still
		/// take the write lock, so a registration made during a resolve on the same thread can
		/// proceed.
		/// </summary>
		readonly ReaderWriterLockSlim m_lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
		static readonly TimeSpan m_timeout = TimeSpan.FromSeconds(10);
		readonly CachedRegistrationsUnityExtension m_cachedRegistrationsUnityExtension = new CachedRegistrationsUnityExtension();
		ATThreadSafeUnityContainer m_parent;

		private ATThreadSafeUnityContainer(IUnityContainer a_container)
		{
			Container = a_container;
			CultureInfo userCulture;
			Guid? resolverCorrelationID;
			// When call-context information is available, the user culture and correlation ID are
			// applied to the inner container and this wrapper is put into the call context;
			// otherwise the container gets a fresh unique ID.
			if (CallContextUnityWrapper.TryGetDeserializedInfos(out resolverCorrelationID, out userCulture))
			{
				ATClientResourceLanguageMultipleUnity.SetUserCultureToUnity(Container, userCulture);
				Container.SetUniqueID(resolverCorrelationID ?? Guid.NewGuid());
				this.SetToCallContext();
			}
			else
			{
				Container.SetUniqueID(Guid.NewGuid());
			} 

			// The extension is added to the inner container without taking the lock, because the
			// wrapper is not yet visible to other threads at this point.
			a_container.AddExtension(m_cachedRegistrationsUnityExtension);
		}

		public static IUnityContainer Create()
		{
			var threadsafeContainer = new ATThreadSafeUnityContainer(new UnityContainer());
			threadsafeContainer.UpdateSelfRegistration();
			return threadsafeContainer;
		}

		private void UpdateSelfRegistration()
		{
			// Points the IUnityContainer registration's lifetime manager at this wrapper, so
			// anything resolving IUnityContainer from it receives the locked wrapper instead of
			// the bare inner container.
			foreach (var r in Registrations)
			{
				if (r.RegisteredType == typeof(IUnityContainer))
				{
					r.LifetimeManager.SetValue(this);
				}
			}
		}


		#region container functions


		public bool IsRegistered(Type a_typeToCheck, string a_nameToCheck)
		{
			if(m_disposed)
				return false;
			
			if (!m_lock.TryEnterUpgradeableReadLock(m_timeout))
			{
				//timeout: ask the inner container directly
				return Container.IsRegistered(a_typeToCheck, a_nameToCheck);
			}

			try
			{
				return m_cachedRegistrationsUnityExtension.IsRegistered(a_typeToCheck, a_nameToCheck);
			}
			finally
			{
				m_lock.ExitUpgradeableReadLock();
			}
		}

		public bool IsRegistered<T>(string a_nameToCheck)
		{
			return IsRegistered(typeof(T), a_nameToCheck);
		}

		public bool IsRegistered(Type a_typeToCheck)
		{
			return IsRegistered(a_typeToCheck, null);
		}

		public void UnregisterType(Type a_type, string a_name)
		{
			if(m_disposed)
				return;
			
			m_lock.EnterWriteLock();
			try
			{
				Container.UnregisterType(a_type, a_name);
			}
			finally
			{
				m_lock.ExitWriteLock();
			}

		}

		public IUnityContainer AddExtension(UnityContainerExtension extension)
		{
			if(m_disposed)
				return this;
			
			m_lock.EnterWriteLock();
			try
			{
				Container.AddExtension(extension);
				return this;
			}
			finally
			{
				m_lock.ExitWriteLock();
			}
		}

		public object BuildUp(
			Type t,
			object existing,
			string name,
			params ResolverOverride[] resolverOverrides)
		{
			if (m_disposed)
			{
				try
				{
					return Container.BuildUp(t, existing, name, resolverOverrides);
				}
				catch { }

				return null;

			}
			// On a timeout the caller gets null rather than the built object, so callers have to
			// handle a null result.
			if (!m_lock.TryEnterUpgradeableReadLock(m_timeout))
			{
				//timeout
				return null;
			}

			try
			{
				return Container.BuildUp(t, existing, name, resolverOverrides);
			}
			finally
			{
				m_lock.ExitUpgradeableReadLock();
			}
		}

		public object Configure(Type configurationInterface)
		{
			if (m_disposed)
				return null;
			
			m_lock.EnterWriteLock();
			try
			{
				var val = Container.Configure(configurationInterface);

				return (val);
			}
			finally
			{
				m_lock.ExitWriteLock();
			}
		}

		public IUnityContainer CreateChildContainer()
		{
			if(m_disposed)
				return null;
			
			m_lock.EnterWriteLock();
			try
			{
				var childContainer = Container.CreateChildContainer();
				var threadsafeContainer = new ATThreadSafeUnityContainer(childContainer);
				// Recording the parent wrapper lets the child's Parent return the locked wrapper
				// rather than the inner container's parent.
				threadsafeContainer.m_parent = this;
				threadsafeContainer.UpdateSelfRegistration();

				return threadsafeContainer;
			}
			finally
			{
				m_lock.ExitWriteLock();
			}
		}

		public IUnityContainer Parent
		{
			get 
			{
				// After disposal the inner container's own parent is returned, which is not a
				// wrapper; in the normal path a root container yields null through m_parent.
				if (m_disposed)
				{
					try
					{
						return Container.Parent;
					}
					catch { }

					return null;

				}
				if (!m_lock.TryEnterUpgradeableReadLock(m_timeout))
				{
					//timeout
					return null;
				}

				try
				{
					// The wrapper that created this child is returned, not a new one.
					return m_parent;
				}
				finally
				{
					m_lock.ExitUpgradeableReadLock();
				}
			}
		}

		public IUnityContainer RegisterInstance(
			Type t,
			string name,
			object instance,
			IInstanceLifetimeManager lifetime)
		{
			if(m_disposed)
				return this;
			
			m_lock.EnterWriteLock();
			try
			{
				Container.RegisterInstance(t, name, instance, lifetime);

				// Returning the wrapper keeps fluent chains on the locked object.
				return this;
			}
			finally
			{
				m_lock.ExitWriteLock();
			}
		}

		public IUnityContainer RegisterType(
			Type from,
			Type to,
			string name,
			ITypeLifetimeManager lifetimeManager,
			params InjectionMember[] injectionMembers)
		{
			if(m_disposed)
				return this;
			
			m_lock.EnterWriteLock();
			try
			{
				Container.RegisterType(from, to, name, lifetimeManager, injectionMembers);

				return this;
			}
			finally
			{
				m_lock.ExitWriteLock();
			}
		}

		public IUnityContainer RegisterFactory(Type t, string name, Func<IUnityContainer, Type, string, object> factory, IFactoryLifetimeManager lifetimeManager)
		{
			if(m_disposed)
				return this;

			m_lock.EnterWriteLock();
			try
			{
				Container.RegisterFactory(t, name, factory, lifetimeManager);

				return this;
			}
			finally
			{
				m_lock.ExitWriteLock();
			}
		}

		public IEnumerable<IContainerRegistration> Registrations
		{
			get
			{
				if (m_disposed)
				{
					try
					{
						return Container.Registrations;
					}
					catch { }

					return null;

				}
				if (!m_lock.TryEnterUpgradeableReadLock(m_timeout))
				{
					//timeout
					return null;
				}

				try
				{
					return Container.Registrations;
				}
				finally
				{
					m_lock.ExitUpgradeableReadLock();
				}
			}
		}


		public object Resolve(Type t, string name, params ResolverOverride[] resolverOverrides)
		{
			if (m_disposed)
			{
				try
				{
					return Container.Resolve(t, name, resolverOverrides);
				}
				catch { }

				return null;
			}
			
			if (!m_lock.TryEnterUpgradeableReadLock(m_timeout))
			{
				//timeout
				return null;
			}

			try
			{
				
				return Container.Resolve(t, name, resolverOverrides);
			}
			finally
			{
				m_lock.ExitUpgradeableReadLock();
			}
		}

		public IEnumerable<object> ResolveAll(Type t, params ResolverOverride[] resolverOverrides)
		{
			if (m_disposed)
			{
				try
				{
					return Container.ResolveAll(t, resolverOverrides);
				}
				catch { }

				return null;

			}
			
			if (!m_lock.TryEnterUpgradeableReadLock(m_timeout))
			{
				//timeout
				return null;
			}

			try
			{
				return Container.ResolveAll(t, resolverOverrides);
			}
			finally
			{
				m_lock.ExitUpgradeableReadLock();
			}
		}

		#endregion container functions

		#region disposing

		~ATThreadSafeUnityContainer()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool a_disposing)
		{
			// The flag is set before the lock and the container are disposed, so later calls take
			// the disposed paths and a second Dispose does nothing.
			if (!m_disposed)
			{
				m_disposed = true;
				m_lock.SafeDispose(a_disposing);
				Container.SafeDispose(a_disposing);
			}
		}
		#endregion
	}
}
