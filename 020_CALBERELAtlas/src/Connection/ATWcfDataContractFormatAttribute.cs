/*
 * Operation behavior attribute that works on both the client and the service side. It removes the
 * operation's DataContractSerializerOperationBehavior and adds an
 * ATWcfDataContractSerializerOperationBehavior carrying AdditionalKnownTypes. The new behavior is
 * built from the operation description alone, so settings held by the removed behavior are not
 * copied.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace CALBEREL.Atlas.Connection
{
  public class ATWcfDataContractFormatAttribute : Attribute, IOperationBehavior
  {
    public Type[] AdditionalKnownTypes { get; set; }

    /// <summary>
    /// With no arguments, params yields an empty array, so no extra types are added.
    /// </summary>
    public ATWcfDataContractFormatAttribute(params Type[] a_additionalKnownTypes)
    {
      AdditionalKnownTypes = a_additionalKnownTypes;
    }

    public void AddBindingParameters(OperationDescription a_description, BindingParameterCollection a_parameters) {}

    public void ApplyClientBehavior(OperationDescription a_description, ClientOperation a_proxy)
    {
      ReplaceDataContractSerializerOperationBehavior(a_description, AdditionalKnownTypes);
    }

    public void ApplyDispatchBehavior(OperationDescription a_description, DispatchOperation a_dispatch)
    {
      ReplaceDataContractSerializerOperationBehavior(a_description, AdditionalKnownTypes);
    }

    public void Validate(OperationDescription a_description) {}

    private static void ReplaceDataContractSerializerOperationBehavior(OperationDescription a_description, Type[] a_additionalKnownTypes)
    {
      // First remove DataContractSerializerOperationBehavior which is configured by default.  
      DataContractSerializerOperationBehavior oldBehavior = a_description.Behaviors.Find<DataContractSerializerOperationBehavior>();
      if (oldBehavior != null)
      {
        a_description.Behaviors.Remove(oldBehavior);
      }

      // Added even when no existing serializer behavior was found.
      a_description.Behaviors.Add(new ATWcfDataContractSerializerOperationBehavior(a_description, a_additionalKnownTypes));
    }
  }
}
