using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace CALBEREL.Atlas.ConferenceLib.Client
{
    /// <summary>
    /// Client object to create a meeting.
    /// </summary>
    [DataContract]
    public sealed class ATCMeetingSettings : IExtensibleDataObject, IEquatable<ATCMeetingSettings>, ICloneable
    {
        /// <summary>
        /// Creates a new meeting settings object.
        /// </summary>
        /// <param name="id">Distinct id of the meeting (if not <see cref="ATGuid.Empty"/> it will be used. A Guid will be generated otherwise)</param>
        /// <param name="initialMedia">The media to use initially (silent meeting)</param>
        /// <param name="disabledMedia"><see cref="Enabled"/> gets modified with each version and this method must always have default as value for this parameter.
        /// If you want to set the enabled media, which are always all supported media, use the <see cref="Enabled"/> property instead as the parameter might be removed in the future again.
        /// The media to disable (everything else is enabled). All media are enabled by default.</param>
        /// <param name="language">Media language</param>
        /// <param name="moderatorUpgradeMembers">Members, which can be upgraded to a moderator</param>
        /// <param name="properties">Member properties verification.</param>
        /// <param name="mediaAvailabilityBefore">Time span before start date/time, when the meeting becomes available. <c>null</c> uses the server defaults.</param>
        /// <param name="mediaAvailabilityBeforeEnd">Time span before start date/time until when the meeting is available. <c>null</c> uses the server defaults.</param>
        public ATCMeetingSettings(ATGuid? id = null, ATCMeetingMediaType? initialMedia = null, ATCMeetingMediaType? disabledMedia = null, CultureInfo language = null, ATGuid[] moderatorUpgradeMembers = null,
            Dictionary<ATCMeetingMemberRole, (ATCMeetingSettingsProperty, ATCMeetingSettingsProperty?)> properties = null,
            TimeSpan? mediaAvailabilityBefore = null, TimeSpan? mediaAvailabilityBeforeEnd = null)
        {
            // A null id becomes the default ATGuid. Any replacement with a generated id, as the
            // parameter text states, happens outside this constructor.
            Id = id.GetValueOrDefault();
            SetAndValidateMedia(initialMedia, disabledMedia, false);
            _languageLcid = language?.LCID;
            ModeratorUpgradeMembers = moderatorUpgradeMembers;
            // The dictionary is flattened to (role, values, mask) tuples, so the order follows the
            // dictionary's enumeration. Equality uses SequenceEqual, so that order matters when
            // comparing.
            Properties = properties?.Select(property => (property.Key, property.Value.Item1, property.Value.Item2)).ToArray();
            MediaAvailabilityBefore = mediaAvailabilityBefore;
            MediaAvailabilityBeforeEnd = mediaAvailabilityBeforeEnd;
        }

        /// <summary>
        /// Creates a new meeting settings object.
        /// </summary>
        /// <param name="template">Settings template for the meeting</param>
        /// <param name="id">Distinct id of the meeting (if not <see cref="ATGuid.Empty"/> it will be used. A Guid will be generated otherwise)</param>
        /// <param name="initialMedia">The media to use initially (silent meeting)</param>
        /// <param name="disabledMedia"><see cref="Enabled"/> gets modified with each version and this method must always have default as value for this parameter.
        /// If you want to set the enabled media, which are always all supported media, use the <see cref="Enabled"/> property instead as the parameter might be removed in the future again.
        /// The media to disable (everything else is enabled). All media are enabled by default.</param>
        /// <param name="language">Media language</param>
        /// <param name="moderatorUpgradeMembers">Members, which can be upgraded to a moderator</param>
        /// <param name="mediaAvailabilityBefore">Time span before start date/time, when the meeting becomes available. <c>null</c> uses the server defaults.</param>
        /// <param name="mediaAvailabilityBeforeEnd">Time span before start date/time until when the meeting is available. <c>null</c> uses the server defaults.</param>
        public ATCMeetingSettings(ATCMeetingSettingsTemplate template, ATGuid? id = null, ATCMeetingMediaType? initialMedia = null, ATCMeetingMediaType? disabledMedia = null, CultureInfo language = null, ATGuid[] moderatorUpgradeMembers = null,
            TimeSpan? mediaAvailabilityBefore = null, TimeSpan? mediaAvailabilityBeforeEnd = null)
        {
            Id = id.GetValueOrDefault();
            SetAndValidateMedia(initialMedia, disabledMedia, false);
            _languageLcid = language?.LCID;
            ModeratorUpgradeMembers = moderatorUpgradeMembers;
            Properties = template?.Properties;
            TemplateName = template?.Name;
            MediaAvailabilityBefore = mediaAvailabilityBefore;
            MediaAvailabilityBeforeEnd = mediaAvailabilityBeforeEnd;
        }

        [JsonConstructor]
        public ATCMeetingSettings(ATGuid id, ATCMeetingMediaType initialMedia, ATCMeetingMediaType disabledMedia, CultureInfo language, ATGuid[] moderatorUpgradeMembers,
            (ATCMeetingMemberRole, ATCMeetingSettingsProperty, ATCMeetingSettingsProperty?)[] properties, string templateName, 
            TimeSpan? mediaAvailabilityBefore = null, TimeSpan? mediaAvailabilityBeforeEnd = null)
        {
            Id = id;
            // Deserialization must not throw on stored values that would fail validation, so
            // checks run without throwing and the result is ignored.
            SetAndValidateMedia(initialMedia, disabledMedia, false, false);
            _languageLcid = language?.LCID;
            ModeratorUpgradeMembers = moderatorUpgradeMembers;
            Properties = properties;
            TemplateName = templateName;
            MediaAvailabilityBefore = mediaAvailabilityBefore;
            MediaAvailabilityBeforeEnd = mediaAvailabilityBeforeEnd;
        }

        /// <summary>
        /// Updates the settings
        /// </summary>
        /// <param name="initialMedia">The initially available media or <c>null</c> for no change.</param>
        /// <param name="disabledMedia">The media, which are not selectable anymore or <c>null</c>for no change.</param>
        /// <param name="language">The language or <c>null</c> for no change.</param>
        /// <param name="moderatorUpdateMembers">The moderator upgrade members or <c>null</c> for no change.</param>
        /// <param name="properties">The settings properties or <c>null</c> for no change.</param>
        /// <param name="mediaAvailabilityBefore">Time span before start date/time, when the meeting becomes available. <c>null</c> for no change.</param>
        /// <param name="mediaAvailabilityBeforeEnd">Time span before start date/time until when the meeting is available. <c>null</c> for no change.</param>
        /// <returns><see cref="ATCMeetingSettings"/> with the updated values</returns>
        public ATCMeetingSettings Update(ATCMeetingMediaType? initialMedia = null, ATCMeetingMediaType? disabledMedia = null,
            CultureInfo language = null, ATGuid[] moderatorUpdateMembers = null,
            (ATCMeetingMemberRole, ATCMeetingSettingsProperty, ATCMeetingSettingsProperty?)[] properties = null,
            TimeSpan? mediaAvailabilityBefore = null, TimeSpan? mediaAvailabilityBeforeEnd = null)
        {
            var clone = Clone();
            // Passing update=true keeps null arguments as "no change". Validation runs against the
            // clone's current values and may throw before any field is copied.
            clone.SetAndValidateMedia(initialMedia, disabledMedia, true);
            // The language can be set but not cleared through Update, because null means no
            // change.
            if (language != null)
                clone._languageLcid = language?.LCID;
            if (moderatorUpdateMembers != null)
                clone.ModeratorUpgradeMembers = moderatorUpdateMembers;
            if (properties != null)
                clone.Properties = properties;
            if (mediaAvailabilityBefore.HasValue)
                clone.MediaAvailabilityBefore = mediaAvailabilityBefore;
            if (mediaAvailabilityBeforeEnd.HasValue)
                clone.MediaAvailabilityBeforeEnd = mediaAvailabilityBeforeEnd;

            // Returns the original instance when the update changed nothing, so reference
            // comparison shows whether anything was modified.
            return Equals(clone) ? this : clone;
        }

        /// <summary>
        /// Updates the settings
        /// </summary>
        /// <param name="template">The settings template or <c>null</c> for no change</param>
        /// <param name="initialMedia">The initially available media or <c>null</c> for no change.</param>
        /// <param name="disabledMedia">The media, which are not selectable anymore or <c>null</c>for no change.</param>
        /// <param name="language">The language or <c>null</c> for no change.</param>
        /// <param name="moderatorUpdateMembers">The moderator upgrade members or <c>null</c> for no change.</param>
        /// <param name="mediaAvailabilityBefore">Time span before start date/time, when the meeting becomes available. <c>null</c> for no change.</param>
        /// <param name="mediaAvailabilityBeforeEnd">Time span before start date/time until when the meeting is available. <c>null</c> for no change.</param>
        /// <returns><see cref="ATCMeetingSettings"/> with the updated values</returns>
        public ATCMeetingSettings Update(ATCMeetingSettingsTemplate template,
            ATCMeetingMediaType? initialMedia = null, ATCMeetingMediaType? disabledMedia = null,
            CultureInfo language = null, ATGuid[] moderatorUpdateMembers = null,
            TimeSpan? mediaAvailabilityBefore = null, TimeSpan? mediaAvailabilityBeforeEnd = null)
        {
            var clone = Clone();
            clone.SetAndValidateMedia(initialMedia, disabledMedia, true);
            if (language != null)
                clone._languageLcid = language?.LCID;
            if (moderatorUpdateMembers != null)
                clone.ModeratorUpgradeMembers = moderatorUpdateMembers;
            // A template replaces both the properties and the template name together, keeping the
            // name consistent with the properties it came from.
            if (template != null)
            {
                clone.Properties = template.Properties;
                clone.TemplateName = template.Name;
            }

            if (mediaAvailabilityBefore.HasValue)
                clone.MediaAvailabilityBefore = mediaAvailabilityBefore;
            if (mediaAvailabilityBeforeEnd.HasValue)
                clone.MediaAvailabilityBeforeEnd = mediaAvailabilityBeforeEnd;


            return Equals(clone) ? this : clone;
        }

        /// <summary>
        /// Merges the meeting settings to a specific meeting settings
        /// </summary>
        /// <param name="id">The distinct id of the meeting to use</param>
        /// <param name="settings">The meeting settings to merge to the meeting identified by <see cref="id"/>. It must have the same <see cref="ATCMeetingSettings.Id"/> or
        /// an empty <see cref="ATCMeetingSettings.Id"/>. If <c>null</c> then only the id is updated. The <see cref="ATCMeetingSettings.InitialMedia"/> and
        /// <see cref="ATCMeetingSettings.DisabledMedia"/> of this object are only replaced, if they are empty (<c>ATCMeetingSettings.InitialMedia == ATCMeetingMediaType.Empty</c> and 
        /// <c>ATCMeetingSettings.DisabledMedia == ATCMeetingMediaType.Empty</c> respectively).</param>
        /// <returns>this object if "settings" is the empty or reset constant <see cref="Empty"/> or <c>null</c> or otherwise a new <see cref="ATCMeetingSettings"/> object</returns>
        /// <remarks>Important: <see cref="ATCMeetingSettings.InitialMedia"/> and 
        /// <see cref="ATCMeetingSettings.DisabledMedia"/> are replaced and all other properties are replaced, if they are <c>null</c> only.</remarks>
        public ATCMeetingSettings MergeTo(ATGuid id, ATCMeetingSettings settings = null)
        {
            // A reset object carries nothing of its own. It defers to the other settings, merged
            // onto the id, or returns itself when settings is null. In that case the id is not
            // applied.
            if (IsReset)
                return settings?.MergeTo(id) ?? this;

            // Settings from elsewhere may only be merged when they have no id or the same id,
            // which keeps one meeting's settings from being merged into another's.
            if (settings != null)
                if (!(settings.Id.IsEmptyGuid || settings.Id == id))
                    throw new ArgumentOutOfRangeException(nameof(settings));

            // Nothing to change, so the same instance is returned and callers can compare
            // references.
            if (id == Id && settings == null)
                return this;

            var clone = Clone();
            clone.Id = id;
            if (settings != null)
            {
                // Media are taken from the other settings only where this object's value is Empty.
                // A non-Empty value here is passed as null so it stays as it is. The combined
                // result is still validated and may throw.
                clone.SetAndValidateMedia(clone.InitialMedia == ATCMeetingMediaType.Empty ? settings.InitialMedia : (ATCMeetingMediaType?)null,
                        clone.DisabledMedia == ATCMeetingMediaType.Empty ? settings.DisabledMedia : (ATCMeetingMediaType?)null, true);
                if (clone.Language == null)
                    clone._languageLcid = settings.Language?.LCID;
                if (clone.TemplateName == null)
                    clone.TemplateName = settings.TemplateName;
                // Moderator members and properties are combined rather than replaced, using the
                // Merge extensions. All other fields are filled only where this object has none.
                clone.ModeratorUpgradeMembers = clone.ModeratorUpgradeMembers.Merge(settings.ModeratorUpgradeMembers);
                clone.Properties = clone.Properties.Merge(settings.Properties);
                if (!clone.MediaAvailabilityBefore.HasValue)
                    clone.MediaAvailabilityBefore = settings.MediaAvailabilityBefore;
                if (!clone.MediaAvailabilityBeforeEnd.HasValue)
                    clone.MediaAvailabilityBeforeEnd = settings.MediaAvailabilityBeforeEnd;
            }
            return clone;
        }

        /// <summary>
        /// The group unique id, which can be used later for identification
        /// </summary>
        [DataMember]
        public ATGuid Id { get; private set; }

        /// <summary>
        /// The template name used, if any
        /// </summary>
        [DataMember]
        public string TemplateName { get; private set; }

        /// <summary>
        /// The initial media used (active)
        /// </summary>
        public ATCMeetingMediaType InitialActiveMedia => InitialMedia & ~DisabledMedia;

        /// <summary>
        /// The initially available media
        /// </summary>
        [DataMember]
        public ATCMeetingMediaType InitialMedia { get; private set; }

        /// <summary>
        /// The media, which are not selectable anymore
        /// </summary>
        [DataMember]
        public ATCMeetingMediaType DisabledMedia { get; private set; }

        private bool SetAndValidateMedia(ATCMeetingMediaType? initialMedia, ATCMeetingMediaType? disabledMedia, bool update, bool throws = true)
        {
            var validated = true;
            // Constructors treat null as Empty so the object starts from a defined state. Updates
            // keep null to mean "leave the current value".
            if (!update)
            {
                initialMedia ??= ATCMeetingMediaType.Empty;
                disabledMedia ??= ATCMeetingMediaType.Empty;
            }

            // Disabling is limited to the media in the fixed mask 14 within All; any other bit
            // from the given or current DisabledMedia is reported as unsupported. The number is
            // not explained further here.
            var unsupported = (disabledMedia ?? DisabledMedia) & ~(ATCMeetingMediaType)14 & ATCMeetingMediaType.All;
            if (unsupported != ATCMeetingMediaType.Empty)
            {
                validated = false;
                if (throws)
                    throw new ArgumentOutOfRangeException(nameof(disabledMedia), string.Format("Disable of media {0} not supported", unsupported));
            }

            // Works on the effective values: a null argument during an update falls back to the
            // current property, so a partial update is checked against the stored half.
            var wouldDisableAll = (initialMedia ?? InitialMedia) & (disabledMedia ?? DisabledMedia);
            // Rejects a state where every initially active medium is also disabled. Example:
            // initial = A|B and disabled = A|B gives wouldDisableAll == initial, so it fails;
            // disabled = A leaves B active and passes. An Empty initial media value always passes.
            if ((initialMedia ?? InitialMedia) != ATCMeetingMediaType.Empty && (initialMedia ?? InitialMedia) == wouldDisableAll)
            {
                validated = false;
                if (throws)
                    throw new ArgumentOutOfRangeException(nameof(disabledMedia), string.Format("Disable of media {0} not allowed", wouldDisableAll));
            }

            // Values are assigned only after both checks, so a throwing call leaves the object
            // unchanged. With throws=false the values are still assigned even when validation
            // failed.
            if (initialMedia != null)
                InitialMedia = (ATCMeetingMediaType)initialMedia;
            if (disabledMedia != null)
                DisabledMedia = (ATCMeetingMediaType)disabledMedia;
            return validated;
        }

        /// <summary>
        /// The default language, if any
        /// </summary>
        public CultureInfo Language => _languageLcid.HasValue
            ? CultureInfo.GetCultureInfo(_languageLcid.Value)
            : null;

        /// <summary>
        /// Stored as an LCID so it serializes as a plain number. Language rebuilds the culture from
        /// it each time it is read.
        /// </summary>
        [DataMember]
        private int? _languageLcid { get; set; }

        /// <summary>
        /// Members which can be upgraded to moderator.
        /// </summary>
        [DataMember]
        public ATGuid[] ModeratorUpgradeMembers { get; private set; }

        /// <summary>
        /// Properties defining the restrictions and scope of <see cref="ATCMeetingSettingsProperty"/>
        /// </summary>
        [DataMember]
        public (ATCMeetingMemberRole, ATCMeetingSettingsProperty, ATCMeetingSettingsProperty?)[] Properties { get; private set; }

        /// <summary>
        /// Get the status of a given property and role
        /// </summary>
        /// <param name="role">Select the member which the property refers to</param>
        /// <param name="property">Select a property</param>
        /// <returns>false/true respectively. <c>null</c>, if no restriction for the role/feature combination is available</returns>
        /// <exception cref="ArgumentOutOfRangeException">property must contain exactly one flag</exception>
        public bool? GetProperty(ATCMeetingMemberRole role, ATCMeetingSettingsProperty property)
        {
            // Exactly one flag is required, because a combined query could match some bits and not
            // others, and the result would then be ambiguous.
            if (!property.IsOnlyOneBitSet())
                throw new ArgumentOutOfRangeException(nameof(property));
            if (Properties == null)
                return null;
            // Only the first entry for the role counts. When its mask (Item3) is null, a default
            // mask of all listed restriction flags is used. Returns null when the role has no
            // entry or its mask excludes the property.
            foreach (var p in Properties)
                if (p.Item1 == role)
                    return (p.Item3 ?? (ATCMeetingSettingsProperty.EnterWaitingArea | ATCMeetingSettingsProperty.ReleaseWaitingAreaOnJoin |
                                        ATCMeetingSettingsProperty.DisableScreenSharingPresenter | ATCMeetingSettingsProperty.AudioMuteOnJoin |
                                        ATCMeetingSettingsProperty.AudioMuteAndLockOnJoin | ATCMeetingSettingsProperty.DisableAddMember |
                                        ATCMeetingSettingsProperty.DisableChatSend | ATCMeetingSettingsProperty.DisableSetModeratorAudioMute |
                                        ATCMeetingSettingsProperty.EnableSetModeratorAudioMuteAndLock)).HasFlag(property)
                        ? p.Item2.HasFlag(property)
                        : (bool?)null;
            return null;
        }

        /// <summary>
        /// Returns a list of roles for a given property 
        /// </summary>
        /// <param name="property">Select a property, which feature restriction to look for</param>
        /// <param name="roles">The roles which are supported. <c>null</c>, if no restriction for the role/feature combination is available</param>
        /// <param name="lowestRole">The lowest role. <c>null</c>, if no restriction for the role/feature combination is available</param>
        /// <param name="highestRole">The highest role. <c>null</c>, if no restriction for the role/feature combination is available</param>
        /// <returns><c>true</c>, if restrictions are available</returns>
        public bool TryGetRoles(ATCMeetingSettingsProperty property, out HashSet<ATCMeetingMemberRole> roles, out ATCMeetingMemberRole? lowestRole, out ATCMeetingMemberRole? highestRole)
        {
            roles = null;
            lowestRole = null;
            highestRole = null;

            if (!property.IsOnlyOneBitSet() || Properties == null)
                return false;

            roles = new HashSet<ATCMeetingMemberRole>();

            // A role counts only when its mask covers the property and its value (Item2) sets it.
            // Roles are compared by their enum order to find the lowest and highest.
            foreach (var prop in Properties)
                if ((prop.Item3 ?? (ATCMeetingSettingsProperty.EnterWaitingArea | ATCMeetingSettingsProperty.ReleaseWaitingAreaOnJoin |
                                    ATCMeetingSettingsProperty.DisableScreenSharingPresenter | ATCMeetingSettingsProperty.AudioMuteOnJoin |
                                    ATCMeetingSettingsProperty.AudioMuteAndLockOnJoin | ATCMeetingSettingsProperty.DisableAddMember |
                                    ATCMeetingSettingsProperty.DisableChatSend | ATCMeetingSettingsProperty.DisableSetModeratorAudioMute |
                                    ATCMeetingSettingsProperty.EnableSetModeratorAudioMuteAndLock)).HasFlag(property) &&
                    prop.Item2.HasFlag(property))
                {
                    roles.Add(prop.Item1);
                    if (!highestRole.HasValue || prop.Item1 > highestRole)
                        highestRole = prop.Item1;
                    if (!lowestRole.HasValue || prop.Item1 < lowestRole)
                        lowestRole = prop.Item1;
                }

            // An empty set is reported the same way as no properties at all: null roles and false.
            if (roles.Count == 0)
            {
                roles = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a list of roles for a given property 
        /// </summary>
        /// <param name="property">Select a property, which feature restriction to look for</param>
        /// <param name="roles">The roles which are supported. <c>null</c>, if no restriction for the role/feature combination is available</param>
        /// <returns><c>true</c>, if restrictions are available</returns>
        public bool TryGetRoles(ATCMeetingSettingsProperty property, out HashSet<ATCMeetingMemberRole> roles)
        {
            return TryGetRoles(property, out roles, out _, out _);
        }

        /// <summary>
        /// Returns a dictionary of roles for supported properties 
        /// </summary>
        /// <param name="roleDictionary">The role dictionary. <c>null</c>, if no restriction for any role/feature combination is available</param>
        /// <returns><c>true</c>, if restrictions are available</returns>
        public bool TryGetRoleDictionary(out IDictionary<ATCMeetingSettingsProperty, (HashSet<ATCMeetingMemberRole> Roles, ATCMeetingMemberRole LowestRole, ATCMeetingMemberRole HighestRole)> roleDictionary)
        {
            roleDictionary = null;

            if (Properties == null)
                return false;

            roleDictionary = new Dictionary<ATCMeetingSettingsProperty, (HashSet<ATCMeetingMemberRole> Roles, ATCMeetingMemberRole LowestRole, ATCMeetingMemberRole HighestRole)>();

            // Lowest and highest accumulate across all roles seen so far, but each entry keeps the
            // lowest and highest of only the roles that hold its property.
            ATCMeetingMemberRole? lowestRole = null, highestRole = null;
            foreach (var (role, settingsProperties, property) in Properties)
            {
                // Keeps only the value bits allowed by the mask, with null meaning the default
                // mask. Roles with no remaining bits are skipped entirely.
                var onlyProperty = settingsProperties & (property ?? (ATCMeetingSettingsProperty.EnterWaitingArea | ATCMeetingSettingsProperty.ReleaseWaitingAreaOnJoin |
                                                                      ATCMeetingSettingsProperty.DisableScreenSharingPresenter | ATCMeetingSettingsProperty.AudioMuteOnJoin |
                                                                      ATCMeetingSettingsProperty.AudioMuteAndLockOnJoin | ATCMeetingSettingsProperty.DisableAddMember |
                                                                      ATCMeetingSettingsProperty.DisableChatSend | ATCMeetingSettingsProperty.DisableSetModeratorAudioMute |
                                                                      ATCMeetingSettingsProperty.EnableSetModeratorAudioMuteAndLock));
                if (onlyProperty != 0)
                {
                    if (!highestRole.HasValue || role > highestRole)
                        highestRole = role;
                    if (!lowestRole.HasValue || role < lowestRole)
                        lowestRole = role;

                    AddOrUpdateRoleDictionary(roleDictionary, onlyProperty, role, lowestRole.Value, highestRole.Value);
                }
            }

            if (roleDictionary.Count == 0)
            {
                roleDictionary = null;
                return false;
            }

            return true;
        }

        private static void AddOrUpdateRoleDictionary(IDictionary<ATCMeetingSettingsProperty, (HashSet<ATCMeetingMemberRole> Roles, ATCMeetingMemberRole LowestRole, ATCMeetingMemberRole HighestRole)> roleDictionary,
            ATCMeetingSettingsProperty settingsProperties, ATCMeetingMemberRole role, ATCMeetingMemberRole lowestRole, ATCMeetingMemberRole highestRole)
        {
            // Each single flag gets its own entry. The tuple is a value copy, so it must be
            // written back after its bounds are changed; the HashSet inside is shared, so adding
            // to it takes effect directly.
            foreach (var property in settingsProperties.ToList())
                if (roleDictionary.TryGetValue(property, out var value))
                {
                    value.Roles.Add(role);
                    value.LowestRole = role < value.LowestRole ? role : value.LowestRole;
                    value.HighestRole = role > value.HighestRole ? role : value.HighestRole;
                    roleDictionary[property] = value;
                }
                else
                    roleDictionary[property] = (new HashSet<ATCMeetingMemberRole> { role }, role, role);
        }

        /// <summary>
        /// Time span before start date/time, when the meeting becomes available. <c>null</c> for use of the server defaults.
        /// </summary>
        [DataMember]
        public TimeSpan? MediaAvailabilityBefore { get; private set; }

        /// <summary>
        /// Time span before start date/time until when the meeting is available. <c>null</c> for use of the server defaults.
        /// </summary>
        [DataMember]
        public TimeSpan? MediaAvailabilityBeforeEnd { get; private set; }

        /// <summary>
        /// Checks whether the template is equal
        /// </summary>
        /// <param name="template">The current template</param>
        /// <returns><c>true</c>, if the properties are equal or both <c>null</c></returns>
        public bool TemplateEquals(ATCMeetingSettingsTemplate template)
        {
            if (template == null)
                return false;
            // Compares only the properties and not the template name. A null template always gives
            // false, even when this object has no properties.
            return (Properties == null && template.Properties == null) ||
                (Properties != null && template.Properties != null && Properties.SequenceEqual(template.Properties));
        }

        /// <inheritdoc/>
        public bool Equals(ATCMeetingSettings other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
            // Language is compared through its LCID-backed culture. Arrays are compared element by
            // element in order, so the same members in a different order count as unequal.
            return Id == other.Id && string.Equals(TemplateName, other.TemplateName) && InitialMedia == other.InitialMedia &&
                   DisabledMedia == other.DisabledMedia &&
                   ((Language == null && other.Language == null) || (Language != null && other.Language != null && Language.Equals(other.Language))) &&
                   ((ModeratorUpgradeMembers == null && other.ModeratorUpgradeMembers == null) ||
                   (ModeratorUpgradeMembers != null && other.ModeratorUpgradeMembers != null && ModeratorUpgradeMembers.SequenceEqual(other.ModeratorUpgradeMembers))) &&
                   ((Properties == null && other.Properties == null) ||
                   (Properties != null && other.Properties != null && Properties.SequenceEqual(other.Properties))) &&
                   ((!MediaAvailabilityBefore.HasValue && !other.MediaAvailabilityBefore.HasValue) ||
                   (MediaAvailabilityBefore.HasValue && other.MediaAvailabilityBefore.HasValue && MediaAvailabilityBefore.Equals(other.MediaAvailabilityBefore))) &&
                   (MediaAvailabilityBeforeEnd.HasValue || other.MediaAvailabilityBeforeEnd.HasValue ?
                               MediaAvailabilityBeforeEnd.HasValue && other.MediaAvailabilityBeforeEnd.HasValue && MediaAvailabilityBeforeEnd.Equals(other.MediaAvailabilityBeforeEnd)
                   : true);
        }

        /// <inheritdoc/>
        public override bool Equals(object other)
        {
            return other is ATCMeetingSettings && Equals((ATCMeetingSettings)other);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Hashes only the Id, which is consistent with Equals because equal objects always
            // share an Id. Objects with the same Id but different settings collide but remain
            // unequal.
            return Id.GetHashCode();
        }

        /// <summary>
        /// <c>true</c> if the settings object is not set
        /// </summary>
        [JsonIgnore]
        public bool IsEmpty => Equals(Empty);

        /// <summary>
        /// <c>true</c> if the settings reset the property to the initial value
        /// </summary>
        [JsonIgnore]
        public bool IsReset => Id == _resetId;

        /// <summary>
        /// <c>true</c> if the settings object is empty or a reset, which is well known and must be handled specially
        /// </summary>
        [JsonIgnore]
        public bool IsWellKnown => IsEmpty || IsReset;

        /// <summary>
        /// Clones the class
        /// </summary>
        /// <returns>The clone</returns>
        public ATCMeetingSettings Clone()
        {
            var clone = (ATCMeetingSettings)MemberwiseClone();
            // A clone never keeps the reset id, so changing a clone of Reset cannot produce
            // another reset signal.
            if (clone.Id == _resetId) // make reset empty
                clone.Id = ATGuid.Empty;
            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <inheritdoc/>
        [JsonIgnore]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }

        /// <inheritdoc/>
        [JsonExtensionData, IgnoreDataMember]
        public Dictionary<string, System.Text.Json.JsonElement> JsonExtensionData { get; set; }

        /// <inheritdoc/>
        public override string ToString()
        {
            if (IsReset)
                return $"{nameof(ATCMeetingSettings)}(Reset)";
            if (IsEmpty)
                return $"{nameof(ATCMeetingSettings)}(Empty)";
            return string.Format("{0}({1}, {2}/{3}, L={4}, Media={5}/{6}, ModeratorUpgrade#={7}, Properties#={8}, MediaAvailability={9}/{10})", nameof(ATCMeetingSettings),
                Id, TemplateName, ToStringModeratedTag, Language?.TwoLetterISOLanguageName, 
                (int)InitialMedia, (int)DisabledMedia, ModeratorUpgradeMembers?.Length, Properties?.Length, ToStringHelper(MediaAvailabilityBefore), ToStringHelper(MediaAvailabilityBeforeEnd));
        }

        private static string ToStringHelper(TimeSpan? ts)
        {
            // Whole minutes, truncated: 90 seconds prints as 1.
            return ts.HasValue ? ((int)ts.Value.TotalMinutes).ToString() : null;
        }

        private string ToStringModeratedTag => this.IsModeratedMeeting() ? "M" : "m";

        /// <summary>
        /// Returns a <see cref="ATCMeetingSettings"/> object, which indicates an empty settings object. 
        /// </summary>
        public static readonly ATCMeetingSettings Empty = new ATCMeetingSettings();

        /// <summary>
        /// A fixed id marks the reset signal. IsReset and Clone both depend on this exact value.
        /// </summary>
        private static readonly ATGuid _resetId = new ATGuid("8AC1F48F-FF47-46D7-9DD0-F186C03B60B2");

        /// <summary>
        /// Returns a <see cref="ATCMeetingSettings"/> object, which is used as a reset signal when passed to <see cref="ATConferenceClient.BookMeetingAsync"/>
        /// </summary>
        public static readonly ATCMeetingSettings Reset = new ATCMeetingSettings(_resetId);
    }
}
