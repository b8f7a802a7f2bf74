/*
 * Service behavior attribute that installs a ServiceThrottlingBehavior only when the service
 * description has none, leaving any existing throttling behavior untouched. Each limit takes the
 * matching property when it is positive, otherwise a default scaled by processor count.
 */
using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace CALBEREL.Atlas.Connection
{
  public class ATWcfServiceThrottlingAttribute : Attribute, IServiceBehavior
  {
    /// <summary>
    /// On 4 processors the defaults are 128 calls, 400 sessions and 528 instances, the instance
    /// limit being calls plus sessions.
    /// </summary>
    public static readonly Int32 DefaultMaxConcurrentCalls = ( 32 * Environment.ProcessorCount );
    public static readonly Int32 DefaultMaxConcurrentSessions = ( 100 * Environment.ProcessorCount );
    public static readonly Int32 DefaultMaxConcurrentInstances = DefaultMaxConcurrentCalls + DefaultMaxConcurrentSessions;
    public Int32 MaxConcurrentCalls { get; set; }
    public Int32 MaxConcurrentInstances { get; set; }
    public Int32 MaxConcurrentSessions { get; set; }

    public void Validate(ServiceDescription a_serviceDescription, ServiceHostBase a_serviceHostBase) {}

    public void AddBindingParameters(ServiceDescription a_serviceDescription, ServiceHostBase a_serviceHostBase, Collection<ServiceEndpoint> a_endpoints, BindingParameterCollection a_bindingParameters) {}

    public void ApplyDispatchBehavior(System.ServiceModel.Description.ServiceDescription a_serviceDescription, System.ServiceModel.ServiceHostBase a_serviceHostBase)
    {
      ServiceThrottlingBehavior serviceThrottlingBehavior = a_serviceDescription.Behaviors.Find<ServiceThrottlingBehavior>();
      if (serviceThrottlingBehavior == null)
      {
          a_serviceDescription.Behaviors.Add( GetConfiguredServiceThrottlingBehavior() );
      }
    }

    private ServiceThrottlingBehavior GetConfiguredServiceThrottlingBehavior()
    {
      // Zero, the value of an unset property, and negative values both fall back to the defaults.
      // For example, MaxConcurrentCalls = -1 gives 32 times the processor count.
      ServiceThrottlingBehavior behavior = new ServiceThrottlingBehavior
      {
        MaxConcurrentCalls = MaxConcurrentCalls > 0 ? MaxConcurrentCalls : DefaultMaxConcurrentCalls,
        MaxConcurrentInstances = MaxConcurrentInstances > 0 ? MaxConcurrentInstances : DefaultMaxConcurrentInstances,
        MaxConcurrentSessions = MaxConcurrentSessions > 0 ? MaxConcurrentSessions : DefaultMaxConcurrentSessions
      };
      return behavior;
    }
  }
}
