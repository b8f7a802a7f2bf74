using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Identity.Client.Extensibility;

namespace CALBEREL.XPGraphAPILibrary
{
    /// <summary>
    /// Authenticates user in embedded WPF browser ActiveX control.
    /// 
    /// Source: https://learn.microsoft.com/de-de/entra/msal/dotnet/advanced/embedded-webui
    /// 
    ///    This flow only supports STA threads because the WebBrowser ActiveX control is COM.
    /// </summary>
    public class EmbeddedBrowserWebUi : ICustomWebUi
    {
        /// <summary>
        /// Default embedded web page window width.
        /// </summary>
        public const int DefaultWindowWidth = 600;

        /// <summary>
        /// Default embedded web page window height.
        /// </summary>
        public const int DefaultWindowHeight = 800;

        readonly Window _owner;
        readonly string _title;
        readonly int _windowWidth;
        readonly int _windowHeight;
        readonly IntPtr _ownerHandle = IntPtr.Zero;



        /// <summary>
        /// Authenticates user in embedded WPF browser ActiveX control.
        /// 
        /// Source: https://learn.microsoft.com/de-de/entra/msal/dotnet/advanced/embedded-webui
        /// </summary>
        /// <param name="owner">Window onto which the new window shall be opened.</param>
        /// <param name="windowWidth">Window width of the new window.</param>
        /// <param name="windowHeight">Window height of the new window.</param>
        /// <exception cref="ArgumentNullException">In the case of an error.</exception>

        public EmbeddedBrowserWebUi(System.Windows.Window owner, int windowWidth = DefaultWindowWidth, int windowHeight = DefaultWindowHeight)
        {
            _owner = owner ?? throw new ArgumentNullException(nameof(owner));
            _windowWidth = windowWidth;
            _windowHeight = windowHeight;
        }


        /// <summary>
        /// Authenticates user in embedded WPF browser ActiveX control.
        /// 
        /// Source: https://learn.microsoft.com/de-de/entra/msal/dotnet/advanced/embedded-webui
        /// </summary>
        /// <param name="windowWidth">Window width of the new window.</param>
        /// <param name="windowHeight">Window height of the new window.</param>

        public EmbeddedBrowserWebUi(int windowWidth = DefaultWindowWidth, int windowHeight = DefaultWindowHeight)
        {
            _owner = null;
            _windowWidth = windowWidth;
            _windowHeight = windowHeight;
        }


        /// <inheritdoc/>
        public Task<Uri> AcquireAuthorizationCodeAsync(Uri authorizationUri, Uri redirectUri, CancellationToken cancellationToken)
        {
            // just keep until we launch the browser control
            var uiRedirectedTcs = new TaskCompletionSource<Uri>();

            // The dialog runs on its own thread because the WebBrowser control is COM and needs an
            // STA thread with a message loop, which a thread-pool caller may not have.
            Thread thread = new Thread(() =>
            {
                new EmbeddedWebUiWindow(authorizationUri, redirectUri, uiRedirectedTcs, cancellationToken)
                {
                    // Size is set before ShowDialog so the window opens at the requested size.
                    Width = _windowWidth,
                    Height = _windowHeight
                }.ShowDialog();
            });

            // The apartment state can only be set before Start, so this call must stay ahead of
            // it.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Join blocks the caller until the dialog closes. The returned task therefore carries
            // only what the window did with uiRedirectedTcs by then.
            thread.Join();
            return uiRedirectedTcs.Task;
        }

    }
}
