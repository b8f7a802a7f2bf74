/*
 * Service behavior that prepares send order numbering for callbacks. When the host applies
 * dispatch behavior, it attaches one shared ATSendOrderNumberMessageInspector to the callback
 * client runtime of every endpoint, so callback messages sent to clients get order numbers. It
 * then walks each endpoint's callback contract, including inherited interfaces. Each operation
 * marked with ATDynamicCallbackInvokerOperationBehavior that has a sync context name has its
 * action registered in ATSendOrderActionToSyncContextNameLookup. The action string is built from
 * the service namespace, the name of the contract declaring the callback, and the operation name,
 * and the inspector later looks it up by the message's Action header.
 */
using CALBEREL.Atlas.Log;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;

namespace CALBEREL.Atlas.Connection.WcfExtensions
{
  [AttributeUsage(AttributeTargets.Class)]
  public class ATSendOrderNumberServiceBehaviorAttribute : Attribute, IServiceBehavior
  {
    #region private static readonly fields

    /// <summary>
    /// A single inspector instance is shared by every host and endpoint; the Contains check below
    /// relies on this instance to avoid adding it twice.
    /// </summary>
    private static readonly ATSendOrderNumberMessageInspector s_messageInspector =
      new ATSendOrderNumberMessageInspector();

    #endregion

    #region public instance methods

    #region IServiceBehavior Members

    public void Validate(ServiceDescription a_serviceDescription, ServiceHostBase a_serviceHostBase)
    {
    }

    public void AddBindingParameters(ServiceDescription a_serviceDescription, ServiceHostBase a_serviceHostBase,
      Collection<ServiceEndpoint> a_endpoints, BindingParameterCollection a_bindingParameters)
    {
    }

    public void ApplyDispatchBehavior(ServiceDescription a_serviceDescription, ServiceHostBase a_serviceHostBase)
    {
      // Runs for each host that uses this attribute; the Contains check keeps a second pass from
      // adding the inspector to the same runtime again.
      foreach (ChannelDispatcher channelDispatcher in a_serviceHostBase.ChannelDispatchers)
      {
        foreach (EndpointDispatcher endpointDispatcher in channelDispatcher.Endpoints)
          if (!endpointDispatcher.DispatchRuntime.CallbackClientRuntime.MessageInspectors.Contains(
            s_messageInspector))
            endpointDispatcher.DispatchRuntime.CallbackClientRuntime.MessageInspectors.Add(s_messageInspector);
      }

      // Actions are registered only here, so the lookup is filled only once dispatch behavior has
      // been applied.
      SearchAllSyncContextOperations(a_serviceDescription);
    }

    #endregion

    #endregion

    #region private instance methods

    /// <summary>
    /// An endpoint whose contract yields no callback is logged as an error and skipped, and the
    /// other endpoints are still processed.
    /// </summary>
    private void SearchAllSyncContextOperations(ServiceDescription a_serviceDescription)
    {
      string serviceNameSpace = a_serviceDescription.Namespace;
      foreach (ServiceEndpoint endpoint in a_serviceDescription.Endpoints)
      {
        try
        {
          // Maps each callback contract to the contract interface that declares it, searching the
          // contract type and all its inherited interfaces.
          Dictionary<Type, Type> dictCallbackToContract = CreateCallbackToContractDictionary(endpoint.Contract.ContractType);
          Type callbackContractType = endpoint.Contract.CallbackContractType;
          if (dictCallbackToContract == null
              || dictCallbackToContract.Count == 0
              || callbackContractType == null)
          {
            throw new ATConnectionException(
              $"Error in contract '{endpoint.Contract.ContractType}' - callback contract is not available or null.");
          }

          SearchCallbackContractWithInherited(serviceNameSpace, dictCallbackToContract, callbackContractType);
        }
        catch (Exception ex)
        {
          AtlasCltLog.Connection.ERROR(ex);
        }
      }
    }

    private Dictionary<Type, Type> CreateCallbackToContractDictionary(Type a_contractType)
    {
      var dictCallbackToContract = new Dictionary<Type, Type>();
      CreateCallbackToContractDictionary(dictCallbackToContract, a_contractType);
      return dictCallbackToContract;
    }

