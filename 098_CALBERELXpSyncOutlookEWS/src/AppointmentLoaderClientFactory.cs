/*
 * Holds the objects the EWS calendar loader needs: an Exchange service client set from outside
 * through ServiceClient, and one calendar converter built in the constructor. GetServiceClient and
 * GetConverter simply hand back these stored instances.
 */
using CALBEREL.Atlas.EWS;
using CALBEREL.Atlas.EWS.CalendarSync;
using CALBEREL.Atlas.Log;
using Microsoft.Exchange.WebServices.Data;

namespace CALBEREL.XpSyncOutlookEWS
{
    internal class AppointmentLoaderClientFactory : IEWSServiceClientFactory
    {
        public AppointmentLoaderClientFactory(IATLog a_logger)
        {
            IATLog logger = (a_logger != null) ? a_logger : Log.EWSOutlookSync;
            // The converter is built once, with the given logger or the module log, and the same
            // instance is returned by every GetConverter call.
            m_calendarConverter = new CalendarSync.EWSUMSMapiCalConverter(logger);
        }

        //-------------------------------------------------------------------------
        public Microsoft.Exchange.WebServices.Data.ExchangeService ServiceClient
        {
            get
            {
                return this.m_serviceClient;
            }
            // Until this setter runs, both ServiceClient and GetServiceClient return null; the
            // factory never creates a client itself.
            set
            {
                this.m_serviceClient = value;
            }
        }

        //-------------------------------------------------------------------------
        public Microsoft.Exchange.WebServices.Data.ExchangeService GetServiceClient()
        {
            return this.m_serviceClient;
        }

        //-------------------------------------------------------------------------
        public IEWSUMSMapiCalConverter GetConverter()
        {
            return m_calendarConverter;
        }
        protected readonly IATLog _logger;

        protected Microsoft.Exchange.WebServices.Data.ExchangeService m_serviceClient;
        protected readonly IEWSUMSMapiCalConverter m_calendarConverter;
    }
}
