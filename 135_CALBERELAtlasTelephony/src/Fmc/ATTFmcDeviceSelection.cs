/*
 * Holds a fixed-mobile device choice: the device types, an optional follow-me setting, and
 * optional ringing types that narrow which devices ring. The constructor checks the ringing types
 * against the device types, and GetRingingTypes falls back to Type when none were given.
 * FmcDeviceFlags packs both type masks into one int, and ParseFmcDeviceFlags unpacks it. Equality
 * compares Type, FollowMe and the effective ringing types, while the Tuple conversions carry only
 * Type and follow-me.
 */
using System;
using System.Runtime.Serialization;


namespace CALBEREL.Atlas.Telephony.Fmc
{
    /// <summary>
    /// ATT Fix Mobile calling Device selection options.
    /// Defines the devices to ring and if follow-me should be enabled.
    /// </summary>
    [DataContract]
    public class ATTFmcDeviceSelection: IExtensibleDataObject, IEquatable<ATTFmcDeviceSelection>, ICloneable
    {
        /// <summary>
        /// Uses EMPTY with follow-me off and no ringing types, so its effective ringing types are
        /// EMPTY.
        /// </summary>
        public static readonly ATTFmcDeviceSelection Empty = new ATTFmcDeviceSelection(
            ATTFmcDeviceTypes.EMPTY, a_followMe: false);


        /// <summary>initializes a new instance of the ATTFmcDeviceSelection class.</summary>
        /// <param name="a_type">the devices</param>
        /// <param name="a_followMe">enable follow-me</param>
        /// <param name="a_ringTypes">
        /// determines what devices to ring in the ATTFmcDeviceTypes.EXCLUSIVE mode. 
        /// This parameter is ignored in the ATTFmcDeviceTypes.SIMULTANEOUS mode.</param>
        public ATTFmcDeviceSelection(ATTFmcDeviceTypes a_type, bool? a_followMe, ATTFmcDeviceTypes? a_ringTypes = null)
        {
            Type = a_type;
            FollowMe = a_followMe;
            // validate ringing devices
            if (a_ringTypes != null)
            {
                // An EMPTY ringing mask is stored as null, so GetRingingTypes falls back to Type.
                if (a_ringTypes == ATTFmcDeviceTypes.EMPTY)
                {
                    a_ringTypes = null;
                }
                else if (Type != a_ringTypes.Value && Type != ATTFmcDeviceTypes.EMPTY)
                {
                    // Throws only when Type is not EMPTY, differs from the ringing mask, and
                    // shares no bit with it; any overlap passes, even if the mask has bits outside
                    // Type.
                    if ((Type & a_ringTypes.Value) == 0)
                    {
                        throw new ArgumentOutOfRangeException("a_ringTypes");
                    }
                }
            }
            RingingTypes = a_ringTypes;
        }

        /// <summary>
        /// RingingTypes is not carried over, and a null FollowMe becomes false.
        /// </summary>
        public static Tuple<ATTFmcDeviceTypes, bool> Convert(ATTFmcDeviceSelection a_device)
        {
            if (a_device == null)
            {
                return null;
            }
            return Tuple.Create(a_device.Type, a_device.FollowMe ?? false);
        }

        public static ATTFmcDeviceSelection Convert(Tuple<ATTFmcDeviceTypes, bool> a_device)
        {
            if (a_device == null)
            {
                return null;
            }
            // Builds the object with no ringing types, so a round trip through the Tuple form
            // loses them.
            return new ATTFmcDeviceSelection(a_device.Item1, a_device.Item2);
        }


        /// <summary>The devices to ring.</summary>
        [DataMember]
        public ATTFmcDeviceTypes Type { get; private set; }


        /// <summary>follow-me</summary>
        [DataMember]
        public bool? FollowMe { get; private set; }
        public bool GetFollowMe(bool a_default = false)
        {
            return FollowMe ?? a_default;
        }


