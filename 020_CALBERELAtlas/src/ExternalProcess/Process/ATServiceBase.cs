/*
 * Base class for service implementations that counts each live instance in ATServiceCounter, whose
 * changes drive the host's state machine. Construction adds the instance and hooks the Closed and
 * Faulted events of the current WCF instance context. Either event, or a direct call, runs
 * Dispose, which calls OnDispose once and then removes the instance from the count.
 */
using System;
using System.ServiceModel;

namespace CALBEREL.Atlas.ExternalProcess.Process
{
    public abstract class ATServiceBase : IDisposable
    {
        #region  -----   Protected   -----

        protected bool IsDisposed { get; private set; }

        #endregion -----   Protected   -----

        #region  -----   Constructors   -----

        protected ATServiceBase()
        {
            // Adding raises InstancesChanged, which can move the host from a waiting state to
            // Connected.
            ATServiceCounter.AddInstance(this);
            ObserveCloseEvent();
        }

        #endregion  -----   Constructors   -----

        #region  -----   Public Methods   -----

        public void Dispose()
        {
            try
            {
                if ( IsDisposed )
                {
                    return;
                }
                // Flagged before OnDispose, so a reentrant call from the context events returns
                // early; exceptions from OnDispose are swallowed.
                IsDisposed = true;
                OnDispose();
            }
            catch (Exception) { }
            finally
            {
                // Runs on every call, including repeated ones; removing an absent instance changes
                // nothing but still raises InstancesChanged.
                ATServiceCounter.RemoveInstance(this);
            }
        }

        #endregion  -----   Public Methods   -----

        #region  -----   Protected Methods   -----

        protected abstract void OnDispose();

        #endregion  -----   Protected Methods   -----

        #region  -----   Private Methods   -----

        /// <summary>
        /// We observe the close event of the the service instance context,
        /// because we count the instances manually.
        /// </summary>
        private void ObserveCloseEvent()
        {
            try
            {
                // Needs a current OperationContext. When the object is constructed outside a
                // service call, the failure is only written to the console, and the instance stays
                // counted until Dispose is called directly.
                OperationContext.Current.InstanceContext.Closed -= InstanceContext_Closed;
                OperationContext.Current.InstanceContext.Closed += InstanceContext_Closed;

                OperationContext.Current.InstanceContext.Faulted -= InstanceContext_Faulted;
                OperationContext.Current.InstanceContext.Faulted += InstanceContext_Faulted;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message + e.StackTrace + Environment.StackTrace);
            }
        }

        private void InstanceContext_Faulted(object a_sender, EventArgs a_e)
        {
            this.Dispose();
        }

        private void InstanceContext_Closed(object a_sender, EventArgs a_e)
        {
            this.Dispose();
        }

        #endregion  -----   Private Methods   -----
    }
}
