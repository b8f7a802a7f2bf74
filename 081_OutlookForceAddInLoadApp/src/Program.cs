namespace Outlook.ForceAddInLoad.App
{
    internal class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        /// <param name="a_args">Arguments passed by the parent process</param>
        private static void Main(string[] a_args)
        {
            // An empty ProgId makes the constructor fall back to the default add-in; the
            // command-line arguments are never passed on.
            new SetAddInInfos(string.Empty);
        }
    }
}
