namespace CALBEREL.Component.contracts.XpSendDotNet
{
    /// <summary>
    /// Rendering mode names. Client means rendering in Word and Server means server-side rendering;
    /// the names are compared as exact strings.
    /// </summary>
    public static class FaxFormats
    {
        public const string Client = "Client"; // x  FaxCodePage1252.bdf - Word-Rendering
        public const string Server = "Server"; // o  FaxCodePage1252.af - PRW
    } 
}
