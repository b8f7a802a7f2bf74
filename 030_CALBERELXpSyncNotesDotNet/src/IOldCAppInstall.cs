using System.Runtime.InteropServices;

namespace CALBEREL.XpSyncNotesDotNet
{
    /// <summary>
    /// Interface of the older install component (ProgId XpSyncNotes.CAppInstall, class CInstall): Update writes the
    /// XPhone add-in DLLs into the EXTMGR_ADDINS and AddInMenus entries of notes.ini.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IOldCAppInstall
    {
        bool Update();
    }
}