        /// <summary>
        /// Determines what devices to ring in the ATTFmcDeviceTypes.EXCLUSIVE mode. 
        /// This property is ignored in the ATTFmcDeviceTypes.SIMULTANEOUS mode.
        /// </summary>
        [DataMember]
        public ATTFmcDeviceTypes? RingingTypes { get; private set; }
        public ATTFmcDeviceTypes GetRingingTypes() 
        { 
            // With no ringing types stored, every device in Type rings.
            return RingingTypes ?? Type;
        }


        public bool IsSoftponeParallelRinging
        {
            get 
            {
                // Uses exact equality, so a mask holding any further bit is not treated as
                // parallel softphone ringing.
                return GetRingingTypes() == (ATTFmcDeviceTypes.SOFTPHONE | ATTFmcDeviceTypes.SOFTPHONE_MOBILE);
            }
        }


        /// <summary>Give the device and ringing device composite bitmask</summary>
        public int FmcDeviceFlags
        {
            get 
            { 
                // Type goes in bits 0-7 and the effective ringing types in bits 8-15; bits above
                // the low byte of each are lost. For example, Type value 3 and ringing value 1
                // give 3 + (1 << 8) = 259.
                return (((int)Type) &0xFF) + ((((int)GetRingingTypes())&0xFF)<<0x0008);
            }
        }


        /// <summary>Parse fmcDeviceFlags into their device components</summary>
        public static ValueTuple<ATTFmcDeviceTypes, ATTFmcDeviceTypes> ParseFmcDeviceFlags(int a_fmcDeviceFlags)
        {
            // Reverses FmcDeviceFlags: 259 yields (3, 1). Bits above 15 are ignored.
            return ValueTuple.Create((ATTFmcDeviceTypes)(a_fmcDeviceFlags & 0xFF), (ATTFmcDeviceTypes)((a_fmcDeviceFlags & 0xFF00) >> 8));
        }


        /// <summary>Implements IExtensibleDataObject interface</summary>
        public ExtensionDataObject ExtensionData { get; set; }


        public override int GetHashCode()
        {
            // RingingTypes is left out, which keeps the hash consistent with Equals because equal
            // objects share Type and FollowMe.
            return ATCSServices.CombineHashCodes(Type, FollowMe);
        }


        public override bool Equals(object obj)
        {
            return Equals(obj as ATTFmcDeviceSelection);
        }


        public bool Equals(ATTFmcDeviceSelection a_other)
        {
            if (ReferenceEquals(a_other, this))
            {
                return true;
            }
            if (null == (object)a_other)
            {
                return false;
            }
            // Compares effective ringing types, so a null RingingTypes equals an explicit one that
            // matches Type.
            return (Type == a_other.Type) && (FollowMe == a_other.FollowMe) && (GetRingingTypes() == a_other.GetRingingTypes());
        }


        public static bool operator ==(ATTFmcDeviceSelection a_obj1, ATTFmcDeviceSelection a_obj2)
        {
            // Two nulls compare equal; a null on the left equals only a null.
            if (null == (object)a_obj1)
            {
                return ((object)a_obj2 == null);
            }
            return a_obj1.Equals(a_obj2);
        }


        public static bool operator !=(ATTFmcDeviceSelection a_obj1, ATTFmcDeviceSelection a_obj2)
        {
            if (null == (object)a_obj1)
            {
                return ((object)a_obj2 != null);
            }
            return !a_obj1.Equals(a_obj2);
        }


        public override string ToString()
        {
            // Prints the stored RingingTypes, which is blank when null, not the effective value.
            return $"ATTFmcDeviceSelection({Type}, followMe={FollowMe}, ringing={RingingTypes})";
        }


        public ATTFmcDeviceSelection Clone()
        {
            // Copies fields shallowly, so the clone shares the same ExtensionData reference.
            return (ATTFmcDeviceSelection)MemberwiseClone();
        }


        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
