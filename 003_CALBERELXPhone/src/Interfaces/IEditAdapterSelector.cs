/*
 * Exposes a read-only SelectedAdapter of type IVDCAdapter.
 */
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.XPhone.Interfaces;

public interface IEditAdapterSelector
{
    IVDCAdapter SelectedAdapter { get; }
}
