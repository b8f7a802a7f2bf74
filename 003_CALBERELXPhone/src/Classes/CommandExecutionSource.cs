namespace CALBEREL.XPhone.Classes.CommonDeclarations
{
    /// <summary>
    /// Where a command was started; stored in the command data under "CommandExecutionSource".
    /// </summary>
    public enum CommandExecutionSource
    {
        None,
        Default,
        Principal,
        View,
        MainWindow,
        ConversationView,
        TeamPanel,
        MyColleagues,
        CommandContext,
        EventDialog,
        EventToast,
        ReminderDialog,
        FederationContactRequestDialog,
        XPAppointmentViewModel,
        XPCommandToolbarViewModels
    }
}