    private void CreateCallbackToContractDictionary(Dictionary<Type, Type> a_dictCallbackToContract,
      Type a_contractType)
    {
      // Only the type's own ServiceContractAttribute is read; the interface loop below covers base
      // contracts.
      object[] customAttributes = a_contractType.GetCustomAttributes(typeof(ServiceContractAttribute), inherit: false);
      if (customAttributes.Length > 0)
      {
        var serviceContractAttribute = customAttributes[0] as ServiceContractAttribute;
        // GetInterfaces already includes indirectly inherited interfaces, so a base contract may
        // be visited more than once; the ContainsKey check keeps the first mapping found.
        if (serviceContractAttribute != null
            && serviceContractAttribute.CallbackContract != null
            && !a_dictCallbackToContract.ContainsKey(serviceContractAttribute.CallbackContract))
          a_dictCallbackToContract.Add(serviceContractAttribute.CallbackContract, a_contractType);
      }

      // MethodInfo a_contractType.GetMethods(); returns also only the methods
      // of the specified type.
      // All Contract Methods are of the contract and the parent Contract
      // of the contracts, so we need to go into the interface types
      // to find also the callback contract of the interfaces.
      foreach (Type type in a_contractType.GetInterfaces())
        CreateCallbackToContractDictionary(a_dictCallbackToContract, type);
    }

    /// <summary>
    /// Also walks the base interfaces of the callback contract, so operations declared there are
    /// registered, each under its own interface type.
    /// </summary>
    private void SearchCallbackContractWithInherited(string a_serviceNamespace,
      Dictionary<Type, Type> a_dictCallbackToContract, Type a_callbackContractType)
    {
      SearchCallbackContract(a_serviceNamespace, a_dictCallbackToContract, a_callbackContractType);
      foreach (Type type in a_callbackContractType.GetInterfaces())
        SearchCallbackContractWithInherited(a_serviceNamespace, a_dictCallbackToContract, type);
    }

    private void SearchCallbackContract(string a_serviceNamespace, Dictionary<Type, Type> a_dictCallbackToContract,
      Type a_callbackContractType)
    {
      // Search all callback operations
      foreach (var methodInfo in a_callbackContractType.GetMethods())
      {
        // Only attributes declared on the method itself are read, and only the first one found is
        // used.
        object[] asyncContextOperationAttributeArray =
          methodInfo.GetCustomAttributes(typeof(ATDynamicCallbackInvokerOperationBehavior), false);
        if (asyncContextOperationAttributeArray != null && asyncContextOperationAttributeArray.Length > 0)
        {
          // Get the Sync-Context
          string syncContextName = null;
          var attributeSyncContext =
            asyncContextOperationAttributeArray[0] as ATDynamicCallbackInvokerOperationBehavior;
          if (attributeSyncContext != null)
            syncContextName = attributeSyncContext.SyncContextName;

          if (!string.IsNullOrEmpty(syncContextName))
          {
            // search the action of the methods.
            object[] operationContractAttributeArray =
              methodInfo.GetCustomAttributes(typeof(OperationContractAttribute), false);
            if (operationContractAttributeArray != null && operationContractAttributeArray.Length > 0)
            {
              var attributeOperationContract = operationContractAttributeArray[0] as OperationContractAttribute;
              if (attributeOperationContract != null)
              {
                string operationContractName = attributeOperationContract.Name;
                // An operation whose OperationContract has no explicit Name is skipped, so it gets
                // no sync context name and its messages carry order number 0.
                if (!string.IsNullOrEmpty(operationContractName))
                {
                  string action = CreateActionName(a_serviceNamespace, a_dictCallbackToContract,
                    a_callbackContractType, operationContractName);
                  // If two services yield the same action, the first sync context name registered
                  // is kept.
                  ATSendOrderActionToSyncContextNameLookup.Add(action, syncContextName);
                }
              }
            }
          }
        } // if
      }
    }

    /// <summary>
    /// Erstellt anhand
    /// 1. Namespace der Service interface
    /// 2. Type des callback-Interfaces
    /// 3. Type des Service oder eines seiner übergeordneten Interfaces
    /// 4. dem Actionnamen des Vertrages
    /// den Vertragsnamen.
    /// </summary>
    private string CreateActionName(string a_serviceNamespace, Dictionary<Type, Type> a_dictCallbackToContract,
      Type a_callbackContractType, string a_actionName)
    {
      // An operation name containing "://" is treated as a complete action and used unchanged.
      if (a_actionName.Contains("://"))
        return a_actionName;

      Type typeContract;
      // Example: namespace "ns", contract type IFoo and operation "Bar" give "ns/IFoo/Bar"; a
      // namespace that already ends in "/" gets no extra slash.
      if (a_dictCallbackToContract.TryGetValue(a_callbackContractType, out typeContract))
      {
        var result = new StringBuilder(a_serviceNamespace);
        if (!a_serviceNamespace.EndsWith("/"))
          result.Append('/');
        result.Append(typeContract.Name);

        if (!typeContract.Name.EndsWith("/"))
          result.Append('/');
        result.Append(a_actionName);

        return result.ToString();
      }

      // A callback interface with no declaring contract in the dictionary gets the bare operation
      // name as its action.
      return a_actionName;
    }

    #endregion
  }
}
