/*
 * Keeps a static, lazily built list of monitors from screen information and finds the monitor a
 * WPF window is on. Initialize subscribes to display-settings changes so the list is rebuilt when
 * the configuration changes; Deinitialize unsubscribes and forgets the cached primary monitor.
 * Monitors are sorted by their left edge and numbered from 1. Window lookup intersects the window
 * with each monitor's work area or full bounds and returns the monitor with the widest overlap,
 * falling back to the leftmost. Each lookup writes its results into Intersection on the shared
 * Monitor objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using CALBEREL.GUI.Windows.Screen;

namespace CALBEREL.XPhone.Classes
{
	public class Monitor
	{
		#region Public Properties

		/// <summary>
		/// Physical pixels; the Scaled rectangles divide the logical left and top by the DPI scale
		/// but keep the logical width and height.
		/// </summary>
		public Rect Bounds { get; private set; }

		public Rect WorkingArea { get; private set; }

		public Rect WorkingAreaScaled { get; private set; }

		public Rect BoundsAreaScaled { get; private set; }

		public string Name { get; private set; }

		public bool IsPrimary { get; private set; }

		public DpiScale DpiScale { get; private set; }

		/// <summary>
		/// 1-based rank by left edge, assigned when the list is built.
		/// </summary>
		public int MonitorPositionFromLeft { get; private set; }

		/// <summary>
		/// Holds the result of the most recent lookup and is overwritten by the next one, whatever
		/// window it was for.
		/// </summary>
		public Rect Intersection { get; private set; }

		#endregion



		#region Private fields
		/// <summary>
		/// Shared by all callers; Initialize and Deinitialize toggle the flag so that the event is
		/// subscribed at most once.
		/// </summary>
		private static bool s_isInitialized;
		private static List<Monitor> s_monitors;
		private static Monitor s_primaryMonitor;
		#endregion



		#region Construction

		/// <summary>
		/// Instances come only from CreateMonitor, or from GetPrimaryMonitor as an empty
		/// placeholder.
		/// </summary>
		private Monitor()
		{

		}

		public static void Initialize()
		{
			if (s_isInitialized)
			{
				return;
			}

			RegisterEvents();
			s_isInitialized = true;
		}

		/// <summary>
		/// The monitor list itself is kept, so cached lookups still work after this call.
		/// </summary>
		public static void Deinitialize()
		{
			if (!s_isInitialized)
			{
				return;
			}

			UnregisterEvents();
			s_primaryMonitor = null;
			s_isInitialized = false;
		}

		private static void RegisterEvents()
		{
			Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
		}

		private static void UnregisterEvents()
		{
			Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
		}

		private static void SystemEvents_DisplaySettingsChanged(object a_sender, System.EventArgs a_e)
		{
			CreateAllMonitors();
		}

		#endregion



		#region Methods

		/// <summary>
		/// Creates all monitors
		/// </summary>
		private static void CreateAllMonitors()
		{
			// A new list is built and swapped in only at the end, so anyone still holding the old
			// list keeps a complete one.
			var monitors = new List<Monitor>();
			var screenInfos = ScreenInfos.GetAllScreens();
			foreach (var screenInfo in screenInfos)
			{
				Monitor monitor = CreateMonitor(screenInfo);
				if (monitor != null)
				{
					monitors.Add(monitor);
				}
			}

			//Order monitors by its position from left
			monitors = monitors.OrderBy(a_o => a_o.Bounds.Left).ToList();

			// For example, left edges of -1920, 0 and 1920 receive positions 1, 2 and 3.
			int position = 1;
			foreach (var monitor in monitors)
			{
				monitor.MonitorPositionFromLeft = position++;
			}

			s_monitors = monitors;
		}

		/// <summary>
		/// Gets a list of all available monitors
		/// </summary>
		public static List<Monitor> GetAllMonitors()
		{
			// The public overload always rebuilds the list before returning it.
			return GetAllMonitors(true);
		}

		/// <summary>
		/// Wrapper function, to get a window's monitor
		/// </summary>
		public static Monitor GetMonitorFromWindow(Window a_window)
		{
			if (a_window is null)
			{
				return null;
			}

			return FindMonitorByIntersection(a_window, true, false);
		}

		/// <summary>
		/// Same as <see cref="GetMonitorFromWindow"/> but considers the window's bounds
		/// </summary>
		public static Monitor GetMonitorFromWindowBounds(Window a_window)
		{
			if (a_window is null)
			{
				return null;
			}

			return FindMonitorByIntersection(a_window, true, true);
		}

		/// <summary>
		/// Same as <see cref="GetMonitorFromWindow"/> but does not update the monitor list
		/// if the monitor wasn't found in the saved monitor list
		/// </summary>
		public static Monitor GetMonitorFromWindowCached(Window a_window)
		{
			if (a_window is null)
			{
				return null;
			}

			return FindMonitorByIntersection(a_window, false, false);
		}

		/// <summary>
		/// Gets the primary monitor (if available).
		/// If no primary monitor, returns an empty monitor object.
		/// </summary>
		public static Monitor GetPrimaryMonitor()
		{
			// The last primary monitor found is remembered. If none was ever found, the same empty
			// Monitor with default rectangles is returned until Deinitialize runs.
			Monitor monitor = GetAllMonitors().FirstOrDefault(a_x => a_x.IsPrimary);
			if (monitor != null)
			{
				s_primaryMonitor = monitor;
			}

			if (s_primaryMonitor is null)
			{
				s_primaryMonitor = new Monitor();
			}

			return s_primaryMonitor;
		}

		#endregion



		#region Private helpers

		/// <summary>
		/// Creates a single <see cref="Monitor"/> object
		/// based on an <see cref="ScreenInfo"/> object
		/// </summary>
		private static Monitor CreateMonitor(ScreenInfo a_screenInfo)
		{
			var monitor = new Monitor();
			monitor.Name = a_screenInfo.DeviceName;
			monitor.IsPrimary = a_screenInfo.IsPrimary;
			monitor.DpiScale = new DpiScale(a_screenInfo.ScaleX, a_screenInfo.ScaleY);
			monitor.Bounds = new Rect(a_screenInfo.PhysicalMonitorArea.Left, a_screenInfo.PhysicalMonitorArea.Top, a_screenInfo.PhysicalMonitorArea.Width, a_screenInfo.PhysicalMonitorArea.Height);
			// For example, a logical left of 1920 at scale 1.5 becomes 1280.
			monitor.BoundsAreaScaled = new Rect(a_screenInfo.LogicalMonitorArea.Left / monitor.DpiScale.DpiScaleX, a_screenInfo.LogicalMonitorArea.Top / monitor.DpiScale.DpiScaleY, a_screenInfo.LogicalMonitorArea.Width, a_screenInfo.LogicalMonitorArea.Height);
			monitor.WorkingArea = new Rect(a_screenInfo.PhysicalWorkArea.Left, a_screenInfo.PhysicalWorkArea.Top, a_screenInfo.PhysicalWorkArea.Width, a_screenInfo.PhysicalWorkArea.Height);
			monitor.WorkingAreaScaled = new Rect(a_screenInfo.LogicalWorkArea.Left / monitor.DpiScale.DpiScaleX, a_screenInfo.LogicalWorkArea.Top / monitor.DpiScale.DpiScaleY, a_screenInfo.LogicalWorkArea.Width, a_screenInfo.LogicalWorkArea.Height);
			return monitor;
		}

		private static List<Monitor> GetAllMonitors(bool a_createMonitorList)
		{
			// A cached lookup rebuilds only if no list exists yet.
			if (a_createMonitorList || s_monitors is null)
			{
				CreateAllMonitors();
			}

			return s_monitors;
		}


		private static Monitor FindMonitorByIntersection(Window a_window, bool a_createMonitorList, bool a_useBoundsIntersection)
		{
			List<Monitor> monitors = GetAllMonitors(a_createMonitorList);
			// The fallback is the leftmost monitor. With no monitors the result is null, and with
			// one monitor it is returned without computing any intersection.
			Monitor fallback = monitors.FirstOrDefault();
			if (fallback is null)
			{
				return null;
			}

			if (monitors.Count <= 1)
			{
				return fallback;
			}

			double maxIntersection = CalcIntersections(a_window, monitors, a_useBoundsIntersection);
			// A monitor the window does not overlap gets Rect.Empty, whose Width is negative
			// infinity, so it never matches; if no monitor overlaps, the fallback is returned.
			// Among equal widths, the leftmost monitor wins.
			return monitors.FirstOrDefault(a_m => Math.Abs(a_m.Intersection.Width - maxIntersection) < float.Epsilon) ?? fallback;
		}

		private static double CalcIntersections(Window a_window, List<Monitor> a_monitors, bool a_useBoundsIntersection)
		{
			double maxIntersection = 0f;
			foreach (Monitor monitor in a_monitors)
			{
				Rect windowRect = CalcWindowRect(a_window, monitor);
				Rect monitorRect = a_useBoundsIntersection ? monitor.Bounds : monitor.WorkingArea;
				Rect intersectedRect = Rect.Intersect(windowRect, monitorRect);

				// Only widths are compared, so for monitors stacked vertically the height of the
				// overlap plays no part.
				if (intersectedRect.Width > maxIntersection)
				{
					maxIntersection = intersectedRect.Width;
				}

				monitor.Intersection = intersectedRect;
			}
			return maxIntersection;
		}

		// Don't use Window.Bounds because of strange UI behaviour
		private static Rect CalcWindowRect(Window a_window, Monitor a_monitor)
		{
			Rect windowRect;
			if (a_window.IsVisible)
			{
				// For a visible window, the screen position of its origin is used, and the size is
				// multiplied by the monitor scale; e.g. 800 wide at 1.25 becomes 1000.
				System.Windows.Point controlTopLeft = a_window.PointToScreen(new System.Windows.Point(0, 0));
				windowRect = new Rect(
				controlTopLeft.X,
				controlTopLeft.Y,
				a_window.Width * a_monitor.DpiScale.DpiScaleX,
				a_window.Height * a_monitor.DpiScale.DpiScaleY);
			}
			else
			{
				// A hidden window uses its Left, Top, Width and Height exactly as WPF reports
				// them, without DPI scaling.
				windowRect = new Rect(a_window.Left, a_window.Top, a_window.Width, a_window.Height);
			}
			return windowRect;
		}

		#endregion
	}
}
