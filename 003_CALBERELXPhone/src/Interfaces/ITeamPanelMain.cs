/*
 * Team panel contract: started flag, read-only DataContext, settable AnimateLeft and AnimateTop
 * doubles.
 */
namespace CALBEREL.XPhone.Interfaces;

public interface ITeamPanelMain
{
    bool TeamPanelIsStarted { get; set; }
    object DataContext { get; }
    double AnimateLeft { get; set; }
    double AnimateTop { get; set; }
}
