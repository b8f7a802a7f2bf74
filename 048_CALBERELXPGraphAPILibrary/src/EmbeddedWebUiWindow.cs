using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace CALBEREL.XPGraphAPILibrary
{
    /// <summary>
    /// Dialog of EmbeddedBrowserWebUi: shows the sign-in page in a WebBrowser control and hands the URL back
    /// as soon as the browser is sent to the redirect URL (that URL carries the authorization code).
    /// Closing the window, or cancelling, ends the sign-in without a result.
    /// </summary>
    internal class EmbeddedWebUiWindow : Window
    {
        private readonly Uri                       m_redirectUri;
        private readonly TaskCompletionSource<Uri> m_tcs;

        public EmbeddedWebUiWindow(Uri a_authorizationUri, Uri a_redirectUri, TaskCompletionSource<Uri> a_tcs, CancellationToken a_cancellationToken)
        {
            m_redirectUri = a_redirectUri;
            m_tcs         = a_tcs;

            var browser = new WebBrowser();
            browser.Navigating += OnNavigating;
            Content = browser;

            a_cancellationToken.Register(() => Dispatcher.BeginInvoke(new Action(() =>
            {
                m_tcs.TrySetCanceled();
                Close();
            })));
            Closed += (s, e) => m_tcs.TrySetCanceled();
            Loaded += (s, e) => browser.Navigate(a_authorizationUri);
        }

        private void OnNavigating(object a_sender, System.Windows.Navigation.NavigatingCancelEventArgs a_args)
        {
            if (a_args.Uri == null || !a_args.Uri.ToString().StartsWith(m_redirectUri.ToString(), StringComparison.OrdinalIgnoreCase))
                return;

            a_args.Cancel = true;
            m_tcs.TrySetResult(a_args.Uri);
            Close();
        }
    }
}
