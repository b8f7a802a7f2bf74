using System.ServiceModel;
using System.Windows.Interop;

namespace CALBEREL.Atlas.VDir.Contacts.Visualization
{
    /// <summary>
    /// this visualization extenion knows how to show a contact entry
    /// </summary>
    public interface IVDCContactVisualization : IExtension<VDCContact>
    {
        /// <summary>
        /// this method is called to determine if this visualization extension can handle the given contact. the contact must be of the correct type (vdcontact), and it can have application specific values.
        /// </summary>
        bool IsValid(VDCContact a_contact);

        /// <summary>
        /// flags an extensions handling as a generic handling for vdc contacts without special application values.
        /// </summary>
        bool IsGeneric { get; }

        /// <summary>
        /// Says whether this extension supports editing at all. In Show, a_showReadonly only picks
        /// the mode for one call, and null leaves that choice open instead of forcing read only or
        /// editable.
        /// </summary>
        bool CanEdit { get; }

        /// <summary>
        /// this method is called to show the contact to the user.
        /// </summary>
        /// <param name="a_contact">the contact to be shown</param>
        /// <param name="a_parent">the window parent for modal windows</param>
        /// <param name="a_showReadonly">flag indicating if the contact should be shown as read only or if it is editable</param>
        void Show(VDCContact a_contact, IWin32Window a_parent = null, bool? a_showReadonly = null);
    }
}
