/*
 * Supplies a GraphServiceClient and a matching IGraphDataConverter to Graph-using code.
 */
using Microsoft.Graph;
using CALBEREL.XPGraphAPILibrary.Access;
using CALBEREL.Atlas;
using CALBEREL.XPGraphAPILibrary.Delta;

namespace CALBEREL.XPGraphAPILibrary.Graph
{
    public interface IGraphServiceClientFactory
    {
        GraphServiceClient GetServiceClient();

        IGraphDataConverter GetConverter();
    }
}
