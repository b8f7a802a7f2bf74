/*
 * Exposes a source's items as a non-generic IList through one call.
 */
using System.Collections;

namespace CALBEREL.Atlas.Model
{
    public interface IATCollectionSource
    {
        IList GetList();
    }
}
