/*
 * XPDevice models one telephony device: a CTI line, an FMC device or a conference line. Its
 * properties raise change notifications. A device is built in one of two ways: from a CCCustomData
 * set (the public constructor and Clone), or from server data through the three UpdateServerData
 * overloads. Each overload sets the line, derives the ID from its type's numeric range, and sets
 * the line address, display number and access flags. The public setters check the matching CanSet
 * flag or IsVisible and throw XPException when it is not allowed; on a real change they also raise
 * Description. GetConfigData writes the keys that the data constructor reads back.
 * UpdateServerData uses that round trip to take a snapshot and reports a change by comparing the
 * snapshot with Equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.Telephony.Fmc;
using CALBEREL.Atlas.Telephony.Model;
using CALBEREL.XPhone.Model.Extensions;
using System.ServiceModel;
using System.Linq.Expressions;

namespace CALBEREL.XPhone.Model
{
    public sealed class XPDevice : ATPropertyChangedBase, IXPDevice, ICloneable
    {
        /// <summary>
        /// Both well-known softphone IDs fall in the FMC range: IDFromFmcDeviceType maps FMC type
        /// value 4 to 2004 and value 64 to 2064.
        /// </summary>
        public const int WellknownID_Softphone = 2004;
        public const int WellknownID_SoftphoneMobile = 2064;
        
        /// <summary>
        /// CTI IDs are 1000 + ChildIndex + 1, FMC IDs are 2000 + the FMC type value, and the
        /// conference ID is 3001. IsEmptyID treats the bare base values as empty.
        /// </summary>
        internal const int BaseID_CTI = 1000;
        internal const int BaseID_FMC = 2000;
        internal const int BaseID_Conference = 3000;

        /// <summary>
        /// Property descriptors let AutoSet and RaisePropertyChanged address a property without
        /// going through its public setter, which would run the access checks.
        /// </summary>
        public static readonly ATPropertyInfo IsUsedProperty = ATPropertyInfo.Create<XPDevice>(c => c.IsUsed);
        public static readonly ATPropertyInfo SymbolProperty = ATPropertyInfo.Create<XPDevice>(c => c.Symbol);
        public static readonly ATPropertyInfo DisplayNameProperty = ATPropertyInfo.Create<XPDevice>(c => c.DisplayName);
        public static readonly ATPropertyInfo DisplayNumberProperty = ATPropertyInfo.Create<XPDevice>(c => c.DisplayNumber);
        public static readonly ATPropertyInfo FollowMeProperty = ATPropertyInfo.Create<XPDevice>(c => c.FollowMe);

        public static readonly ATPropertyInfo IsInServiceProperty = ATPropertyInfo.Create<XPDevice>(c => c.IsInService);

        /// <summary>
        /// DescriptionProperty is the one that RaiseDescriptionChanged raises, so bindings to
        /// Description refresh after any device change.
        /// </summary>
        public static readonly ATPropertyInfo LineAddressProperty = ATPropertyInfo.Create<XPDevice>(c => c.LineAddress);
        public static readonly ATPropertyInfo DescriptionProperty = ATPropertyInfo.Create<XPDevice>(c => c.Description);

        /// <summary>
        /// Passes null, which the data constructor replaces with an empty CCCustomData.
        /// </summary>
        public XPDevice() : this(a_configData: null) { }

        /// <summary>
        /// Reads the keys that GetConfigData writes, so Clone and the change snapshots in
        /// UpdateServerData round-trip through here. a_root supplies the NumberFormat for both call
        /// numbers and may be null. Line and Component are never set here, so IsInService stays at
        /// its false default.
        /// </summary>
        internal XPDevice(CCCustomData a_configData, XPhoneClient a_root = null)
        {
            if (a_configData == null)
            {
                // Replacing null with an empty set means every read below falls back to its own
                // default instead of failing.
                a_configData = new CCCustomData(null);
            }
            // -- common read-only properties
            ID = a_configData.GetInt("ID", 0);
            // Example: ID 2004 or 2064 gives true; a CTI ID such as 1001 gives false.
            IsSoftphone = ID == XPDevice.WellknownID_Softphone || ID == XPDevice.WellknownID_SoftphoneMobile;

            // -- common read-write properties
            
            // IsUsed
            AutoSet(a_configData.GetBool("IsUsed", false), IsUsedProperty);

            // Symbol
            AutoSet(a_configData.Get<ATTDeviceSymbol>("Symbol", default(ATTDeviceSymbol)), SymbolProperty);

            // FollowMe
            AutoSet(a_configData.GetBool("FollowMe", false), FollowMeProperty);

            // Type must be known before the call number category is chosen. An FMC device that is
            // not a softphone gets CN_PARTNER; FMC softphones and all CTI or conference devices
            // get CN_UNKNOWN.
            Type = a_configData.Get<XPDeviceType>("Type", XPDeviceType.FMC);
            
            // DisplayNumber
            enumCallNumbers callNrType = Type == XPDeviceType.FMC ?
                (IsSoftphone ? enumCallNumbers.CN_UNKNOWN :
                               enumCallNumbers.CN_PARTNER) :
                enumCallNumbers.CN_UNKNOWN;
            AutoSet(a_configData.GetString("DisplayName", string.Empty), DisplayNameProperty); // must set before display number, since SetDisplayNumber will overwrite the display name
            // NumberFormat stays null when no root is passed or the root has no telephony
            // component.
            var displayNr = new XPCallNumber(
                                    a_configData.GetString("DisplayNumber", string.Empty),
                                    callNrType,
                                    a_configData.Get<XPCallNumberType>("DisplayNumberType", XPCallNumberType.Additional1),
                                    XPCallNumberDisplayFormat.Device)
            {
                NumberFormat = a_root?.GetComponent<XPComponentTelephony>()?.NumberFormat,
            };
            // No a_allowEdit is passed, so CanSetDisplayNumber and IsUsed are not touched here;
            // CanSetDisplayNumber is read from the data just below.
            SetDisplayNumber(displayNr);

            // LineGuid, IsVisible, CanSetIsUsed, CanSetFollowMe, CanSetDisplayNumber
            LineGuid = a_configData.GetGuid("LineGuid", ATGuid.EmptyGuid());
            // A missing IsVisible or CanSet key counts as true, so a bare device is visible and
            // fully editable.
            IsVisible = a_configData.GetBool("IsVisible", true);
            CanSetIsUsed = a_configData.GetBool("CanSetIsUsed", true);
            CanSetFollowMe = a_configData.GetBool("CanSetFollowMe", true);
            CanSetDisplayNumber = a_configData.GetBool("CanSetDisplayNumber", true);
            // For server-built devices IsPrimaryDevice comes from SetLine; only this data path
            // reads it directly.
            IsPrimaryDevice = a_configData.GetBool("IsPrimaryDevice", false);

            // LineAddress
            var lineAddress = new XPCallNumber(
                                    a_configData.GetString("LineAddress", string.Empty),
                                    callNrType,
                                    a_configData.Get<XPCallNumberType>("LineAddressType", XPCallNumberType.Any),
                                    XPCallNumberDisplayFormat.Device)
            {
                NumberFormat = a_root?.GetComponent<XPComponentTelephony>()?.NumberFormat,
            };
            // Goes through the private LineAddress setter, which turns null into
            // XPCallNumber.Empty and raises Description on a change.
            SetLineAddress(lineAddress);
        }

        /// <summary>
        /// a_evaluateChange false skips the before-snapshot, since nothing existed to compare
        /// against.
        /// </summary>
        internal XPDevice(XPComponentTelephony a_telephony, ATTFmcDeviceTypes a_fmcType, ATTFmcDeviceEntry a_fmcData, IATTLine a_line = null)
        {
            UpdateServerData(a_telephony, a_fmcType, a_fmcData, a_line, a_evaluateChange: false);
        }

        /// <summary>
        /// Server data first, so Type is CTI when UpdateConfigData checks it; otherwise the stored
        /// Symbol would not be applied.
        /// </summary>
        internal XPDevice(XPComponentTelephony a_telephony, IATTLine a_line, XPDeviceConfiguration a_config)
        {
            UpdateServerData(a_telephony, a_line, a_evaluateChange: false);
            UpdateConfigData(a_config);
        }

        internal XPDevice(XPComponentTelephony a_telephony, ATTConferenceLine a_line)
        {
            UpdateServerData(a_telephony, a_line, a_evaluateChange: false);
        }

        /// <summary>
        /// Describe whole device object. This property used to trigger bindings for DescriptionChanged event
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public object Description => this;

        /// <summary>
        /// The range the ID falls in encodes the device type; see TypeFromID.
        /// </summary>
        public int ID { get; private set; }

        /// <summary>
        /// Taken from the line in SetLine, or read from config data; a null line leaves the
        /// previous value.
        /// </summary>
        public ATGuid LineGuid { get; private set; }

        public bool IsPrimaryDevice { get; private set; }

        public bool IsSoftphone { get; private set; }

        /// <summary>
        /// TRUE, if the device is selected and used for new calls
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public bool IsUsed
        {
            // Returns false until a value has been stored.
            get => AutoGet(false);
            set
            {
                // access control, must check before relying value has to be set
                if (!CanSetIsUsed)
                {
                    // Throws before AutoSet, so nothing is stored and no notification is raised.
                    throw new XPException("access denied");
                }

                // setter
                RaiseDescriptionChanged(
                    AutoSet(value));
            }
        }

        /// <summary>
        /// False for CTI and conference devices and for the primary FMC device.
        /// </summary>
        public bool CanSetIsUsed { get; private set; }

        public bool IsVisible { get; private set; }

        /// <summary>
        /// GetConfigData uses this to decide whether Symbol belongs to the user-changeable data.
        /// </summary>
        public bool CanSetSymbol => IsVisible && !this.IsSoftphoneDevice();

        [ATSupportPropertyChanged(true)]
        public ATTDeviceSymbol Symbol
        {
            get => AutoGet(default(ATTDeviceSymbol));
            set
            {
                // access control, must check before relying value has to be set
                if (!IsVisible)
                {
                    // Conference devices are invisible, so their symbol cannot be set here.
                    throw new XPException("access denied");
                }

                // setter
                RaiseDescriptionChanged(
                    AutoSet(value));
            }
        }

        public XPDeviceType Type { get; private set; }

        /// <summary>
        /// GetConfigData uses this, together with the CTI type check, to decide whether DisplayName
        /// is user data.
        /// </summary>
        public bool CanSetDisplayName => IsVisible && !this.IsSoftphoneDevice();

        [ATSupportPropertyChanged(true)]
        public string DisplayName
        {
            get => AutoGet(string.Empty);
            set
            {
                // access control, must check before relying value has to be set
                if (value == null)
                {
                    // Null is normalized before the access check, so a null assignment stores an
                    // empty name. SetDisplayNumber then derives a name from the number on its next
                    // call.
                    value = string.Empty;
                }
                if (!IsVisible)
                {
                    throw new XPException("access denied");
                }

                // setter
                RaiseDescriptionChanged(
                    AutoSet(value));
            }
        }

        [ATSupportPropertyChanged(true)]
        public XPCallNumber DisplayNumber
        {
            // Without a stored value the getter returns XPCallNumber.Empty, not null.
            get => AutoGet((XPCallNumber)XPCallNumber.Empty);
            set
            {
                // access control, must check before relying value has to be set
                if (!CanSetDisplayNumber || Type == XPDeviceType.Conference)
                {
                    // Conference display numbers are always fixed, whatever CanSetDisplayNumber
                    // says.
                    throw new XPException("access denied");
                }

                // setter
                var oldVal = DisplayNumber;
                // The new number keeps the current number's Type and Device format, so a user
                // changes the digits but not the category. GetRootOrDefault chooses the number
                // format from the old or the new value.
                var newVal = new XPCallNumber(value, DisplayNumber.Type, XPCallNumberDisplayFormat.Device, null, oldVal?.CallNumber)
                {
                    NumberFormat = CallNumberFormatWrapper.GetRootOrDefault(oldVal, value),
                };
                // AutoSet compares with CompareByTypeAndDisplay, and Description is raised only
                // when AutoSet reports a change.
                RaiseDescriptionChanged(
                    AutoSet(newVal, XPCallNumber.CompareByTypeAndDisplay));
            }
        }

        /// <summary>
        /// Set from config data, or by SetDisplayNumber when an a_allowEdit value is passed.
        /// </summary>
        public bool CanSetDisplayNumber { get; private set; }

        [ATSupportPropertyChanged(true)]
        public XPCallNumber LineAddress
        {
            get => AutoGet((XPCallNumber)XPCallNumber.Empty);
            private set
            {
                // Replacing null here means the getter never hands out null through this setter.
                if (value == null)
                {
                    value = XPCallNumber.Empty;
                }

                // With CompareByReference, any new instance counts as a change and raises
                // Description.
                RaiseDescriptionChanged(
                    AutoSet(value, XPCallNumber.CompareByReference));
            }
        }

        [ATSupportPropertyChanged(true)]
        public bool FollowMe
        {
            get => AutoGet(false);
            set
            {
                // access control, must check before relying value has to be set
                if (!CanSetFollowMe)
                {
                    // As with IsUsed, the check comes before the store, so a rejected value leaves
                    // no trace.
                    throw new XPException("access denied");
                }

                // setter
                RaiseDescriptionChanged(
                    AutoSet(value));
            }
        }

        /// <summary>
        /// False for CTI and conference devices and for the primary FMC device.
        /// </summary>
        public bool CanSetFollowMe { get; private set; }

        /// <summary>
        /// Null for devices built from config data or cloned.
        /// </summary>
        public IATTLineBase Line { get; private set; }

        /// <summary>
        /// Stores the line. For a non-null line it takes LineGuid and IsPrimaryDevice from it, then
        /// always refreshes IsInService. A null line keeps the previous LineGuid and
        /// IsPrimaryDevice.
        /// </summary>
        internal void SetLine(IATTLineBase a_line)
        {
            Line = a_line;

            if (a_line != null)
            {
                if (a_line is IATTLine lineEx)
                {
                    // GetOrAddExtension attaches the ATTLineCommands extension only if the line
                    // has none yet.
                    lineEx.Extensions.GetOrAddExtension<IATTLine, ATTLineCommands>(() => new ATTLineCommands(lineEx));
                }
                this.LineGuid = a_line.Guid;
                // && binds tighter than ||. A CTI line is primary when its ChildIndex is 0; an FMC
                // line is primary when its virtual line has the VLFLAGS_MAINLINE bit set.
                this.IsPrimaryDevice = a_line.IsCTILine() && a_line.VirtualLine.ChildIndex == 0 ||
                                       a_line.IsFmcLine() && (a_line.VirtualLine.Flags & enumVirtualLineFlags.VLFLAGS_MAINLINE) != 0;
            }

            // Runs even for a null line, which forces IsInService to false.
            this.UpdateServiceStatus();
        }

        /// <summary>
        /// Order of precedence: no line always gives false, even if a value is passed; next an
        /// explicit a_inservice; otherwise the line's own IsInService.
        /// </summary>
        internal void UpdateServiceStatus(bool? a_inservice = null)
        {
            var line = this.Line;
            if (line == null)
            {
                this.IsInService = false;
            }
            else if (a_inservice.HasValue)
            {
                this.IsInService = a_inservice.Value;
            }
            else
            {
                this.IsInService = line.IsInService;
            }
        }

        [ATSupportPropertyChanged(true)]
        public bool IsInService
        {
            get => AutoGet(false);
            private set
            {
                RaiseDescriptionChanged(
                    AutoSet(value));
            }
        }

        /// <summary>
        /// False when there is no line.
        /// </summary>
        internal bool HasServiceStatus => this.Line?.HasServiceStatus == true;

        /// <summary>
        /// Compares display numbers in the context of a line, by default this device's own line.
        /// Another XPDevice is unpacked to its DisplayNumber; any other object goes straight to
        /// XPCallNumber.Equals.
        /// </summary>
        public bool DisplayNumberEquals(object a_other, IATTLineBase a_line = null)
        {
            if (a_other == null)
            {
                return false;
            }
            if (object.ReferenceEquals(this, a_other))
            {
                return true;
            }
            if (a_line == null)
            {
                a_line = this.Line;
            }
            if (a_other is XPDevice dev)
            {
                return this.DisplayNumber.Equals(dev.DisplayNumber, a_line);
            }
            return this.DisplayNumber.Equals(a_other, a_line);
        }

        /// <summary>
        /// Matches on ID alone, so two devices for the same slot compare equal even when their
        /// other data differs.
        /// </summary>
        public bool DeviceIDEquals(object a_other)
        {
            if (a_other == null)
            {
                return false;
            }
            if (a_other == (object)this)
            {
                return true;
            }
            return a_other is XPDevice device && this.ID == device.ID;
        }

        /// <summary>
        /// Compares only the listed fields. IsVisible, LineAddress, IsInService, IsSoftphone and
        /// Line are not part of it, so the change result of UpdateServerData ignores them. Null
        /// fails the type test and gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }
            if (!(obj is XPDevice device))
            {
                return false;
            }

            return ID == device.ID &&
                   LineGuid == device.LineGuid &&
                   IsPrimaryDevice == device.IsPrimaryDevice &&
                   Type == device.Type &&
                   IsUsed == device.IsUsed &&
                   string.Equals(DisplayName, device.DisplayName) &&
                   DisplayNumber.Equals(device.DisplayNumber) &&
                   CanSetDisplayNumber == device.CanSetDisplayNumber &&
                   CanSetFollowMe == device.CanSetFollowMe &&
                   CanSetIsUsed == device.CanSetIsUsed &&
                   FollowMe == device.FollowMe &&
                   Symbol == device.Symbol;

        }

        /// <summary>
        /// Returns the shared empty list when there is no line or the line is not an IATTLine.
        /// </summary>
        internal IReadOnlyList<ATCommand> GetNativeCommands()
        {
            return (this.Line as IATTLine)?.GetCommands() ?? ATCommand.EmptyList;
        }

        public override int GetHashCode()
        {
            // Uses only ID. Devices that are equal under Equals share their ID, so their hash
            // codes match.
            return ID.GetHashCode();
        }

        public override string ToString()
        {
            // The placeholders are listed out of order. The output reads as name,
            // number/CanSetDisplayNumber, type, ID, Used=IsUsed/CanSetIsUsed, InService,
            // FollowMe=FollowMe/CanSetFollowMe, Visible.
            return string.Format("XPDevice({3}, {4}/{0}, {7}, ID={9}, Used={8}/{2}, InService={10}, FollowMe={5}/{1}, Visible={6})",
                CanSetDisplayNumber, CanSetFollowMe, CanSetIsUsed, DisplayName, DisplayNumber, FollowMe, IsVisible, Type, IsUsed, ID, IsInService);
        }

        public XPDevice Clone()
        {
            // Copies through the full config data, so the clone has no Line and no Component, and
            // its IsInService is false.
            return new XPDevice(this.GetConfigData(), FindRoot());
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Prefers the owning component's root, otherwise the root held by the display number's
        /// format. Returns null if neither exists.
        /// </summary>
        internal XPhoneClient FindRoot() => this.Component?.Root ?? this.DisplayNumber?.NumberFormat?.Root;

        /// <summary>
        /// a_changed comes from AutoSet's result, so an unchanged value raises nothing. Only
        /// Description is raised here.
        /// </summary>
        internal void RaiseDescriptionChanged(bool a_changed = true)
        {
            if (!a_changed)
            {
                return;
            }
            RaisePropertyChanged<string>(DescriptionProperty);
        }

        /// <summary>
        /// Get <see cref="IXPDevice.Type"/> from given id
        /// </summary>
        internal static XPDeviceType? TypeFromID(int a_deviceID)
        {
            if (a_deviceID >= BaseID_CTI)
            {
                // ID ranges: below 1000 gives null, 1000-1999 CTI, 2000-2999 FMC, 3000-3001
                // Conference, above 3001 null.
                if (a_deviceID >= BaseID_FMC)
                {
                    // Examples: 3002 gives null, 3000 and 3001 give Conference, 2004 gives FMC,
                    // 1001 gives CTI, and 999 falls through to null. The bare base values 1000,
                    // 2000 and 3000 still map to a type, although IsEmptyID treats them as empty.
                    if (a_deviceID > XPDevice.BaseID_Conference + 1)
                    {
                        return null;
                    }
                    if (a_deviceID >= XPDevice.BaseID_Conference)
                    {
                        return XPDeviceType.Conference;
                    }
                    return XPDeviceType.FMC;
                }
                return XPDeviceType.CTI;
            }
            return null;
        }

        /// <summary>
        /// True for 0 and for each bare base ID, none of which a real device slot uses.
        /// </summary>
        internal static bool IsEmptyID(IXPDevice a_device) => a_device.ID == 0 ||
                                                              a_device.ID == XPDevice.BaseID_CTI ||
                                                              a_device.ID == XPDevice.BaseID_FMC ||
                                                              a_device.ID == XPDevice.BaseID_Conference;

        /// <summary>
        /// Adds the numeric enum value to 2000; FmcDevice and IsFmcDevice reverse this by
        /// subtracting 2000.
        /// </summary>
        internal static int IDFromFmcDeviceType(ATTFmcDeviceTypes a_type) => XPDevice.BaseID_FMC + (int)a_type;

        /// <summary>
        /// Null for non-FMC devices. Example: ID 2064 gives FMC type value 64 paired with the
        /// current FollowMe.
        /// </summary>
        internal Tuple<ATTFmcDeviceTypes, bool> FmcDevice => Type == XPDeviceType.FMC ? Tuple.Create((ATTFmcDeviceTypes)(ID - XPDevice.BaseID_FMC), this.FollowMe) : null;

        internal bool IsFmcDevice(ATTFmcDeviceTypes a_device) => Type == XPDeviceType.FMC && (ID - XPDevice.BaseID_FMC) == (int)a_device;

        /// <summary>
        /// Serialize device information as CCCustomData
        /// </summary>
        /// <param name="a_userData">If TRUE, return only user-changeable device properties. Otherwise return all data.</param>
        /// <returns></returns>
        internal CCCustomData GetConfigData(bool a_userData = false)
        {
            // ID is always written, so a non-empty result can always be matched back to its
            // device.
            var configData = new CCCustomData(null);
            configData.Set("ID", this.ID);

            // In user mode each user-changeable value is written only when its flag allows it;
            // full mode writes everything.
            if (!a_userData || this.CanSetIsUsed)
            {
                configData.Set("IsUsed", this.IsUsed); // accept any value from any source to avoid unexpected exceptions during cross-ComponentTelephony cloning
            }
            // CTI names come from the line, so they are left out of user data even when the name
            // could be set.
            if (!a_userData || this.CanSetDisplayName && Type != XPDeviceType.CTI)
            {
                configData.Set("DisplayName", this.DisplayName);
            }
            if (!a_userData || this.CanSetDisplayNumber)
            {
                // Stores the raw number string and the number type; the data constructor rebuilds
                // the XPCallNumber from these two keys.
                configData.Set("DisplayNumber", this.DisplayNumber.CallNumber.CallNumber);
                configData.Set("DisplayNumberType", this.DisplayNumber.Type);
            }
            if (!a_userData || this.CanSetSymbol)
            {
                configData.Set("Symbol", this.Symbol);
            }
            if (!a_userData || this.CanSetFollowMe)
            {
                configData.Set("FollowMe", this.FollowMe);
            }

            // Full mode adds the server-derived fields. Line, IsInService and Component are never
            // serialized.
            if (!a_userData)
            {
                configData.Set("Type", this.Type);
                configData.Set("LineGuid", this.LineGuid);
                configData.Set("IsVisible", this.IsVisible);
                configData.Set("CanSetIsUsed", this.CanSetIsUsed);
                configData.Set("CanSetFollowMe", this.CanSetFollowMe);
                configData.Set("CanSetDisplayNumber", this.CanSetDisplayNumber);
                configData.Set("IsPrimaryDevice", this.IsPrimaryDevice);
                configData.Set("LineAddress", this.LineAddress.CallNumber.CallNumber);
                configData.Set("LineAddressType", this.LineAddress.Type);
            }
            else if (configData.Count == 1) // only "ID" left
            {
                // Example: a conference device is invisible and has every CanSet flag false. In
                // user mode only ID is written, so null is returned.
                return null;
            }

            return configData;
        }

        /// <summary>
        /// Serialize FMC device informations as tuple
        /// </summary>
        internal Tuple<ATTFmcDeviceTypes, ATTFmcDeviceEntry> GetFmcData()
        {
            // Returns null for every non-FMC device.
            if (Type != XPDeviceType.FMC)
            {
                return null;
            }

            // Rebuilds the FMC entry from the current user-facing values, with the FMC type
            // recovered from the ID.
            return Tuple.Create(this.FmcDevice.Item1,
                                new ATTFmcDeviceEntry(this.Symbol,
                                                      this.DisplayName,
                                                      this.DisplayNumber.CallNumber.CallNumber,
                                                      this.FollowMe,
                                                      this.CanSetDisplayNumber));
        }

        /// <summary>
        /// Each UpdateServerData overload assigns this before it checks its remaining arguments, so
        /// it is already replaced when one of those checks throws.
        /// </summary>
        internal XPComponentTelephony Component { get; private set; }

        /// <summary>
        /// Applies one FMC server entry. Returns whether the device changed under Equals. With
        /// a_evaluateChange false the snapshot is null and Equals(null) is false, so it returns
        /// true.
        /// </summary>
        internal bool UpdateServerData(XPComponentTelephony a_telephony, ATTFmcDeviceTypes a_fmcType, ATTFmcDeviceEntry a_fmcData, IATTLine a_line = null, bool a_evaluateChange = true)
        {
            if (a_telephony == null)
            {
                throw new ArgumentNullException("a_telephony");
            }
            this.Component = a_telephony;
            if (a_fmcData == null)
            {
                throw new ArgumentNullException("a_fmcData");
            }
            if (a_line != null && !a_line.IsFmcLine())
            {
                throw new ArgumentOutOfRangeException("a_line");
            }
            // The snapshot goes through a config-data round trip, so it holds only serialized
            // values.
            var before = a_evaluateChange ? new XPDevice(this.GetConfigData(), this.FindRoot()) : null;

            // Must come before the flags below, because CanSetIsUsed and CanSetFollowMe depend on
            // IsPrimaryDevice, which SetLine updates.
            this.SetLine(a_line);

            // -- common read-only properties
            this.ID = IDFromFmcDeviceType(a_fmcType);
            this.IsSoftphone = ID == XPDevice.WellknownID_Softphone || ID == XPDevice.WellknownID_SoftphoneMobile;

            // -- common read-write properties
            // IsUsed
            this.AutoSet(true, IsUsedProperty);

            // Symbol
            this.AutoSet(a_fmcData.Symbol, SymbolProperty);

            // FollowMe
            this.AutoSet(a_fmcData.FollowMe, FollowMeProperty);

            // Type must be FMC before SetDisplayNumber, which branches on it.
            this.Type = XPDeviceType.FMC;
            // The server name is stored before the display number, so SetDisplayNumber keeps it
            // unless it is empty.
            this.AutoSet(a_fmcData.DisplayName, DisplayNameProperty);

            if (a_line == null)
            {
                this.SetLineAddress(XPCallNumber.Empty);
            }
            else
            {
                // Softphone types get AnyDevice as the line address type; every other FMC type
                // gets UserMainLine.
                this.SetLineAddress(new XPCallNumber(a_line.AddressNumber, a_fmcType.IsSoftphoneType() ? XPCallNumberType.AnyDevice : XPCallNumberType.UserMainLine, XPCallNumberDisplayFormat.Device) { NumberFormat = a_telephony.NumberFormat });
            }

            // Passing false sets CanSetDisplayNumber to false and makes IsUsed true only if the
            // number is not empty or the device is a softphone.
            if (a_fmcType.IsSoftphoneType())
            {
                // for clientside-softphones, the display number is always the line address => always use the server value.
                this.SetDisplayNumber(this.LineAddress, false);
            }
            else
            {
                // Editing is allowed unless the server marks the call number read-only. The same
                // rule sets IsUsed, so an empty non-softphone number leaves the device unused.
                this.SetDisplayNumber(new XPCallNumber(a_fmcData.CallNumber, enumCallNumbers.CN_PARTNER, a_fmcType.NumberType(), XPCallNumberDisplayFormat.Device, null, a_line?.AddressNumber) { NumberFormat = a_telephony.NumberFormat }, !a_fmcData.ReadOnlyCallNumber); // UMC DN always External
            }

            this.IsVisible = true;
            this.CanSetIsUsed = !this.IsPrimaryDevice; // Don't allow to disable primary device
            this.CanSetFollowMe = !IsPrimaryDevice;

            // True when the device differs from the snapshot under Equals.
            return !this.Equals(before);
        }

        /// <summary>
        /// Applies one CTI line. The line must be a CTI line, otherwise ArgumentOutOfRangeException
        /// is thrown.
        /// </summary>
        internal bool UpdateServerData(XPComponentTelephony a_telephony, IATTLine a_line, bool a_evaluateChange = true)
        {
            if (a_telephony == null)
            {
                throw new ArgumentNullException("a_telephony");
            }
            this.Component = a_telephony;
            if (a_line == null)
            {
                throw new ArgumentNullException("a_line");
            }
            if (!a_line.IsCTILine())
            {
                throw new ArgumentOutOfRangeException("a_line");
            }

            var before = a_evaluateChange ? new XPDevice(this.GetConfigData(), this.FindRoot()) : null;

            // Called before the ID is set, so IsPrimaryDevice is already correct. The ID then
            // becomes 1000 + ChildIndex + 1; for example ChildIndex 0 gives 1001.
            this.SetLine(a_line);

            // -- common read-only properties
            this.ID = XPDevice.BaseID_CTI + a_line.VirtualLine.ChildIndex + 1;
            this.IsSoftphone = ID == XPDevice.WellknownID_Softphone || ID == XPDevice.WellknownID_SoftphoneMobile;

            // -- common read-write properties
            // IsUsed
            this.AutoSet(true, IsUsedProperty);

            // Symbol
            this.AutoSet(ATTDeviceSymbol.Office, SymbolProperty);

            // FollowMe
            this.AutoSet(false, FollowMeProperty);

            this.Type = XPDeviceType.CTI;
            this.AutoSet(a_line.DisplayName, DisplayNameProperty);
            this.SetLineAddress(new XPCallNumber(a_line.AddressNumber, XPCallNumberType.Office, XPCallNumberDisplayFormat.Device) { NumberFormat = a_telephony.NumberFormat });
            // A CTI display number is always the line address and is not editable. The false
            // argument also clears CanSetDisplayNumber.
            SetDisplayNumber(this.LineAddress, false);

            this.IsVisible = true;
            // CTI devices are fixed: the user can change neither usage nor follow-me.
            this.CanSetIsUsed = false;
            this.CanSetFollowMe = false;

            return !this.Equals(before);
        }

        /// <summary>
        /// Applies the conference line. The ID is always 3001 and the device is invisible.
        /// </summary>
        internal bool UpdateServerData(XPComponentTelephony a_telephony, ATTConferenceLine a_line, bool a_evaluateChange = true)
        {
            if (a_telephony == null)
            {
                throw new ArgumentNullException("a_telephony");
            }
            this.Component = a_telephony;
            if (a_line == null)
            {
                throw new ArgumentNullException("a_line");
            }

            var before = a_evaluateChange ? new XPDevice(this.GetConfigData(), this.FindRoot()) : null;

            this.SetLine(a_line);

            // -- common read-only properties
            this.ID = XPDevice.BaseID_Conference + 1;
            this.IsSoftphone = ID == XPDevice.WellknownID_Softphone || ID == XPDevice.WellknownID_SoftphoneMobile;

            // -- common read-write properties
            // IsUsed
            this.AutoSet(true, IsUsedProperty);

            // Symbol
            this.AutoSet(ATTDeviceSymbol.Office, SymbolProperty);

            // FollowMe
            this.AutoSet(false, FollowMeProperty);

            this.Type = XPDeviceType.Conference;
            this.AutoSet(a_line.DisplayName, DisplayNameProperty);
            this.SetLineAddress(new XPCallNumber(a_line.AddressNumber, XPCallNumberType.Any, XPCallNumberDisplayFormat.Device) { NumberFormat = a_telephony.NumberFormat });
            // Type is already Conference, so SetDisplayNumber does not store the number. It only
            // applies the "Conference" fallback name and symbol and the a_allowEdit flags.
            SetDisplayNumber(this.LineAddress, false);

            // Because the device is invisible, its Symbol and DisplayName setters throw, and
            // CanSetSymbol is false.
            this.IsVisible = false;
            this.CanSetIsUsed = false;
            this.CanSetFollowMe = false;

            return !this.Equals(before);
        }

        /// <summary>
        /// Replaces both numbers with copies formatted for this device type. Errors are logged and
        /// rethrown only when a_throw is set. If the first format throws, the line address is not
        /// updated. No Description change is raised here.
        /// </summary>
        internal void FormatNumbersWithDevice(XPhoneClient a_root, bool a_throw = false)
        {
            try
            {
                this.AutoSet(this.DisplayNumber.FormatWithDevice(a_root, this.Type), XPCallNumber.CompareByReference, DisplayNumberProperty);
                this.AutoSet(this.LineAddress.FormatWithDevice(a_root, this.Type), XPCallNumber.CompareByReference, LineAddressProperty);
            }
            catch (Exception ex)
            {
                XPLog.Telephony.ERROR(ex);
                if (a_throw)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Stores a display number for any non-conference device. If the name is empty, it derives
        /// a name and symbol from the number. When a_allowEdit has a value, it also updates
        /// CanSetDisplayNumber and IsUsed.
        /// </summary>
        internal void SetDisplayNumber(XPCallNumber a_number, bool? a_allowEdit = null)
        {
            if (Type != XPDeviceType.Conference)
            {
                var oldVal = this.DisplayNumber;
                if (a_number != null)
                {
                    if (!a_number.CallNumber.HasValidCnoService || a_number.DisplayFormat != XPCallNumberDisplayFormat.Device)
                    {
                        // (CTI vs. FMC Device):
                        // We have to cheat a bit by guessing the correspondent call number type. Otherwise we might not get a usable service identifier
                        // in the call number (to be used in conjunction with UseServices(), e.g. Internal => 'i', External => 'I')
                        var line = this.Line;
                        enumCallNumbers type = Type == XPDeviceType.FMC ?
                                                        (IsSoftphone ? enumCallNumbers.CN_UNKNOWN : enumCallNumbers.CN_PARTNER) :
                                                        enumCallNumbers.CN_UNKNOWN;

                        // replacing the service information of the call string here since our new call type may not correspond
                        // to the call type the call manager used to create the call numer, especially when calling a_number.CallNumber.RemoveServices()
                        // (or a_number.CallNumber.SetDefaultServices())
                        var newVal = new ATTCallNumber(a_number.CallNumber.GetCallNumber(), type);
                        // Service info comes from the line if it is in service; otherwise from the
                        // previous display number if that had valid info. If neither applies, the
                        // number keeps no service info.
                        if (line != null && line.IsInService)
                        {
                            newVal.UpdateCnoService(line);
                        }
                        else if (oldVal != null && oldVal.CallNumber.HasValidCnoService)
                        {
                            newVal.UpdateCnoService(oldVal.CallNumber);
                        }

                        // The rebuilt number always gets type Any, whatever type the caller
                        // passed.
                        a_number = new XPCallNumber(newVal, XPCallNumberType.Any, XPCallNumberDisplayFormat.Device)
                        {
                            NumberFormat = CallNumberFormatWrapper.GetRootOrDefault(oldVal, a_number)
                        };
                    }
                }
                // The reference comparer treats every new instance as a change.
                this.AutoSet(a_number, XPCallNumber.CompareByReference, DisplayNumberProperty);
            }

            // using display number as display name if display name is not set
            if (string.IsNullOrEmpty(this.DisplayName))
            {
                // Fallbacks: "Conference" for conference devices, otherwise the number type's
                // description, and if that is empty the number's display text.
                string newDisplayName = string.Empty;
                if (Type == XPDeviceType.Conference)
                {
                    newDisplayName = "Conference";
                }
                else
                {
                    newDisplayName = a_number.Type.Description();
                }

                if (string.IsNullOrEmpty(newDisplayName))
                {
                    newDisplayName = a_number.DisplayNumber;
                }
                this.AutoSet(newDisplayName, DisplayNameProperty);
                // The symbol is also replaced to match the number type, overriding any symbol set
                // earlier.
                this.AutoSet(a_number.Type.DeviceSymbol(), SymbolProperty);
            }

            if (a_allowEdit.HasValue)
            {
                CanSetDisplayNumber = a_allowEdit.Value;
                // Example: a non-softphone FMC device with an empty number becomes unused; a
                // softphone stays used even with an empty number.
                this.AutoSet(!XPCallNumber.IsNullOrEmpty(a_number) || this.IsSoftphoneDevice(), IsUsedProperty);
            }
        }

        /// <summary>
        /// Goes through the private setter, so null becomes Empty and Description is raised on a
        /// change.
        /// </summary>
        internal void SetLineAddress(XPCallNumber a_number)
        {
            LineAddress = a_number;
        }


        /// <summary>
        /// Only CTI devices take stored configuration, and only their Symbol. A null config or an
        /// unknown ID changes nothing.
        /// </summary>
        internal void UpdateConfigData(XPDeviceConfiguration a_config)
        {
            if (a_config == null)
            {
                return;
            }

            if (Type != XPDeviceType.CTI)
            {
                return;
            }

            var device = a_config.QueryDevice(ID);
            if (device != null)
            {
                // Uses the public setter, which needs IsVisible (true after the CTI server update)
                // and raises Description on a change.
                this.Symbol = device.Symbol;
            }
        }
    }
}
