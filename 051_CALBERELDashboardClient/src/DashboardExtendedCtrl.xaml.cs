/*
 * Hosts a WebView2 browser that shows a web dashboard for a contact, a call or a search
 * definition, and passes messages both ways between that page and the desktop host. Config sets
 * the base URL, culture, client tag and an optional identity-token factory. The Search overloads
 * build a query string on that URL, append an idt token and set WebView.Source; two of them skip
 * navigation when the URL equals the last one used. The page answers with JSON-array web messages,
 * which WebMessageReceived dispatches by name to search results, logging, close prevention, client
 * messages and action execution. Outgoing messages are posted at once when the page DOM has
 * loaded, or queued until DOMContentLoaded; the queue and the readiness signal are reset on every
 * navigation. Disposal raises Disposing, releases DOM waiters with false and disposes the WebView,
 * and DispatchDispose moves it onto the UI thread.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Dashboard.Actions;
using CALBEREL.DashboardLibrary;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CALBEREL.Dashboard.Client
{

  /// <summary>
  /// Interaction logic for DashboardExtendedCtrl.xaml
  /// </summary>
  public partial class DashboardExtendedCtrl : UserControl, IWindowExternalSupport
  {
    private static readonly IATLog Log = CALBEREL.Dashboard.Log.Common;
    /// <summary>
    /// Set by Config. The CtxContact and string Search overloads throw InvalidOperationException
    /// while it is false; the DBSearchDefinition overload does not check it.
    /// </summary>
    private bool m_isConfigured = false;
    private bool m_disposed = false;
    private Task<bool> m_initTask;
    /// <summary>
    /// Identity-token factory from Config. AddUrlIdentityToken calls it each time a URL is built,
    /// and Dispose clears it so later builds add no token.
    /// </summary>
    private Func<string> m_createIdentityToken;  // Define the field to hold the delegate


    /// <summary>
    /// Per-instance id written into trace and navigation log lines so messages from several
    /// controls can be told apart.
    /// </summary>
    private readonly Guid m_dashboardControlId = Guid.NewGuid();

    /// <summary>
    /// Full URL last assigned to WebView.Source, identity token included. Two Search overloads and
    /// IsDataCurrentlyLoaded compare against it ordinally to avoid reloading the same page.
    /// </summary>
    private string m_lastNavigatedUrl = string.Empty;

    /// <summary>
    /// Completed at most once by the initialization handler: true when CoreWebView2 is usable,
    /// false when initialization failed. It is never reset, so IsWebViewReady answers from that
    /// first outcome for the rest of the control's life.
    /// </summary>
    private readonly TaskCompletionSource<bool> m_webViewReady = new TaskCompletionSource<bool>();
    /// <summary>
    /// Readiness of the current page's DOM. NavigationStarting completes the old instance with
    /// false and installs a fresh one, DOMContentLoaded completes it with true, and Dispose
    /// completes it with false; the swap is why the field is not readonly.
    /// </summary>
    private TaskCompletionSource<bool> m_htmlDomReady = new TaskCompletionSource<bool>();
    /// <summary>
    /// JSON messages posted before the DOM was ready. DOMContentLoaded delivers them in FIFO order
    /// and NavigationStarting discards them, so a queued message waits for at most one page load.
    /// </summary>
    private readonly Queue<string> m_pendingMessages = new Queue<string>();



    /// <summary>
    /// Contact data passed to Search; BuildDashboardUrl reads ID, CallNo and Displayname from it.
    /// </summary>
    public class CtxContact
    {
      public string ID;
      public string CallNo;
      public string Displayname;
      public string EMail;

      public override string ToString()
      {
        return $"CtxContact - ID: {ID} CallNo: {CallNo} Displayname: {Displayname} EMail: {EMail}";
      }
    }

    /// <summary>
    /// Call data with upper-case JSON names. State holds an OR of the bit constants below, so
    /// OUTGOING|CONNECTED is 0x05, which ToString prints as State: 0x5.
    /// </summary>
    public class CtxCall
    {
      [JsonProperty("GUID")]
      public string Guid;
      [JsonProperty("CALLEDNO")]
      public string CalledNo;
      [JsonProperty("CALLNO")]
      public string CallNo;
      [JsonProperty("DISPLAYNAME")]
      public string DisplayName;
      [JsonProperty("REDIRECTCALLNO")]
      public string RedirectCallNo;
      [JsonProperty("REDIRECTDISPLAYNAME")]
      public string RedirectDisplayName;
      [JsonProperty("DURATION")]
      public string Duration;
      [JsonProperty("STATE")]
      public int State;
      [JsonProperty("TIME")]
      public DateTime Time;

      /// <summary>
      /// Each constant is a distinct power of two, so any set of them can be combined in State
      /// without overlap.
      /// </summary>
      public const int OUTGOING = 0x01;
      public const int RINGING = 0x02;
      public const int CONNECTED = 0x04;
      public const int INTERNAL = 0x08;
      public const int SOFTPHONE = 0x10;
      public const int CONFERENCE = 0x20;
      public const int CONFERENCE_DIALIN = 0x40;
      public const int ANYDEVICE = 0x80;

      public override string ToString()
      {
        return $"CtxCall - CalledNo: {CalledNo} CallNo: {CallNo} DisplayName: {DisplayName} RedirectCallNo: {RedirectCallNo} RedirectDisplayName: {RedirectDisplayName} Duration: {Duration} State: 0x{State:X} Time: {Time}";
      }
    }

    /// <summary>
    /// Bits of CtxCall.State as the client sets them; the first ones are CtxCall's constants.
    /// </summary>
    [Flags]
    public enum CtxCallState
    {
      Outgoing = CtxCall.OUTGOING,
      Ringing = CtxCall.RINGING,
      Call = CtxCall.CONNECTED,
      UcExtern = CtxCall.INTERNAL,
      Softphone = CtxCall.SOFTPHONE,
      InConference = CtxCall.CONFERENCE,
      ConferenceDialIn = CtxCall.CONFERENCE_DIALIN,
      Cti = CtxCall.ANYDEVICE,
      /// <summary>
      /// These extra bits start at 0x100, above all eight CtxCall constants, so they can be OR-ed
      /// with them; Outgoing|Disconnected is 0x101.
      /// </summary>
      Disconnected = 0x100,
      Wrongnr = 0x200,
      WaitingForSecondCall = 0x400
    }

    /// <summary>
    /// BuildDashboardUrl uses only Email, which it adds as the user parameter when it is non-empty.
    /// </summary>
    public class CtxUser
    {
      public string Email;

      public override string ToString()
      {
        return "CtxUser - Email: " + Email;
      }
    }

    /// <summary>
    /// The handler is subscribed before initialization starts, so a quick completion cannot be
    /// missed. InitWebView2 is not awaited, so the constructor returns before WebView2 is ready.
    /// </summary>
    public DashboardExtendedCtrl()
    {
      InitializeComponent();

      WebView.CoreWebView2InitializationCompleted += WebView_CoreWebView2InitializationCompleted;
      InitWebView2();

      Log.TRACE("DashboardExtendedCtrl Instance-ID {0} is created.", m_dashboardControlId);

    }

    /// <summary>
    /// async void, so the constructor does not wait for it; success or failure is handled in the
    /// initialization-completed handler.
    /// </summary>
    private async void InitWebView2()
    {
      await WebView.InitAsync();
    }

    /// <summary>
    /// Runs when WebView2 initialization ends, and does nothing for a control that was disposed in
    /// the meantime. On failure it logs, completes m_webViewReady with false so waiters stop
    /// waiting, and raises Error. On success it hooks the page events and hides the status bar
    /// before completing m_webViewReady with true, so code resumed by that completion finds the
    /// handlers attached.
    /// </summary>
    private void WebView_CoreWebView2InitializationCompleted(object a_sender, CoreWebView2InitializationCompletedEventArgs a_e)
    {
      try
      {
        if(m_disposed)
          return;

        if(!a_e.IsSuccess)
        {
          Log.ERROR(a_e.InitializationException);
          m_webViewReady.TrySetResult(false);

          Error?.Invoke(this, new DashboardErrorEventArgs(DashboardErrorEventArgs.ErrorType.WebView2, a_e.InitializationException));
          return;
        }

        WebView.CoreWebView2.WebMessageReceived += WebMessageReceived;
        WebView.CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;
        WebView.CoreWebView2.FrameNavigationStarting += CoreWebView2_FrameNavigationStarting;
        WebView.CoreWebView2.NavigationStarting += CoreWebView2_NavigationStarting;
        WebView.CoreWebView2.DOMContentLoaded += CoreWebView2_DOMContentLoaded;

        WebView.CoreWebView2.Settings.IsStatusBarEnabled = false;

        m_webViewReady.TrySetResult(true);
      }
      catch(Exception e)
      {
        Log.ERROR(e);
      }
    }

    /// <summary>
    /// For every frame navigation, allows the dashboard's own origin (scheme and host taken from
    /// URL) as an additional frame ancestor. When URL cannot be parsed, the navigation goes ahead
    /// without it.
    /// </summary>
    private void CoreWebView2_FrameNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
    {
      if(!TryGetHostWithScheme(out var l_hostWithScheme))
        return;

      Log.INFO("WebView.CoreWebView2.FrameNavigationStarting URL set to: '{0}'", l_hostWithScheme);
      e.AdditionalAllowedFrameAncestors = l_hostWithScheme;
    }

    /// <summary>
    /// A new top-level navigation invalidates the previous page. The URI is logged with its idt
    /// value masked, queued messages are dropped, and a fresh readiness task tracks the new page.
    /// </summary>
    private void CoreWebView2_NavigationStarting(object a_sender, CoreWebView2NavigationStartingEventArgs a_e)
    {
      Log.INFO($"NavigationStarting - URI: {MaskIdentityToken(a_e.Uri)} - DashboardControlId: {m_dashboardControlId}");

      m_pendingMessages.Clear();
      // Completing the old task with false before replacing it wakes anyone waiting on it;
      // otherwise it would stay pending, since DOMContentLoaded only completes the current
      // instance.
      m_htmlDomReady.TrySetResult(false);

      m_htmlDomReady = new TaskCompletionSource<bool>();
    }

    /// <summary>
    /// Marks the page ready first, so any later PostMessageWhenReadyAsync posts directly instead of
    /// queuing, then delivers the queued messages in the order they were enqueued.
    /// </summary>
    private void CoreWebView2_DOMContentLoaded(object a_sender, CoreWebView2DOMContentLoadedEventArgs a_e)
    {
      Log.INFO($"DOMContentLoaded - DashboardControlId: {m_dashboardControlId}");
      m_htmlDomReady.TrySetResult(true);

      while (m_pendingMessages.Count > 0)
      {
        var l_queuedMessage = m_pendingMessages.Dequeue();

        Log.INFO($"DOMContentLoaded - Delivering queued message - {m_dashboardControlId}");
        WebView.CoreWebView2.PostWebMessageAsJson(l_queuedMessage);
      }
    }

    private bool TryGetHostWithScheme(out string hostWithScheme)
    {
      hostWithScheme = string.Empty;
      
      try 
      {
        var l_uri = new Uri(URL);
        hostWithScheme = l_uri.Scheme + "://" + l_uri.Host; 
      }
      catch(Exception l_e)
      {
        Log.ERROR("Failed to get the host with scheme from '{0}'. WebView.CoreWebView2.FrameNavigationStarting was not set: {1}", URL, l_e);
      }
      return !string.IsNullOrWhiteSpace(hostWithScheme);
    }

    /// <summary>
    /// A URI ending in /Dashboard/DebugInfo is left unhandled, so WebView2 opens it itself. Every
    /// other request is marked handled, so no WebView2 window appears, and it is handed to
    /// Process.Start only if, after "§§§" is replaced by "#", it parses as an absolute http or
    /// https URI.
    /// </summary>
    private void CoreWebView2_NewWindowRequested(object a_sender, CoreWebView2NewWindowRequestedEventArgs a_e)
    {
      try
      {
        
        if(!a_e.Uri.EndsWith("/Dashboard/DebugInfo"))
        {
          a_e.Handled = true;

          if(!Uri.TryCreate(a_e.Uri.Replace("§§§", "#"), UriKind.Absolute, out Uri l_target) ||
             (l_target.Scheme != Uri.UriSchemeHttp && l_target.Scheme != Uri.UriSchemeHttps))
          {
            Log.ERROR("Not opening new window for url with unsupported scheme: " + a_e.Uri);
            return;
          }

          System.Diagnostics.Process.Start(l_target.AbsoluteUri);
          Log.INFO("Opened new (default) browser window for url: " + a_e.Uri);
        }
      }
      catch(Exception)
      {
        Log.ERROR("Unable to add handle mouseup on external link: " + a_e.Uri);
      }
    }

    /// <summary>
    /// Page messages are JSON arrays: the first element names the command and the rest are
    /// positional arguments, e.g. ["ExecAction", app, action, param, data, onSuccess, onError,
    /// timeout]. A null eighth element becomes timeout 0, which ExecAction replaces with its
    /// default. Unrecognized names are ignored.
    /// </summary>
    private void WebMessageReceived(object a_sender, CoreWebView2WebMessageReceivedEventArgs a_messageArgs)
    {
      // Indexing the dynamic JArray yields JValues whose .Value is the raw JSON value, so integers
      // arrive as long, matching LogDebugInfo's long parameter.
      dynamic l_msg = JsonConvert.DeserializeObject(a_messageArgs.WebMessageAsJson);

      switch(l_msg[0].ToString())
      {
        case "SearchCompleted":
          SearchCompleted(l_msg[1].Value);
          break;
        case "LogDebugInfo":
          LogDebugInfo(l_msg[1].Value, l_msg[2].Value);
          break;
        case "PreventClose":
          HandlePreventClose();
          break;
        case "ClientMessage":
          HandleClientMessage(l_msg[1].Value);
          break;
        case "ExecAction":
          ExecAction(l_msg[1].Value, l_msg[2].Value, l_msg[3].Value, l_msg[4].Value, l_msg[5].Value, l_msg[6].Value, l_msg[7].Value != null ? (int)l_msg[7].Value : 0);
          break;
        case "OnSizeChanged":
          OnSizeChanged();
          break;
      }
    }

    protected override void OnInitialized(EventArgs a_args)
    {
      base.OnInitialized(a_args);
    }

    /// <summary>
    /// These raise the public events for the page callbacks and do nothing when no handler is
    /// attached.
    /// </summary>
    public virtual void OnFound(FoundEventArgs a_e)
    {
      Found?.Invoke(this, a_e);
    }

    public virtual void OnNotFound(EventArgs a_e)
    {
      NotFound?.Invoke(this, a_e);
    }

    public virtual void OnPreventClose(EventArgs a_e)
    {
      PreventClose?.Invoke(this, a_e);
    }

    //  This method returns the response of the first handler that has handled the message and set the handled flag (in a_e.Handled).
    //  The returned value is either empty (string.Empty), when the message has no reply or - when changed through a hanlder, - the result of the argument object a_e.Response
    public virtual string OnClientMessageReceived(ClientMessageReceivedEventArgs a_e)
    {
      // Handlers are called one by one rather than through the event, so a handler that throws is
      // skipped silently and the rest still run. All handlers share a_e, and once one has set
      // Handled, later ones can no longer change the captured response.
      var l_invokationList = ClientMessageReceived?.GetInvocationList();
      string l_response = null;
      bool l_handled = false;

      if(l_invokationList!=null)
      {
        foreach(var clMsgReceivedDelIt in l_invokationList)
        {
          try
          {
            ((EventHandler<ClientMessageReceivedEventArgs>)clMsgReceivedDelIt)(this, a_e);
            if(a_e.Handled && !l_handled)
            {
              l_handled = true;
              l_response = a_e.Response;
            }
          }
          catch
          {
          }
        }
      }

      // Fallback when no handler supplied a response. A parsable Request or AsyncRequest becomes a
      // Response with Data cleared and State Success for a handled Request, Pending for a handled
      // AsyncRequest, or Failed if nobody handled it. An Event yields an empty string. Any other
      // type, or a message that does not parse, leaves the result null.
      if(l_response == null && a_e.TryParseMessage(out ClientMessage l_message))
      {
        switch(l_message.Type)
        {
          case CALBEREL.Dashboard.Client.ClientMessage.CommandType.Request:
          case CALBEREL.Dashboard.Client.ClientMessage.CommandType.AsyncRequest:
          {
            var l_requestType = l_message.Type;
            l_message.Data = null;
            l_message.Type = CALBEREL.Dashboard.Client.ClientMessage.CommandType.Response;
            l_message.State = l_handled ? (l_requestType == CALBEREL.Dashboard.Client.ClientMessage.CommandType.AsyncRequest ? CALBEREL.Dashboard.Client.ClientMessage.CommandState.Pending : CALBEREL.Dashboard.Client.ClientMessage.CommandState.Success) : CALBEREL.Dashboard.Client.ClientMessage.CommandState.Failed;
            l_message.TrySerialize(out l_response);
          }
          break;

          case CALBEREL.Dashboard.Client.ClientMessage.CommandType.Event:
          {
            l_response = string.Empty;
          }
          break;
        }
      }

      return l_response;
    }

    /// <summary>
    /// Must precede the CtxContact and string Search overloads. An empty culture falls back to the
    /// current UI culture. An unknown culture name makes the CultureInfo constructor throw after
    /// m_isConfigured and URL are already set.
    /// </summary>
    public void Config(string a_url, string a_culture, string a_clientTag, Func<string> a_createIdentityToken = null)
    {
      m_isConfigured = true;
      URL = a_url;
      Culture = string.IsNullOrEmpty(a_culture) ? CultureInfo.CurrentUICulture : new CultureInfo(a_culture);
      ClientTag = a_clientTag;
      m_createIdentityToken = a_createIdentityToken;
      Log.TRACE(() => "URL: " + a_url + ", Dashboard.Client: " + a_clientTag);
    }

    /// <summary>
    /// Percent-encodes a query value, so "a b&amp;c" becomes "a%20b%26c". Null or empty gives an
    /// empty string, and if escaping throws the value is returned unescaped.
    /// </summary>
    private static string EscapeString(string a_data)
    {
      if(string.IsNullOrEmpty(a_data))
        return string.Empty;

      try
      {
        return Uri.EscapeDataString(a_data);
      }
      catch
      {
        // ignore any error here
      }
      return a_data;
    }

    /// <summary>
    /// Hides the identity token in logged URLs: the value after ?idt= or &amp;idt=, up to the next
    /// &amp;, becomes ***. For example "?a=1&amp;idt=xyz&amp;b=2" turns into
    /// "?a=1&amp;idt=***&amp;b=2".
    /// </summary>
    private static string MaskIdentityToken(string a_url)
    {
      if(string.IsNullOrEmpty(a_url))
        return a_url;

      return Regex.Replace(a_url, "([?&]idt=)[^&]*", "$1***");
    }

    public string URL { get; set; }

    public CultureInfo Culture { get; set; }

    public string ClientTag {get; set; }

    public event FoundEventHandler Found;

    public event EventHandler NotFound;

    public event EventHandler PreventClose;

    public event EventHandler<ClientMessageReceivedEventArgs> ClientMessageReceived;

    public event EventHandler Disposing;

    public event EventHandler<DashboardErrorEventArgs> Error;

    /// <summary>
    /// Contains no await, so the returned task is already complete. The message is posted at once
    /// when the current page's DOM is ready and queued for DOMContentLoaded otherwise.
    /// </summary>
    private async Task PostMessageWhenReadyAsync(string a_jsonMessage)
    {
      if(IsHtmlDomReady())
      {
        // CoreWebView2 is set here: the DOM can only be marked ready by DOMContentLoaded, which is
        // hooked only after initialization succeeded.
        WebView.CoreWebView2.PostWebMessageAsJson(a_jsonMessage);
        return;
      }

      EnqueueForLaterProcessing(a_jsonMessage);
    }

    private bool IsHtmlDomReady()
    {
      // Reads the field once so both checks use the same instance even if NavigationStarting
      // replaces it. Result is read only after IsCompleted, so it never blocks.
      var l_tcs = m_htmlDomReady;

      return l_tcs.Task.IsCompleted == true && l_tcs.Task.Result == true;
    }

    private void EnqueueForLaterProcessing(string a_jsonMessage)
    {
      Log.INFO($"PostMessageWhenReadyAsync - Page not ready, queuing message - {m_dashboardControlId}");
      m_pendingMessages.Enqueue(a_jsonMessage);
    }


    /// <summary>
    /// Sends a host message to the page as {"ClientMessage": "&lt;base64&gt;"}, with the text's
    /// bytes in Encoding.Default, so the page has to decode with that same encoding. Always returns
    /// an empty string; delivery waits for the DOM when needed.
    /// </summary>
    public string ClientMessage(string a_message)
    {
      string l_request = "{ \"ClientMessage\": \"" + Convert.ToBase64String(Encoding.Default.GetBytes(a_message)) + "\" }";
      PostMessageWhenReadyAsync(l_request);
      return "";
    }

    //  Search(DBSearchDefinition)
    // ---------------------------


    public void Search(DBSearchDefinition a_search, int a_debug = 0)
    {
      // Each item adds numbered ID, EmailAddress, Phone and DisplayName parameters. The number
      // advances only for items that added something, so items {ID:"a"}, {}, {EMail:"b"} give
      // ?ID1=a&EmailAddress2=b. This overload does not check that Config was called.
      StringBuilder l_url = new StringBuilder();
      l_url.Append(URL);
      int _id_ = 1;
      string l_sep = "?";

      if (a_search.Items != null)
      {
        foreach (var l_item in a_search.Items)
        {
          bool l_isValid = false;
          if (!string.IsNullOrEmpty(l_item.ID))
          {
            l_url.Append(l_sep);
            l_url.AppendFormat("ID{0}={1}", _id_, EscapeString(l_item.ID));
            l_sep = "&";
            l_isValid = true;
          }

          if (!string.IsNullOrEmpty(l_item.EMail))
          {
            l_url.Append(l_sep);
            l_url.AppendFormat("EmailAddress{0}={1}", _id_, EscapeString(l_item.EMail));
            l_sep = "&";
            l_isValid = true;
          }

          if (!string.IsNullOrEmpty(l_item.CallNo))
          {
            l_url.Append(l_sep);
            l_url.AppendFormat("Phone{0}={1}", _id_, EscapeString(l_item.CallNo));
            l_sep = "&";
            l_isValid = true;
          }

          if (!string.IsNullOrEmpty(l_item.DisplayName))
          {
            l_url.Append(l_sep);
            l_url.AppendFormat("DisplayName{0}={1}", _id_, EscapeString(l_item.DisplayName));
            l_sep = "&";
            l_isValid = true;
          }

          if (l_isValid)
            _id_++;
        }
      }


      // AddCallContextToUrl starts every pair with '&'. If nothing came before it, the first '&'
      // at l_lengthBefore is overwritten with '?', so URL&CallNo=1 becomes URL?CallNo=1.
      if (a_search.CallContext != null)
      {
        int l_lengthBefore = l_url.Length;
        AddCallContextToUrl(a_search.CallContext.Value, l_url);
        if (l_url.Length > l_lengthBefore && l_sep == "?")
        {
          l_url[l_lengthBefore] = '?';
          l_sep = "&";
        }
      }


      if (!string.IsNullOrEmpty(a_search.EMail))
      {
        l_url.Append(l_sep);
        l_url.AppendFormat("User={0}", EscapeString(a_search.EMail));
        l_sep = "&";
      }

      if (!string.IsNullOrEmpty(a_search.Language))
      {
        l_url.Append(l_sep);
        l_url.AppendFormat("lang={0}", EscapeString(a_search.Language));
        l_sep = "&";
      }

      if (!string.IsNullOrEmpty(ClientTag))
      {
        l_url.Append(l_sep);
        l_url.AppendFormat("Client={0}", EscapeString(ClientTag));
        l_sep = "&";
      }

      if (a_debug != 0)
      {
        l_url.Append(l_sep);
        l_url.AppendFormat("debug={0}", a_debug);
        l_sep = "&";
      }

      string l_finalUrl = l_url.ToString();
      // The token is appended last and is part of the compared URL, so if the factory returns a
      // different token on each call, every search navigates again.
      AddUrlIdentityToken(ref l_finalUrl, ref l_sep);
      Log.TRACE(() => "Search URL: " + MaskIdentityToken(l_finalUrl));
      
      if (!string.IsNullOrEmpty(m_lastNavigatedUrl) && string.CompareOrdinal(m_lastNavigatedUrl, l_finalUrl) == 0)
      {
        Log.TRACE("Search: URL has not changed: URL: {0}", MaskIdentityToken(l_finalUrl));
        return;
      }

      // Setting Source starts navigation, which fires NavigationStarting and drops messages queued
      // for the previous page. m_lastNavigatedUrl is updated only after Source is set.
      WebView.Source = new Uri(l_finalUrl);
      m_lastNavigatedUrl = l_finalUrl;
      LogLastDashboardUrl(m_lastNavigatedUrl);
    }

    /// <summary>
    /// Appends only the string fields that are neither null nor whitespace, plus State and Time
    /// when they have values. Time uses the round-trip "o" format, with fractional seconds and
    /// offset information.
    /// </summary>
    private void AddCallContextToUrl(DBCallContext a_callContext, StringBuilder a_sb)
    {
      if (!string.IsNullOrWhiteSpace(a_callContext.CalledEMail))
      {
        AddCallContextItem("CalledEmail", a_callContext.CalledEMail, a_sb);
      }

      if (!string.IsNullOrWhiteSpace(a_callContext.CalledNo))
      {
        AddCallContextItem("CalledNo", a_callContext.CalledNo, a_sb);
      }

      if (!string.IsNullOrWhiteSpace(a_callContext.CallNo))
      {
        AddCallContextItem("CallNo", a_callContext.CallNo, a_sb);
      }

      if (!string.IsNullOrWhiteSpace(a_callContext.DisplayName))
      {
        AddCallContextItem("DisplayName", a_callContext.DisplayName, a_sb);
      }

      if (!string.IsNullOrWhiteSpace(a_callContext.Duration))
      {
        AddCallContextItem("Duration", a_callContext.Duration, a_sb);
      }

      if (!string.IsNullOrWhiteSpace(a_callContext.RedirectCallNo))
      {
        AddCallContextItem("RedirectCallNo", a_callContext.RedirectCallNo, a_sb);
      }

      if (!string.IsNullOrWhiteSpace(a_callContext.RedirectDisplayName))
      {
        AddCallContextItem("RedirectDisplayName", a_callContext.RedirectDisplayName, a_sb);
      }

      if (!string.IsNullOrWhiteSpace(a_callContext.RedirectType))
      {
        AddCallContextItem("RedirectType", a_callContext.RedirectType, a_sb);
      }

      if (a_callContext.State != null)
      {
        AddCallContextItem("State", a_callContext.State.Value.ToString(), a_sb);
      }

      if (a_callContext.Time != null)
      {
        AddCallContextItem("Time", a_callContext.Time.Value.ToString("o"), a_sb); //ISO 8601 Format
      }
    }

    /// <summary>
    /// Always prefixes the pair with '&amp;'; the DBSearchDefinition Search turns the first one
    /// into '?' when needed.
    /// </summary>
    private void AddCallContextItem(string a_name, string a_value, StringBuilder a_sb)
    {
      a_sb.Append("&");
      a_sb.AppendFormat("{0}={1}", a_name, EscapeString(a_value));
    }

    /// <summary>
    /// Builds the URL that Search(CtxContact…) would produce with debug off and reports whether it
    /// equals the last navigated URL, so a page opened with debug=1 never matches. The
    /// identity-token factory is called here too.
    /// </summary>
    public bool IsDataCurrentlyLoaded(CtxContact a_contact, CtxUser a_user = null, CtxCall a_call = null, string a_language = null)
    {
      string l_url = BuildDashboardUrl(a_contact, a_user, a_call, a_language, false);

      if (!string.IsNullOrEmpty(m_lastNavigatedUrl) && string.CompareOrdinal(m_lastNavigatedUrl, l_url) == 0)
      {
        Log.TRACE("Search: URL has not changed: URL: {0}", MaskIdentityToken(m_lastNavigatedUrl));
        return true;
      }

      return false;
    }

    //  Search(Contact, User, call, language)
    // ---------------------------------------

    public void Search(CtxContact a_contact, CtxUser a_user = null, CtxCall a_call = null, string a_language = null, bool a_debugEnabled = false)
    {
      if (!m_isConfigured)
        throw new InvalidOperationException("DashboardCtrl is not configured, call Config() method before Search");

      string l_url = BuildDashboardUrl(a_contact, a_user, a_call, a_language, a_debugEnabled);

      Log.TRACE(() => "Search URL: " + MaskIdentityToken(l_url));

      if (!string.IsNullOrEmpty(m_lastNavigatedUrl) && string.CompareOrdinal(m_lastNavigatedUrl, l_url) == 0)
      {
        Log.TRACE("Search: URL has not changed: URL: {0}", MaskIdentityToken(m_lastNavigatedUrl));
        return;
      }

      WebView.Source = new Uri(l_url);
      m_lastNavigatedUrl = l_url;
      LogLastDashboardUrl(m_lastNavigatedUrl);
    }

    /// <summary>
    /// A running separator gives the first parameter '?' and later ones '&amp;'. Contact fields use
    /// index 1 (ID1, Phone1, DisplayName1). For a non-null call, State and Time are always added
    /// even when the call carries no other data: State as a decimal number (OUTGOING|RINGING gives
    /// State=3) and Time in round-trip format.
    /// </summary>
    private string BuildDashboardUrl(CtxContact a_contact, CtxUser a_user = null, CtxCall a_call = null, string a_language = null, bool a_debugEnabled = false)
    {
      string l_url = URL;
      string l_sep = "?";

      if (a_contact != null)
      {
        if (!string.IsNullOrEmpty(a_contact.ID))
        {
          l_url = l_url + l_sep + "ID1=" + EscapeString(a_contact.ID);
          l_sep = "&";
        }

        if (!string.IsNullOrEmpty(a_contact.CallNo))
        {
          l_url = l_url + l_sep + "Phone1=" + EscapeString(a_contact.CallNo);
          l_sep = "&";
        }

        if (!string.IsNullOrEmpty(a_contact.Displayname))
        {
          l_url = l_url + l_sep + "DisplayName1=" + EscapeString(a_contact.Displayname);
          l_sep = "&";
        }
      }

      if (a_call != null)
      {
        if (!string.IsNullOrEmpty(a_call.CallNo))
        {
          l_url = l_url + l_sep + "CallNo=" + EscapeString(a_call.CallNo);
          l_sep = "&";
        }

        if (!string.IsNullOrEmpty(a_call.CalledNo))
        {
          l_url = l_url + l_sep + "CalledNo=" + EscapeString(a_call.CalledNo);
          l_sep = "&";
        }

        if (!string.IsNullOrEmpty(a_call.DisplayName))
        {
          l_url = l_url + l_sep + "DisplayName=" + EscapeString(a_call.DisplayName);
          l_sep = "&";
        }

        if (!string.IsNullOrEmpty(a_call.RedirectCallNo))
        {
          l_url = l_url + l_sep + "RedirectCallNo=" + EscapeString(a_call.RedirectCallNo);
          l_sep = "&";
        }

        if (!string.IsNullOrEmpty(a_call.RedirectDisplayName))
        {
          l_url = l_url + l_sep + "RedirectDisplayName=" + EscapeString(a_call.RedirectDisplayName);
          l_sep = "&";
        }

        if (!string.IsNullOrEmpty(a_call.Duration))
        {
          l_url = l_url + l_sep + "Duration=" + EscapeString(a_call.Duration);
          l_sep = "&";
        }

        l_url = l_url + l_sep + "State=" + EscapeString(string.Format("{0}", a_call.State));
        l_sep = "&";

        l_url = l_url + l_sep + "Time=" + EscapeString(a_call.Time.ToString("o")); //ISO 8601 Format
        l_sep = "&";
      }

      if (a_user != null && !string.IsNullOrEmpty(a_user.Email))
      {
        l_url = l_url + l_sep + "user=" + EscapeString(a_user.Email);
        l_sep = "&";
      }

      if (!string.IsNullOrEmpty(a_language))
      {
        l_url = l_url + l_sep + "lang=" + EscapeString(a_language);
        l_sep = "&";
      }

      if (!string.IsNullOrEmpty(ClientTag))
      {
        l_url = l_url + l_sep + "Client=" + EscapeString(ClientTag);
        l_sep = "&";
      }

      if (a_debugEnabled)
      {
        l_url = l_url + l_sep + "debug=1";
        l_sep = "&";
      }

      AddUrlIdentityToken(ref l_url, ref l_sep);
      Log.TRACE(() => "Search URL: " + MaskIdentityToken(l_url));
      return l_url;
    }

    /// <summary>
    /// When a_aUrl is given, it is appended to URL as-is, without escaping, and the ID, phone, name
    /// and language parameters are skipped. The phone goes out as WorkPhone1. This overload always
    /// navigates, without comparing against the last URL.
    /// </summary>
    public void Search(string a_id, string a_callNo, string a_displayname, string a_aUrl, string a_language = null, bool a_debugEnabled = false)
    {
      if (!m_isConfigured)
        throw new InvalidOperationException("DashboardCtrl is not configured, please call Config method before Search");

      // The check passes whenever URL is set, so with a configured URL all three search values may
      // be empty.
      if (string.IsNullOrEmpty(a_id) && string.IsNullOrEmpty(a_callNo) && string.IsNullOrEmpty(a_displayname) && string.IsNullOrEmpty(URL))
        throw new ArgumentOutOfRangeException("At least one parameter must not be empty or null");

      string l_url = URL;
      string l_sep = "?";
      if (!string.IsNullOrEmpty(a_aUrl))
      {
        l_url = l_url + a_aUrl;
      }
      else
      {
        if (!string.IsNullOrEmpty(a_id))
        {
          l_url = l_url + l_sep + "ID1=" + EscapeString(a_id);
          l_sep = "&";
        }

        if (!string.IsNullOrEmpty(a_callNo))
        {
          l_url = l_url + l_sep + "WorkPhone1=" + EscapeString(a_callNo);
          l_sep = "&";
        }

        if (!string.IsNullOrEmpty(a_displayname))
        {
          l_url = l_url + l_sep + "DisplayName1=" + EscapeString(a_displayname);
          l_sep = "&";
        }

        if (!string.IsNullOrEmpty(a_language))
        {
          l_url = l_url + l_sep + "lang=" + EscapeString(a_language);
          l_sep = "&";
        }
      }

      if (!string.IsNullOrEmpty(ClientTag))
      {
        l_url = l_url + l_sep + "Client=" + EscapeString(ClientTag);
        l_sep = "&";
      }

      if (a_debugEnabled)
      {
        l_url = l_url + l_sep + "debug=1";
        l_sep = "&";
      }
      // Appended with a literal '&' and without updating l_sep.
      l_url += "&STATE=TEST";

      AddUrlIdentityToken(ref l_url, ref l_sep);
      Log.TRACE(() => "Search URL: " + MaskIdentityToken(l_url));

      WebView.Source = new Uri(l_url);

      m_lastNavigatedUrl = l_url;
      LogLastDashboardUrl(m_lastNavigatedUrl);
    }

    /// <summary>
    /// Runs only when debug logging is enabled. It overwrites DashboardUrl.txt in a Log folder
    /// under local application data with the masked URL; failures, such as a missing folder, are
    /// ignored.
    /// </summary>
    private static void LogLastDashboardUrl(string a_url)
    {
      if (!CALBEREL.Dashboard.Log.IsDebugLevelEnabled)
        return;

      try
      {
        File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\CALBEREL\\Log", "DashboardUrl.txt"), MaskIdentityToken(a_url));
      }
      catch { }
    }

    /// <summary>
    /// Runs the page's showContact function with the index written into the script text. Because it
    /// is async void, the caller learns of neither completion nor errors.
    /// </summary>
    public async void SelectContact(int a_index)
    {
      await WebView.ExecuteScriptAsync($"showContact({a_index})");
    }

    public void OnSizeChanged(EventArgs a_args)
    {
    }

    /// <summary>
    /// Asks the factory for a fresh token on each call, appends it as idt and advances the caller's
    /// separator. Nothing is added when the URL is blank, no factory was configured, or the token
    /// is blank.
    /// </summary>
    private void AddUrlIdentityToken(ref string a_url, ref string a_sep)
    {
      if (string.IsNullOrWhiteSpace(a_url) || m_createIdentityToken == null)
        return;

      string l_identityToken = m_createIdentityToken();
      if (string.IsNullOrWhiteSpace(l_identityToken))
        return;

      a_url = a_url + a_sep + "idt=" + EscapeString(l_identityToken);
      a_sep = "&";
    }

    /// <summary>
    /// A non-empty JSON array of contacts raises Found. An empty array, JSON null or unparsable
    /// input raises NotFound; a deserialization error is first logged with the raw JSON.
    /// </summary>
    public void SearchCompleted(string a_json)
    {
      try
      {
        // receive array of  contact informations
        List<DashboardContact> l_foundList = JsonConvert.DeserializeObject<List<DashboardContact>>(a_json);


        // are there any informations?
        if((l_foundList != null) && (l_foundList.Count > 0))
        {
          // send event
          OnFound(new FoundEventArgs(null, l_foundList));
        }
        else
        {
          OnNotFound(EventArgs.Empty);
        }
      }
      catch(Exception e)
      {
        Log.ERROR("Error in WindowExternal.SearchCompleted: " + e.Message + " with json: " + a_json);
        Log.TRACE(e);

        OnNotFound(EventArgs.Empty);
      }
    }

    public void LogDebugInfo(string a_msg, long a_status)
    {
      // Status 0 adds " (failed)", 1 adds " (success)", and any other value adds no suffix.
      Log.INFO(a_msg + (a_status == 0 ? " (failed)" : a_status == 1 ? " (success)" : "") );
    }

    public void HandlePreventClose()
    {
      OnPreventClose(EventArgs.Empty);
    }

    /// <summary>
    /// The handlers compute the response before waiting for WebView2. It is then sent back
    /// base64-encoded in the same envelope as ClientMessage, with null sent as empty. If
    /// initialization failed, the reply is dropped and an error is logged.
    /// </summary>
    public async void HandleClientMessage(string a_message)
    {
      string l_response = OnClientMessageReceived(new ClientMessageReceivedEventArgs(a_message));

      if(await IsWebViewReady())
      {
        string l_result = "{ \"ClientMessage\": \"" + Convert.ToBase64String(Encoding.Default.GetBytes(l_response ?? string.Empty)) + "\" }";
        await PostMessageWhenReadyAsync(l_result);
      }
      else
      {
        Log.ERROR($"HandleClientMessage - CoreWebView2 is null: {(WebView.CoreWebView2 == null)} or initialization failed, message was not delivered");
      }
    }

    private async Task<bool> IsWebViewReady()
    {
      // Waits until initialization has ended; false when it failed or CoreWebView2 is no longer
      // present.
      return await m_webViewReady.Task && (WebView.CoreWebView2 != null);
    }

    /// <summary>
    /// Looks up an executor by application and action id and runs it on a thread-pool task, with a
    /// timeout in milliseconds where 0 means 600000 (10 minutes). The await resumes on the context
    /// that received the page message. Results are posted straight to CoreWebView2, bypassing the
    /// ready queue, as {"ExecAction": {"success"|"error": {handler, resultBase64}}}, and only when
    /// the matching handler name is non-empty.
    /// </summary>
    public async void ExecAction(string a_applicationId, string a_actionId, string a_param, string a_data, string a_successHandlerName, string a_errorHandlerName, int a_timeout)
    {
      ActionFactory l_executorFactory = new ActionFactory();
      IDashboardActionExecutor l_executor = l_executorFactory.GetActionExecutor(a_applicationId, a_actionId);
      var l_requestTimeout = a_timeout == 0 ? 600000 : a_timeout;

      if(l_executor != null)
      {
        var l_isInvokeWithoutTimeout = false;
        var l_actionExecuted = false;
        Exception l_invokeWithTimeoutException = null;
        try
        {
          Task<DashboardActionExecutorResult> l_task = Task<DashboardActionExecutorResult>.Factory.StartNew(() =>
          {
            Log.INFO("Starting action APPLICATIONID: " + a_applicationId + ", ACTIONID: " + a_actionId + ", PARAM: " + a_param + ", DATA: " + a_data + " ");
            return l_executor.Execute(a_param, a_data, l_requestTimeout);
          });

          await l_task;
          l_actionExecuted = true;

          // Ok sends the executor's Response. TimeOut sends "Timeout exceeded!" with the timeout
          // and any response text. Every other state sends an error text naming both ids.
          if(l_task.IsCompleted && l_task.Result.State == DashboardActionExecutorResult.StateKind.Ok)
          {
            if(!string.IsNullOrEmpty(a_successHandlerName))
              WebView.CoreWebView2.PostWebMessageAsJson("{ \"ExecAction\": { \"success\": { \"handler\": \"" + a_successHandlerName + "\", \"resultBase64\": \"" + Convert.ToBase64String(Encoding.Default.GetBytes(l_task.Result.Response)) + "\" }}}");

            Log.INFO("Successfully executed  APPLICATIONID: " + a_applicationId + ", ACTIONID: " + a_actionId);
          }
          else if(!l_task.IsCompleted || l_task.Result.State == DashboardActionExecutorResult.StateKind.TimeOut)
          {
            if(!string.IsNullOrEmpty(a_errorHandlerName))
              WebView.CoreWebView2.PostWebMessageAsJson("{ \"ExecAction\": { \"error\": { \"handler\": \"" + a_errorHandlerName + "\", \"resultBase64\": \"" + Convert.ToBase64String(Encoding.Default.GetBytes(string.Format("Timeout exceeded! ({0}ms)\n{1}",l_requestTimeout, l_task.Result.Response))) + "\" }}}");

            Log.ERROR("Timeout for APPLICATIONID: " + a_applicationId + ", ACTIONID: " + a_actionId);
          }
          else
          {
            if(!string.IsNullOrEmpty(a_errorHandlerName))
              WebView.CoreWebView2.PostWebMessageAsJson("{ \"ExecAction\": { \"error\": { \"handler\": \"" + a_errorHandlerName + "\", \"resultBase64\": \"" + Convert.ToBase64String(Encoding.Default.GetBytes(string.Format("Error executing APPLICATIONID: {0}, ACTIONID: {1}, ERROR: {2}", a_applicationId, a_actionId, l_task.Result.Response))) + "\" }}}");

            Log.ERROR("Error executing APPLICATIONID: " + a_applicationId + ", ACTIONID: " + a_actionId + ", ERROR: " + l_task.Result.Response);
          }
        }
        catch(Exception l_ex)
        {
          // An exception before the action finished, for example one thrown by Execute, triggers
          // the fallback below. One raised after it, such as a failed post, is only traced.
          l_invokeWithTimeoutException = l_ex;
          l_isInvokeWithoutTimeout = !l_actionExecuted;
          if(l_actionExecuted) Log.TRACE(l_ex);
        }

        // The fallback calls the Execute overload without a timeout or return value. When it
        // completes, the success handler receives an empty resultBase64.
        if(l_isInvokeWithoutTimeout)
        {
          try
          {
            Log.ERROR("Error executing APPLICATIONID: " + a_applicationId + ", ACTIONID: " + a_actionId + ", ERROR: " + l_invokeWithTimeoutException.Message + ", retry with Execute without return value and timeout");
            Task l_task = Task.Factory.StartNew(() =>
            {
              Log.INFO("Starting action APPLICATIONID: " + a_applicationId + ", ACTIONID: " + a_actionId + ", PARAM: " + a_param + ", DATA: " + a_data + " ");
              l_executor.Execute(a_param, a_data);                              
            });

            await l_task;

            if(l_task.IsCompleted)
            {
              if(!string.IsNullOrEmpty(a_successHandlerName))
                WebView.CoreWebView2.PostWebMessageAsJson("{ \"ExecAction\": { \"success\": { \"handler\": \"" + a_successHandlerName + "\", \"resultBase64\": \"\" }}}");

              Log.INFO("Successfully executed  APPLICATIONID: " + a_applicationId + ", ACTIONID: " + a_actionId);
            }
            else if(!l_task.IsCompleted)
            {
              if(!string.IsNullOrEmpty(a_errorHandlerName))
                WebView.CoreWebView2.PostWebMessageAsJson("{ \"ExecAction\": { \"error\": { \"handler\": \"" + a_errorHandlerName + "\", \"resultBase64\": \"" + Convert.ToBase64String(Encoding.Default.GetBytes(string.Format("Timeout exceeded! ({0}ms)\n", l_requestTimeout))) + "\" }}}");

              Log.ERROR("Timeout for APPLICATIONID: " + a_applicationId + ", ACTIONID: " + a_actionId);
            }
            else
            {
              if(!string.IsNullOrEmpty(a_errorHandlerName))
                WebView.CoreWebView2.PostWebMessageAsJson("{ \"ExecAction\": { \"error\": { \"handler\": \"" + a_errorHandlerName + "\", \"resultBase64\": \"" + Convert.ToBase64String(Encoding.Default.GetBytes(string.Format("Error executing APPLICATIONID: {0}, ACTIONID: {1}, ERROR: {2}", a_applicationId, a_actionId, "error occured"))) + "\" }}}");

              Log.ERROR("Error executing APPLICATIONID: " + a_applicationId + ", ACTIONID: " + a_actionId);
            }
          }
          catch (Exception l_ex)
          {
            Log.ERROR("Error executing APPLICATIONID: " + a_applicationId + ", ACTIONID: " + a_actionId + ", ERROR: " + l_ex.Message);
            Log.TRACE(l_ex);
          }
        }
      }
      else
      {
        Log.ERROR("No action found for APPLICATIONID: " + a_applicationId + ", ACTIONID: " + a_actionId);
      }
    }

    /// <summary>
    /// Page-triggered size change, forwarded with null arguments.
    /// </summary>
    public void OnSizeChanged()
    {
      OnSizeChanged(null);
    }

    #region IDisposable Support

    /// <summary>
    /// Runs the managed cleanup once and tells the GC the finalizer is no longer needed.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// m_disposed makes this idempotent, and the initialization handler checks it too. Managed
    /// cleanup runs only from Dispose: Disposing is raised first while the WebView is still alive,
    /// then the token factory is dropped, DOM waiters get false, two page handlers are detached and
    /// the WebView is disposed, with exceptions swallowed. From the finalizer only the flag is set.
    /// </summary>
    protected virtual void Dispose(bool a_disposing)
    {
      if (m_disposed)
        return;

      m_disposed = true;

      if(a_disposing)
      {
        Disposing?.Invoke(this, EventArgs.Empty);

        m_createIdentityToken = null;

        try
        {
          m_htmlDomReady.TrySetResult(false);

          if (WebView?.CoreWebView2 != null)
          {
            WebView.CoreWebView2.NavigationStarting -= CoreWebView2_NavigationStarting;
            WebView.CoreWebView2.DOMContentLoaded -= CoreWebView2_DOMContentLoaded;
          }

          WebView?.Dispose();
        }
        catch { }
      }
    }

    /// <summary>
    /// Finalizer path: Dispose(false) touches no managed objects.
    /// </summary>
    ~DashboardExtendedCtrl()
    {
      Dispose(false);
    }

    #endregion

    /// <summary>
    /// Disposes on the control's dispatcher thread: directly when already on it, otherwise queued
    /// asynchronously at Input priority, so the call may return before disposal happens. All
    /// exceptions are swallowed.
    /// </summary>
    public void DispatchDispose()
    {
      try
      {
        Action l_fn = delegate ()
        {
          try
          {
            Dispose();
          }
          catch (Exception)
          {
          }
        };

        if (this.Dispatcher.CheckAccess())
        {
          l_fn();
        }
        else
        {
          this.Dispatcher.BeginInvoke(DispatcherPriority.Input, l_fn);
        }
      }
      catch (Exception)
      {
      }
    }

  }
}
