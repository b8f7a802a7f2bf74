namespace CALBEREL.ClientSDK.Model.Shared
{
    /// <summary>
    /// Tokens of a web API sign-in; TokenExpiresAt is in Unix milliseconds.
    /// </summary>
    public class TokenData
    {
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public long TokenExpiresAt { get; set; }
    }

    /// <summary>
    /// The signed-in user of a web API sign-in.
    /// </summary>
    public class UserData
    {
        public string Guid { get; set; }
    }
}
