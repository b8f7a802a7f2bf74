/*
 * Defines the request and reply shapes and the result codes for signing in by account name and
 * password, by passcode, by desktop token or by refresh token, and for renewing refresh tokens.
 * The types hold only auto-properties and no logic. The outer class contains nothing but nested
 * types, so every name is qualified through it, for example
 * AuthenticationService.AuthenticateRequest. Each reply pairs a result enum with the data it
 * returns.
 */
namespace CALBEREL.ClientSDK.Model
{
    public class AuthenticationService
    {
        public enum AuthenticationResult
        {
            /// <summary>
            /// Succeeded is 0, the default value of the enum, so a reply whose Result is never
            /// assigned reports success.
            /// </summary>
            Succeeded,
            Failed,
            TooManyLoginAttempts,
            InvalidCredentials,
            RefreshTokenInvalid,
            XphoneDesktopTokenInvalid,
            PasscodeInvalid
        }

        public enum AuthenticationAdminResult
        {
            Succeeded,
            Failed,
            NotAllowed,
        }

        public enum AddOrUpdateRefreshTokenResult
        {
            Succeeded,
            Failed,
            /// <summary>
            /// The explicit 100 leaves a gap after Failed (1). An integer from 2 to 99 cast to this
            /// enum still yields a value, but it matches no named member.
            /// </summary>
            UserNotFound = 100,
        }

        public enum CheckAndUpdateRefreshTokenResult
        {
            Succeeded,
            Failed,
            /// <summary>
            /// Uses the same 0, 1, 100 numbering as AddOrUpdateRefreshTokenResult, but the two
            /// enums are distinct types. A value passing between them must be converted by number
            /// or by name.
            /// </summary>
            UserNotFound = 100,
        }

        public enum UpdateTokenDataResult
        {
            Succeeded,
            Failed,
            /// <summary>
            /// RefreshTokenInvalid is 2, since this enum has no gap in its numbering.
            /// </summary>
            RefreshTokenInvalid
        }

        public class AuthenticateRequest
        {
            public string AccountName { get; set; }
            public string Password { get; set; }
        }

        public class AuthenticateReply
        {
            public AuthenticationResult Result { get; set; }
            /// <summary>
            /// SessionGuid, TokenData and UserData have no initializer, so they are null unless
            /// assigned, whatever Result holds.
            /// </summary>
            public string SessionGuid { get; set; }
            public Model.Shared.TokenData TokenData { get; set; }
            public Model.Shared.UserData UserData { get; set; }
        }

        public class AuthenticateWithPasscodeRequest
        {
            public string AccountName { get; set; }
            public string Password { get; set; }
            /// <summary>
            /// Carries the two credentials of AuthenticateRequest plus Passcode, but as a separate
            /// type rather than a subclass, so code taking one does not accept the other.
            /// </summary>
            public string Passcode { get; set; }
        }

        public class AuthenticateAdminRequest
        {
            public string AccountName { get; set; }
            public string Password { get; set; }
        }

        public class AuthenticateAdminReply
        {
            /// <summary>
            /// AuthenticationAdminResult has NotAllowed (2), which has no counterpart in
            /// AuthenticationResult.
            /// </summary>
            public AuthenticationAdminResult Result { get; set; }
            public string SessionGuid { get; set; }
            public Model.Shared.TokenData TokenData { get; set; }
            public Model.Shared.UserData UserData { get; set; }
        }

        public class AuthenticateByXphoneDesktopTokenRequest
        {
            public string XphoneDesktopToken { get; set; }
        }

        public class UpdateTokenDataRequest
        {
            public string RefreshToken { get; set; }
        }

        public class UpdateTokenDataReply
        {
            public UpdateTokenDataResult Result { get; set; }
            /// <summary>
            /// The token data here is named NewTokenData, while the authenticate replies name
            /// theirs TokenData.
            /// </summary>
            public Model.Shared.TokenData NewTokenData { get; set; }
        }

        public class AuthenticateByRefreshTokenRequest
        {
            public string RefreshToken { get; set; }
        }

        public class AuthenticateByRefreshTokenRequestInternal
        {
            public string RefreshToken { get; set; }
            /// <summary>
            /// Adds UserGuid and SessionGuid to the single RefreshToken that
            /// AuthenticateByRefreshTokenRequest carries.
            /// </summary>
            public string UserGuid { get; set; }
            public string SessionGuid { get; set; }
        }

        public class AddOrUpdateRefreshTokenRequestInternal
        {
            public string RefreshToken { get; set; }
            public int Lifetime { get; set; }
        }

        public class AddOrUpdateRefreshTokenReplyInternal
        {
            public AddOrUpdateRefreshTokenResult Result { get; set; }
        }

        public class CheckAndUpdateRefreshTokenRequestInternal
        {
            /// <summary>
            /// Carries the token being replaced and its replacement together, with Lifetime, in one
            /// request.
            /// </summary>
            public string OldRefreshToken { get; set; }
            public string NewRefreshToken { get; set; }
            public int Lifetime { get; set; }
        }

        public class CheckAndUpdateRefreshTokenReplyInternal
        {
            public CheckAndUpdateRefreshTokenResult Result { get; set; }
        }
    }
}
