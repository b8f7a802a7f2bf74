/*
 * Wraps the Lync SDK's BeginPublishContactInformation/EndPublishContactInformation pair on Self in
 * Task-returning extension methods, so callers can await a presence publish instead of handling
 * IAsyncResult callbacks. Both overloads go through Task.Factory.FromAsync, whose task completes
 * when EndPublishContactInformation returns and faults if it throws.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Lync.Model;

namespace CALBEREL.Dashboard.Client.SkypeClientSync
{
  public static class LyncSDKExtensions
  {
    /// <summary>
    /// Builds a two-entry dictionary from the availability and the activity string, so only those
    /// two fields are published.
    /// </summary>
    public static Task PublishContactInformationAsync( this Self a_self, ContactAvailability a_availability, string a_activity ) {
      return Task.Factory.FromAsync<Dictionary<PublishableContactInformationType, object>>( (a_dictionary, a_asyncCallback, a_state) => a_self.BeginPublishContactInformation( a_dictionary, a_asyncCallback, a_state ), (asyncResult) => a_self.EndPublishContactInformation( asyncResult ),
        new Dictionary<PublishableContactInformationType, object>()
        {
          { PublishableContactInformationType.Availability, a_availability },
          { PublishableContactInformationType.Activity, a_activity }
        }, null );
    }

    /// <summary>
    /// Publishes whatever entries the caller supplies; the dictionary is passed straight to
    /// BeginPublishContactInformation.
    /// </summary>
    public static Task PublishContactInformationAsync( this Self a_self, Dictionary<PublishableContactInformationType, object> a_contactInformation ) {
      return Task.Factory.FromAsync<Dictionary<PublishableContactInformationType, object>>( (a_dictionary, a_asyncCallback, a_state) => a_self.BeginPublishContactInformation( a_dictionary, a_asyncCallback, a_state ), (asyncResult) => a_self.EndPublishContactInformation( asyncResult ),
        a_contactInformation, null );
    }
  }
}
