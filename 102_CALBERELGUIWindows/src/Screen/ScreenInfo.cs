using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using CALBEREL.Atlas.Log;
using CALBEREL.GUI.Windows.Logging;

namespace CALBEREL.GUI.Windows.Screen
{
    /// <summary>
    /// Provides information about a display device (aka display, monitor or screen).
    /// </summary>
    public class ScreenInfo
    {
        #region Constants

        /// <summary>
        /// GetScreenshot tests flags for equality with this value, so flags carrying any further
        /// bit count as not showing.
        /// </summary>
        private const int CURSOR_SHOWING = 0x00000001;
        #endregion

        #region Structures
        /// <summary>
        /// Passed to the Win32 GetCursorInfo, so the field order and sizes must match CURSORINFO.
        /// cbSize has to hold the marshaled size of this structure when the call is made.
        /// </summary>
        private struct CursorInfo
        {
            public Int32 cbSize;
            public Int32 flags;
            public IntPtr hCursor;
            public Point ptScreenPos;
        }


        /// <summary>
        /// Two 32-bit integers to match the Win32 POINT. Inside this class it hides
        /// System.Drawing.Point.
        /// </summary>
        private struct Point
        {
            public int x;
            public int y;
        }
        #endregion

        #region Imports

        [DllImport("USER32.DLL")]
        private static extern bool DrawIcon(IntPtr a_hDc, Int32 a_x, Int32 a_y, IntPtr a_hIcon);


        /// <summary>
        /// Differs from the static GetCursorInfo(bool) below only in its parameter, and C#
        /// overloading tells the two apart.
        /// </summary>
        [DllImport("USER32.DLL")]
        private static extern bool GetCursorInfo(out CursorInfo a_pci);
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the device name associated with the display device.
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// Gets or sets a friendly display device name.
        /// </summary>
        public string FriendlyName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the display area is the primary device monitor.
        /// </summary>
        public bool IsPrimary { get; set; }

        /// <summary>
        /// Gets or sets the display device or multiple display device area expressed in system coordinates.
        /// </summary>
        public System.Drawing.Rectangle LogicalMonitorArea { get; set; }

        /// <summary>
        /// Gets or sets the display device or multiple display device area expressed in system coordinates without task bar.
        /// </summary>
        public System.Drawing.Rectangle LogicalMonitorAreaWithoutTaskBar { get; set; }

        /// <summary>
        /// Gets or sets the display device work area expressed in system coordinates.
        /// </summary>
        public System.Drawing.Rectangle LogicalWorkArea { get; set; }

        /// <summary>
        /// Gets or sets the display device or multiple display device area expressed in display coordinates.
        /// </summary>
        /// <value>
        /// The display device or multiple display device area expressed in display coordinates.
        /// </value>
        public System.Drawing.Rectangle PhysicalMonitorArea { get; set; }

        /// <summary>
        /// Gets or sets the display device or multiple display device area expressed in display coordinates without task bar.
        /// </summary>
        /// <value>
        /// The display device or multiple display device area expressed in display coordinates without task bar.
        /// </value>
        public System.Drawing.Rectangle PhysicalMonitorAreaWithoutTaskBar { get; set; }

        /// <summary>
        /// Gets or sets the display device work area expressed in display coordinates.
        /// </summary>
        /// <value>
        /// The display device work area expressed in display coordinates.
        /// </value>
        public System.Drawing.Rectangle PhysicalWorkArea { get; set; }

        /// <summary>
        /// Gets or sets the representation of the display device or multiple display device as a contiguous virtual display device expressed in virtual display coordinates.
        /// </summary>
        public System.Drawing.Rectangle VirtualMonitorArea { get; set; }

        /// <summary>
        /// Gets or sets the horizontal scaling factor.
        /// </summary>
        public double ScaleX { get; set; }

        /// <summary>
        /// Gets or sets the vertical scaling factor.
        /// </summary>
        public double ScaleY { get; set; }

        public TaskBarInfo TaskBarInfo { get; set; }

