using System.Security.Principal;

namespace CALBEREL.Atlas.Mapi
{
    /// <summary>
    /// Voraussetzungen für MAPI im Client: der Prozess darf nicht unter dem Systemkonto laufen.
    /// </summary>
    public static class ATMAPIRequirements
    {
        public enum Result { Success, FailFatal }

        public enum ResultCode { RunOutsideSystemAccount }

        public class ResultDescription
        {
            public ResultCode Code { get; set; }
            public string Message { get; set; }
        }

        public static bool IsSystem()
        {
            // WindowsIdentity holds a token handle; the using block releases it after the check.
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                return identity.IsSystem;
            }
        }

        /// <summary>
        /// On Success a_description is left as passed in. Only on FailFatal is it replaced, with
        /// code RunOutsideSystemAccount, so read it only after a FailFatal result.
        /// </summary>
        public static Result Assert(ref ResultDescription a_description)
        {
            if (!IsSystem())
            {
                return Result.Success;
            }
            a_description = new ResultDescription { Code = ResultCode.RunOutsideSystemAccount, Message = "MAPI cannot run under the system account" };
            return Result.FailFatal;
        }
    }
}
