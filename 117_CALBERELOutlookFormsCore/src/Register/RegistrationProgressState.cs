/*
 * Progress states sent by RegisterForms: Running for each step, Finished with a message.
 */
namespace CALBEREL.Outlook.Forms.Core.Register
{
    internal enum RegistrationProgressState
    {
        Running,
        Finished
    }
}
