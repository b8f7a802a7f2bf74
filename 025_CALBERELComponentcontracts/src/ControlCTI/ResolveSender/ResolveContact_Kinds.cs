/*
 * Three string constants, each equal to its own name and compiled into callers as const.
 */
namespace CALBEREL.Component.contracts.ControlCTI.ResolveSender
{
    public static class ResolveContact_Kinds
    {
       public const string Fax   = "Fax";
       public const string Voice = "Voice";
       public const string Sms   = "Sms";
    }
}
