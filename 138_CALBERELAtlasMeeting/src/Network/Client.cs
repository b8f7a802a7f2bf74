/*
 * Connects to the Meeting service through a contract wrapper resolved from a Unity container, and
 * turns the service's one-way occurrence callbacks into the OccurrenceActivated event. The
 * container constructor registers this instance as the callback object, and Connect opens the
 * session. Server pushes arrive through the explicit IMeetingCallbackContract method, which
 * unwraps the argument and raises the event. Dispose releases the wrapper once.
 */
using System;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Meeting.Network.Contracts;
using CALBEREL.Atlas.Meeting.Network.Dtos.CallbackArgs;
using CALBEREL.Atlas.Meeting.Network.Dtos.Data;
using Unity;

namespace CALBEREL.Atlas.Meeting.Network
{
    public class Client : IClient, IMeetingCallbackContract, IDisposable
    {
        private bool m_disposed;
        private readonly ATContractWrapper<IMeetingContract, IMeetingCallbackContract> m_service;
        private readonly IATLog m_logger;

        protected internal virtual void OnOccurrenceActivated(OccurrenceData a_e)
        {
            // Null occurrences are dropped, so subscribers never receive null.
            if (a_e == null)
            {
                return;    
            }
            
            OccurrenceActivated(this, a_e);
        }

        /// <summary>
        /// Starts with an empty handler so the event can be raised when nothing is subscribed.
        /// </summary>
        public event EventHandler<OccurrenceData> OccurrenceActivated = delegate { };

        public Client(IATLog a_logger = null)
        {
            m_logger = new ATLogSourceHelper(a_logger, () => nameof(Client));
        }

        public Client(IUnityContainer a_container, IATLog a_logger = null) : this(a_logger)
        {
            // Passes this instance as the target for server callbacks.
            m_service = ATContractWrapper<IMeetingContract, IMeetingCallbackContract>.Create(a_container, this);

            if (m_service == null)
            {
                m_logger.ERROR(() => $"Missing service {nameof(IMeetingContract)}");

                throw new ServiceNotResolvedException(typeof(IMeetingContract), typeof(IMeetingCallbackContract));
            }

            m_logger.TRACE(() => "Meeting client created");
        }

        ~Client()
        {
            Dispose(false);
        }

        public void Connect()
        {
            try
            {
                m_service.Interface.Connect();
            }
            catch (Exception e)
            {
                m_logger.ERROR(() => e);
                // Rethrows after logging, keeping the original stack trace.
                throw;
            }
        }

        void IMeetingCallbackContract.OnOccurrenceActivated(OccurrenceActivatedArgs a_args)
        {
            if (a_args == null)
            {
                throw new ArgumentNullException(nameof(a_args));
            }

            OccurrenceData occurrence = a_args.Occurrence;

            m_logger.TRACE(() => $"Occurrence activated (Subject='{occurrence.Subject}', Start='{occurrence.Start}')");

            OnOccurrenceActivated(occurrence);
        }

        public void Dispose()
        {
            Dispose(true);
            // The wrapper is already released, so the finalizer need not run.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool a_disposing)
        {
            if (m_disposed)
            {
                return;
            }

            // Set before releasing the wrapper, so a second Dispose or the finalizer does nothing.
            m_disposed = true;
            m_service.SafeDispose(a_disposing);
        }
    }
}
