/*
 * Builds the IMapper from ClientProfile and validates the configuration first, so an unmapped
 * destination member fails here rather than at the first Map call.
 */
using AutoMapper;

namespace CALBEREL.Atlas.Meeting.CltMapping
{
    public class MapperFactory
    {
        public static IMapper Init()
        {
            var configuration = new MapperConfiguration(a_c =>
            {
                a_c.AddProfile<ClientProfile>();
            });

            configuration.AssertConfigurationIsValid();

            return configuration.CreateMapper();
        }
    }
}
