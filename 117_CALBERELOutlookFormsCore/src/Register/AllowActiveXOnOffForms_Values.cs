/*
 * Numeric values of the AllowActiveXOnOffForms setting that RegisterForms reads, overrides and
 * restores.
 */
namespace CALBEREL.Outlook.Forms.Core.Register
{
    internal enum AllowActiveXOnOffForms_Values
    {
        Only_load_controls_that_are_in_the_following_list = 0,
        Allow_only_safe_controls = 1,
        Allow_all_ActiveX_controls = 2
    }
}
