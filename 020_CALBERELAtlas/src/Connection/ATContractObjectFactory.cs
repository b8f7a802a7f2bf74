using System;
using System.ServiceModel;
using Unity;
using Unity.Resolution;
using System.Reflection;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Connection
{
	/// <summary>
	/// Creation of contract instances for a specific operation and callback contract, where the instances are created with the operation contract instances of the unity.
	/// </summary>
	public static class ATContractObjectFactory
	{
		//--Methods ----------------------------------------------------------------------------
		#region Methods
		/// <summary>
		/// Create an instance for contract type T with appropriate operation and callback 
		/// contract instances from the unity, using dictionary attribute data.
		/// </summary>
		public static Object CreateInstance(Type a_contractType, ATContractAttribute a_contractAttribute, IUnityContainer a_unityType, IUnityContainer a_unityInstance, params ResolverOverride[] overrides)
		{
			// Without a type container nothing can be created; null is returned, not an error.
			if(a_unityType == null)
			{
				return null;
			}
			if(a_contractAttribute == null)
			{
				// A null attribute is read from the contract type; the code assumes Lookup returns
				// a non-null value, empty for untagged types.
				a_contractAttribute = ATContractAttribute.Lookup(a_contractType);
			}
			if(a_contractAttribute.IsEmpty)
			{
				if(a_unityType.IsRegisteredEx(a_contractType))
				{
					Object operation = a_unityType.Resolve(a_contractType, overrides);
					if(operation != null)
					{
						// operation interface
						a_unityInstance.RegisterInstance(a_contractType, operation);
					}
					return operation;
				}
				return null;
			}
			else
			{
				String sessionTag = a_contractAttribute.SessionTag;
				if(sessionTag == null)
				{
					// A tagged contract without a session tag is not created at all.
					return null;
				}
				if(a_unityType.IsRegisteredEx(a_contractType))
				{
					Object operation = a_unityType.Resolve(a_contractType, overrides);
					if(operation != null)
					{
						// Tagged contracts are registered under the session tag so parallel
						// sessions keep separate instances.
						a_unityInstance.RegisterInstance(a_contractType, sessionTag, operation);
						// Register the further contract interfaces of the instance with instance name so they can be used during operation execution with OperationContext.Current.Tag.
						try
						{
							// The contract type is passed as filter criteria so it is excluded;
							// only the other tagged interfaces get extra registrations.
							Type[] ifaces = operation.GetType().FindInterfaces(ContractInterfaceFilter, a_contractType);
							if((ifaces != null) && (ifaces.Length > 0))
							{
								foreach(Type iface in ifaces)
								{
									a_unityInstance.RegisterInstance(iface, sessionTag, operation);
								}
							}
						}
						catch
						{
						}
					}
					return operation;
				}
			}
			return null;
		}

		/// <summary>
		/// Filter function for retrieving all ATContract tagged interfaces implemented besides the contract interface.
		/// </summary>
		private static Boolean ContractInterfaceFilter(Type typeObj, Object criteriaObj)
		{
			// exclude base contract (type is given by ctr input parameter)
			if((criteriaObj is Type) && ((Type)criteriaObj == typeObj))
			{
				return false;
			}
			// decorated contracts ...
			return (ATContractAttribute.Lookup(typeObj) != ATContractAttribute.Empty);
		}

		/// <summary>
		/// Resolve instance of interface T.
		/// 
		/// a_registered returns whether the instance is known in the service.
		/// </summary>
		public static Object ResolveInstance(Type a_contractType, ATContractAttribute a_contractAttribute, IUnityContainer a_unityInstance, out Boolean a_registered)
		{
			// a_registered stays false on every failure path, including exceptions swallowed
			// below.
			a_registered = false;
			try
			{
				if(a_contractAttribute == null)
				{
					a_contractAttribute = ATContractAttribute.Lookup(a_contractType);
				}
				if(a_contractAttribute.IsEmpty)
				{
					if(a_unityInstance.IsRegisteredEx(a_contractType))
					{
						a_registered = true;
						return a_unityInstance.Resolve(a_contractType);
					}
					return null;
				}
				else
				{
					String sessionTag = a_contractAttribute.SessionTag;
					if(sessionTag == null)
					{
						return null;
					}
					if(a_unityInstance.IsRegisteredEx(a_contractType, sessionTag))
					{
						a_registered = true;
						return a_unityInstance.Resolve(a_contractType, sessionTag);
					}
				}
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Lookup value for type contract. For untagged contract use null-attribute!
		/// 
		/// a_autoDispose defines whether the instance is disposed when it is removed.
		/// </summary>
		public static T RemoveInstance<T>(IUnityContainer a_unityInstance, Boolean a_autoDispose = true)
		{
			return (T)RemoveInstance(typeof(T), null, a_unityInstance, a_autoDispose);
		}

		/// <summary>
		/// Lookup value for type contract. For untagged contract use null-attribute!
		/// 
		/// a_autoDispose defines whether the instance is disposed when it is removed.
		/// </summary>
		public static Object RemoveInstance(Type a_contractType, ATContractAttribute a_contractAttribute, IUnityContainer a_unityInstance, Boolean a_autoDispose = true)
		{
			try
			{
				if(a_contractAttribute == null)
				{
					a_contractAttribute = ATContractAttribute.Lookup(a_contractType);
				}
				if(a_contractAttribute.IsEmpty)
				{
					// Untagged removal disposes according to a_autoDispose.
					return a_unityInstance.RemoveInstance(a_contractType, a_autoDispose);
				}
				else
				{
					String sessionTag = a_contractAttribute.SessionTag;
					if(sessionTag == null)
					{
						return null;
					}
					return a_unityInstance.RemoveInstance(a_contractType, sessionTag, a_autoDispose);
				}
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Gets the CallbackChannel from the OperationContext Current for the given type.
		/// </summary>
		public static object GetWcfCallbackChannel(Type a_callbackContract)
		{
			if(a_callbackContract != null)
			{
				// GetCallbackChannel is generic; reflection is needed because the callback type is
				// known only at runtime.
				MethodInfo onInvokeMethod = typeof(OperationContext).GetMethod("GetCallbackChannel");
				MethodInfo gmi = onInvokeMethod.MakeGenericMethod(a_callbackContract);
				// OperationContext.Current is only set inside a service operation; elsewhere this
				// call fails.
				return gmi.Invoke(OperationContext.Current, null);
			}
			return null;
		}
		#endregion	// Methods
	}
}