        /// <summary>
        /// Gets or sets the handle of the display monitor.
        /// </summary>
        public IntPtr MonitorHandle { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Gets information about mouse cursor.
        /// </summary>
        /// <param name="a_captureMousePointer">
        /// if set to <c>true</c> then system mouse pointer is captured; otherwise mouse pointer is not captured.
        /// </param>
        /// <returns>
        /// Information about mouse cursor.
        /// </returns>
        static CursorInfo GetCursorInfo(bool a_captureMousePointer)
        {
            // Log for better fault analysis
            Logger.INFO("ScreenInfo.GetCursorInfo");

            // When the pointer is not captured, this zeroed structure is returned as it is. Its
            // flags of 0 keep GetScreenshot from drawing a cursor.
            CursorInfo result = new CursorInfo
            {
                cbSize = Marshal.SizeOf(typeof(CursorInfo)),
                flags = 0,
                hCursor = IntPtr.Zero,
                ptScreenPos = new Point
                {
                    x = 0,
                    y = 0
                }
            };

            if (a_captureMousePointer)
            {
                GetCursorInfo(out result);
            }
            return result;
        }

        /// <summary>
        /// Makes screenshot of display monitor.
        /// </summary>
        /// <param name="a_captureMousePointer">
        /// if set to <c>true</c> then system mouse pointer is captured; otherwise mouse pointer is not captured.
        /// </param>
        /// <returns>
        /// Screenshot of display monitor.
        /// </returns>
        public Bitmap GetScreenshot(bool a_captureMousePointer)
        {
            // Any exception ends in null, so callers have to check the result for null and dispose
            // a non-null bitmap.
            try
            {
                CursorInfo cursorInfo = GetCursorInfo(a_captureMousePointer);

                Bitmap result = GetScreenshot(a_captureMousePointer,
                                              cursorInfo);
                return result;
            }
            catch
            {
            }
            return null;
        }
        
        /// <summary>
        /// Copies PhysicalMonitorArea from the screen into a new bitmap of the same size, and draws
        /// the pointer on it if asked. A failure in the copy gives null, while a failure in drawing
        /// the pointer is only logged and the bitmap is still returned.
        /// </summary>
        private Bitmap GetScreenshot(bool a_captureMousePointer,
                                     CursorInfo a_cursorInfo)
        {
            // Log for better fault analysis
            Logger.INFO("ScreenInfo.GetScreenshot");

            // Bitmap object where screenshot will be taken
            Bitmap result = null;

            try
            {
                // Get dimensions of the display monitor
                int width = PhysicalMonitorArea.Width;
                int height = PhysicalMonitorArea.Height;
                int left = PhysicalMonitorArea.Left;
                int top = PhysicalMonitorArea.Top;

                // If invalid dimensions, then quit
                if (width <= 0 || height <= 0)
                {
                    // Log for better fault analysis
                    Logger.ERROR(() => string.Format("ScreenInfo.GetScreenshot. Invalid screen dimensions: PhysicalMonitorArea={0}, DeviceName={1}", PhysicalMonitorArea, DeviceName));

                    // An empty or negative area would make the Bitmap constructor throw, so it is
                    // stopped here with a log entry.
                    return null;
                }

                // Create new Bitmap object (of same dimensions as the display monitor)
                result = new Bitmap(width, height, PixelFormat.Format32bppRgb);

                // Get Graphics object from Bitmap object - this is the graphcis surface on which we will draw the screenshot
                using (Graphics graphics = Graphics.FromImage(result))
                {
                    // Copy first the screenshot in the bitmap
                    graphics.CopyFromScreen(left, top, 0, 0, result.Size);

                    // Starts at zero so that the finally block releases a device context only when
                    // GetHdc actually returned one.
                    IntPtr hdc = IntPtr.Zero;
                    // The pointer is drawn only when it lies inside this monitor, with the right
                    // and bottom edges excluded. For left 1920 and width 1920, x must be from 1920
                    // to 3839.
                    try
                    {
                        // Draw mouse pointer if it is required and possible
                        if (a_captureMousePointer &&
                            a_cursorInfo.flags == CURSOR_SHOWING &&
                            a_cursorInfo.ptScreenPos.x >= left && a_cursorInfo.ptScreenPos.x < left + width &&
                            a_cursorInfo.ptScreenPos.y >= top && a_cursorInfo.ptScreenPos.y < top + height)
                        {
                            // Get device context (handle) of the bitmap object
                            hdc = graphics.GetHdc();

                            // Draw mouse pointer as an icon onto it
                            if (hdc != IntPtr.Zero)
                            {
                                DrawIcon(hdc, a_cursorInfo.ptScreenPos.x - left, a_cursorInfo.ptScreenPos.y - top, a_cursorInfo.hCursor);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Log exception for better fault analysis
                        Logger.ERROR(() => string.Format("ScreenInfo.GetScreenshot. Exception while capturing mouse pointer: {0}", exception));
                    }
                    finally
                    {
                        // While the device context is held, the Graphics object cannot be used or
                        // disposed. It is released here before the using block ends, even after a
                        // drawing error.
                        try
                        {
                            if (hdc != IntPtr.Zero)
                            {
                                // Release device context (handle) - do not leak!
                                graphics.ReleaseHdc(hdc);
                            }
                        }
                        catch (Exception exception)
                        {
                            // Log exception for better fault analysis
                            Logger.ERROR(() => string.Format("ScreenInfo.GetScreenshot. Exception while releasing hDC for capturing mouse pointer: {0}", exception));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Log exception for better fault analysis
                Logger.ERROR(() => string.Format("ScreenInfo.GetScreenshot. Exception while copying from screen into bitmap: {0}", exception));

                // A bitmap built before the failure is disposed and null is returned, so the
                // caller never receives a half-made screenshot.
                if (result != null)
                {
                    try
                    {
                        result.Dispose();
                    }
                    catch (Exception exceptionDispose)
                    {
                        // Log exception for better fault analysis
                        Logger.ERROR(() => string.Format("ScreenInfo.GetScreenshot. Exception while disposing bitmap: {0}", exceptionDispose));
                    }

                    result = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a string representation of this instance.
        /// </summary>
        /// <returns>
        /// String representation of this instance.
        /// </returns>
        public override string ToString()
        {
            // Reads TaskBarInfo without a null check, so TaskBarInfo has to be set before ToString
            // is called.
            return
                "ScreenInfo.DeviceName=\"" + DeviceName + "\", .FriendlyName=\"" + FriendlyName + "\"" +
                string.Format(", .IsPrimary=\"{0}\"", IsPrimary) +
                string.Format(", .LogicalMonitorArea=\"{0}\"", LogicalMonitorArea) +
                string.Format(", .LogicalMonitorAreaWithoutTaskBar=\"{0}\"", LogicalMonitorAreaWithoutTaskBar) +
                string.Format(", .LogicalWorkArea=\"{0}\"", LogicalWorkArea) +
                string.Format(", .PhysicalMonitorArea=\"{0}\"", PhysicalMonitorArea) +
                string.Format(", .PhysicalMonitorAreaWithoutTaskBar=\"{0}\"", PhysicalMonitorAreaWithoutTaskBar) +
                string.Format(", .PhysicalWorkArea=\"{0}\"", PhysicalWorkArea) +
                string.Format(", .VirtualMonitorArea=\"{0}\"", VirtualMonitorArea) +
                string.Format(", .ScaleX=\"{0}\"", ScaleX) +
                string.Format(", .ScaleY=\"{0}\"", ScaleY) +
                string.Format(", .TaskBarInfo.AutoHide=\"{0}\"", TaskBarInfo.AutoHide) +
                string.Format(", .TaskBarInfo.Position=\"{0}\"", TaskBarInfo.Position) +
                string.Format(", .TaskBarInfo.LogicalSize=\"{0}\"", TaskBarInfo.LogicalSize) +
                string.Format(", .TaskBarInfo.PhysicalSize=\"{0}\"", TaskBarInfo.PhysicalSize);
        }

        #endregion
    }
}
