/*
 * Remembers which per-user Office Lync registry keys hold a stored IM window rectangle, and reads
 * or writes that rectangle as a 16-byte binary value. Init scans the versioned key paths once and
 * caches the matching ones in a static list. GetIMWindowRect and SetIMWindowRect return early
 * until Init has found at least one key, so Init must run first. Reads use only the first cached
 * key, while writes go to every cached key.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;

using CALBEREL.Common;
using CALBEREL.Atlas;
using interop.UIAutomationCore;

namespace CALBEREL.Dashboard.Client
{
    internal static class LyncRegistry
    {
        /// <summary>
        /// The placeholder takes the Office major version, so 16 gives
        /// Software\Microsoft\Office\16.0\Lync.
        /// </summary>
        private const string LyncRegistryTemplate = @"Software\Microsoft\Office\{0}.0\Lync";

        /// <summary>
        /// Null until Init finds a matching key; after that it holds the matching subkey paths,
        /// highest version first.
        /// </summary>
        private static IReadOnlyList<string> m_lyncRegistry;

        public static void Init()
        {
            RegistryKey hKey = null;
            try
            {
                // The Lazy list is created only when the first match is added, so IsValueCreated
                // below tells whether any key matched.
                Lazy<List<string>> lazyList = new Lazy<List<string>>();
                // Scanning from 20 down to 12 puts the newest matching version first, and that is
                // the one GetIMWindowRect reads.
                for (int n=20; n>=12; n--)
                {
                    // A failure on one version is swallowed so the remaining versions are still
                    // scanned.
                    try
                    {
                        string sSubKey = string.Format(LyncRegistryTemplate, n);
                        hKey = Registry.CurrentUser.OpenSubKey(sSubKey);
                        if (hKey != null)
                        {
                            if (hKey.Exists("IMWindowRect"))
                            {
                                lazyList.Value.Add(sSubKey);
                            }
                            hKey.SafeDispose();
                            // Cleared after disposal so the finally block only handles a key left
                            // open by an exception.
                            hKey = null;
                        }
                    }
                    catch
                    {
                    }
                }
                // With no match, m_lyncRegistry keeps its previous value, which is null on a first
                // call.
                if (lazyList.IsValueCreated && lazyList.Value.Count > 0)
                {
                    m_lyncRegistry = lazyList.Value.AsReadOnly();
                }
            }
            catch
            {
            }
            finally
            {
                hKey.SafeDispose();
            }
        }

        public static Rect? GetIMWindowRect()
        {
            if (m_lyncRegistry == null)
            {
                return null;
            }

            RegistryKey hKey = null;
            try
            {
                hKey = Registry.CurrentUser.OpenSubKey(m_lyncRegistry.First());
                if (hKey != null)
                {
                    return ToRect(hKey.GetValue("IMWindowRect") as byte[]);
                }
            }
            catch
            {
            }
            finally
            {
                hKey.SafeDispose();
            }
            return null;
        }

        /// <summary>
        /// Decodes four Int32 values at offsets 0, 4, 8 and 12 as left, top, right and bottom, in
        /// the machine's byte order. For example left 100, top 50, right 900, bottom 650 gives a
        /// Rect at (100, 50) sized 800 by 600. Any length other than 16 gives null. A right or
        /// bottom smaller than left or top makes the Size constructor throw, and GetIMWindowRect's
        /// catch turns that into null.
        /// </summary>
        private static Rect? ToRect(byte[] a_data)
        {
            const int iLYNC_RECT_SIZEOF = 16;
            if (a_data != null && a_data.Length == iLYNC_RECT_SIZEOF)
            {
                Point ptLeftTop = new Point(BitConverter.ToInt32(a_data, 0), BitConverter.ToInt32(a_data, 4));
                Point ptRightBottom = new Point(BitConverter.ToInt32(a_data, 8), BitConverter.ToInt32(a_data, 12));
                return new Rect(ptLeftTop, new Size(ptRightBottom.X - ptLeftTop.X, ptRightBottom.Y - ptLeftTop.Y));
            }
            return null;
        }

        /// <summary>
        /// Mirrors ToRect's layout of left, top, right and bottom, with the int casts truncating
        /// fractional coordinates toward zero.
        /// </summary>
        private static byte[] ToRectBinary(Rect a_rect)
        {
            const int iLYNC_RECT_SIZEOF = 16;
            List<byte> data = new List<byte>();
            data.AddRange(BitConverter.GetBytes((int)a_rect.TopLeft.X));
            data.AddRange(BitConverter.GetBytes((int)a_rect.TopLeft.Y));
            data.AddRange(BitConverter.GetBytes((int)a_rect.BottomRight.X));
            data.AddRange(BitConverter.GetBytes((int)a_rect.BottomRight.Y));
            return data.Count == iLYNC_RECT_SIZEOF ? data.ToArray() : null;
        }

        public static void SetIMWindowRect(Rect a_rect)
        {
            if (m_lyncRegistry == null)
            {
                return;
            }

            RegistryKey hKey = null;
            try
            {
                byte[] data = ToRectBinary(a_rect);
                foreach (string sSubKey in m_lyncRegistry)
                {
                    // Opened for writing; each key has its own try so that a failed write to one
                    // version still lets the others be written.
                    hKey = Registry.CurrentUser.OpenSubKey(sSubKey, true);
                    if (hKey != null)
                    {
                        try
                        {
                            hKey.SetValue("IMWindowRect", data);
                        }
                        catch
                        {
                        }
                        finally
                        {
                            hKey.SafeDispose();
                            hKey = null;
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                hKey.SafeDispose();
            }
        }

    } // class LyncRegistry

} // ns.
