using CALBEREL.Nephele.ContactsByXPhone.Proto;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// The error of a contacts cloud service response as the VDir's result error.
    /// </summary>
    internal static class VDServiceErrorExtensions
    {
        public static VDResultError FromErrorResponse(this ErrorResponse a_error)
        {
            return new VDResultError { Type = a_error.Type, Title = a_error.Title, Details = a_error.Details };
        }
    }
}
