// Stand-in for the Office core type library (office.dll, not served): the host's list of loaded COM add-ins.
// The host (Outlook, Word) keeps the add-ins as data: ProgId and the automation object the add-in exposes,
// on which other add-ins call methods late-bound. Guids as in the add-ins' own embedded copy.
namespace Microsoft.Office.Core {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    [ComImport]
    [Guid("000C033A-0000-0000-C000-000000000046")]
    public interface COMAddIn : _IMsoDispObj {
        string ProgId { get; }
        object Object { get; set; }
    }

    [ComImport]
    [Guid("000C0339-0000-0000-C000-000000000046")]
    public interface COMAddIns : _IMsoDispObj, IEnumerable {
        COMAddIn Item([In] ref object Index);
        int Count { get; }
    }

    /// <summary>One loaded add-in as the host holds it.</summary>
    public class COMAddInEntry : COMAddIn {
        public string ProgId { get; set; }
        public object Object { get; set; }
    }

    /// <summary>The host's add-in list; Item is 1-based like the Office collections.</summary>
    public class COMAddInList : COMAddIns {
        private readonly List<COMAddIn> m_addIns = new List<COMAddIn>();

        public void Add(COMAddIn a_addIn) {
            m_addIns.Add(a_addIn);
        }

        public COMAddIn Item(ref object Index) {
            return m_addIns[Convert.ToInt32(Index) - 1];
        }

        public int Count {
            get { return m_addIns.Count; }
        }

        public IEnumerator GetEnumerator() {
            return m_addIns.GetEnumerator();
        }
    }
}
