using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections;
using System.Linq;
using System.Xml.Serialization;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Protrahierter Dispose, MultiDispose auf einem Topobjekt
    /// http://stackoverflow.com/questions/3138760/how-to-call-dispose-on-a-container-and-have-that-propagate-over-all-items-in-th/16156441#16156441
    /// </summary>
    public class ATMultiDispose : ATThreadSafeList<Object>, IDisposable
    {
        /// <summary>
        /// Once set, every later Dispose call, whether from code or the finalizer, returns without
        /// touching the items.
        /// </summary>
        private Boolean m_disposed;

        /// <summary>
        /// Default-Constructor
        /// </summary>
        public ATMultiDispose() : base() { }

        /// <summary>
        /// Constructor mit initialem Collection-Load
        /// </summary>
        /// <param name="a_collection">initiale Itemcollection</param>
        public ATMultiDispose(IEnumerable<Object> a_collection) : base(a_collection) { }

        /// <summary>
        /// Constructor mit initialem Collection-Load
        /// </summary>
        /// <param name="a_collection">initiale Itemcollection</param>
        public ATMultiDispose(params Object[] a_collection) : base((IEnumerable<Object>)a_collection) { }
        
        /// <summary>
        /// Destructor (initial)
        /// </summary>
        ~ATMultiDispose() {
            // Runs only if Dispose was never called, because Dispose suppresses finalization. The
            // children are then handled with a_disposing false.
            Dispose(false);
        }

        /// <summary>Public dispose call</summary>
        public void Dispose() {
            Dispose(true);
            // Suppressed only after the children are handled, so the finalizer stays registered if
            // Dispose(true) throws.
            GC.SuppressFinalize(this);
        }

        /// <summary>Heavy lifting: Child-Diposes</summary>
        protected virtual void Dispose(Boolean a_disposing) {
            // The flag is set before the children are handled, so a child that disposes this
            // container again re-enters as a no-op.
            if(!m_disposed) {
                // mark disposed at all
                m_disposed = true;
                // call internal dispose for from-public disposed Children
                ATCollectionExtensions.SafeDisposeAll(this, a_disposing);
            }
        }
    }


    /// <summary>
    /// Multi-Smart-Dispose-Helperklasse, zentrale SmartDispose-Helperklasse zu ATMultiDispose
    /// </summary>
    public class ATMultiSmartDispose : ATThreadSafeList<Object>, IATSmartDisposable
    {
        /// <summary>
        /// Default-Constructor
        /// </summary>
        public ATMultiSmartDispose() : base() { }

        /// <summary>
        /// Constructor mit initialem Collection-Load
        /// </summary>
        /// <param name="a_collection">initiale Itemcollection</param>
        public ATMultiSmartDispose(IEnumerable<Object> a_collection) : base(a_collection) { }

        /// <summary>
        /// Kaskadiert SmartDispose und nichts anderes
        /// </summary>
        public virtual void SmartDispose() {
            // Von den Details schließen auf das Generelle
            foreach(Object obj in this.ToList()) {
                // Iterates a ToList snapshot, so the list may change during the cascade. Each item
                // has its own try, so one failure does not stop the rest. Items are neither
                // disposed nor removed, and items that are not IATSmartDisposable are skipped.
                try {
                    if(obj is IATSmartDisposable smartDisposable) {
                        smartDisposable.SmartDispose(); // zum Dispose-Zeitpunkt gibt es hier keine wirkliche Gefahr mehr, SmartDispose wird KLARE und DOKUMENTIERTE Effekte haben
                    }
                }
                catch { }
            }
        }
    }
}
