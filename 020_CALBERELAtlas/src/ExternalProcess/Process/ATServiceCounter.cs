/*
 * Tracks the live service instances in a static list and notifies subscribers after each add or
 * remove. ATServiceBase adds and removes itself, and the host state machine reads GetInstances
 * from its InstancesChanged handler to choose between Connected and waiting for shutdown.
 */
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.ExternalProcess.Process
{
    public static class ATServiceCounter
    {
        #region -----   Public   -----

        public static int GetInstances()
        {
            lock ( s_lock )
            {
                return serviceInstances.Count;
            }
        }

        #endregion  -----   Public   -----

        #region -----   Internal   -----

        internal static void AddInstance( object a_serviceInstance )
        {
            lock ( s_lock )
            {
                // Duplicates are detected with Equals, so adding the same instance twice counts it
                // once, although the event still fires.
                if ( !serviceInstances.Contains( a_serviceInstance ) )
                {
                    serviceInstances.Add( a_serviceInstance );
                }
            }
            // Raised after s_lock is released, so handlers run without holding it and read the
            // count through GetInstances.
            RaiseInstanceChanged();
        }

        internal static void RemoveInstance( object a_serviceInstance)
        {
            lock ( s_lock )
            {
                if ( serviceInstances.Contains( a_serviceInstance ) )
                {
                    serviceInstances.Remove( a_serviceInstance );
                }
            }
            RaiseInstanceChanged();
        }

        #endregion  -----   Internal   -----

        #region -----   Private   -----

        static void RaiseInstanceChanged()
        {
            try
            {
                // The sender is null because the class is static. Exceptions from handlers are
                // swallowed, and a throwing handler stops the handlers after it in the invocation
                // list.
                EventHandler tempInstanceChanged = InstancesChanged;
                if ( tempInstanceChanged != null )
                {
                    tempInstanceChanged(null, EventArgs.Empty);
                }
            }
            catch (Exception)
            {

            }
        }

        private static readonly Object s_lock = new Object();
        private static readonly List<object> serviceInstances = new List<object>();

        #endregion  -----   Private   -----

        #region -----   Events   -----

        public static event EventHandler InstancesChanged;

        #endregion  -----   Events   -----
    }
}
