/*
 * A disposable mapping-entry enumerator whose new Current hides the untyped IEnumerator.Current
 * with a typed one.
 */
using System;
using System.Collections;
using System.Windows;
using System.Xml.XPath;

namespace CALBEREL.Atlas.VDir.Mapping
{
    public interface IVDMappingEnumerator : IEnumerator, IDisposable
    {
        new VDMappingEntry Current
        {
            get;
        }
    }
}
