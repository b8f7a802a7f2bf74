using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.XPhoneConnector
{
    /// <summary>
    /// Interface for the group ware install component.
    /// </summary>
    [ComVisibleAttribute(true), GuidAttribute("180CF5BA-0AB5-4a22-ACDE-0816DA1C835D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IC4BGroupWareInstall
    {
        /// <summary>
        /// Start the install. Open a dialog with install/uninstall options.
        /// </summary>
        /// <param name="a_options">reserved for future use, set to null</param>
        [DispId(1)]
        void Install([In] object a_options);
    }
}
