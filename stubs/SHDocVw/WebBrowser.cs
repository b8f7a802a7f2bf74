// Stand-in for the Internet Explorer browser control interop (SHDocVw, a host, not served): the browser's
// automation interface, which no browser here implements (so 026 finds no connection point and leaves its
// event sink unadvised), and the browser event interface that 026's WebBrowserEventSink implements.
namespace SHDocVw
{
    /// <summary>
    /// Empty in this stub, unlike the SHDocVw interop's WebBrowser, which carries the browser's
    /// methods and properties such as Navigate and LocationURL.
    /// </summary>
    public interface WebBrowser
    {
    }

    /// <summary>
    /// Declared here without the COM interface GUID and the dispatch IDs that the interop's event
    /// interface carries.
    /// </summary>
    public interface DWebBrowserEvents2
    {
        void StatusTextChange(string a_text);
        void ProgressChange(int a_progress, int a_progressMax);
        void CommandStateChange(int a_command, bool a_enable);
        void DownloadBegin();
        void DownloadComplete();
        void TitleChange(string a_text);
        void PropertyChange(string a_propertyName);
        void BeforeNavigate2(object a_pDisp, ref object a_url, ref object a_flags, ref object a_targetFrameName, ref object a_postData, ref object a_headers, ref bool a_cancel);
        void NewWindow2(ref object a_ppDisp, ref bool a_cancel);
        void NavigateComplete2(object a_pDisp, ref object a_url);
        void DocumentComplete(object a_pDisp, ref object a_url);
        void OnQuit();
        void OnVisible(bool a_visible);
        void OnToolBar(bool a_toolBar);
        void OnMenuBar(bool a_menuBar);
        void OnStatusBar(bool a_statusBar);
        void OnFullScreen(bool a_fullScreen);
        void OnTheaterMode(bool a_theaterMode);
        void WindowSetResizable(bool a_resizable);
        void WindowSetLeft(int a_left);
        void WindowSetTop(int a_top);
        void WindowSetWidth(int a_width);
        void WindowSetHeight(int a_height);
        void WindowClosing(bool a_isChildWindow, ref bool a_cancel);
        void ClientToHostWindow(ref int a_cx, ref int a_cy);
        void SetSecureLockIcon(int a_secureLockIcon);
        void FileDownload(bool a_activeDocument, ref bool a_cancel);
        void NavigateError(object a_pDisp, ref object a_url, ref object a_frame, ref object a_statusCode, ref bool a_cancel);
        void PrintTemplateInstantiation(object a_pDisp);
        void PrintTemplateTeardown(object a_pDisp);
        void UpdatePageStatus(object a_pDisp, ref object a_nPage, ref object a_fDone);
        void PrivacyImpactedStateChange(bool a_bImpacted);
        void NewWindow3(ref object a_ppDisp, ref bool a_cancel, uint a_dwFlags, string a_bstrUrlContext, string a_bstrUrl);
        void SetPhishingFilterStatus(int a_phishingFilterStatus);
        void WindowStateChanged(uint a_dwWindowStateFlags, uint a_dwValidFlagsMask);
        void NewProcess(int a_lCauseFlag, object a_pWb2, ref bool a_cancel);
        void ThirdPartyUrlBlocked(ref object a_url, uint a_dwCount);
        void RedirectXDomainBlocked(object a_pDisp, ref object a_startUrl, ref object a_redirectUrl, ref object a_frame, ref object a_statusCode);
        void BeforeScriptExecute(object a_pDispWindow);
        void WebWorkerStarted(uint a_uniqueId, string a_workerLabel);
        void WebWorkerFinsihed(uint a_uniqueId);
    }
}
