// Stand-in for the telephony COM server's event container (a host; on Mono there is no COM to
// create the registered class). It keeps the event id, data, streams and GUIDs given to it. The
// serialized form belongs to the COM server, so the stream members are not supported.
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Telephony
{
    public class TelephonyEventClass : TelephonyEvent, ITelephonyEvent2, ITelephonyEvent
    {
        readonly List<object> m_data = new List<object>();
        readonly List<object> m_streams = new List<object>();
        readonly List<string> m_guids = new List<string>();

        /// <summary>
        /// Language of the texts the component exports.
        /// </summary>
        public int LanguageID { get; set; }

        public enumTelephonyEvents EventID { get; set; }
        public int DataCount => m_data.Count;
        public int StreamCount => m_streams.Count;
        public int GUIDCount => m_guids.Count;
        public int HeaderSize => 0;

        public void GetDataAt(int Index, out object pData) => pData = m_data[Index];
        public void AppendData(object Data) => m_data.Add(Data);
        public void GetStreamAt(int Index, out object ppStream) => ppStream = m_streams[Index];
        public void AppendStream(object pStream) => m_streams.Add(pStream);
        public void GetGUIDAt(int Index, out string pGuid) => pGuid = m_guids[Index];
        public void AppendGUID(string Guid) => m_guids.Add(Guid);

        public ITelephonyEvent this[object Options]
        {
            get
            {
                var clone = new TelephonyEventClass { LanguageID = LanguageID, EventID = EventID };
                clone.m_data.AddRange(m_data);
                clone.m_streams.AddRange(m_streams);
                clone.m_guids.AddRange(m_guids);
                return clone;
            }
        }

        public void GetDebugTrace(short nMode, out string pTrace) => pTrace = $"{EventID} data={DataCount} streams={StreamCount} guids={GUIDCount}";

        public void SerializeOut(object Options, object pStream, out object ppStream, ref object pDataPos) => throw StreamNotSupported();
        public void SerializeIn(object Options, object pStream) => throw StreamNotSupported();
        public void SerializeInHeader(object Options, object pStream, out int pEventCount, out int pDataSize) => throw StreamNotSupported();
        public void EditDataAt(int Index, object newData, object pStream, object DataPos) => throw StreamNotSupported();
        public void EditGUIDAt(int Index, string newGuid, object pStream, object DataPos) => throw StreamNotSupported();

        static NotSupportedException StreamNotSupported() => new NotSupportedException("The serialized telephony event is the COM server's format.");
    }
}
