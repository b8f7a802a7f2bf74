/*
 * Holds one capture/render device pairing with optional per-device settings (three volumes, HID
 * phone, echo canceller, ring, ducking and on-hook signal) and persists such pairings under the
 * current user's registry. Every constructor validates the device IDs and copies identity fields;
 * then Init derives the template and custom flags, normalizes names, builds Key, copies settings
 * from an optional defaults source and only then applies the readonly flag. Key is the identity:
 * it names the registry subkey, and KeyEquals, CompareByKey and list writing all match on it.
 * Static helpers resolve configurations against a device list, pick the first usable selected
 * configuration and sort configurations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using CALBEREL.Atlas.Model;
using CALBEREL.Common;

namespace CALBEREL.Atlas.Telephony.Softphone
{
    public sealed class ATTAudioDeviceConfig : ATPropertyChangedBase, ICloneable, IEquatable<ATTAudioDeviceConfig>
    {
        /// <summary>
        /// Key shared by every custom configuration; ReadFromRegistry also treats a subkey with
        /// exactly this name (case-sensitive) as custom.
        /// </summary>
        public const string CustomConfigKey = "Custom-0000";


        /// <summary>
        /// Property descriptors for the observable members, one per property, each built from a
        /// lambda selecting that property on this class.
        /// </summary>
        public static readonly ATPropertyInfo CaptureIDProperty = ATPropertyInfo.Create<ATTAudioDeviceConfig>(c => c.CaptureID, true);
        public static readonly ATPropertyInfo CaptureNameProperty = ATPropertyInfo.Create<ATTAudioDeviceConfig>(c => c.CaptureName, true);
        public static readonly ATPropertyInfo RenderIDProperty = ATPropertyInfo.Create<ATTAudioDeviceConfig>(c => c.RenderID, true);
        public static readonly ATPropertyInfo RenderNameProperty = ATPropertyInfo.Create<ATTAudioDeviceConfig>(c => c.RenderName, true);
        public static readonly ATPropertyInfo FormFactorProperty = ATPropertyInfo.Create<ATTAudioDeviceConfig>(c => c.FormFactor, true);
        public static readonly ATPropertyInfo MicrophoneVolumeProperty = ATPropertyInfo.Create<ATTAudioDeviceConfig>(c => c.MicrophoneVolume, true);
        public static readonly ATPropertyInfo SpeakerVolumeProperty = ATPropertyInfo.Create<ATTAudioDeviceConfig>(c => c.SpeakerVolume, true);
        public static readonly ATPropertyInfo SignalVolumeProperty = ATPropertyInfo.Create<ATTAudioDeviceConfig>(c => c.SignalVolume, true);
        public static readonly ATPropertyInfo EnableHIDPhoneProperty = ATPropertyInfo.Create<ATTAudioDeviceConfig>(c => c.EnableHIDPhone, true);
        public static readonly ATPropertyInfo HIDPhoneFlagsProperty = ATPropertyInfo.Create<ATTAudioDeviceConfig>(c => c.HIDPhoneFlags, true);
        public static readonly ATPropertyInfo EnableEchoCancellerProperty = ATPropertyInfo.Create<ATTAudioDeviceConfig>(c => c.EnableEchoCanceller, true);
        public static readonly ATPropertyInfo EnableRingSignalProperty = ATPropertyInfo.Create<ATTAudioDeviceConfig>(c => c.EnableRingSignal, true);
        public static readonly ATPropertyInfo EnableAudioDuckingProperty = ATPropertyInfo.Create<ATTAudioDeviceConfig>(c => c.EnableAudioDucking, true);
        public static readonly ATPropertyInfo EnableOnHookSignalProperty = ATPropertyInfo.Create<ATTAudioDeviceConfig>(c => c.EnableOnHookSignal, true);


        /// <summary>
        /// Shared readonly template configurations. They are built without a defaults source, so
        /// the constructor never assigns their settings, and any setter call on them throws because
        /// IsReadonly is true.
        /// </summary>
        public static readonly ATTAudioDeviceConfig DefaultCommunication = new ATTAudioDeviceConfig(ATTAudioDeviceInfo.DefaultCommunication, false, true);
        public static readonly ATTAudioDeviceConfig DefaultConsole = new ATTAudioDeviceConfig(ATTAudioDeviceInfo.DefaultConsole, false, true);
        public static readonly ATTAudioDeviceConfig DefaultDisabled = new ATTAudioDeviceConfig(ATTAudioDeviceInfo.DefaultDisabled, false, true);

        // supports identity by reference (ignore other properties)
        public static readonly IComparer<ATTAudioDeviceConfig> CompareDefaultOrder = new Comparer();
        /// <summary>
        /// Equality by reference: there is no == overload in this class, so two configurations
        /// match only if they are the same instance, whatever their contents.
        /// </summary>
        public static readonly IEqualityComparer<ATTAudioDeviceConfig> CompareByReference = new LambdaEqualityComparer2<ATTAudioDeviceConfig>((x, y) => x == y, x => x.GetHashCode());
        /// <summary>
        /// Matches configurations whose Key strings are equal (ordinal, case-sensitive); a null Key
        /// hashes to 0, so configurations with no key share one bucket.
        /// </summary>
        public static readonly IEqualityComparer<ATTAudioDeviceConfig> CompareByKey = new LambdaEqualityComparer2<ATTAudioDeviceConfig>((x, y) => string.Equals(x.Key, y.Key), x => x.Key != null ? x.Key.GetHashCode() : 0);


        /// <summary>
        /// Builds a configuration from raw IDs and names; blank capture or render IDs are rejected
        /// before any field is set. A null display name is allowed and becomes "?" in Init.
        /// </summary>
        public ATTAudioDeviceConfig(string a_displayName, string a_captureID, string a_captureName, string a_renderID, string a_renderName, bool a_isCustom = false, ATTAudioDeviceInfo.DeviceFormFactor a_formFactor = ATTAudioDeviceInfo.DeviceFormFactor.Unknown, bool a_isReadonly = false, ATTAudioDeviceConfig a_defaultValues = null)
        {
            if (string.IsNullOrWhiteSpace(a_captureID))
                throw new ArgumentNullException("a_captureID");
            if (string.IsNullOrWhiteSpace(a_renderID))
                throw new ArgumentNullException("a_renderID");

            this.DisplayName = a_displayName;
            this.CaptureID = a_captureID;
            this.CaptureName = a_captureName;
            this.RenderID = a_renderID;
            this.RenderName = a_renderName;
            this.FormFactor = a_formFactor;
            this.IsCustom = a_isCustom;

            Init(a_isReadonly, a_defaultValues);
        }

        /// <summary>
        /// Takes both IDs and names from a single device, which must be composite or a default
        /// template; the device's display name and form factor are copied unchanged.
        /// </summary>
        public ATTAudioDeviceConfig(ATTAudioDeviceInfo a_compositeDevice, bool a_isCustom = false, bool a_isReadonly = false, ATTAudioDeviceConfig a_defaultValues = null)
        {
            if (a_compositeDevice == null)
                throw new ArgumentNullException("a_device");
            if (!a_compositeDevice.IsDefaultTemplate && !a_compositeDevice.IsComposite)
                throw new ArgumentOutOfRangeException("a_device.IsComposite");
            if (string.IsNullOrWhiteSpace(a_compositeDevice.CaptureID))
                throw new ArgumentNullException("a_device.CaptureID");
            if (string.IsNullOrWhiteSpace(a_compositeDevice.RenderID))
                throw new ArgumentNullException("a_device.RenderID");

            this.DisplayName = a_compositeDevice.DisplayName;
            this.CaptureID = a_compositeDevice.CaptureID;
            this.CaptureName = a_compositeDevice.CaptureName;
            this.RenderID = a_compositeDevice.RenderID;
            this.RenderName = a_compositeDevice.RenderName;
            this.FormFactor = a_compositeDevice.FormFactor;
            this.IsCustom = a_isCustom;

            Init(a_isReadonly, a_defaultValues);
        }

        /// <summary>
        /// Pairs two separate devices: the capture side supplies the display name, capture ID,
        /// capture name and form factor, while the render side supplies only the render ID and
        /// name.
        /// </summary>
        public ATTAudioDeviceConfig(ATTAudioDeviceInfo a_captureDevice, ATTAudioDeviceInfo a_renderDevice, bool a_isCustom = false, bool a_isReadonly = false, ATTAudioDeviceConfig a_defaultValues = null)
        {
            if (a_captureDevice == null)
                throw new ArgumentNullException("a_captureDevice");
            if (a_renderDevice == null)
                throw new ArgumentNullException("a_renderDevice");
            if (string.IsNullOrWhiteSpace(a_captureDevice.CaptureID))
                throw new ArgumentNullException("a_captureDevice.CaptureID");
            if (string.IsNullOrWhiteSpace(a_renderDevice.RenderID))
                throw new ArgumentNullException("a_renderDevice.RenderID");

            this.DisplayName = a_captureDevice.DisplayName;
            this.CaptureID = a_captureDevice.CaptureID;
            this.CaptureName = a_captureDevice.CaptureName;
            this.RenderID = a_renderDevice.RenderID;
            this.RenderName = a_renderDevice.RenderName;
            this.FormFactor = a_captureDevice.FormFactor;
            this.IsCustom = a_isCustom;

            Init(a_isReadonly, a_defaultValues);
        }

        /// <summary>
        /// Shared tail of all constructors. The template check must run before the Key is built,
        /// because it chooses between the template key format and the plain one.
        /// </summary>
        private void Init(bool a_isReadonly, ATTAudioDeviceConfig a_defaultValues)
        {
            // Custom configurations are never templates, even when their IDs match the template
            // IDs.
            this.IsDefaultTemplate = !IsCustom && ATTAudioDeviceInfo.AllDefaultTemplateID(this);
            // Set only when both IDs equal those of ATTAudioDeviceInfo.DefaultDisabled; a template
            // with one disabled side and one other side leaves this false.
            this.IsDefaultTemplateDisabled = this.IsDefaultTemplate && string.Equals(this.CaptureID, ATTAudioDeviceInfo.DefaultDisabled.CaptureID) && string.Equals(this.RenderID, ATTAudioDeviceInfo.DefaultDisabled.RenderID);

            if (this.IsCustom)
            {
                // Custom configurations always show the resource text, overriding whatever display
                // name was passed in.
                this.DisplayName = ResX.Ids_AudioDeviceCustom;
            }

            // Blank names are normalized so later string comparisons in Equals and ToString never
            // see null: a display name becomes "?", device names become empty strings.
            if (string.IsNullOrWhiteSpace(this.DisplayName))
                this.DisplayName = "?";
            if (string.IsNullOrWhiteSpace(this.CaptureName))
                this.CaptureName = string.Empty;
            if (string.IsNullOrWhiteSpace(this.RenderName))
                this.RenderName = string.Empty;

            if (this.IsDefaultTemplate)
            {
                // Template key: each side is mapped to a short tag, for example capture and render
                // both equal to the communication template IDs give "Template-Com-Com",
                // communication capture with disabled render gives "Template-Com-Dis". An ID
                // matching none of the three template IDs is inserted as it is.
                this.Key = "Template-";
                this.Key += (this.CaptureID == ATTAudioDeviceInfo.DefaultCommunication.CaptureID ? "Com" : (this.CaptureID == ATTAudioDeviceInfo.DefaultConsole.CaptureID ? "Def" : (this.CaptureID == ATTAudioDeviceInfo.DefaultDisabled.CaptureID ? "Dis" : this.CaptureID)));
                this.Key += "-";
                this.Key += (this.RenderID == ATTAudioDeviceInfo.DefaultCommunication.RenderID ? "Com" : (this.RenderID == ATTAudioDeviceInfo.DefaultConsole.RenderID ? "Def" : (this.RenderID == ATTAudioDeviceInfo.DefaultDisabled.RenderID ? "Dis" : this.RenderID)));
            }
            else
            {
                // Non-template key: custom gives CustomConfigKey; otherwise capture "A" and render
                // "B" give "A-B", the same form KeyEquals builds from a composite device.
                this.Key = this.IsCustom ? CustomConfigKey : string.Format("{0}-{1}", this.CaptureID, this.RenderID);
            }

            // With a null defaults source this copies nothing, so settings stay unset;
            // ResetOverrides is the path that substitutes DefaultCommunication instead.
            DoResetOverrides(a_defaultValues);

            // Set after the settings are copied, because the settings setters check this flag.
            this.IsReadonly = a_isReadonly;
        }


        /// <summary>
        /// Identity string fixed by Init; only the private setter changes it, and neither the
        /// custom device setters nor the instance ReadFromRegistry recompute it.
        /// </summary>
        public string Key
        {
            get; private set;
        }

        /// <summary>
        /// When true, every settings setter and both custom device setters throw
        /// InvalidOperationException; identity properties have private setters and do not check it.
        /// </summary>
        public bool IsReadonly { get; private set; }

        public string DisplayName { get; private set; }

        /// <summary>
        /// Identity properties below have private setters and are stored through the base class
        /// AutoGet/AutoSet so they take part in property change notification.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public ATTAudioDeviceInfo.DeviceFormFactor FormFactor { get { return AutoGet(ATTAudioDeviceInfo.DeviceFormFactor.Unknown); } private set { AutoSet(value); } }

        [ATSupportPropertyChanged(true)]
        public string CaptureID { get { return AutoGet((string)null); } private set { AutoSet(value); } }

        [ATSupportPropertyChanged(true)]
        public string CaptureName { get { return AutoGet((string)null); } private set { AutoSet(value); } }

        [ATSupportPropertyChanged(true)]
        public string RenderID { get { return AutoGet((string)null); } private set { AutoSet(value); } }

        [ATSupportPropertyChanged(true)]
        public string RenderName { get { return AutoGet((string)null); } private set { AutoSet(value); } }

        public bool IsCustom { get; private set; }
        public bool IsDefaultTemplate { get; private set; }
        public bool IsDefaultTemplateDisabled { get; private set; }

        /// <summary>
        /// Settings use nullable values where null means not set; WriteToRegistry deletes the
        /// registry value for a null setting, and reads then fall back to defaults.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public Nullable<float> MicrophoneVolume { get { return AutoGet((Nullable<float>)null); } set { VerifyWriteAccess(); AutoSet(value); } }

        [ATSupportPropertyChanged(true)]
        public Nullable<float> SpeakerVolume { get { return AutoGet((Nullable<float>)null); } set { VerifyWriteAccess(); AutoSet(value); } }

        [ATSupportPropertyChanged(true)]
        public Nullable<float> SignalVolume { get { return AutoGet((Nullable<float>)null); } set { VerifyWriteAccess(); AutoSet(value); } }

        [ATSupportPropertyChanged(true)]
        public Nullable<bool> EnableHIDPhone { get { return AutoGet((Nullable<bool>)null); } set { VerifyWriteAccess(); AutoSet(value); } }

        /// <summary>
        /// Unlike the other settings, the getter hands ATTHIDPhoneFlags.Empty to AutoGet rather
        /// than null.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public Nullable<ATTHIDPhoneFlags> HIDPhoneFlags { get { return AutoGet((Nullable<ATTHIDPhoneFlags>)ATTHIDPhoneFlags.Empty); } set { VerifyWriteAccess(); AutoSet(value); } }

        [ATSupportPropertyChanged(true)]
        public Nullable<bool> EnableEchoCanceller { get { return AutoGet((Nullable<bool>)null); } set { VerifyWriteAccess(); AutoSet(value); } }

        [ATSupportPropertyChanged(true)]
        public Nullable<bool> EnableOnHookSignal { get { return AutoGet((Nullable<bool>)null); } set { VerifyWriteAccess(); AutoSet(value); } }

        [ATSupportPropertyChanged(true)]
        public Nullable<bool> EnableRingSignal { get { return AutoGet((Nullable<bool>)null); } set { VerifyWriteAccess(); AutoSet(value); } }

        [ATSupportPropertyChanged(true)]
        public Nullable<bool> EnableAudioDucking { get { return AutoGet((Nullable<bool>)null); } set { VerifyWriteAccess(); AutoSet(value); } }


        /// <summary>
        /// Guard called first in every settings setter and in both custom device setters.
        /// </summary>
        private void VerifyWriteAccess()
        {
            if (IsReadonly)
                throw new InvalidOperationException("Access to readonly object denied");
        }

        /// <summary>
        /// Public reset: a null source means DefaultCommunication, so every setting is overwritten
        /// with its values. On a readonly instance the first setter throws.
        /// </summary>
        public void ResetOverrides(ATTAudioDeviceConfig a_defaultValues = null)
        {
            if (a_defaultValues == null)
                a_defaultValues = DefaultCommunication;

            DoResetOverrides(a_defaultValues);
        }

        /// <summary>
        /// Copies all nine settings from the source; it runs the public setters, so it only works
        /// before IsReadonly is set or on writable instances.
        /// </summary>
        private void DoResetOverrides(ATTAudioDeviceConfig a_defaultValues = null)
        {
            if (a_defaultValues == null)
                return;

            this.MicrophoneVolume = a_defaultValues.MicrophoneVolume;
            this.SpeakerVolume = a_defaultValues.SpeakerVolume;
            this.SignalVolume = a_defaultValues.SignalVolume;
            this.EnableHIDPhone = a_defaultValues.EnableHIDPhone;
            this.HIDPhoneFlags = a_defaultValues.HIDPhoneFlags;
            this.EnableEchoCanceller = a_defaultValues.EnableEchoCanceller;
            this.EnableRingSignal = a_defaultValues.EnableRingSignal;
            this.EnableAudioDucking = a_defaultValues.EnableAudioDucking;
            this.EnableOnHookSignal = a_defaultValues.EnableOnHookSignal;
        }

        /// <summary>
        /// Ordinal, case-sensitive match against a raw key string; two nulls are equal.
        /// </summary>
        public bool KeyEquals(string a_key)
        {
            return string.Equals(Key, a_key);
        }

        /// <summary>
        /// Same instance is checked first, then null, then the Key strings.
        /// </summary>
        public bool KeyEquals(ATTAudioDeviceConfig a_other)
        {
            if (a_other == this)
                return true;
            if (a_other == null)
                return false;
            return string.Equals(Key, a_other.Key);
        }

        /// <summary>
        /// A custom configuration never matches a device, and neither does a non-composite device;
        /// otherwise the device's IDs are formatted as "capture-render" and compared with Key.
        /// </summary>
        public bool KeyEquals(ATTAudioDeviceInfo a_other)
        {
            if (a_other == null || !a_other.IsComposite || IsCustom)
                return false;
            return string.Equals(Key, string.Format("{0}-{1}", a_other.CaptureID, a_other.RenderID));
        }

        /// <summary>
        /// Value equality over Key, display name, both IDs and names, form factor and all nine
        /// settings; IsReadonly is not compared, so a readonly copy equals its writable source.
        /// </summary>
        public bool Equals(ATTAudioDeviceConfig a_other)
        {
            if (a_other == null)
                return false;
            if (a_other == this)
                return true;

            return string.Equals(a_other.Key, this.Key)
                && string.Equals(a_other.DisplayName, this.DisplayName)
                && string.Equals(a_other.CaptureID, this.CaptureID)
                && string.Equals(a_other.RenderID, this.RenderID)
                && string.Equals(a_other.CaptureName, this.CaptureName)
                && string.Equals(a_other.RenderName, this.RenderName)
                && a_other.FormFactor == this.FormFactor
                && (a_other.MicrophoneVolume == this.MicrophoneVolume)
                && (a_other.SpeakerVolume == this.SpeakerVolume)
                && (a_other.SignalVolume == this.SignalVolume)
                && (a_other.EnableHIDPhone == this.EnableHIDPhone)
                && (a_other.HIDPhoneFlags == this.HIDPhoneFlags)
                && (a_other.EnableEchoCanceller == this.EnableEchoCanceller)
                && (a_other.EnableRingSignal == this.EnableRingSignal)
                && (a_other.EnableAudioDucking == this.EnableAudioDucking)
                && (a_other.EnableOnHookSignal == this.EnableOnHookSignal);
        }

        /// <summary>
        /// The copy is built writable with no defaults source, so the object initializer can assign
        /// settings; readonly is applied only after that. Key and flags are rebuilt from the copied
        /// IDs and IsCustom.
        /// </summary>
        public ATTAudioDeviceConfig Clone(bool a_isReadonly = false)
        {
            var clone = new ATTAudioDeviceConfig(this.DisplayName, this.CaptureID, this.CaptureName, this.RenderID, this.RenderName, this.IsCustom, this.FormFactor)
            {
                MicrophoneVolume = this.MicrophoneVolume,
                SpeakerVolume = this.SpeakerVolume,
                SignalVolume = this.SignalVolume,
                EnableHIDPhone = this.EnableHIDPhone,
                HIDPhoneFlags = this.HIDPhoneFlags,
                EnableEchoCanceller = this.EnableEchoCanceller,
                EnableRingSignal = this.EnableRingSignal,
                EnableAudioDucking = this.EnableAudioDucking,
                EnableOnHookSignal = this.EnableOnHookSignal,
            };
            // Must follow the initializer: assigning settings on a readonly copy would throw.
            clone.IsReadonly = a_isReadonly;
            return clone;
        }

        /// <summary>
        /// Returns the same instance when already readonly, otherwise a readonly copy, so callers
        /// can share the result.
        /// </summary>
        public ATTAudioDeviceConfig AsReadonly()
        {
            if (IsReadonly)
                return this;

            return Clone(true);
        }

        /// <summary>
        /// The non-generic clone always yields a writable copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public override string ToString()
        {
            // Names only, no IDs, for example "ATTAudioDeviceConfig(Headset): Mic/Speaker,
            // FormFactor=Unknown".
            return string.Format("ATTAudioDeviceConfig({0}): {1}/{2}, FormFactor={3}", DisplayName, CaptureName, RenderName, FormFactor);
        }

        /// <summary>
        /// Writes under HKCU at Software\CALBEREL\Softphone\Devices\&lt;Key&gt;. Unset settings
        /// delete their value, so a later read falls back to defaults for them.
        /// </summary>
        public void WriteToRegistry()
        {
            // Key becomes the subkey name, so a blank key is rejected before anything is created.
            if (string.IsNullOrWhiteSpace(Key))
                throw new ArgumentNullException("Key");

            // CreateSubKey opens an existing subkey or creates it, so writing twice overwrites
            // values in place.
            using (var configKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(string.Format("{0}\\Devices\\{1}", "Software\\CALBEREL\\Softphone", Key)))
            {
                // Identity values are written as strings, and the form factor as its integer
                // value, which ReadFromRegistry casts back.
                configKey.SetValue("DisplayName", this.DisplayName);
                configKey.SetValue("CaptureID", this.CaptureID);
                configKey.SetValue("CaptureName", this.CaptureName);
                configKey.SetValue("RenderID", this.RenderID);
                configKey.SetValue("RenderName", this.RenderName);
                configKey.SetValue("FormFactor", (int)this.FormFactor);

                // Volumes are stored as strings with one decimal, so 0.87 is saved as "0.9";
                // formatting and parsing both use the current culture.
                WriteFloatToRegistry(MicrophoneVolume, "MicrophoneVolume", configKey);
                WriteFloatToRegistry(SpeakerVolume, "SpeakerVolume", configKey);
                WriteFloatToRegistry(SignalVolume, "SignalVolume", configKey);

                WriteBoolToRegistry(EnableHIDPhone, "EnableHIDPhone", configKey);
                // Flags are stored as an integer registry value; null deletes it.
                WriteIntToRegistry(HIDPhoneFlags.HasValue ? (int?)HIDPhoneFlags.Value : null, "HIDPhoneFlags", configKey);
                WriteBoolToRegistry(EnableEchoCanceller, "EnableEchoCanceller", configKey);
                WriteBoolToRegistry(EnableRingSignal, "EnableRingSignal", configKey);
                WriteBoolToRegistry(EnableAudioDucking, "EnableAudioDucking", configKey);
                WriteBoolToRegistry(EnableOnHookSignal, "EnableOnHookSignal", configKey);
            }
        }
        
        /// <summary>
        /// Reloads this instance from the subkey named by its own Key and returns false without
        /// changes if nothing usable is stored. Names, IDs, form factor and settings are copied;
        /// Key and the custom and template flags stay as they were. On a readonly instance the
        /// settings setters throw.
        /// </summary>
        public bool ReadFromRegistry()
        {
            var read = ReadFromRegistry(Key);
            if (read == null)
                return false;
            
            this.DisplayName = read.DisplayName;
            this.CaptureID = read.CaptureID;
            this.RenderID = read.RenderID;
            this.CaptureName = read.CaptureName;
            this.RenderName = read.RenderName;
            this.FormFactor = read.FormFactor;

            this.MicrophoneVolume = read.MicrophoneVolume;
            this.SpeakerVolume = read.SpeakerVolume;
            this.SignalVolume = read.SignalVolume;
            this.EnableHIDPhone = read.EnableHIDPhone;
            this.HIDPhoneFlags = read.HIDPhoneFlags;
            this.EnableEchoCanceller = read.EnableEchoCanceller;
            this.EnableRingSignal = read.EnableRingSignal;
            this.EnableAudioDucking = read.EnableAudioDucking;
            this.EnableOnHookSignal = read.EnableOnHookSignal;

            return true;
        }
		
        /// <summary>
        /// Builds a new writable configuration from one subkey. It returns null when the subkey is
        /// missing or either ID is blank or not a string. Each setting missing or unparsable in the
        /// registry falls back to the defaults source, which is DefaultCommunication when none is
        /// given.
        /// </summary>
        public static ATTAudioDeviceConfig ReadFromRegistry(string a_key, ATTAudioDeviceConfig a_defaultValues = null)
        {
            if (string.IsNullOrWhiteSpace(a_key))
                throw new ArgumentNullException("a_configKey");

            using (var configKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(string.Format("{0}\\Devices\\{1}", "Software\\CALBEREL\\Softphone", a_key)))
            {
                if (configKey == null)
                    return null;

                string captureID = configKey.GetValue("CaptureID", string.Empty) as string;
                if (string.IsNullOrWhiteSpace(captureID))
                    return null;

                string renderID = configKey.GetValue("RenderID", string.Empty) as string;
                if (string.IsNullOrWhiteSpace(renderID))
                    return null;

                var formFactor = ATTAudioDeviceInfo.DeviceFormFactor.Unknown;
                // A FormFactor stored as a non-integer makes the cast throw; the exception is
                // swallowed and Unknown is kept.
                try { formFactor = (ATTAudioDeviceInfo.DeviceFormFactor)((int)configKey.GetValue("FormFactor", 0)); }
                catch { }

                // The subkey name decides IsCustom; the stored DisplayName is ignored for custom
                // configurations because Init replaces it.
                var result = new ATTAudioDeviceConfig(
                    configKey.GetValue("DisplayName") as string,
                    captureID,
                    configKey.GetValue("CaptureName") as string,
                    renderID,
                    configKey.GetValue("RenderName") as string,
                    string.Equals(a_key, CustomConfigKey),
                    formFactor);

                if (a_defaultValues == null)
                    a_defaultValues = DefaultCommunication;

                result.MicrophoneVolume = ReadFloatFromRegistry("MicrophoneVolume", configKey) ?? a_defaultValues.MicrophoneVolume;
                result.SpeakerVolume = ReadFloatFromRegistry("SpeakerVolume", configKey) ?? a_defaultValues.SpeakerVolume;
                result.SignalVolume = ReadFloatFromRegistry("SignalVolume", configKey) ?? a_defaultValues.SignalVolume;

                result.EnableHIDPhone = ReadBoolFromRegistry("EnableHIDPhone", configKey) ?? a_defaultValues.EnableHIDPhone;
                var hidPhoneFlags = ReadIntFromRegistry("HIDPhoneFlags", configKey);
                // The stored integer is cast straight to the flags enum without a range check.
                result.HIDPhoneFlags = hidPhoneFlags != null ? (ATTHIDPhoneFlags?)hidPhoneFlags.Value : a_defaultValues.HIDPhoneFlags;

                result.EnableEchoCanceller = ReadBoolFromRegistry("EnableEchoCanceller", configKey) ?? a_defaultValues.EnableEchoCanceller;
                result.EnableRingSignal = ReadBoolFromRegistry("EnableRingSignal", configKey) ?? a_defaultValues.EnableRingSignal;
                result.EnableAudioDucking = ReadBoolFromRegistry("EnableAudioDucking", configKey) ?? a_defaultValues.EnableAudioDucking;
                result.EnableOnHookSignal = ReadBoolFromRegistry("EnableOnHookSignal", configKey) ?? a_defaultValues.EnableOnHookSignal;

                return result;
            }
        }

        /// <summary>
        /// Reads every subkey under Devices. Keys listed in a_keyOrder come first, in that order,
        /// and the rest follow in the order the registry returns them. Subkeys that
        /// ReadFromRegistry cannot read are skipped, and a missing Devices key gives an empty list.
        /// </summary>
        public static List<ATTAudioDeviceConfig> ReadListFromRegistry(ATTAudioDeviceConfig a_defaultValues = null, IEnumerable<string> a_keyOrder = null)
        {
            var result = new List<ATTAudioDeviceConfig>();
            using (var configKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(string.Format("{0}\\Devices", "Software\\CALBEREL\\Softphone")))
            {
                if (configKey == null)
                    return result;

                var subKeys = configKey.GetSubKeyNames().ToList();
                if (a_keyOrder != null)
                {
                    foreach (var key in a_keyOrder)
                    {
                        // Removing the matched name both marks it as read and stops the second
                        // loop from adding it again; a duplicate entry in a_keyOrder finds nothing
                        // left to remove and is skipped. The match ignores case.
                        if (subKeys.RemoveAll(x => string.Equals(x, key, StringComparison.InvariantCultureIgnoreCase)) > 0)
                        {
                            var config = ReadFromRegistry(key, a_defaultValues);
                            if (config != null)
                                result.Add(config);
                        }
                    }
                }

                foreach (var key in subKeys)
                {
                    var config = ReadFromRegistry(key, a_defaultValues);
                    if (config != null)
                        result.Add(config);
                }
            }

            return result;
        }

        /// <summary>
        /// Makes the Devices subkeys match the given list: each listed configuration that is custom
        /// or not a template is written, and every subkey not written in this call is deleted with
        /// its whole tree. A null list therefore deletes all subkeys.
        /// </summary>
        public static void WriteListToRegistry(IEnumerable<ATTAudioDeviceConfig> a_config)
        {
            using (var configKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(string.Format("{0}\\Devices", "Software\\CALBEREL\\Softphone")))
            {
                var subKeys = configKey.GetSubKeyNames().ToList();
                if (a_config != null)
                {
                    foreach (var config in a_config)
                    {
                        if (config == null)
                            continue;

                        // Configurations using any template ID are not stored, so their existing
                        // subkeys fall through to deletion.
                        if (config.IsCustom || !ATTAudioDeviceInfo.AnyDefaultTemplateID(config))
                        {
                            config.WriteToRegistry();
                            // Removes the written key from the deletion list, ignoring case; for
                            // example existing subkeys "A-B" and "C-D" with only "A-B" written
                            // leave "C-D" to be deleted.
                            subKeys.RemoveAll(x => string.Equals(x, config.Key, StringComparison.InvariantCultureIgnoreCase));
                        }
                    }
                }

                foreach (var key in subKeys)
                {
                    // The false argument makes a subkey that is already gone not raise an error.
                    configKey.DeleteSubKeyTree(key, false);
                }
            }
        }

        /// <summary>
        /// Null deletes the value rather than writing an empty string, so a later read sees it as
        /// unset; the false argument tolerates a value that does not exist.
        /// </summary>
        private static void WriteFloatToRegistry(Nullable<float> a_value, string a_name, Microsoft.Win32.RegistryKey a_key)
        {
            if (a_value != null)
                a_key.SetValue(a_name, a_value.Value.ToString("0.0"));
            else
                a_key.DeleteValue(a_name, false);
        }

        private static Nullable<float> ReadFloatFromRegistry(string a_name, Microsoft.Win32.RegistryKey a_key)
        {
            // Non-string values, blank strings and unparsable text all read as null, which callers
            // treat as unset.
            string str = a_key.GetValue(a_name) as string;
            if (string.IsNullOrWhiteSpace(str))
                return null;

            float val = 0;
            if (float.TryParse(str, out val))
                return val;

            return null;
        }

        private static void WriteBoolToRegistry(Nullable<bool> a_value, string a_name, Microsoft.Win32.RegistryKey a_key)
        {
            // Written as "True" or "False"; bool.TryParse reads these back ignoring case.
            if (a_value != null)
                a_key.SetValue(a_name, a_value.Value.ToString());
            else
                a_key.DeleteValue(a_name, false);
        }

        private static Nullable<bool> ReadBoolFromRegistry(string a_name, Microsoft.Win32.RegistryKey a_key)
        {
            string str = a_key.GetValue(a_name) as string;
            if (string.IsNullOrWhiteSpace(str))
                return null;

            bool val = false;
            if (bool.TryParse(str, out val))
                return val;

            return null;
        }

        private static void WriteIntToRegistry(Nullable<int> a_value, string a_name, Microsoft.Win32.RegistryKey a_key)
        {
            // Passing an int makes the registry store a DWORD value, the only kind
            // ReadIntFromRegistry accepts.
            if (a_value != null)
                a_key.SetValue(a_name, a_value.Value);
            else
                a_key.DeleteValue(a_name, false);
        }

        private static Nullable<int> ReadIntFromRegistry(string a_name, Microsoft.Win32.RegistryKey a_key)
        {
            // Only a value stored as an integer is returned; a string such as "5" reads as null.
            object val = a_key.GetValue(a_name);
            if (!(val is int))
                return null;

            return (int)val;
        }

        /// <summary>
        /// The three template capture IDs are checked first, in the order console, communication,
        /// disabled, and return the shared template device even when a_devices is null; otherwise
        /// the first device with an equal capture ID is returned, or null.
        /// </summary>
        public ATTAudioDeviceInfo FindCaptureDevice(IEnumerable<ATTAudioDeviceInfo> a_devices)
        {
            if (string.Equals(ATTAudioDeviceInfo.DefaultConsole.CaptureID, this.CaptureID))
                return ATTAudioDeviceInfo.DefaultConsole;
            if (string.Equals(ATTAudioDeviceInfo.DefaultCommunication.CaptureID, this.CaptureID))
                return ATTAudioDeviceInfo.DefaultCommunication;
            if (string.Equals(ATTAudioDeviceInfo.DefaultDisabled.CaptureID, this.CaptureID))
                return ATTAudioDeviceInfo.DefaultDisabled;

            if (a_devices == null)
                return null;

            return a_devices.FirstOrDefault(d => string.Equals(d.CaptureID, this.CaptureID));
        }

        /// <summary>
        /// Same lookup as FindCaptureDevice, on the render ID.
        /// </summary>
        public ATTAudioDeviceInfo FindRenderDevice(IEnumerable<ATTAudioDeviceInfo> a_devices)
        {
            if (string.Equals(ATTAudioDeviceInfo.DefaultConsole.RenderID, this.RenderID))
                return ATTAudioDeviceInfo.DefaultConsole;
            if (string.Equals(ATTAudioDeviceInfo.DefaultCommunication.RenderID, this.RenderID))
                return ATTAudioDeviceInfo.DefaultCommunication;
            if (string.Equals(ATTAudioDeviceInfo.DefaultDisabled.RenderID, this.RenderID))
                return ATTAudioDeviceInfo.DefaultDisabled;

            if (a_devices == null)
                return null;

            return a_devices.FirstOrDefault(d => string.Equals(d.RenderID, this.RenderID));
        }

        /// <summary>
        /// Resolves both sides to devices from the list and returns them as a pair, or null if
        /// either side cannot be found. The capture side is resolved first; a null result there
        /// ends the search without looking at render.
        /// </summary>
        public Tuple<ATTAudioDeviceInfo, ATTAudioDeviceInfo> FindExistingDevices(IEnumerable<ATTAudioDeviceInfo> a_devices, bool a_active)
        {
            var captureDevice = FindCaptureDevice(a_devices);
            if (captureDevice != null)
                captureDevice = captureDevice.FindExistingCaptureDevice(a_devices, a_active);
            if (captureDevice != null)
            {
                var renderDevice = (ATTAudioDeviceInfo)null;
                // When the capture device is composite and already carries this configuration's
                // render ID, the same device is used for both sides instead of searching
                // separately.
                if (captureDevice.IsComposite && string.Equals(captureDevice.RenderID, this.RenderID))
                    renderDevice = captureDevice;
                else
                    renderDevice = FindRenderDevice(a_devices);

                if (renderDevice != null)
                    renderDevice = renderDevice.FindExistingRenderDevice(a_devices, a_active);
                if (renderDevice != null)
                {
                    return Tuple.Create(captureDevice, renderDevice);
                }
            }

            return null;
        }

        /// <summary>
        /// Walks the selected configurations in order and returns the first whose devices resolve,
        /// as (selected, matching available configuration, device pair). If none resolve, a
        /// selected configuration with both disabled IDs is returned paired with the disabled
        /// template device; otherwise null.
        /// </summary>
        public static Tuple<ATTAudioDeviceConfig, ATTAudioDeviceConfig, Tuple<ATTAudioDeviceInfo, ATTAudioDeviceInfo>> FindFirstWithExistingDevices(IEnumerable<ATTAudioDeviceConfig> a_configSelected, IEnumerable<ATTAudioDeviceConfig> a_configAvailable, IEnumerable<ATTAudioDeviceInfo> a_devices, bool a_active)
        {
            if (a_configSelected == null)
                return null;

            foreach (var config in a_configSelected)
            {
                var devices = config.FindExistingDevices(a_devices, a_active);
                if (devices != null)
                {
                    var configAvailable = (ATTAudioDeviceConfig)null;
                    // A template selection is replaced by the available configuration whose
                    // concrete IDs equal the resolved devices, for example the communication
                    // template resolved to devices "A" and "B" picks the available "A-B" entry if
                    // present.
                    if (a_configAvailable != null && config.IsDefaultTemplate)
                        configAvailable = a_configAvailable.FirstOrDefault(c => string.Equals(c.CaptureID, devices.Item1.CaptureID) && string.Equals(c.RenderID, devices.Item2.RenderID));
                    if (configAvailable == null)
                        configAvailable = config;
                    return Tuple.Create(config, configAvailable, devices);
                }
            }
            
            // Fallback when no selected configuration has existing devices: a disabled selection
            // still yields a result.
            var disabled = a_configSelected.FirstOrDefault(d => string.Equals(d.CaptureID, ATTAudioDeviceInfo.DefaultDisabled.CaptureID) && string.Equals(d.RenderID, ATTAudioDeviceInfo.DefaultDisabled.RenderID));
            if (disabled != null)
            {
                return Tuple.Create(disabled, disabled, Tuple.Create(ATTAudioDeviceInfo.DefaultDisabled, ATTAudioDeviceInfo.DefaultDisabled));
            }

            return null;
        }

        /// <summary>
        /// Builds an unsaved list from device names: an optional concrete pairing first, then a new
        /// communication template configuration, then the shared DefaultDisabled. With no device
        /// list, only the last two are returned.
        /// </summary>
        public static List<ATTAudioDeviceConfig> CreateTemporaryListFromDeviceNames(IEnumerable<ATTAudioDeviceInfo> a_devices,
            string a_captureName, string a_renderName)
        {
            var list = new List<ATTAudioDeviceConfig>();
            if (a_devices != null)
            {
                var captureDevice = (ATTAudioDeviceInfo)null;
                // An empty name selects the communication template; a name with no exact,
                // case-sensitive match among capture devices falls back to the disabled template
                // below.
                if (!string.IsNullOrEmpty(a_captureName))
                    captureDevice = a_devices.FirstOrDefault(d => d.IsCapture && string.Equals(d.CaptureName, a_captureName));
                else
                    captureDevice = ATTAudioDeviceInfo.DefaultCommunication;
                if (captureDevice == null)
                    captureDevice = ATTAudioDeviceInfo.DefaultDisabled;

                var renderDevice = (ATTAudioDeviceInfo)null;
                if (!string.IsNullOrEmpty(a_renderName))
                    renderDevice = a_devices.FirstOrDefault(d => d.IsRender && string.Equals(d.RenderName, a_renderName));
                else
                    renderDevice = ATTAudioDeviceInfo.DefaultCommunication;
                if (renderDevice == null)
                    renderDevice = ATTAudioDeviceInfo.DefaultDisabled;

                // The concrete entry is added only if the pair is not made up entirely of template
                // IDs, as judged by AllDefaultTemplateID. Its null display name becomes "?" in
                // Init.
                if (!ATTAudioDeviceInfo.AllDefaultTemplateID(captureDevice.CaptureID, renderDevice.RenderID))
                {
                    list.Add(new ATTAudioDeviceConfig(null, captureDevice.CaptureID, captureDevice.CaptureName, renderDevice.RenderID, renderDevice.RenderName));
                }
            }
            
            list.Add(new ATTAudioDeviceConfig(ATTAudioDeviceInfo.DefaultCommunication));
            list.Add(ATTAudioDeviceConfig.DefaultDisabled);
            return list;
        }

        /// <summary>
        /// Active means FindExistingDevices resolves both sides with active-only matching.
        /// </summary>
        public bool IsActive(IEnumerable<ATTAudioDeviceInfo> a_devices)
        {
            return FindExistingDevices(a_devices, true) != null;
        }

        /// <summary>
        /// Checks run in order: a null or non-capture device throws, then a readonly instance, then
        /// a non-custom instance. Capture ID, name and form factor change together while
        /// notifications are suspended, followed by one ToString change notification; Key stays
        /// CustomConfigKey.
        /// </summary>
        public void SetCustomCaptureDevice(ATTAudioDeviceInfo a_device)
        {
            if (a_device == null || !a_device.IsCapture)
                throw new ArgumentNullException("a_device");
            VerifyWriteAccess();

            if (!IsCustom)
                throw new InvalidOperationException("Access to none-custom object denied");

            using (SuspendPropertyChanged())
            {
                this.CaptureID = a_device.CaptureID;
                this.CaptureName = a_device.CaptureName;
                this.FormFactor = a_device.FormFactor;
            }

            RaiseToStringChanged();
        }

        /// <summary>
        /// Same checks and notification pattern as SetCustomCaptureDevice, but only the render ID
        /// and name change; the form factor is left as set by the capture side.
        /// </summary>
        public void SetCustomRenderDevice(ATTAudioDeviceInfo a_device)
        {
            if (a_device == null || !a_device.IsRender)
                throw new ArgumentNullException("a_device");
            VerifyWriteAccess();

            if (!IsCustom)
                throw new InvalidOperationException("Access to none-custom object denied");

            using (SuspendPropertyChanged())
            {
                this.RenderID = a_device.RenderID;
                this.RenderName = a_device.RenderName;
            }

            RaiseToStringChanged();
        }

        /// <summary>
        /// Same ordering as CompareDefaultOrder, with an extra step that puts configurations whose
        /// devices are active ahead of inactive ones.
        /// </summary>
        public static IComparer<ATTAudioDeviceConfig> CompareActiveOrder(IEnumerable<ATTAudioDeviceInfo> a_devices)
        {
            return new Comparer(a_devices);
        }

        private class Comparer : IComparer<ATTAudioDeviceConfig>
        {
            /// <summary>
            /// Null disables the active check in Compare.
            /// </summary>
            private readonly IEnumerable<ATTAudioDeviceInfo> m_devices;

            public Comparer(IEnumerable<ATTAudioDeviceInfo> a_devices = null)
            {
                this.m_devices = a_devices;
            }

            /// <summary>
            /// Order: nulls first, then non-templates before templates, non-custom before custom,
            /// known form factors before Unknown and then by enum value, active before inactive
            /// when devices are given, templates by capture ID via CompareTemplateID, and finally
            /// by display name. For example a custom configuration sorts after an ordinary device
            /// pairing.
            /// </summary>
            public int Compare(ATTAudioDeviceConfig x, ATTAudioDeviceConfig y)
            {
                if (x == y)
                    return 0;
                if (x == null)
                    return -1;
                if (y == null)
                    return 1;

                if (x.IsDefaultTemplate != y.IsDefaultTemplate)
                    return x.IsDefaultTemplate ? 1 : -1;

                if (x.IsCustom != y.IsCustom)
                    return x.IsCustom ? 1 : -1;

                if (x.FormFactor != y.FormFactor)
                {
                    if (x.FormFactor == ATTAudioDeviceInfo.DeviceFormFactor.Unknown)
                        return 1;
                    if (y.FormFactor == ATTAudioDeviceInfo.DeviceFormFactor.Unknown)
                        return -1;

                    return x.FormFactor.CompareTo(y.FormFactor);
                }

                // Each comparison here resolves both configurations against the device list, so
                // sorting a list costs device lookups per comparison.
                if (m_devices != null)
                {
                    var xActive = x.IsActive(m_devices);
                    var yActive = y.IsActive(m_devices);
                    if (xActive != yActive)
                    {
                        return xActive ? -1 : 1;
                    }
                }

                if (x.IsDefaultTemplate && y.IsDefaultTemplate)
                {
                    var compat = ATTAudioDeviceInfo.CompareTemplateID.Compare(x.CaptureID, y.CaptureID);
                    if (compat != 0)
                        return compat;
                }

                // Culture-sensitive comparison of display names, used when all earlier criteria
                // tie.
                return string.Compare(x.DisplayName, y.DisplayName);
            }
        }
    }
}
