/*
 * Forwards printer-driver document events (document start, page start, page end, document end,
 * abort) to a callback. When routing is enabled, the instances share one named 16-byte
 * memory-mapped section. Each instance writes its own random GUID there whenever its parent form
 * is activated, so the last activated form owns it. IsActive compares that shared value with the
 * instance's GUID to decide whether an event is forwarded. If the mapping cannot be created, or
 * the control has no parent form, routing is switched off and every event goes to the callback.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CALBEREL.XpFaxShared.Print
{
    [ClassInterface(ClassInterfaceType.None)]
    internal sealed class BiPrnDrvEventsSink : IBiPrnDrvEventsSink, IDisposable
    {
        #region internal constructors

        /// <summary>
        /// Routing is off with this overload, so no shared memory is created and IsActive is always
        /// true.
        /// </summary>
        internal BiPrnDrvEventsSink(IBiPrnDrvEventsCallback eventsCallback)
            : this(eventsCallback, false)
        {
        }

        internal BiPrnDrvEventsSink(IBiPrnDrvEventsCallback eventsCallback, bool routeEventsToLastActiveParentFormOnly)
        {
            active = false;
            this.eventsCallback = eventsCallback;
            this.guid = Guid.NewGuid().ToByteArray();
            this.handleFileMapping = IntPtr.Zero;
            this.handleFileView = IntPtr.Zero;
            this.routeEventsToLastActiveParentFormOnly = routeEventsToLastActiveParentFormOnly;

            if (routeEventsToLastActiveParentFormOnly)
            {
                // If no view could be mapped, routing is dropped so that events are still
                // forwarded rather than compared against memory that cannot be read.
                MMFCreate();
                if (this.handleFileView == IntPtr.Zero)
                    this.routeEventsToLastActiveParentFormOnly = false;

                // Only a UserControl callback can reach a parent form; for any other callback no
                // handler is attached and this instance never writes its GUID.
                UserControl eventsControl = eventsCallback as UserControl;
                if (eventsControl != null)
                    eventsControl.HandleCreated += new EventHandler(eventsCallback_HandleCreated);
            }
        }

        #endregion


        #region fields

        /// <summary>
        /// Every instance that passes this name to CreateFileMapping maps the same 16-byte section,
        /// which is how instances see each other's GUIDs.
        /// </summary>
        const string MMF_NAME = "8675453C-BC39-4e7b-9716-CD305E6FAEBC";

        /// <summary>
        /// Set by a forwarded StarDoc and cleared by a forwarded EndDoc; while it is false,
        /// IsActive short-circuits and never reads the shared view.
        /// </summary>
        private bool active;
        private byte[] guid;
        private IntPtr handleFileMapping;
        private IntPtr handleFileView;
        private bool routeEventsToLastActiveParentFormOnly;
        private IBiPrnDrvEventsCallback eventsCallback;

        #endregion


        #region private properties

        /// <summary>
        /// Example: instances A and B route events, and B's form was activated last, so the view
        /// holds B's GUID; StarDoc passes in both because active is false, while the following
        /// StartPage passes only in B.
        /// </summary>
        private bool IsActive
        {
            get
            {
                return !routeEventsToLastActiveParentFormOnly || !active || guid.SequenceEqual(MMFReadGuid());
            }
        }

        #endregion


        #region public methods

        public void Abort()
        {
            if (IsActive)
                eventsCallback.BiPrnDrvAbort();
        }

        public void Dispose()
        {
            MMFDispose();
        }

        /// <summary>
        /// Clearing active here lets the next StarDoc pass the check again without comparing GUIDs.
        /// </summary>
        public void EndDoc(string GroupFileName)
        {
            if (IsActive)
            {
                active = false;

                eventsCallback.BiPrnDrvEndDoc(GroupFileName);
            }
        }

        public void EndPage(string ImageFileName)
        {
            if (IsActive)
                eventsCallback.BiPrnDrvEndPage(ImageFileName);
        }

        public void StarDoc(string GroupFileName)
        {
            if (IsActive)
            {
                active = true;

                eventsCallback.BiPrnDrvStarDoc(GroupFileName);
            }
        }

        public void StartPage(Int32 PageNumber)
        {
            if (IsActive)
                eventsCallback.BiPrnDrvStartPage(PageNumber);
        }

        #endregion


        #region private methods

        /// <summary>
        /// Any exception is swallowed and leaves the handles at zero, which the constructor then
        /// checks.
        /// </summary>
        private void MMFCreate()
        {
            try
            {
                SECURITY_ATTRIBUTES attributes = null;
                // The size of 16 bytes matches the GUID written by MMFWriteGuid; 4 is read/write
                // page protection and a pointer-sized invalid handle value (-1) asks for a section
                // backed by the paging file.
                this.handleFileMapping = BiPrnDrvEventsSink.CreateFileMapping(new IntPtr(-1), attributes, 4, 0, 16, MMF_NAME);
                if (this.handleFileMapping != IntPtr.Zero)
                    this.handleFileView = BiPrnDrvEventsSink.MapViewOfFile(handleFileMapping, 2, 0, 0, 16);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each handle is closed in its own try, so a failure on the view still lets the mapping be
        /// closed; zeroing in finally makes a repeated Dispose skip both closes.
        /// </summary>
        private void MMFDispose()
        {
            try
            {
                if (handleFileView != IntPtr.Zero)
                    CloseHandle((uint)(int)handleFileView);
            }
            catch
            {
            }
            finally
            {
                handleFileView = IntPtr.Zero;
            }

            try
            {
                if (handleFileMapping != IntPtr.Zero)
                    CloseHandle((uint)(int)handleFileMapping);
            }
            catch
            {
            }
            finally
            {
                handleFileMapping = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reads byte by byte from the shared view; an exception is swallowed and the buffer is
        /// returned as far as it was filled.
        /// </summary>
        private byte[] MMFReadGuid()
        {
            var result = new byte[16];
            try
            {
                for (var i = 0; i < 16; i++)
                    result[i] = Marshal.ReadByte(handleFileView, i);
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Runs on every activation of the parent form, so the last activated form's instance owns
        /// the shared value until another form is activated.
        /// </summary>
        private void MMFWriteGuid()
        {
            try
            {
                for (var i = 0; i < 16; i++)
                    Marshal.WriteByte(handleFileView, i, guid[i]);
            }
            catch
            {
            }
        }

        #endregion


        #region event handlers

        /// <summary>
        /// With no parent form at handle creation there is nothing to track activation, so routing
        /// is turned off and all events are forwarded.
        /// </summary>
        private void eventsCallback_HandleCreated(object sender, EventArgs e)
        {
            if (((UserControl)eventsCallback).ParentForm == null)
                routeEventsToLastActiveParentFormOnly = false;
            else
                ((UserControl)eventsCallback).ParentForm.Activated += new EventHandler(eventsCallback_ParentForm_Activated);
        }

        private void eventsCallback_ParentForm_Activated(object sender, EventArgs e)
        {
            MMFWriteGuid();
        }

        #endregion


        #region unmanaged code

        [StructLayout(LayoutKind.Sequential)]
        class SECURITY_ATTRIBUTES
        {
            public UInt32 nLegnth;
            public Object lpSecurityDescriptor;
            [MarshalAs(UnmanagedType.VariantBool)]
            public Boolean bInheritHandle;

            public SECURITY_ATTRIBUTES()
            {
                this.nLegnth = 12;
                this.lpSecurityDescriptor = null;
                this.bInheritHandle = true;
            }

            public SECURITY_ATTRIBUTES(Object lpSecurityDescriptor)
                : this()
            {
                this.nLegnth = 12;
                this.lpSecurityDescriptor = lpSecurityDescriptor;
                this.bInheritHandle = true;
            }
        }

        [DllImport("KERNEL32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "CloseHandle")]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        private static extern Boolean CloseHandle(UInt32 hHandle);

        [DllImport("KERNEL32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "CreateFileMapping")]
        private static extern IntPtr CreateFileMapping(IntPtr hFile, SECURITY_ATTRIBUTES lpAttributes, UInt32 flProtect, UInt32 dwMaximumSizeHigh, UInt32 dwMaximumSizeLow, String lpName);

        [DllImport("KERNEL32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "MapViewOfFile")]
        private static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, UInt32 dwDesiredAccess, UInt32 dwFileOffsetHigh, UInt32 dwFileOffsetLow, UInt32 dwNumberOfBytesToMap);

        #endregion
    }
}
