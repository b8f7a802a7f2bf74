/*
 * Decision sent by GetRequiredRegistrationAction: remove the forms, publish them, or do nothing.
 */
namespace CALBEREL.Outlook.Forms.Core.Register
{
    internal enum RequiredRegistrationAction
    {
        Unregister,
        Register,
        Nothing
    }
}
