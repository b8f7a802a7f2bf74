using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.VDir.Contacts.Internal
{
    /// <summary>
    /// Merge writes the changes into the existing a_old instance, so anyone holding that instance
    /// sees the merged values. No replacement object is handed back.
    /// </summary>
    public interface IVDCContactEditServices
    {
        /// <summary>
        /// Create an edit object for a given adapter.
        /// </summary>
        Task<IVDCEdit> GetEditAsync(IVDCAdapter a_adapter);

        /// <summary>
        /// Merge changes made to a selected contact into the given entry.
        /// </summary>
        /// <param name="a_old">contact on which changes are to be done</param>
        /// <param name="a_new">contact with changes</param>
        void Merge(VDCContact a_old, VDCContact a_new);

        void Delete(VDCContact a_deleted);
    }
}
