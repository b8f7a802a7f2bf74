/*
 * Models a named contact-list group as a data contract: an identity, feature flags, ordering
 * positions and the team view settings for how member contacts are named, sorted and described.
 * The constructors set every setting to a default and then copy selected values, and
 * CloneWithNewGuid builds on the copy constructor to make an unshared duplicate. After
 * deserialization, any team display-name value outside the four known enum members is reset to
 * LastNameLongFirstNameLong. IsTeamContactDisplayNameSelected applies the same fallback when it
 * reads the value.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.ContactList
{
    [DataContract]
    public class CLSGroup : ATPropertyChangedBase, IExtensibleDataObject
    {
        /// <summary>
        /// Static property descriptors, each built from a lambda that selects the matching
        /// property.
        /// </summary>
        public static readonly ATPropertyInfo NameProperty                = ATPropertyInfo.Create<CLSGroup>(c => c.Name, true, false);
        public static readonly ATPropertyInfo TeamContactSortOrderProperty    = ATPropertyInfo.Create<CLSGroup>(c => c.TeamContactSortOrder, true, false);
        public static readonly ATPropertyInfo TeamContactDisplayNameProperty  = ATPropertyInfo.Create<CLSGroup>(c => c.TeamContactDisplayName, true, false);
        public static readonly ATPropertyInfo TeamDisplayOptionsProperty      = ATPropertyInfo.Create<CLSGroup>(c => c.TeamDisplayOptions, true, false);
        public static readonly ATPropertyInfo IsExpandedProperty              = ATPropertyInfo.Create<CLSGroup>(c => c.IsExpanded, true, false);
        public static readonly ATPropertyInfo ProviderInfoProperty            = ATPropertyInfo.Create<CLSGroup>(c => c.ProviderInfo, true, false);

        /// <summary>
        /// Each member is a distinct bit, so a group can carry several features at once, combined
        /// with bitwise OR.
        /// </summary>
        [Flags]
        public enum Feature
        {
            None = 0,
            IsFavourites = 1 << 0, // group is used to display uc favourites
            IsDefault = 1 << 1, // standard group created
            IsSharedServerGroup = 1 << 2, // group restored from server or a new shared group
            IsCallCenterContainer = 1 << 3, // group container for call center
            EntraSynchronization = 1 << 4, // group synchronized from Entra (named by other client versions; the next bit)
        }

        /// <summary>
        /// A null name throws, but an empty name is accepted. Position and TeamPosition start at 0,
        /// ViewReference starts as Guid.Empty, and ContactInfo stays null.
        /// </summary>
        public CLSGroup(Guid a_id,
                        string a_name,
                        Feature a_features = Feature.None,
                        Tuple<string, Guid, string> a_providerInfo = null)
        {
            if (null == a_name)
                throw new ArgumentNullException("a_name");
            Id = a_id;
            Name = a_name;
            Features = a_features;
            Position = 0;
            IsExpanded = false;
            ProviderInfo = a_providerInfo;

            TeamPosition = 0;
            TeamContactDisplayName = CLSContactDisplayNameType.LastNameLongFirstNameLong;
            TeamContactInfoTextType = CLSContactInfoTextType.TeamDisplayNumber;
            TeamContactSortOrder = CLSContactSortOrder.ByName;
            TeamDisplayOptions = CLSDisplayOptions.Default;;
            
            ViewReference = Guid.Empty;
        }

        /// <summary>
        /// Chaining to the main constructor copies Id, Name, Features and ProviderInfo and
        /// reapplies the null-name check. The ProviderInfo tuple reference is shared, not rebuilt.
        /// Position, TeamPosition, ContactInfo, DisplayTeamItemsCustomized and ExtensionData are
        /// not copied, so they keep their defaults. A null argument fails before the body runs.
        /// </summary>
        public CLSGroup(CLSGroup a_other) :
            this(a_other.Id, a_other.Name, a_other.Features, a_other.ProviderInfo)
        {
            IsExpanded = a_other.IsExpanded;

            ViewReference = a_other.ViewReference;

            TeamContactDisplayName = a_other.TeamContactDisplayName;
            TeamContactInfoTextType = a_other.TeamContactInfoTextType;
            TeamContactSortOrder = a_other.TeamContactSortOrder;
            TeamDisplayOptions = a_other.TeamDisplayOptions;

            ViewReference = a_other.ViewReference;
        }

        // used only to copy the shared groups from the provider to create the server group
        public CLSGroup CloneWithNewGuid(Guid a_newGuid, string a_name)
        {
            // The object initializer runs after the copy constructor, so it overrides the copied
            // Id, Name, Features and ProviderInfo. ViewReference is still copied, so the clone
            // reports IsServerGroup as true only if the source had a non-empty ViewReference.
            var myClone =  new CLSGroup(this)
                           { Id = a_newGuid,
                             Name = a_name,
                             Features = Feature.None,
                             ProviderInfo = null
                           };

            return myClone;
        }

        [DataMember]
        public Guid Id { get; private set; }

        [ATSupportPropertyChangedAttribute(true)]
        [DataMember]
        public string Name { get; internal set; }

        [DataMember]
        public Feature Features { get; private set; }

        [DataMember]
        public int Position { get; set; }  // public setter needed for contact list

        [DataMember]
        public int TeamPosition { get; set; }

        [ATSupportPropertyChangedAttribute(true)]
        [DataMember]
        public Tuple<string, Guid, string> ProviderInfo { get; internal set; }

        [ATSupportPropertyChangedAttribute(true)]
        [DataMember]
        public bool IsExpanded { get; set; }

        [ATSupportPropertyChangedAttribute(true)]
        [DataMember]
        public CLSContactSortOrder TeamContactSortOrder { get; set; }

        [ATSupportPropertyChangedAttribute(true)]
        [DataMember]
        public CLSContactDisplayNameType TeamContactDisplayName { get; set; }

        [ATSupportPropertyChangedAttribute(true)]
        [DataMember]
        public CLSContactInfoTextType TeamContactInfoTextType { get; set; }

        [ATSupportPropertyChangedAttribute(true)]
        [DataMember]
        public CLSDisplayOptions TeamDisplayOptions { get; set; }

        /// <summary>
        /// This is the only shown settable property with no DataMember attribute, so it is not
        /// written with the data contract and reads false after deserialization.
        /// </summary>
        [ATSupportPropertyChangedAttribute(true)]
        public bool DisplayTeamItemsCustomized { get; set; }

        [ATSupportPropertyChangedAttribute(true)]
        [DataMember]
        public Guid ViewReference { get; set; }

        /// <summary>
        /// This is never set by the constructors, so it is null until assigned or deserialized.
        /// </summary>
        [DataMember]
        public CLSGroupContactInfo ContactInfo { get; set; }

        public bool IsServerGroup()
        {
            // A group counts as a server group if it has the IsSharedServerGroup flag or any
            // non-empty ViewReference. The non-short-circuit | evaluates both sides.
            return Features.HasFlag(Feature.IsSharedServerGroup) | ViewReference != Guid.Empty;
        }

        /// <summary>
        /// Required by IExtensibleDataObject, this keeps data members this class does not know, so
        /// they survive a deserialize and serialize round trip.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        public bool IsTeamContactDisplayNameSelected(CLSContactDisplayNameType a_view)
        {
            // get the value an invalid number falls to the default
            return a_view == GetValidTeamDisplayName();
        }

        /// <summary>
        /// This runs after the serializer fills the members. Any exception from the repair is
        /// logged and swallowed, so a bad value never aborts loading the group.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext a_context)
        {
            try
            {
                RepairTeamContactDisplayName();
            }
            catch(Exception e)
            {
                CLSContactList.CltLog.ERROR(e);
            }
        }

        /// <summary>
        /// The setter is called only when the stored value differs, which leaves a valid value
        /// untouched.
        /// </summary>
        void RepairTeamContactDisplayName()
        {
            // repair to invalid number to the known values
            CLSContactDisplayNameType validDisplayViewValue = GetValidTeamDisplayName();

            // fix if the teamDisplayView was out of the expected ranged
            if (!Equals(validDisplayViewValue, TeamContactDisplayName))
            {
                TeamContactDisplayName = validDisplayViewValue;
            }
        }

        /// <summary>
        /// For example, a stored value that is none of the four listed members, such as an integer
        /// cast into the enum, yields LastNameLongFirstNameLong. The stored field itself is left
        /// unchanged here.
        /// </summary>
        CLSContactDisplayNameType GetValidTeamDisplayName()
        {
            CLSContactDisplayNameType result = TeamContactDisplayName;

            // check for a valid enum value. The enum value includes no value for the DefaultDisplayName.
            // Hence is the case it needs to be overwritten
            switch (result)
            {
                case CLSContactDisplayNameType.LastNameLongFirstNameLong:
                case CLSContactDisplayNameType.LastNameShortFirstNameLong:
                case CLSContactDisplayNameType.LastNameShortFirstNameShort:
                case CLSContactDisplayNameType.LastNameLongFirstNameShort:
                    return TeamContactDisplayName;
            }
            return CLSContactDisplayNameType.LastNameLongFirstNameLong;
        }

        /// <summary>
        /// This maps the team info-text choice to a sort order. City, Department, Position and
        /// Company each map to their own order. Every other value, including the constructor
        /// default TeamDisplayNumber, falls through to ByNumber.
        /// </summary>
        public CLSContactSortOrder GetInfoTextSortCriteria()
        {
            CLSContactSortOrder sortCriteria = CLSContactSortOrder.ByNumber;

            switch (TeamContactInfoTextType)
            {
                case CLSContactInfoTextType.City:
                    sortCriteria = CLSContactSortOrder.ByCity; break;
                case CLSContactInfoTextType.Department:
                    sortCriteria = CLSContactSortOrder.ByDepartment; break;
                case CLSContactInfoTextType.Position:
                    sortCriteria = CLSContactSortOrder.ByPosition; break;
                case CLSContactInfoTextType.Company:
                    sortCriteria = CLSContactSortOrder.ByCompany; break;
            }

            return sortCriteria;
        }

        public override string ToString()
        {
            try
            {
                // The output has one "key=value" line per member. ProviderInfo, ContactInfo,
                // IsExpanded and DisplayTeamItemsCustomized are not included.
                return string.Format("Id={0}\n", Id)
                       + "Name=" + Name + "\n"
                       + string.Format("ViewReference={0}\n", ViewReference)
                       + string.Format("Features={0}\n", Features)
                       + string.Format("Position={0}\n", Position)
                       + string.Format("TeamPosition={0}\n", TeamPosition)
                       + string.Format("TeamDisplayOptions={0}\n", TeamDisplayOptions)
                       + string.Format("TeamContactSortOrder={0}\n", TeamContactSortOrder)
                       + string.Format("TeamContactInfoTextType={0}\n", TeamContactInfoTextType)
                       + string.Format("TeamContactDisplayName={0}\n", TeamContactDisplayName);
            }
            catch(Exception e)
            {
                // A formatting failure returns the exception message in place of the dump, so
                // callers always get a string.
                return e.Message;
            }
        }
    }
}
