// Stand-in for the Black Ice printer driver's capture control (COM, a host, not served; ProgID
// BIPRNDRV.BiPrnDrvCtrl.1). No print job is ever captured, so no event is raised: StartCapture keeps the
// printer name and flags, and the connection point keeps the event sinks advised to it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace BIPRNDRV
{
    [ComVisible(true)]
    [ProgId("BIPRNDRV.BiPrnDrvCtrl.1")]
    public class BiPrnDrvCtrl : IConnectionPointContainer
    {
        private readonly EventConnectionPoint m_events;

        public BiPrnDrvCtrl()
        {
            m_events = new EventConnectionPoint(this);
        }

        public string CapturedPrinterName { get; private set; }

        public int CaptureFlags { get; private set; }

        /// <summary>The sinks advised for the driver events, by cookie.</summary>
        public IReadOnlyDictionary<int, object> Sinks => m_events.Sinks;

        /// <summary>Returns 0 (started).</summary>
        public int StartCapture(string a_printerName, int a_flags)
        {
            CapturedPrinterName = a_printerName;
            CaptureFlags = a_flags;
            return 0;
        }

        public void StopCapture()
        {
            CapturedPrinterName = null;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints a_enum)
        {
            throw new NotSupportedException();
        }

        /// <summary>Every event interface id is answered with the one event connection point.</summary>
        public void FindConnectionPoint(ref Guid a_riid, out IConnectionPoint a_connectionPoint)
        {
            m_events.InterfaceId = a_riid;
            a_connectionPoint = m_events;
        }

        private sealed class EventConnectionPoint : IConnectionPoint
        {
            private readonly BiPrnDrvCtrl m_owner;
            internal readonly Dictionary<int, object> Sinks = new Dictionary<int, object>();
            private int m_nextCookie;
            internal Guid InterfaceId;

            internal EventConnectionPoint(BiPrnDrvCtrl a_owner)
            {
                m_owner = a_owner;
            }

            public void GetConnectionInterface(out Guid a_iid) => a_iid = InterfaceId;

            public void GetConnectionPointContainer(out IConnectionPointContainer a_container) => a_container = m_owner;

            public void Advise(object a_sink, out int a_cookie)
            {
                a_cookie = ++m_nextCookie;
                Sinks[a_cookie] = a_sink;
            }

            public void Unadvise(int a_cookie) => Sinks.Remove(a_cookie);

            public void EnumConnections(out IEnumConnections a_enum) => throw new NotSupportedException();
        }
    }
}
