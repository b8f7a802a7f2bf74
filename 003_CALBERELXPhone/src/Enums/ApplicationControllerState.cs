namespace CALBEREL.XPhone.Enums;

/// <summary>
/// Byte-backed with None as 0. Positions fix the values, so new states belong at the end to keep
/// FederationOpenContactRequest at 17.
/// </summary>
public enum ApplicationControllerState : byte
{
    None,
    OpenConfiguration,
    OpenPrincipal,
    OpenDeviceManager,
    Toaster,
    OpenContactCard,
    OpenContactPresenceInfo,
    Exit,
    BringIntoFront,
    ProcessLongRunningExecutionNotification,
    StartTeamPanel,
    ExitTeamPanel,
    ResetActiveForwarding,
    OpenAudioDeviceManager,
    SetActiveConsolidateDevice,
    SetActiveAudioDeviceForConsolidatedDevice,
    SetActiveConsolidatedDeviceWithLastUsedAudioDevice,
    FederationOpenContactRequest,
    OpenNewCallProtectionDialog,
    /// <summary>
    /// Opens the configuration dialog with its pages.
    /// </summary>
    ShowConfigurationDialog,
    /// <summary>
    /// Opens the configuration dialog on the interpreter extension.
    /// </summary>
    SwitchInterpreterLanguage
}
