/*
 * Declares a configuration class that holds no state and whose only constructor does nothing.
 */
using Microsoft.Graph;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Graph;

namespace CALBEREL.XPGraphAPILibrary.Subscriptions
{
    public class GraphSubscriptionConfig
    {
        public GraphSubscriptionConfig()
        {
        }
    }
}
