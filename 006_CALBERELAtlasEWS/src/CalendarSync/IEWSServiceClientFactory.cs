using Microsoft.Exchange.WebServices.Data;

namespace CALBEREL.Atlas.EWS.CalendarSync
{
    /// <summary>
    /// Hands the calendar loaders their Exchange service and the converter for MAPI recurrence data.
    /// </summary>
    public interface IEWSServiceClientFactory
    {
        ExchangeService GetServiceClient();

        IEWSUMSMapiCalConverter GetConverter();
    }
}
