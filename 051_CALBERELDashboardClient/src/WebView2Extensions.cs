/*
 * Checks for an installed WebView2 runtime and prepares a WPF WebView2 control before use.
 * InitAsync reads per-user registry settings, builds one environment from them, then binds the
 * control to that environment. Both methods log any exception and report failure as false rather
 * than throwing.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Threading.Tasks;

namespace CALBEREL.Dashboard.Client
{
    public static class WebView2Extensions
    {
        public static bool IsWebView2Available()
        {
            try
            {
                // An empty version string and a thrown exception both count as no runtime being
                // available.
                return !string.IsNullOrEmpty(CoreWebView2Environment.GetAvailableBrowserVersionString());
            }
            catch (Exception ex)
            {
                Log.Common.WARNING(ex.ToString());
                return false;
            }
        }

        public static async Task<bool> InitAsync(this WebView2 webView2)
        {
            try
            {
                var bDisableWebSecurity = Atlas.ATRegistryHelper.ReadCurrentUser<bool>("SOFTWARE\\CALBEREL\\Dashboard", "DisableWebSecurity");

                // https://learn.microsoft.com/en-us/microsoft-edge/webview2/get-started/wpf#call-environmentcreateasync-and-ensurecorewebview2async-on-startup
                // https://learn.microsoft.com/en-us/microsoft-edge/webview2/reference/winrt/microsoft_web_webview2_core/corewebview2environmentoptions?view=webview2-1.0.902
                var fixedVersionLocation = Atlas.ATRegistryHelper.ReadCurrentUser<string>("SOFTWARE\\CALBEREL", "WebView2FixedVersionLocation");
                // A missing registry value also fails this check, so a null location makes
                // CreateAsync use the installed runtime instead.
                if (!System.IO.Directory.Exists(fixedVersionLocation))
                {
                    Log.Common.WARNING($"Directory for 'WebView2FixedVersionLocation' does not exist: {fixedVersionLocation}");
                    fixedVersionLocation = null;
                }

                // Can be anywhere (e.g. Environment.SpecialFolder.ApplicationData), null currently gives a weird folder in Documents directory.
                var userDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + $"\\CALBEREL\\WebView2";

                // The options must be complete before CreateAsync, because the environment takes
                // them at creation.
                var webView2Options = new CoreWebView2EnvironmentOptions();
                webView2Options.AllowSingleSignOnUsingOSPrimaryAccount = true;
                if (bDisableWebSecurity)
                {
                    webView2Options.AdditionalBrowserArguments = "--disable-web-security";
                }

                // The environment has to exist before EnsureCoreWebView2Async, which ties the
                // control to it.
                var webView2Environment = await CoreWebView2Environment.CreateAsync(fixedVersionLocation, userDataFolder, webView2Options);
                await webView2.EnsureCoreWebView2Async(webView2Environment);

                // True is reached only after both awaits have finished without an exception.
                return true;
            }
            catch (Exception ex)
            {
                // Any failure during setup ends here, including a registry read or environment
                // creation.
                Log.Common.WARNING(ex.ToString());
                return false;
            }
        }
    }
}
