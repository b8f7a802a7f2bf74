using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.VDir.Contacts
{
    /// <summary>
    /// Kategorie eines Adressbuchs (Adapters)
    /// </summary>
    [DataContract]
    [Flags]
    public enum VDCCategory
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Private = 1,
        [EnumMember]
        Public = 2,
        [EnumMember]
        Common = 4,
        [EnumMember]
        Group = 8,
        [EnumMember]
        All = Private | Public | Common | Group
    }

    /// <summary>
    /// Ein Adressbuch (Adapter) einer Kontaktquelle
    /// </summary>
    public interface IVDCAdapter
    {
        /// <summary>
        /// The provider implementing this adapter
        /// </summary>
        VDCProvider Provider { get; }

        /// <summary>
        /// Unique adapter id
        /// </summary>
        ATGuid Id { get; }

        VDCCategory Category { get; }

        /// <summary>
        /// Localized Name
        /// </summary>
        String Name { get; }

        /// <summary>
        /// Index to imagelist
        /// </summary>
        Int32 IconIndex { get; }

        String AdapterDN { get; }

        String Description { get; }

        String Diagnostic { get; }

        /// <summary>
        /// Adapter/Source type
        /// </summary>
        String AdapterType { get; }

        /// <summary>
        /// 0: default priority, -1: overwritten/obsolete, 1: overwrites other sources data
        /// </summary>
        Int32 Priority { get; }
    }

    /// <summary>
    /// Vergleicht den Wert eines Feldes (als Feld-Extension) anstelle des Stringvergleichs der Rohwerte
    /// </summary>
    public interface IVDCFieldComparer
    {
        /// <summary>
        /// True, wenn der Wert des Feldes dem Rohwert bzw. dem geparsten Wert entspricht
        /// </summary>
        bool ValueEquals(VDCField a_field, string a_rawValue, object a_value);
    }

    /// <summary>
    /// Ein Interessent an der Überwachung eines Kontakts (siehe VDCContactMonitorSwitchExtension)
    /// </summary>
    public interface IVDCContactMonitorSwitch
    {
        /// <summary>
        /// False, sobald der Interessent nicht mehr existiert; er wird dann entfernt
        /// </summary>
        bool IsAlive { get; }
    }

    /// <summary>
    /// Kontakt-Extension, die nur bei Überwachung des Kontakts arbeitet (z.B. Bilder nachladen)
    /// </summary>
    public interface IVDCContactOptionalExtension
    {
        /// <summary>
        /// true: Überwachung beginnt, false: endet, null: unverändert
        /// </summary>
        void ChangeOptionalExtension(VDCContact a_contact, bool? a_enable);
    }
}
