/*
 * Hosts a Windows Forms web browser inside a WPF control, builds dashboard URLs with query strings
 * from contact, call, user and search data, and navigates the browser to them. Config must run
 * first to set the base URL, culture, client tag and optional identity-token factory. Each Search
 * overload then builds a URL and appends a token; two of the three overloads skip navigation when
 * the result equals m_lastNavigatedUrl. Page scrolling is driven by two WPF scroll bars from the
 * template, sized from the document's scroll rectangle after each page load, DPI change and
 * debounced resize, and written back to the document's ScrollTop and ScrollLeft. The browser's
 * script object is a WindowExternal made for this control, OnClientMessageReceived builds replies
 * to client messages, new-window requests pass through the COM event sink, and DispatchDispose
 * tears everything down on the UI thread.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using System.Windows.Threading;
using CALBEREL.Dashboard.Log;
using SHDocVw;
using Control = System.Windows.Controls.Control;
using ScrollBar = System.Windows.Controls.Primitives.ScrollBar;
using DataFormats = System.Windows.DataFormats;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using Environment = System.Environment;
using WebBrowser = System.Windows.Forms.WebBrowser;

namespace CALBEREL.Dashboard.Client
{
	/// <summary>
	/// Implements IWindowExternalSupport; the WindowExternal created in CreateWindowExternal
	/// receives this instance.
	/// </summary>
	public class DashboardExtendedCtrl : Control, IWindowExternalSupport
	{
		#region Nested Types

		/// <summary>
		/// Contact data for BuildDashboardUrl; ID, CallNo and Displayname become the ID1, Phone1
		/// and DisplayName1 query parameters.
		/// </summary>
		public class CtxContact
		{
			public String ID;
			public String CallNo;
			public String Displayname;
			public String EMail;

			public override string ToString()
			{
				return string.Format("CtxContact - ID: {0} CallNo: {1} Displayname: {2} EMail: {3}",
									 ID,
									 CallNo,
									 Displayname,
									 EMail);
			}
		}

		/// <summary>
		/// Call data for the dashboard URL. State is a bit set of the flag constants below, so an
		/// outgoing connected call is OUTGOING | CONNECTED = 0x05, printed as "State: 0x5" by
		/// ToString and sent as "State=5" in the URL.
		/// </summary>
		public class CtxCall
		{
			public string Guid;
			public string CalledNo;
			public string CallNo;
			public string DisplayName;
			public string RedirectCallNo;
			public string RedirectDisplayName;
			public string Duration;
			public int State;
			public DateTime Time;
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
				return
					$"CtxCall - CalledNo: {CalledNo} CallNo: {CallNo} DisplayName: {DisplayName} RedirectCallNo: {RedirectCallNo} RedirectDisplayName: {RedirectDisplayName} Duration: {Duration} State: 0x{State:X} Time: {Time}";
			}
		}

		/// <summary>
		/// Signed-in user; a non-empty Email becomes the "user" query parameter.
		/// </summary>
		public class CtxUser
		{
			public String Email;

			public override string ToString()
			{
				return string.Format("CtxUser - Email: {0}",
									 Email);
			}
		}

		#endregion

		#region Private members

		/// <summary>
		/// Extra units added to a scroll bar's Maximum beyond the overflow length, so a document
		/// 400 units taller than the view gets a range of 0 to 405.
		/// </summary>
		private const int ScrollBarTolerance = 5;
		/// <summary>
		/// Debounces resizes: OnSizeChanged restarts it, and its Tick recomputes the scroll bars
		/// once, 300 ms after the last restart.
		/// </summary>
		private readonly DispatcherTimer m_resizeTimer;
		/// <summary>
		/// Set by Config; the contact and identity Search overloads throw InvalidOperationException
		/// while it is false.
		/// </summary>
		private bool m_isConfigured;
		private bool m_disposed;
		private WindowExternal m_windowExternal;
		private WebBrowser m_webbrowser;
		private WebBrowserEventSink m_webBrowserEventSink;
		private WindowsFormsHost m_webBrowserHost;
		private ScrollBar m_scrollBarVertical;
		private ScrollBar m_scrollBarHorizontal;
		/// <summary>
		/// Only used to tell instances apart in trace output.
		/// </summary>
		private readonly Guid m_dashboardControlId = Guid.NewGuid();
		/// <summary>
		/// Last URL handed to Navigate, identity token included; Search and IsDataCurrentlyLoaded
		/// compare new URLs against it ordinally.
		/// </summary>
		private string m_lastNavigatedUrl = string.Empty;
		/// <summary>
		/// Called on every URL build to get a fresh token for the idt parameter; null means no
		/// token is added.
		/// </summary>
		private Func<string> m_createIdentityToken;

		#endregion

		#region Static Constructor

		static DashboardExtendedCtrl()
		{
			// Makes WPF look up this type's default style, whose template must supply the parts
			// OnApplyTemplate looks for by name.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DashboardExtendedCtrl),
													 new FrameworkPropertyMetadata(typeof(DashboardExtendedCtrl)));
		}

		#endregion

		#region Public Properties

		public String URL { get; set; }

		public CultureInfo Culture { get; set; }

		public string ClientTag { get; set; }

		#endregion

		#region Public Events

		public event FoundEventHandler Found;
		public event EventHandler NotFound;
		public event EventHandler PreventClose;
		public event EventHandler<ClientMessageReceivedEventArgs> ClientMessageReceived;
		public event EventHandler Disposing;

		#endregion

		#region C'tors

		/// <summary>
		/// Create DashboardCtrl with a given web browser. This constructor should be used if it is important to control the lifecycle of the web browser in external code.
		/// </summary>
		public DashboardExtendedCtrl(WebBrowser a_webBrowser,
					   WindowExternal a_windowExternal)
								: this()
		{
			// When a_windowExternal is non-null, CreateWindowExternal returns early in
			// OnInitialized, so this browser is kept and no event sink or DocumentCompleted
			// handler is attached to it; with a null a_windowExternal, OnInitialized creates its
			// own browser in place of this one.
			m_webbrowser = a_webBrowser;
			m_windowExternal = a_windowExternal;

			Common.TRACE("DashboardExtendedCtrl with webBrowser: Instance-ID {0} is created.", m_dashboardControlId);
		}

		public DashboardExtendedCtrl()
		{
			m_resizeTimer = new DispatcherTimer();
			m_resizeTimer.Interval = TimeSpan.FromMilliseconds(300);
			m_resizeTimer.Tick += ResizeTimer_Tick;

			Common.TRACE("DashboardExtendedCtrl: Instance-ID {0} is created.", m_dashboardControlId);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Looks up the template parts by name, wires the scroll bars to the document and places
		/// the browser into the WindowsFormsHost part; a missing part stays null and the step that
		/// needs it is skipped.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			if (DesignerProperties.GetIsInDesignMode(this))
				return;
			if (Template == null)
				return;

			m_webBrowserHost = Template.FindName("WebBrowserHost", this) as WindowsFormsHost;

			m_scrollBarVertical = Template.FindName("PART_ScrollBarVertical", this) as ScrollBar;
			m_scrollBarHorizontal = Template.FindName("PART_ScrollBarHorizontal", this) as ScrollBar;

			if (m_scrollBarVertical != null)
				m_scrollBarVertical.ValueChanged += ScrollBarVertical_ValueChanged;

			if (m_scrollBarHorizontal != null)
				m_scrollBarHorizontal.ValueChanged += ScrollBarHorizontal_ValueChanged;

			// Does nothing unless a document is already loaded and both bars were found.
			InitializeScrollbars();

			// Get the WebBrowser from the template and attach it to the template control
			if (m_webBrowserHost != null && m_webbrowser != null)
				m_webBrowserHost.Child = m_webbrowser;
		}

		/// <summary>
		/// Raises the <see cref="FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="FrameworkElement.IsInitialized"/> is set to <see langword="true"/> internally.
		/// </summary>
		/// <param name="a_args">The <see cref="RoutedEventArgs"/> that contains the event data.</param>
		protected override void OnInitialized(System.EventArgs a_args)
		{
			base.OnInitialized(a_args);
			if (DesignerProperties.GetIsInDesignMode(this))
				return;
			// Creates the browser and its script object once; design mode gets no browser.
			CreateWindowExternal();
		}

		protected override void OnDpiChanged(DpiScale a_oldDpi, DpiScale a_newDpi)
		{
			base.OnDpiChanged(a_oldDpi, a_newDpi);
			Zoom();
		}

		/// <summary>
		/// Scales page content by the monitor DPI: a DpiScaleX of 1.25 gives zoom 125, the product
		/// being truncated to int. Only a ZoomBrowser with a loaded document inside a Window is
		/// zoomed; errors are logged, not thrown.
		/// </summary>
		private void Zoom()
        {
			try
			{
				if (!(m_webbrowser is ZoomBrowser zoomBrowser))
					return;
				if (zoomBrowser.Document == null)
					return;
				var parentWindow = Window.GetWindow(this);
				if (parentWindow == null)
					return;

				// Cast needed! Alternative: use this.LayoutTransform.
				DpiScale dpi = VisualTreeHelper.GetDpi(this);
				int zoom = (int)(dpi.DpiScaleX * 100);
				zoomBrowser.Zoom(zoom);
			}
			catch (Exception e)
			{
				Common.ERROR(e);
			}
		}

		/// <summary>
		/// Builds the browser for this control: page script sees m_windowExternal as its external
		/// object, native scroll bars are off because the WPF bars scroll the document, and the COM
		/// sink is connected for new-window requests. Failures are logged as warnings and leave the
		/// control without a new browser.
		/// </summary>
		private void CreateWindowExternal()
		{
			if (m_windowExternal != null)
				return;

			try
			{
				m_windowExternal = new WindowExternal(this);

				m_webbrowser = new ZoomBrowser
				{
					ObjectForScripting = m_windowExternal,
					AllowWebBrowserDrop = false,
					ContextMenu = null, //turn it off to prevent 'back/forward' options
					ScriptErrorsSuppressed = true,
					ScrollBarsEnabled = false
				};

				// Create sink support
				m_webBrowserEventSink = new WebBrowserEventSink();
				m_webBrowserEventSink.Connect(m_webbrowser);

				// Add event handlers.
				m_webbrowser.DocumentCompleted += Webbrowser_DocumentCompleted;

				// A new browser has navigated nowhere yet, so the next Search must not be skipped
				// as a repeat.
				m_lastNavigatedUrl = string.Empty;
			}
			catch (Exception e)
			{
				Common.WARNING(e);
			}
		}

		/// <summary>
		/// After each page load, rewrites some links and then re-applies zoom and scroll bars.
		/// </summary>
		private void Webbrowser_DocumentCompleted(object a_sender,
												  WebBrowserDocumentCompletedEventArgs a_args)
		{
			try
			{
				var browser = a_sender as WebBrowser;

				if (browser != null && browser.Document != null)
					foreach (HtmlElement element in browser.Document.All)
					{
						// Only anchors that have a target attribute and a '#' in their href are
						// touched; each '#' becomes the marker "§§§", which
						// WebBrowserEventSink.NewWindow3 turns back into '#' before opening the
						// link. Example: an href ending in "page#part" becomes "page§§§part".
						if (element.TagName.ToUpper() == "A" &&
							!string.IsNullOrEmpty(element.GetAttribute("target")) &&
							element.GetAttribute("href").Contains("#"))
						{
							element.SetAttribute("href",
												 element.GetAttribute("href"
																	 ).Replace("#",
																			   "§§§"));
						}
					}
				// An exception while rewriting links skips both of these calls for this load.
				Zoom();
				InitializeScrollbars();
			}
			catch (Exception)
			{
				Common.ERROR("Unable to rewrite URL (# escaping)");
			}
		}

		/// <summary>
		/// Syncs both WPF bars with the document's root element (Body.Parent): visibility and range
		/// come from content size versus view size, value from its current scroll offset, thumb
		/// size from the body's scroll rectangle.
		/// </summary>
		private void InitializeScrollbars()
		{
			if (m_webbrowser?.Document == null ||
				m_webbrowser.Document.Body == null ||
				m_webbrowser.Document.Body.Parent == null ||
				m_scrollBarVertical == null ||
				m_scrollBarHorizontal == null)
			{
				return;
			}

			// Determine the visibility of vertical scrollbar
			var currentVerticalVisibility = m_scrollBarVertical.Visibility;
			var currentHorizontalVisibility = m_scrollBarHorizontal.Visibility;
			var newVerticalVisibility = AdjustScrollbarVerticalAndGetVisibility();
			// A vertical bar that is both collapsed and not hit-test visible stays collapsed
			// whatever the content size.
			m_scrollBarVertical.Visibility = !m_scrollBarVertical.IsHitTestVisible && m_scrollBarVertical.Visibility == Visibility.Collapsed ? Visibility.Collapsed : newVerticalVisibility;

			// Determine the visibility of horizontal scrollbar
			var newHorizontalVisibility = AdjustScrollbarHorizontalAndGetVisibility();
			m_scrollBarHorizontal.Visibility = newHorizontalVisibility;
			// When the horizontal bar has just appeared, the vertical result is computed again and
			// applied directly, without the collapsed and hit-test check above.
			if (currentHorizontalVisibility != newHorizontalVisibility && newHorizontalVisibility == Visibility.Visible)
			{
				newVerticalVisibility = AdjustScrollbarVerticalAndGetVisibility();
				m_scrollBarVertical.Visibility = newVerticalVisibility;
			}

			// Setting Value to 0 from a nonzero value raises ValueChanged, whose handler writes 0
			// to ScrollTop or ScrollLeft, so a bar that appears or disappears also scrolls the
			// document back to its start; the reads below then pick up that offset.
			if (currentVerticalVisibility != newVerticalVisibility)
			{
				m_scrollBarVertical.Value = 0;
			}
			if (currentHorizontalVisibility != newHorizontalVisibility)
			{
				m_scrollBarHorizontal.Value = 0;
			}

			// Copies the document's actual offset back into the bars; WPF clamps it to
			// Minimum..Maximum.
			m_scrollBarVertical.Value = m_webbrowser.Document.Body.Parent.ScrollTop;
			m_scrollBarHorizontal.Value = m_webbrowser.Document.Body.Parent.ScrollLeft;

			// ViewportSize sets the thumb size relative to the range.
			m_scrollBarVertical.ViewportSize = m_webbrowser.Document.Body.ScrollRectangle.Height;
			m_scrollBarHorizontal.ViewportSize = m_webbrowser.Document.Body.ScrollRectangle.Width;
		}

		/// <summary>
		/// Compares the root element's scroll height with the browser height divided by the Y DPI
		/// scale and rounded up: a 900-pixel browser at scale 1.5 gives 600, so a 1200-high
		/// document yields a range of 0 to 605.
		/// </summary>
		private Visibility AdjustScrollbarVerticalAndGetVisibility()
		{
			if (m_webbrowser.Document != null &&
				m_webbrowser.Document.Body != null &&
				m_webbrowser.Document.Body.Parent != null)
			{
				DpiScale dpi = VisualTreeHelper.GetDpi(this);

				// Cast needed! Alternative: create a ValueConverter and use bindings.
				double dpiScaleY = dpi.DpiScaleY;
				return AdjustScrollbarAndGetVisibility(
					m_scrollBarVertical,
					m_webbrowser.Document.Body.Parent.ScrollRectangle.Height,
					(int)Math.Ceiling(m_webbrowser.Height / dpiScaleY));
			}

			return Visibility.Collapsed;
		}

		/// <summary>
		/// Same as the vertical case, using widths and the X DPI scale.
		/// </summary>
		private Visibility AdjustScrollbarHorizontalAndGetVisibility()
		{
			if (m_webbrowser.Document != null &&
				m_webbrowser.Document.Body != null &&
				m_webbrowser.Document.Body.Parent != null)
			{
				DpiScale dpi = VisualTreeHelper.GetDpi(this);

				// Cast needed! Alternative: create a ValueConverter and use bindings.
				double dpiScaleX = dpi.DpiScaleX;
				return AdjustScrollbarAndGetVisibility(
					m_scrollBarHorizontal,
					m_webbrowser.Document.Body.Parent.ScrollRectangle.Width,
					(int)Math.Ceiling(m_webbrowser.Width / dpiScaleX));
			}

			return Visibility.Collapsed;
		}

		/// <summary>
		/// Shows the bar only when the document is longer than the control, then sets its range to
		/// the overflow plus ScrollBarTolerance and its step sizes from that range; otherwise the
		/// bar's range is left as it was and Collapsed is returned.
		/// </summary>
		private Visibility AdjustScrollbarAndGetVisibility(ScrollBar a_scrollBar,
									int a_documentLength,
									int a_controlLength)
		{
			Visibility result;
			if (a_documentLength > a_controlLength)
			{
				// Adjust scrollbar miminum and maximum
				var documentControlLengthDiff = a_documentLength - a_controlLength;
				if (Math.Abs(0 - documentControlLengthDiff) < 1)
				{
					result = Visibility.Collapsed;
				}
				else
				{
					a_scrollBar.Minimum = 0;
					a_scrollBar.Maximum = documentControlLengthDiff + ScrollBarTolerance;
					a_scrollBar.LargeChange = GetScrollBarChangeInterval(
						a_scrollBar.Minimum,
						a_scrollBar.Maximum,
						a_controlLength,
						15);
					a_scrollBar.SmallChange = GetScrollBarChangeInterval(
						a_scrollBar.Minimum,
						a_scrollBar.Maximum,
						a_controlLength,
						50);

					result = Visibility.Visible;
				}
			}
			else
			{
				result = Visibility.Collapsed;
			}

			return result;
		}

		/// <summary>
		/// Splits the range into a step: range 405 gives 27 with divisor 15 (LargeChange) and 8.1
		/// with divisor 50 (SmallChange). A step below 1 becomes 10, and every step is then capped
		/// at the control length, so a range of 10 with divisor 15 gives 10 instead of 0.67.
		/// </summary>
		private double GetScrollBarChangeInterval(double a_min,
										   double a_max,
										   double a_controlLength,
										   double a_divisor)
		{
			double result = (a_max - a_min) / a_divisor;
			if (result < 1)
				result = 10;
			if (result > a_controlLength)
				result = a_controlLength;
			return result;
		}

		/// <summary>
		/// Moving the WPF bar moves the document; the value is truncated to whole pixels.
		/// </summary>
		private void ScrollBarVertical_ValueChanged(object a_sender,
											 RoutedPropertyChangedEventArgs<double> a_args)
		{
			if (m_webbrowser.Document != null &&
				m_webbrowser.Document.Body != null &&
				m_webbrowser.Document.Body.Parent != null)
			{
				int newPosition = (int)a_args.NewValue;

				m_webbrowser.Document.Body.Parent.ScrollTop = newPosition;
			}
		}

		private void ScrollBarHorizontal_ValueChanged(object a_sender,
											   RoutedPropertyChangedEventArgs<double> a_args)
		{
			if (m_webbrowser.Document != null &&
				m_webbrowser.Document.Body != null &&
				m_webbrowser.Document.Body.Parent != null)
			{
				int newPosition = (int)a_args.NewValue;

				m_webbrowser.Document.Body.Parent.ScrollLeft = newPosition;
			}
		}

		/// <summary>
		/// Acts only when a_sender is this control itself. A wheel Delta of -120 adds 120 to the
		/// vertical value, and the resulting ValueChanged scrolls the document; WPF clamps the
		/// value to the bar's range.
		/// </summary>
		public void MouseWheelScroll(object a_sender,
									 System.Windows.Forms.MouseEventArgs a_args)
		{
			try
			{
				if (!Equals(a_sender, this))
					return;

				if (m_scrollBarVertical == null)
					return;
				if (m_webbrowser.IsDisposed)
					return;
				if (m_webbrowser.Document == null)
					return;
				if (m_webbrowser.Document.Body == null)
					return;
				if (m_webbrowser.Document.Body.Parent == null)
					return;

				m_scrollBarVertical.Value += a_args.Delta * -1;
			}
			catch (Exception e)
			{
				Common.ERROR(e);
			}
		}

		/// <summary>
		/// Raises Found for subscribers; OnNotFound and OnPreventClose do the same for their
		/// events.
		/// </summary>
		public virtual void OnFound(FoundEventArgs a_e)
		{
			Found?.Invoke(this, a_e);
		}

		public virtual void OnNotFound(System.EventArgs a_e)
		{
			NotFound?.Invoke(this, a_e);
		}

		public virtual void OnPreventClose(System.EventArgs a_e)
		{
			PreventClose?.Invoke(this, a_e);
		}


		/// <summary>
		/// Each subscriber runs in turn with the same args, and an exception from one is swallowed
		/// so later ones still run. The Response of the first handler that leaves Handled set is
		/// kept; later handlers cannot replace it. Only when no response was taken is a default
		/// reply built from the parsed message.
		/// </summary>
		public virtual String OnClientMessageReceived(ClientMessageReceivedEventArgs a_e)
		{
			Delegate[] handlers = ClientMessageReceived?.GetInvocationList();

			String result = null;
			Boolean handled = false;

			if (handlers != null)
			{
				foreach (EventHandler<ClientMessageReceivedEventArgs> handler in handlers)
				{
					try
					{
						handler(this, a_e);
						if (a_e.Handled && !handled)
						{
							handled = true;
							result = a_e.Response;
						}
					}
					catch
					{
					}
				}
			}

			// An unparsable message with no handler response returns null. Response messages get
			// null, events get an empty string, and requests get their own message back without
			// data as a Response whose state is Async or Executed when a handler marked it
			// handled, else NotHandled.
			if (result == null)
			{
				ClientMessage request;
				if (a_e.TryParseMessage(out request))
				{
					switch (request.Type)
					{
						// In these expressions the simple name ClientMessage would resolve to this
						// class's ClientMessage method, so the type is written out in full.
						case CALBEREL.Dashboard.Client.ClientMessage.CommandType.Response:
							break;
						case CALBEREL.Dashboard.Client.ClientMessage.CommandType.Event:
							result = string.Empty;
							break;
						case CALBEREL.Dashboard.Client.ClientMessage.CommandType.Request:
						case CALBEREL.Dashboard.Client.ClientMessage.CommandType.AsyncRequest:
							bool isAsyncRequest = request.Type == CALBEREL.Dashboard.Client.ClientMessage.CommandType.AsyncRequest;
							// Data is cleared so the reply carries no payload back.
							request.Data = null;
							request.Type = CALBEREL.Dashboard.Client.ClientMessage.CommandType.Response;
							request.State = (handled ?
												(isAsyncRequest ?
													CALBEREL.Dashboard.Client.ClientMessage.CommandState.Async :
													CALBEREL.Dashboard.Client.ClientMessage.CommandState.Executed)
												: CALBEREL.Dashboard.Client.ClientMessage.CommandState.NotHandled);

							request.TrySerialize(out result);
							break;
					}
				}
			}

			return result;
		}

		#endregion

		#region public methods

		/// <summary>
		/// Configure the DashboardCtrl instance with needed parameters. 
		/// This method must be called before one of the Search methods.
		/// </summary>
		/// <param name="a_url">Fully qualified URL of the dashboard application (you must not add a query string neither are the ?-characters automatically added, it's up to the Search methods to do this).</param>
		/// <param name="a_culture">Fully qualified culutre name (e.g. 'de-DE).</param>
		/// <param name="a_clientTag">Use an 'Client' identifier to check for incoming Dashboard.Loaded events at the client side script (indepented from additional lang-query string).</param>
		/// <param name="a_createIdentityToken">A callback method to create an identity token for the Dashboard URL</param>
		public void Config(String a_url,
		                   String a_culture,
		                   string a_clientTag,
		                   Func<String> a_createIdentityToken = null)
		{
			// Config can be called again to replace all settings; the flag only records that it
			// ran.
			m_isConfigured = true;
			URL = a_url;
			// An unknown culture name makes the CultureInfo constructor throw, after the flag and
			// URL are already set.
			Culture = string.IsNullOrEmpty(a_culture)
						  ? CultureInfo.CurrentUICulture
						  : new CultureInfo(a_culture);

			ClientTag = a_clientTag;
			m_createIdentityToken = a_createIdentityToken;

			Common.TRACE(() => string.Format("URL: {0}, Dashboard.Client: {1}", a_url, a_clientTag));
		}

		/// <summary>
		/// Percent-encodes a value for the query string, e.g. "a b&amp;c" becomes "a%20b%26c"; null
		/// or empty gives an empty string, and if escaping throws the raw value is used.
		/// </summary>
		private static String EscapeString(string a_data)
		{
			if (string.IsNullOrEmpty(a_data))
				return string.Empty;

			try
			{
				return Uri.EscapeDataString(a_data);
			}
			catch
			{
			}

			return a_data;
		}

		/// <summary>
		/// Calls the page's OnClientMessage script function with the message and returns its result
		/// as text, or an empty string when it returns null; a loaded document is required.
		/// </summary>
		public string ClientMessage(string message)
		{
			var result = m_webbrowser.Document.InvokeScript("OnClientMessage", new[] { message });
			if (result != null)
			{
				return result.ToString();
			}

			return "";
		}

		/// <summary>
		/// Query a dashboard using one or more items of dashboard search.
		/// </summary>
		public void Search(DBSearchDefinition a_search,
						   int a_debug = 0)
		{
			// Adds ID, EmailAddress, Phone and DisplayName pairs for each item, numbering items
			// from 1; an item with no non-empty field adds nothing and leaves its number to the
			// next item. Example: items {ID "7"}, {}, {CallNo "123"} give "?ID1=7&Phone2=123".
			StringBuilder urlWithQueryString = new StringBuilder();
			urlWithQueryString.Append(URL);

			int id = 1;

			String sep = "?";
			if (a_search.Items != null)
			{
				foreach (DBSearchItem item in a_search.Items)
				{
					bool isEmpty = true;

					if (!string.IsNullOrEmpty(item.ID))
					{
						urlWithQueryString.Append(sep);
						urlWithQueryString.AppendFormat("ID{0}={1}", id, EscapeString(item.ID));
						sep = "&";
						isEmpty = false;
					}

					if (!string.IsNullOrEmpty(item.EMail))
					{
						urlWithQueryString.Append(sep);
						urlWithQueryString.AppendFormat("EmailAddress{0}={1}", id, EscapeString(item.EMail));
						sep = "&";
						isEmpty = false;
					}

					if (!string.IsNullOrEmpty(item.CallNo))
					{
						urlWithQueryString.Append(sep);
						urlWithQueryString.AppendFormat("Phone{0}={1}", id, EscapeString(item.CallNo));
						sep = "&";
						isEmpty = false;
					}

					if (!string.IsNullOrEmpty(item.DisplayName))
					{
						urlWithQueryString.Append(sep);
						urlWithQueryString.AppendFormat("DisplayName{0}={1}", id, EscapeString(item.DisplayName));
						sep = "&";
						isEmpty = false;
					}

					if (isEmpty == false)
					{
						id++;
					}
				}
			}
			
			// AddCallContextToUrl writes every pair with a leading '&'; overwriting the first
			// appended character with sep turns it into '?' when nothing came before. Example: no
			// items and CalledNo "5" give "?CalledNo=5".
			if (a_search.CallContext != null)
            {
				int lengthBeforeCallContext = urlWithQueryString.Length;
				AddCallContextToUrl(a_search.CallContext.Value, urlWithQueryString);
				if (urlWithQueryString.Length > lengthBeforeCallContext)
				{
					urlWithQueryString[lengthBeforeCallContext] = sep[0];
					sep = "&";
				}
			}

			if (!string.IsNullOrEmpty(a_search.EMail))
			{
				urlWithQueryString.Append(sep);
				urlWithQueryString.AppendFormat("User={0}", EscapeString(a_search.EMail));
				sep = "&";
			}

			if (!string.IsNullOrEmpty(a_search.Language))
			{
				urlWithQueryString.Append(sep);
				urlWithQueryString.AppendFormat("lang={0}", EscapeString(a_search.Language));
				sep = "&";
			}

			if (!string.IsNullOrEmpty(ClientTag))
			{
				urlWithQueryString.Append(sep);
				urlWithQueryString.AppendFormat("Client={0}", EscapeString(ClientTag));
				sep = "&";
			}

			// Any nonzero a_debug is passed through as its number, e.g. debug=2.
			if (a_debug != 0)
			{
				urlWithQueryString.Append(sep);
				urlWithQueryString.AppendFormat("debug={0}", a_debug);
				sep = "&";
			}

			string url = urlWithQueryString.ToString();
			// The token is appended last, so it takes part in the comparison with
			// m_lastNavigatedUrl.
			AddUrlIdentityToken(ref url, ref sep);

			Common.TRACE(() => $"Search URL: {MaskIdentityToken(url)}");

			if (m_webbrowser.IsDisposed)
				return;

			// A URL equal to the last navigated one is not sent to the browser again.
			if (!string.IsNullOrEmpty(m_lastNavigatedUrl) && string.CompareOrdinal(m_lastNavigatedUrl, url) == 0)
			{
				Common.TRACE("Search: URL has not changed: URL: {0}", MaskIdentityToken(url));
				return;
			}

			m_webbrowser.Navigate(url);
			m_lastNavigatedUrl = url;
			LogLastDashboardUrl(m_lastNavigatedUrl);
		}

		/// <summary>
		/// Appends each non-blank call-context field as "&amp;name=value" in a fixed order; State
		/// uses its default ToString and Time the round-trip "o" format.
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

			if(!string.IsNullOrWhiteSpace(a_callContext.DisplayName))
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
				AddCallContextItem("Time", a_callContext.Time.Value.ToString("o"), a_sb);
			}
		}

		private void AddCallContextItem(string a_name, string a_value, StringBuilder a_sb)
		{
			a_sb.Append("&");
			a_sb.AppendFormat("{0}={1}", a_name, EscapeString(a_value));
		}

		/// <summary>
		/// Builds the URL that Search would build without debug and reports whether it equals the
		/// last navigated one; the URL includes a freshly created identity token, and nothing is
		/// navigated.
		/// </summary>
		public bool IsDataCurrentlyLoaded(
						CtxContact a_contact,
						CtxUser a_user = null,
						CtxCall a_call = null,
						string a_language = null)
		{
			string url = BuildDashboardUrl(a_contact, a_user, a_call, a_language);

			if (!string.IsNullOrEmpty(m_lastNavigatedUrl) && string.CompareOrdinal(m_lastNavigatedUrl, url) == 0)
			{
				Common.TRACE("Search: URL has not changed: URL: {0}", MaskIdentityToken(m_lastNavigatedUrl));
				return true;
			}

			return false;
		}

		public void Search(
						CtxContact a_contact,
						CtxUser a_user = null,
						CtxCall a_call = null,
						string a_language = null,
						bool a_debugEnabled = false)
		{
			if (m_isConfigured == false)
				throw new InvalidOperationException("DashboardCtrl is not configured, call Config() method before Search");

			string url = BuildDashboardUrl(a_contact, a_user, a_call, a_language, a_debugEnabled);

			Common.TRACE(() => $"Search URL: {MaskIdentityToken(url)}");

			// Returns silently when there is no browser or it has been disposed, leaving
			// m_lastNavigatedUrl unchanged.
			if ((m_webbrowser == null) || m_webbrowser.IsDisposed)
				return;

			if (!string.IsNullOrEmpty(m_lastNavigatedUrl) && string.CompareOrdinal(m_lastNavigatedUrl, url) == 0)
			{
				Common.TRACE("Search: URL has not changed: URL: {0}", MaskIdentityToken(m_lastNavigatedUrl));
				return;
			}

			m_webbrowser.Navigate(url);
			m_lastNavigatedUrl = url;
			LogLastDashboardUrl(m_lastNavigatedUrl);
		}

		/// <summary>
		/// Query order is contact (ID1, Phone1, DisplayName1), call fields, user, lang, Client,
		/// debug, then idt, with sep turning from '?' to '&amp;' after the first pair. When a call
		/// is given, State and Time are always added even if its other fields are empty, e.g.
		/// State=0.
		/// </summary>
		private string BuildDashboardUrl(
					CtxContact a_contact,
					CtxUser    a_user = null,
					CtxCall    a_call = null,
					string     a_language = null,
					bool       a_debugEnabled = false)
		{
			String url = URL;

			String sep = "?";
			if (a_contact != null)
			{
				if (!string.IsNullOrEmpty(a_contact.ID))
				{
					url += sep + "ID1=" + EscapeString(a_contact.ID);
					sep = "&";
				}

				if (!string.IsNullOrEmpty(a_contact.CallNo))
				{
					url += sep + "Phone1=" + EscapeString(a_contact.CallNo);
					sep = "&";
				}

				if (!string.IsNullOrEmpty(a_contact.Displayname))
				{
					url += sep + "DisplayName1=" + EscapeString(a_contact.Displayname);
					sep = "&";
				}
			}

			if (a_call != null)
			{
				if (!string.IsNullOrEmpty(a_call.CallNo))
				{
					url += sep + "CallNo=" + EscapeString(a_call.CallNo);
					sep = "&";
				}

				if (!string.IsNullOrEmpty(a_call.CalledNo))
				{
					url += sep + "CalledNo=" + EscapeString(a_call.CalledNo);
					sep = "&";
				}

				if (!string.IsNullOrEmpty(a_call.DisplayName))
				{
					url += sep + "DisplayName=" + EscapeString(a_call.DisplayName);
					sep = "&";
				}

				if (!string.IsNullOrEmpty(a_call.RedirectCallNo))
				{
					url += sep + "RedirectCallNo=" + EscapeString(a_call.RedirectCallNo);
					sep = "&";
				}

				if (!string.IsNullOrEmpty(a_call.RedirectDisplayName))
				{
					url += sep + "RedirectDisplayName=" + EscapeString(a_call.RedirectDisplayName);
					sep = "&";
				}

				if (!string.IsNullOrEmpty(a_call.Duration))
				{
					url += sep + "Duration=" + EscapeString(a_call.Duration);
					sep = "&";
				}

				url += sep + "State=" + EscapeString($"{a_call.State}");
				sep = "&";

				url += sep + "Time=" + EscapeString(a_call.Time.ToString("o"));
				sep = "&";
			}

			if (a_user != null && !string.IsNullOrEmpty(a_user.Email))
			{
				url += sep + "user=" + EscapeString(a_user.Email);
				sep = "&";
			}

			if (!string.IsNullOrEmpty(a_language))
			{
				url += sep + "lang=" + EscapeString(a_language);
				sep = "&";
			}

			if (!string.IsNullOrEmpty(ClientTag))
			{
				url += sep + "Client=" + EscapeString(ClientTag);
				sep = "&";
			}

			if (a_debugEnabled)
			{
				url += sep + "debug=1";
				sep = "&";
			}
			AddUrlIdentityToken(ref url, ref sep);

			Common.TRACE(() => $"Search URL: {MaskIdentityToken(url)}");

			return url;
		}

		/// <summary>
		/// Query a dashboard using identity parameters.
		/// </summary>
		/// <param name="a_id">Contains the identity number to use when searching a contact</param>
		/// <param name="a_callNo">Contains the exact phone number to search for in the event that there is no result for a previous identity</param>
		/// <param name="a_displayname">This is the exact display name to search for in the event that there is no result for any previous identities</param>
		/// <param name="a_language">Language were the Dashboard is rendered</param>
		public void Search(
						String a_id,
						String a_callNo,
						String a_displayname,
						String a_aUrl,
						String a_language = null,
						bool   a_debugEnabled = false)
		{
			if (m_isConfigured == false)
				throw new InvalidOperationException("DashboardCtrl is not configured, please call Config method before Search");

			// Throws only when id, call number and display name are all empty and URL is empty
			// too; with a configured URL, all-empty arguments give the base URL plus Client, debug
			// and token pairs.
			if (string.IsNullOrEmpty(a_id) &&
				string.IsNullOrEmpty(a_callNo) &&
				string.IsNullOrEmpty(a_displayname) && string.IsNullOrEmpty(URL))
				throw new ArgumentOutOfRangeException("At least one parameter must not be empty or null");

			String url = URL;

			String sep = "?";
			// A non-empty a_aUrl is appended to the base URL unescaped and takes the place of the
			// id, phone, display-name and language pairs.
			if (!string.IsNullOrEmpty(a_aUrl))
			{
				url += a_aUrl;
			}

			else
			{
				if (!string.IsNullOrEmpty(a_id))
				{
					url += sep + "ID1=" + EscapeString(a_id);
					sep = "&";
				}

				if (!string.IsNullOrEmpty(a_callNo))
				{
					// This overload sends the number as WorkPhone1, unlike Phone1 in the other
					// builders.
					url += sep + "WorkPhone1=" + EscapeString(a_callNo);
					sep = "&";
				}

				if (!string.IsNullOrEmpty(a_displayname))
				{
					url += sep + "DisplayName1=" + EscapeString(a_displayname);
					sep = "&";
				}

				if (!string.IsNullOrEmpty(a_language))
				{
					url += sep + "lang=" + EscapeString(a_language);
					sep = "&";
				}
			}
			if (!string.IsNullOrEmpty(ClientTag))
			{
				url += sep + "Client=" + EscapeString(ClientTag);
				sep = "&";
			}

			if (a_debugEnabled)
			{
				url += sep + "debug=1";
				sep = "&";
			}
			AddUrlIdentityToken(ref url, ref sep);

			Common.TRACE(() => $"Search URL: {MaskIdentityToken(url)}");

			// Unlike the other overloads, this one navigates even when the URL equals the last
			// one.
			if (!m_webbrowser.IsDisposed)
			{
				m_webbrowser.Navigate(url);
				m_lastNavigatedUrl = url;
				LogLastDashboardUrl(m_lastNavigatedUrl);
			}
		}

		/// <summary>
		/// Only at debug level: overwrites DashboardUrl.txt in the user's local application data
		/// under CALBEREL\Log with the masked URL, so the token never reaches the file; any
		/// failure, such as a missing folder, is ignored.
		/// </summary>
		private static void LogLastDashboardUrl(string a_url)
        {
			if (!Log.Log.IsDebugLevelEnabled)
				return;

			// only for debugging purposes, no error handling
			try
			{
				string appDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
				string logDir = string.Format(@"{0}\CALBEREL\Log", appDir);
				File.WriteAllText(Path.Combine(logDir, "DashboardUrl.txt"), MaskIdentityToken(a_url));
			}
			catch
            {
				// ignore
            }
		}

		/// <summary>
		/// Calls the page's showContact script function with the index; throws when no document is
		/// loaded.
		/// </summary>
		public void SelectContact(int a_index)
		{
			// Needed to change the visibility of dashboard cards in Client-Zoom3
			if (m_webbrowser == null || m_webbrowser.Document == null)
				throw new Exception("Dashboard content not loaded!");
			m_webbrowser.Document.InvokeScript("showContact", new Object[] { a_index });

		}

		/// <summary>
		/// Each call restarts the 300 ms timer, so a burst of size changes leads to a single
		/// scroll-bar update after it ends.
		/// </summary>
		public void OnSizeChanged(System.EventArgs a_args)
		{
			m_resizeTimer.Stop();
			m_resizeTimer.Start();
		}

		public bool IsScrollBarVisible { get; set; } = true;

		/// <summary>
		/// Stops the timer first so the update runs once per burst; errors are logged.
		/// </summary>
		private void ResizeTimer_Tick(object a_sender,
									  EventArgs a_e)
		{
			try
			{
				m_resizeTimer.Stop();
				InitializeScrollbars();
			}
			catch (Exception e)
			{
				Common.ERROR(e);
			}
		}

		/// <summary>
		/// Window handle of the browser's Windows Forms parent, or IntPtr.Zero when there is no
		/// browser or it has no parent.
		/// </summary>
		public IntPtr InternalFormWindowHandle
		{
			get
			{
				if (m_webbrowser?.Parent != null)
				{
					return m_webbrowser.Parent.Handle;
				}

				return IntPtr.Zero;
			}
		}

		/// <summary>
		/// Adds "idt=" plus the escaped token with the current separator and switches the separator
		/// to '&amp;'; nothing is added for a blank URL, a missing factory or a blank token.
		/// </summary>
		private void AddUrlIdentityToken(ref string a_url, ref string a_sep)
		{
			if (string.IsNullOrWhiteSpace(a_url) || m_createIdentityToken == null)
			{
				return;
			}

			string urlIdentityToken = m_createIdentityToken();

			if (string.IsNullOrWhiteSpace(urlIdentityToken))
			{
				return;
			}

			a_url += $"{a_sep}idt={EscapeString(urlIdentityToken)}";

			a_sep = "&";
		}

		/// <summary>
		/// Hides the token value in logs: "?a=1&amp;idt=xyz&amp;b=2" becomes
		/// "?a=1&amp;idt=***&amp;b=2"; the token runs to the next '&amp;' or to the end of the
		/// string.
		/// </summary>
		private static string MaskIdentityToken(string a_url)
		{
			if (string.IsNullOrEmpty(a_url))
				return a_url;

			return Regex.Replace(a_url, @"([?&]idt=)[^&]*", "$1***");
		}

		#endregion

		#region IDisposable interface

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		/// <param name="a_disposing">If set to <c>true</c>, method is called by programmer calling Dispose,
		/// if set to <c>false</c>, method is called by Garbage Collector finalizer.</param>
		protected virtual void Dispose(bool a_disposing)
		{
			// Runs once; later calls return at once. The finalizer path, with a_disposing false,
			// only sets the flag.
			if (m_disposed)
				return;

			if (a_disposing)
			{
				try
				{
					// Subscribers hear Disposing before anything is torn down, while the browser
					// is still there.
					Disposing?.Invoke(this, System.EventArgs.Empty);

					if (m_webBrowserEventSink != null)
					{
						try
						{
							// Disconnect throws when the sink was never connected; that and any
							// COM error are ignored here.
							m_webBrowserEventSink.Disconnect();
						}
						catch
						{
							//ignored
						}

						m_webBrowserEventSink = null;
					}

					if (m_webbrowser != null)
					{
						// Unhooked first, then loading is stopped and the browser disposed; the
						// field is nulled afterwards.
						m_webbrowser.DocumentCompleted -= Webbrowser_DocumentCompleted;

						m_webbrowser.Stop();
						m_webbrowser.Dispose();
						m_webbrowser = null;
					}

					if (m_webBrowserHost != null)
					{
						// Detaches the browser from the host so the host no longer holds the
						// disposed control.
						m_webBrowserHost.Child = null;
						m_webBrowserHost = null;
					}

					m_windowExternal = null;
					m_createIdentityToken = null;
				}
				catch (Exception e)
				{
					Common.WARNING(e);
				}
			}

			// Set even when teardown threw, so a failed Dispose is not retried.
			m_disposed = true;
		}

		/// <summary>
		/// Finalizes an instance of the <see cref="DashboardExtendedCtrl"/> class.
		/// </summary>
		~DashboardExtendedCtrl()
		{
			Dispose(false);
		}

		/// <summary>
		/// Disposes on the control's dispatcher thread: directly when already on it, otherwise
		/// queued at Input priority while this call returns at once. All exceptions are swallowed.
		/// </summary>
		public void DispatchDispose()
		{
			try
			{
				Action action = () =>
								{
									try
									{
										Dispose();
									}
									catch (Exception)
									{
										//ignored
									}
								};

				if (Dispatcher.CheckAccess())
				{
					action();
				}
				else
				{
					Dispatcher.BeginInvoke(DispatcherPriority.Input, action);
				}
			}
			catch (Exception)
			{
				//ignored
			}
		}

		#endregion

		#region COM Interfaces

		/// <summary>
		/// COM sink for the browser's DWebBrowserEvents2 events; NewWindow3 has behavior, and the
		/// other members are empty so the interface is implemented.
		/// </summary>
		[ComVisible(true)]
		[ClassInterface(ClassInterfaceType.None)]
		[ComDefaultInterface(typeof (DWebBrowserEvents2))]
		public class WebBrowserEventSink : DWebBrowserEvents2
		{
			/// <summary>
			/// int.MaxValue marks the unconnected state; Advise replaces it with the connection
			/// cookie.
			/// </summary>
			private int m_sinkCookie = int.MaxValue;
			private IConnectionPoint m_sinkCp;

			/// <summary>
			/// Registers this sink on the browser's ActiveX connection point for
			/// DWebBrowserEvents2. Throws when already connected; when the ActiveX instance is not
			/// a connection-point container, it returns without connecting.
			/// </summary>
			public void Connect(WebBrowser a_webBrowser)
			{
				if (m_sinkCookie != int.MaxValue)
					throw new InvalidOperationException();
				IConnectionPointContainer cpc = (a_webBrowser.ActiveXInstance as SHDocVw.WebBrowser) as IConnectionPointContainer;
				if (cpc != null)
				{
					Guid sinkId = typeof (DWebBrowserEvents2).GUID;
					cpc.FindConnectionPoint(ref sinkId,
											out m_sinkCp);
					m_sinkCp?.Advise(this,
									 out m_sinkCookie);
				}
			}

			/// <summary>
			/// Unregisters with the stored cookie and returns to the unconnected state; throws when
			/// not connected.
			/// </summary>
			public void Disconnect()
			{
				if (m_sinkCookie == int.MaxValue)
					throw new InvalidOperationException();
				m_sinkCp.Unadvise(m_sinkCookie);
				m_sinkCookie = int.MaxValue;
				m_sinkCp = null;
			}

			/// <summary>
			/// Cancels every new-window request except URLs ending in "/Dashboard/DebugInfo", which
			/// are let through. For the others, the "§§§" marker from Webbrowser_DocumentCompleted
			/// is turned back into '#', and only an absolute http or https URL is handed to the
			/// system's default handler through Process.Start; other schemes are cancelled without
			/// opening anything. An exception is only logged and leaves the request uncancelled.
			/// </summary>
			public void NewWindow3(ref object a_ppDisp,
								   ref bool a_cancel,
								   uint a_dwFlags,
								   String a_bstrUrlContext,
								   String a_bstrUrl)
			{
				try
				{
					if (!a_bstrUrl.EndsWith("/Dashboard/DebugInfo"))
					{
						// Probably we we have a single Anchor containing multiple links..
						string url = a_bstrUrl.Replace("§§§",
													   "#");
						Uri externalUri;
						if (Uri.TryCreate(url, UriKind.Absolute, out externalUri) &&
							(externalUri.Scheme == Uri.UriSchemeHttp || externalUri.Scheme == Uri.UriSchemeHttps))
							System.Diagnostics.Process.Start(externalUri.AbsoluteUri);
						a_cancel = true;
						Common.INFO("Opened new (default) browser window for url: " + a_bstrUrl);
					}
				}
				catch (Exception)
				{
					Common.ERROR("Unable to add handle mouseup on external link: " + a_bstrUrl);
				}
			}

			/// <summary>
			/// Empty handler; like the remaining members below, it exists only to implement
			/// DWebBrowserEvents2.
			/// </summary>
			public void StatusTextChange(string a_text)
			{
			}

			public void ProgressChange(int a_progress,
									   int a_progressMax)
			{
			}

			public void CommandStateChange(int a_command,
										   bool a_enable)
			{
			}

			public void DownloadBegin()
			{
			}

			public void DownloadComplete()
			{
			}

			public void TitleChange(string a_text)
			{
			}

			public void PropertyChange(string a_propertyName)
			{
			}

			public void BeforeNavigate2(object a_pDisp,
										ref object a_url,
										ref object a_flags,
										ref object a_targetFrameName,
										ref object a_postData,
										ref object a_headers,
										ref bool a_cancel)
			{
			}

			public void NewWindow2(ref object a_ppDisp,
								   ref bool a_cancel)
			{
			}

			public void NavigateComplete2(object a_pDisp,
										  ref object a_url)
			{
			}

			public void DocumentComplete(object a_pDisp,
										 ref object a_url)
			{
			}

			public void OnQuit()
			{
			}

			public void OnVisible(bool a_visible)
			{
			}

			public void OnToolBar(bool a_toolBar)
			{
			}

			public void OnMenuBar(bool a_menuBar)
			{
			}

			public void OnStatusBar(bool a_statusBar)
			{
			}

			public void OnFullScreen(bool a_fullScreen)
			{
			}

			public void OnTheaterMode(bool a_theaterMode)
			{
			}

			public void WindowSetResizable(bool a_resizable)
			{
			}

			public void WindowSetLeft(int a_left)
			{
			}

			public void WindowSetTop(int a_top)
			{
			}

			public void WindowSetWidth(int a_width)
			{
			}

			public void WindowSetHeight(int a_height)
			{
			}

			public void WindowClosing(bool a_isChildWindow,
									  ref bool a_cancel)
			{
			}

			public void ClientToHostWindow(ref int a_cx,
										   ref int a_cy)
			{
			}

			public void SetSecureLockIcon(int a_secureLockIcon)
			{
			}

			public void FileDownload(bool a_activeDocument,
									 ref bool a_cancel)
			{
			}

			public void NavigateError(object a_pDisp,
									  ref object a_url,
									  ref object a_frame,
									  ref object a_statusCode,
									  ref bool a_cancel)
			{
			}

			public void PrintTemplateInstantiation(object a_pDisp)
			{
			}

			public void PrintTemplateTeardown(object a_pDisp)
			{
			}

			public void UpdatePageStatus(object a_pDisp,
										 ref object a_nPage,
										 ref object a_fDone)
			{
			}

			public void PrivacyImpactedStateChange(bool a_bImpacted)
			{
			}

			public void SetPhishingFilterStatus(int a_phishingFilterStatus)
			{
			}

			public void WindowStateChanged(uint a_dwWindowStateFlags,
										   uint a_dwValidFlagsMask)
			{
			}

			public void NewProcess(int a_lCauseFlag,
								   object a_pWb2,
								   ref bool a_cancel)
			{
			}

			public void ThirdPartyUrlBlocked(ref object a_url,
											 uint a_dwCount)
			{
			}

			public void RedirectXDomainBlocked(object a_pDisp,
											   ref object a_startUrl,
											   ref object a_redirectUrl,
											   ref object a_frame,
											   ref object a_statusCode)
			{
			}

			public void BeforeScriptExecute(object a_pDispWindow)
			{
			}

			public void WebWorkerStarted(uint a_uniqueId,
										 String a_workerLabel)
			{
			}

			public void WebWorkerFinsihed(uint a_uniqueId)
			{
			}
		}

		#endregion
	}
}
