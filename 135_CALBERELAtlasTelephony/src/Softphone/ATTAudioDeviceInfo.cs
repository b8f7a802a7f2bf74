using CALBEREL.Atlas.Resource;
using CALBEREL.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.Telephony.Softphone
{
    public sealed class ATTAudioDeviceInfo : IEquatable<ATTAudioDeviceInfo>
    {
        #region fields

        /// <summary>
        /// Names are held as delegates so that a template can share one delegate across all three
        /// names and resolve it lazily. A device built by the public constructor just returns its
        /// fixed string.
        /// </summary>
        private readonly Func<string> m_displayName;    // setter does not work properly due to async access to instance fields
        private readonly Func<string> m_captureName;    // setter does not work properly due to async access to instance fields
        private readonly Func<string> m_renderName;     // setter does not work properly due to async access to instance fields

        #endregion fields

        #region constructor

        /// <summary>
        /// <para>Construction of a device instance.</para>
        /// <para>The caption is always describing one physical device with one or both directions capture and/or render</para>
        /// <para>a_displayName and either a_capture or a_render must not be empty</para>
        /// </summary>
        /// <param name="a_displayName">mandatory - name of the device plattform dependant</param>
        /// <param name="a_captureName">optional - name of the capture device plattform dependant</param>
        /// <param name="a_captureID">optional - id of the capture device</param>
        /// <param name="a_captureCaps">optional - caps of the capture device</param>
        /// <param name="a_renderName">optional - name of the render device plattform dependant</param>
        /// <param name="a_renderID">optional - id of the render device</param>
        /// <param name="a_renderCaps">optional - caps of the render device</param>
        /// <param name="a_vid">optional - vid of the physical device</param>
        /// <param name="a_pid">optional - pid of the physical device</param>
        /// <param name="a_formFactor">optional - audio device form factor (helps UI to show the correct device icon)</param>
        public ATTAudioDeviceInfo(string a_displayName,
                                  string a_captureName = null, string a_captureID = null, DeviceCaps? a_captureCaps = null,
                                  string a_renderName = null, string a_renderID = null, DeviceCaps? a_renderCaps = null,
                                  UInt16 a_vid = 0, UInt16 a_pid = 0,
                                  DeviceFormFactor a_formFactor = DeviceFormFactor.Unknown)
        {
            // Whitespace-only names are rejected as well as null. Both cases throw
            // ArgumentNullException.
            if(string.IsNullOrWhiteSpace(a_displayName)){ throw new ArgumentNullException("a_displayName"); }
            // At least one direction must be given through its caps. A name or ID without caps
            // does not make the device capture or render.
            if(a_captureCaps == null && a_renderCaps == null){ throw new ArgumentNullException("a_capture/a_render"); }

            this.m_displayName   = () => a_displayName;
            this.IsDefaultTemplate = false;
            this.FormFactor        = a_formFactor;

            if(a_captureCaps != null)
            {
                this.IsCapture = true;
                // Without an explicit capture name, the capture name reuses the display-name
                // delegate and yields the same text.
                if(a_captureName != null)
                    this.m_captureName = () => a_captureName;
                else
                    this.m_captureName = this.m_displayName;
                this.CaptureCaps = (DeviceCaps)a_captureCaps;
                // IDs are never null after construction, so string.Equals in IsEqualID compares
                // empty strings rather than nulls.
                this.CaptureID = a_captureID ?? string.Empty;
            }
            if(a_renderCaps != null)
            {
                this.IsRender = true;
                if(a_renderName != null)
                    this.m_renderName = () => a_renderName;
                else
                    this.m_renderName = this.m_displayName;
                this.RenderCaps = (DeviceCaps)a_renderCaps;
                this.RenderID = a_renderID ?? string.Empty;
            }
            // Composite means both directions were given. A device with only one set of caps is
            // capture-only or render-only.
            this.IsComposite = this.IsCapture && this.IsRender;
            this.VID = a_vid;
            this.PID = a_pid;
        }

        /// <summary>
        /// <para>Construction of the default template instance.</para>
        /// <para>The caption is always describing one general device with both directions capture and render</para>
        /// </summary>
        /// <param name="a_displayName">mandatory - name of the device, translateable</param>
        internal ATTAudioDeviceInfo(ATResourceString a_displayName, DeviceCaps a_defaultCaps, string a_captureID = null, string a_renderID = null)
        {
            // The cast to object forces a reference null test, whatever equality operators
            // ATResourceString may define.
            if((object)a_displayName == null) { throw new ArgumentOutOfRangeException("a_displayName"); }

            // The name is read through ToString on every access rather than once here, so a
            // template's DisplayName, CaptureName and RenderName follow the resource string's
            // current language each time they are read.
            this.m_displayName     = () => a_displayName.ToString();
            this.IsDefaultTemplate = true;
            // Templates are deliberately not composite even though both directions are set.
            // CompareDefaultOrder relies on IsDefaultTemplate, not IsComposite, to put them first.
            this.IsComposite       = false;
            this.IsRender          = this.IsCapture = true;
            this.CaptureCaps       = this.RenderCaps = a_defaultCaps;
            // Capture and render names share the display-name delegate, so all three always yield
            // the same text for a template.
            this.m_captureName     = this.m_renderName = this.m_displayName;
            this.CaptureID         = a_captureID ?? string.Empty;
            this.RenderID          = a_renderID  ?? string.Empty;
        }

        #endregion constructor

        /// <summary>
        /// The capture and render IDs of the three templates must also appear in m_templateIDs and
        /// m_templateIDOrder. Otherwise AnyDefaultTemplateID, AllDefaultTemplateID and
        /// CompareTemplateID will not recognise them.
        /// </summary>
        public static readonly ATTAudioDeviceInfo DefaultConsole = new ATTAudioDeviceInfo(ResX.Ids_AudioDeviceDefaultConsoleObj,
                                                                                          DeviceCaps.Active | DeviceCaps.DefaultConsole,
                                                                                          "D4F962A2-B03F-4FA6-ADA8-136A9D3630A8",
                                                                                          "CEFE35B3-F71E-4B8A-A382-E70FBB3C2145");

        public static readonly ATTAudioDeviceInfo DefaultCommunication = new ATTAudioDeviceInfo(ResX.Ids_AudioDeviceDefaultCommunicationObj,
                                                                                                DeviceCaps.Active | DeviceCaps.DefaultCommunication,
                                                                                                "E66780CA-CBC9-482C-A1EB-F5960E70BD18",
                                                                                                "8F4773A3-2F4D-41F2-AC38-13934D9CF58A");
        
        public static readonly ATTAudioDeviceInfo DefaultDisabled = new ATTAudioDeviceInfo(ResX.Ids_AudioDeviceDefaultDisabledObj,
                                                                                                DeviceCaps.Disabled,
                                                                                                "EEADE3A6-8A38-42A9-8B86-69CEE02075D9",
                                                                                                "0DA3A674-EF81-4451-9AD5-23A35508E53B");

        // templates are identified by the following IDs
        private static readonly HashSet<string> m_templateIDs = new HashSet<string>
        {
            "D4F962A2-B03F-4FA6-ADA8-136A9D3630A8",
            "CEFE35B3-F71E-4B8A-A382-E70FBB3C2145",
            "E66780CA-CBC9-482C-A1EB-F5960E70BD18",
            "8F4773A3-2F4D-41F2-AC38-13934D9CF58A",
            "EEADE3A6-8A38-42A9-8B86-69CEE02075D9",
            "0DA3A674-EF81-4451-9AD5-23A35508E53B"
        };

        /// <summary>
        /// A null array gives false. An empty array also gives false, because Any finds nothing. A
        /// null element is never in the set, so it counts as a non-template ID.
        /// </summary>
        public static bool AnyDefaultTemplateID(params string[] a_captureOrRenderID)
        {
            if(a_captureOrRenderID == null) { return false; }
            return a_captureOrRenderID.Any(id => m_templateIDs.Contains(id));
        }
        
        public static bool AnyDefaultTemplateID(ATTAudioDeviceConfig a_config)
        {
            if((object)a_config == null) { return false; }
            // A config counts as template-based if either its capture ID or its render ID is a
            // template ID.
            return ATTAudioDeviceInfo.AnyDefaultTemplateID(a_config.CaptureID, a_config.RenderID);
        }
        
        /// <summary>
        /// A null array gives false, but an empty array gives true, because All holds for no
        /// elements. Callers passing a config always pass exactly two IDs.
        /// </summary>
        public static bool AllDefaultTemplateID(params string[] a_captureOrRenderID)
        {
            if(a_captureOrRenderID == null) { return false; }
            return a_captureOrRenderID.All(id => m_templateIDs.Contains(id));
        }
        
        public static bool AllDefaultTemplateID(ATTAudioDeviceConfig a_config)
        {
            if((object)a_config == null) { return false; }
            // Both the capture ID and the render ID must be template IDs for this to be true.
            return ATTAudioDeviceInfo.AllDefaultTemplateID(a_config.CaptureID, a_config.RenderID);
        }

        public static readonly IComparer<string> CompareTemplateID = new TemplateIDComparer();
        
        private class TemplateIDComparer : IComparer<string>
        {
            public TemplateIDComparer() { }

            public int Compare(string x, string y)
            {
                // Reference equality covers both-null and same-instance in one check. After it, a
                // single null always sorts first.
                if((object)x == (object)y) { return 0; }
                if(x == null) { return -1; }
                if(y == null) { return 1; }
                return m_templateIDOrder.IndexOf(x).CompareTo(m_templateIDOrder.IndexOf(y));
            }
        }

        /// <summary>
        /// This sets the sort order: communication capture/render first, then console, then
        /// disabled. IDs not listed get IndexOf -1 and sort before all listed IDs. Two unlisted IDs
        /// compare as equal.
        /// </summary>
        private static readonly List<string> m_templateIDOrder = new List<string>
        {
            "E66780CA-CBC9-482C-A1EB-F5960E70BD18",
            "8F4773A3-2F4D-41F2-AC38-13934D9CF58A",
            "D4F962A2-B03F-4FA6-ADA8-136A9D3630A8",
            "CEFE35B3-F71E-4B8A-A382-E70FBB3C2145",
            "EEADE3A6-8A38-42A9-8B86-69CEE02075D9",
            "0DA3A674-EF81-4451-9AD5-23A35508E53B"
        };

        public static readonly IComparer<ATTAudioDeviceInfo> CompareDefaultOrder = new Comparer();
        
        /// <summary>
        /// Sort order: templates first, then active devices, then composite devices, then
        /// capture-only before render-only, then by display name. For example, an active headset
        /// pair comes before an active microphone, which comes before an inactive speaker.
        /// </summary>
        private class Comparer : IComparer<ATTAudioDeviceInfo>
        {
            public int Compare(ATTAudioDeviceInfo x, ATTAudioDeviceInfo y)
            {
                // This is a reference check, which also covers both arguments being null.
                if(x == y) { return 0; }
                if(x == null) { return -1; }
                if(y == null) { return 1; }

                if(x.IsDefaultTemplate != y.IsDefaultTemplate)
                {
                    if(x.IsDefaultTemplate)
                        return -1;
                    else
                        return 1;
                }
                if(x.IsActive != y.IsActive)
                {
                    if(x.IsActive)
                        return -1;
                    else
                        return 1;
                }
                if(x.IsComposite != y.IsComposite)
                {
                    if(x.IsComposite)
                        return -1;
                    else
                        return 1;
                }
                // Reaching this point means IsComposite is equal for both, so testing x alone is
                // enough. Two composites skip straight to the name comparison.
                if(!x.IsComposite && (x.IsCapture != y.IsCapture))
                {
                    if(x.IsCapture)
                        return -1;
                    else
                        return 1;
                }
                // string.Compare uses the current culture, so the order of equally ranked devices
                // can differ between UI languages.
                return string.Compare(x.DisplayName, y.DisplayName);
            }
        }

        #region DeviceCaps
        /// <summary>
        /// Caps of a registered audio device
        /// </summary>
        [Flags]
        public enum DeviceCaps
        {
            /// <summary>No caps</summary>
            Empty                 = 0,
            /// <summary>The device is active</summary>
            Active                = 1 << 0,
            /// <summary>The device is physically unplugged</summary>
            Unplugged             = 1 << 1,
            /// <summary>The device is disabled by the user in the audio device management</summary>
            Disabled              = 1 << 2,
            /// <summary>The device is active and assigned to the default communication endpoint (typical role)</summary>
            DefaultCommunication  = 1 << 5,
            /// <summary>The device is active and assigned to the default console endpoint (multimedia role)</summary>
            DefaultConsole        = 1 << 6
        }

        public enum DeviceFormFactor
        {
            Unknown,
            Headset,
            Handset,
            Speaker,
            Microphone,
            RemoteDevice,
            HDMI,
        }

        #endregion DeviceCaps

        #region api functions

        /// <summary>
        /// Dispalyname of device (as written in the config persistence)
        /// </summary>
        public string DisplayName { get { return m_displayName != null ? m_displayName() : null; } }

        /// <summary>
        /// DisplayName of the capture device (hardware level only)
        /// </summary>
        public string CaptureName { get { return m_captureName != null ? m_captureName() : null; } }
        
        /// <summary>
        /// DisplayName of the render device (hardware level only)
        /// </summary>
        public string RenderName { get { return m_renderName != null ? m_renderName() : null; } }

        /// <summary>
        /// The OsSpecific form factor of the audio device
        /// </summary>
        public DeviceFormFactor FormFactor { get; private set; }

        /// <summary>
        /// This is a template device signalling the AudioManager to use either the given input device or muted as device.
        /// </summary>
        public bool IsDefaultTemplate { get; private set; }
        /// <summary>
        /// This device is a aggregated Input/Output device.
        /// </summary>
        public bool IsComposite { get; private set; }
        /// <summary>
        /// The device is used for input.
        /// </summary>
        public bool IsCapture { get; private set; }
        /// <summary>
        /// The device is used for output.
        /// </summary>
        public bool IsRender { get; private set; }

        /// <summary>
        /// Detailed capabilities of the capture device (hardware level only)
        /// </summary>
        public DeviceCaps CaptureCaps { get; private set; }

        /// <summary>
        /// Detailed capabilities of the render device (hardware level only)
        /// </summary>
        public DeviceCaps RenderCaps { get; private set; }

        /// <summary>
        /// GUID of the capture device / endpoint
        /// </summary>
        public string CaptureID { get; private set; }
        
        /// <summary>
        /// GUID of the render device / endpoint
        /// </summary>
        public string RenderID { get; private set; }

        /// <summary>
        /// Physical vendor ID
        /// </summary>
        public UInt16 VID { get; private set; }

        /// <summary>
        /// Physical product ID
        /// </summary>
        public UInt16 PID { get; private set; }

        /// <summary>
        /// <para>Capture Caps indicate as active</para>
        /// <para>Render Caps indicate as active</para>
        /// </summary>
        public bool IsActive { get { return (!this.IsCapture || this.IsCaptureActive) && (!this.IsRender || this.IsRenderActive); } }
        /// <summary>
        /// For a direction that was not given, the caps stay Empty and this is false. IsActive
        /// therefore skips a direction through !IsCapture or !IsRender.
        /// </summary>
        public bool IsCaptureActive { get { return this.CaptureCaps.HasFlag(DeviceCaps.Active); } }
        public bool IsRenderActive { get { return this.RenderCaps.HasFlag(DeviceCaps.Active); } }
        
        /// <summary>
        /// The device caption is marked as communication device
        /// </summary>
        public bool IsDefaultCommunicationDevice { get { return (!this.IsCapture || this.IsCaptureDefaultCommunicationDevice) && (!this.IsRender || this.IsRenderDefaultCommunicationDevice); } }
        public bool IsCaptureDefaultCommunicationDevice { get { return this.CaptureCaps.HasFlag(DeviceCaps.DefaultCommunication); } }
        public bool IsRenderDefaultCommunicationDevice { get { return this.RenderCaps.HasFlag(DeviceCaps.DefaultCommunication); } }
        
        /// <summary>
        /// The device caption is marked as console device
        /// </summary>
        public bool IsDefaultConsoleDevice { get { return (!this.IsCapture || this.IsCaptureDefaultConsoleDevice) && (!this.IsRender || this.IsRenderDefaultConsoleDevice); } }
        public bool IsCaptureDefaultConsoleDevice { get { return this.CaptureCaps.HasFlag(DeviceCaps.DefaultConsole); } }
        public bool IsRenderDefaultConsoleDevice { get { return this.RenderCaps.HasFlag(DeviceCaps.DefaultConsole); } }

        /// <summary>
        /// A template resolves to the first real device holding the same default role. The console
        /// role is checked before communication. DefaultDisabled carries neither role, so it yields
        /// null. A real device resolves to itself, or to null when a_active is set and it is
        /// inactive. a_devices is not read for a real device.
        /// </summary>
        public ATTAudioDeviceInfo FindExistingCaptureDevice(IEnumerable<ATTAudioDeviceInfo> a_devices, Boolean a_active)
        {
            if(!this.IsCapture) { return null; }
            if(this.IsDefaultTemplate)
            {
                if(a_devices == null) { return null; }
                // a_devices must not contain null entries here, because the predicate dereferences
                // each one.
                if(this.IsCaptureDefaultConsoleDevice) { return a_devices.FirstOrDefault(d => !d.IsDefaultTemplate && d.IsCaptureDefaultConsoleDevice && (!a_active || d.IsCaptureActive)); }
                if(this.IsCaptureDefaultCommunicationDevice) { return a_devices.FirstOrDefault(d => !d.IsDefaultTemplate && d.IsCaptureDefaultCommunicationDevice && (!a_active || d.IsCaptureActive)); }
                return null;
            }
            if(!a_active || this.IsCaptureActive) { return this; }
            return null;
        }
        
        /// <summary>
        /// This mirrors FindExistingCaptureDevice for the render direction.
        /// </summary>
        public ATTAudioDeviceInfo FindExistingRenderDevice(IEnumerable<ATTAudioDeviceInfo> a_devices, Boolean a_active)
        {
            if(!this.IsRender) { return null; }
            if(this.IsDefaultTemplate)
            {
                if(a_devices == null) { return null; }
                if(this.IsRenderDefaultConsoleDevice) { return a_devices.FirstOrDefault(d => !d.IsDefaultTemplate && d.IsRenderDefaultConsoleDevice && (!a_active || d.IsRenderActive)); }
                if(this.IsRenderDefaultCommunicationDevice) { return a_devices.FirstOrDefault(d => !d.IsDefaultTemplate && d.IsRenderDefaultCommunicationDevice && (!a_active || d.IsRenderActive)); }
                return null;
            }
            if(!a_active || this.IsRenderActive) { return this; }
            return null;
        }

        /// <summary>
        /// Every field takes part, including DisplayName. Two templates from the same resource are
        /// therefore compared by their text in the current language.
        /// </summary>
        public bool Equals(ATTAudioDeviceInfo a_other)
        {
            if(a_other == null) { return false; }
            if(a_other == this) { return true; }

            return string.Equals(this.DisplayName, a_other.DisplayName) &&
                   this.FormFactor == a_other.FormFactor &&
                   this.IsDefaultTemplate == a_other.IsDefaultTemplate &&
                   this.IsComposite == a_other.IsComposite &&
                   this.IsCapture == a_other.IsCapture &&
                   this.IsRender == a_other.IsRender &&
                   string.Equals(this.CaptureName, a_other.CaptureName) &&
                   string.Equals(this.RenderName, a_other.RenderName) &&
                   string.Equals(this.CaptureID, a_other.CaptureID) &&
                   string.Equals(this.RenderID, a_other.RenderID) &&
                   this.CaptureCaps == a_other.CaptureCaps &&
                   this.RenderCaps == a_other.RenderCaps &&
                   this.VID == a_other.VID &&
                   this.PID == a_other.PID;
        }

        /// <summary>
        /// With a_capture null, both directions and the composite shape must match. With true, only
        /// the capture side is compared, and with false, only the render side.
        /// </summary>
        public bool IsEqualID(ATTAudioDeviceInfo a_other, Boolean? a_capture = null)
        {
            if(a_other == null) { return false; }
            if(a_other == this) { return true; }

            if(a_capture == null) { return this.IsComposite == a_other.IsComposite && this.IsCapture == a_other.IsCapture && this.IsRender == a_other.IsRender && string.Equals(this.CaptureID, a_other.CaptureID) && string.Equals(this.RenderID, a_other.RenderID); }
            if(((Boolean)a_capture)) { return this.IsCapture == a_other.IsCapture && string.Equals(this.CaptureID, a_other.CaptureID); }
            return this.IsRender == a_other.IsRender && string.Equals(this.RenderID, a_other.RenderID);
        }

        /// <summary>
        /// This is the same selection as IsEqualID, applied to names instead of IDs.
        /// </summary>
        public bool IsEqualName(ATTAudioDeviceInfo a_other, Boolean? a_capture = null)
        {
            if(a_other == null) { return false; }
            if(a_other == this) { return true; }

            if(a_capture == null) { return this.IsComposite == a_other.IsComposite && this.IsCapture == a_other.IsCapture && this.IsRender == a_other.IsRender && string.Equals(this.CaptureName, a_other.CaptureName) && string.Equals(this.RenderName, a_other.RenderName); }
            if(((Boolean)a_capture)) { return this.IsCapture == a_other.IsCapture && string.Equals(this.CaptureName, a_other.CaptureName); }
            return this.IsRender == a_other.IsRender && string.Equals(this.RenderName, a_other.RenderName);
        }

        #endregion api functions

        #region convert / compare functions

        /// <summary>
        /// The template check must come first, because templates also have both IsCapture and
        /// IsRender set.
        /// </summary>
        public override string ToString()
        {
            if(this.IsDefaultTemplate)
                return string.Format("ATTAudioDeviceInfo({0}): IsDefaultTemplate, caps={1}",
                                     this.DisplayName, this.CaptureCaps);

            if(this.IsComposite)
                return string.Format("ATTAudioDeviceInfo({0}): IsComposite={1}/{2}, IsActive={3}, VID=0x{4:X4}, PID=0x{5:X4}, FormFactor={6}",
                                     this.DisplayName,
                                     this.CaptureName, this.RenderName,
                                     this.IsActive,
                                     this.VID, this.PID,
                                     this.FormFactor);

            if(this.IsCapture && !this.IsRender)
                return string.Format("ATTAudioDeviceInfo({0}): IsCapture={1}, VID=0x{2:X4}, PID=0x{3:X4}, caps={4}, FormFactor={5}",
                                     this.DisplayName, this.CaptureName,
                                     this.VID, this.PID,
                                     this.CaptureCaps, this.FormFactor);

            if(this.IsRender && !this.IsCapture)
                return string.Format("ATTAudioDeviceInfo({0}): IsRender={1}, VID=0x{2:X4}, PID=0x{3:X4}, caps={4}, FormFactor={5}",
                                     this.DisplayName, this.RenderName,
                                     this.VID, this.PID,
                                     this.RenderCaps, this.FormFactor);

            return string.Format("ATTAudioDeviceInfo({0}): invalid settings", this.DisplayName);
        }

        /// <summary>
        /// This is reference identity, independent of the field-by-field Equals above. It is useful
        /// when a set must keep equal-looking but distinct instances apart.
        /// </summary>
        public static readonly IEqualityComparer<ATTAudioDeviceInfo> CompareByReference = new LambdaEqualityComparer2<ATTAudioDeviceInfo>(
            (ATTAudioDeviceInfo x, ATTAudioDeviceInfo y) => x == y,
            (ATTAudioDeviceInfo x) => x.GetHashCode()
        );

        #endregion convert / compare functions
    }
}
