/*
 * Holds the state of one captured desktop image: the raw frame buffer with its size and stride,
 * the desktop size, and which parts changed since the last reset. Callers mark changes with
 * SetRectDirty or SetFullFrameDirty, check IsDirty, and clear everything with
 * ResetDirtyRectsAndFrame. Once the full frame is marked, later rectangle marks are ignored until
 * the next reset.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.RdpProxy
{
    internal class Surface
    {
        /// <summary>
        /// The semaphore is created with initial and maximum count 1, so it works as a binary lock
        /// that, unlike a Monitor, any thread may release.
        /// </summary>
        internal Semaphore SemaphoreDirtyRectsInProgress { get; private set; }

        internal bool ProcessNewSnapshotAllowed { get; set; }
        internal List<Rectangle> DirtyRects { get; private set; }
        internal bool IsFullFrameDirty { get; private set; }
        internal int DesktopWidth { get; set; }
        internal int DesktopHeight { get; set; }
        internal GCHandle FrameDataHandle { get; set; }
        internal byte[] FrameDataRawBitmap { get; set; }
        internal int FrameWidth { get; set; }
        internal int FrameHeight { get; set; }
        internal int FrameStride { get; set; }

        internal void ResetDirtyRectsAndFrame()
        {
            IsFullFrameDirty = false;
            if (DirtyRects != null)
            {
                DirtyRects.Clear();
            }
        }

        internal void SetFullFrameDirty()
        {
            IsFullFrameDirty = true;
        }

        internal void SetRectDirty(int a_left, int a_top, int a_width, int a_height)
        {
            // Once the full frame is dirty, a single rectangle adds nothing, so it is not stored.
            if (IsFullFrameDirty) return;

            var rec = new Rectangle(a_left, a_top, a_width, a_height);
            
            // Rectangle.IsEmpty is true only when X, Y, width and height are all zero, so a
            // rectangle such as (5, 5, 0, 10) is still added.
            if (rec.IsEmpty)
            {
                // skip empty
                return;
            }

            if (DirtyRects == null)
            {
                // The list is created lazily on the first non-empty rectangle;
                // ResetDirtyRectsAndFrame later clears it but keeps the instance.
                DirtyRects = new List<Rectangle>();
            }

            DirtyRects.Add(rec);
        }

        internal bool IsDirty()
        {
            if (IsFullFrameDirty)
            {
                return true;
            }

            if (DirtyRects == null)
            {
                return false;
            }

            if(DirtyRects.Any())
            {
                return true;
            }

            return false;
        }

        internal Surface()
        {
            SemaphoreDirtyRectsInProgress = new Semaphore(1, 1);

            DesktopWidth = 0;
            DesktopHeight = 0;
            // A default GCHandle has IsAllocated set to false.
            FrameDataHandle = new GCHandle();
            FrameDataRawBitmap = null;
            ProcessNewSnapshotAllowed = false;
        }

        public override string ToString()
        {
            return String.Format("IsFullFrameDirty:{0} \n DirtyRectsCount:{1} \n FrameWidth:{2} \n FrameHeight:{3} \n FrameStride:{4} \n DesktopWidth:{5} \n DesktopHeight:{6} FrameDataRawBitmapLength:{7} ProcessNewSnapshotAllowed:{8}",
                 IsFullFrameDirty, DirtyRects == null ? -1 : DirtyRects.Count,
                 FrameWidth, FrameHeight, FrameStride,
                 DesktopWidth, DesktopHeight, FrameDataRawBitmap == null ? -1 : FrameDataRawBitmap.Length, ProcessNewSnapshotAllowed);
        }
    }
}
