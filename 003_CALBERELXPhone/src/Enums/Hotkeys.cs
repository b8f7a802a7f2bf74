/*
 * Identifiers counting up from 1234, so MakeCall is 1235 and MakeHangup 1247; inserting a member
 * renumbers all later ones.
 */
namespace CALBEREL.XPhone.Enums;

public enum Hotkeys
{
    ActivateWindow = 1234,
    MakeCall,
    AnswerCall,
    DropCall,
    ScreenSharingPresenter,
    HoldCall,
    BlindTransfer,
    Consultation,
    ConsultationConference,
    ShiftNavigationItems,
    SwapHold,
    TeamDeskAvailableNotAvailable,
    TeamDeskWrapUp,
    MakeHangup
}
