using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.ConferenceLib.Client;

namespace CALBEREL.Atlas.ConferenceLib
{
    /// <summary>
    /// Provides extension methods for various enumerable types and ATC-related types used in the conference library.
    /// </summary>
    public static class ATCExtensionMethods
    {
        #region rules for role validation

        /// <summary>
        /// Computed once from the enum's declared values. The role validation treats this array as
        /// the complete role hierarchy, ordered by underlying value.
        /// </summary>
        private static readonly ATCMeetingMemberRole[] AllRoles = (ATCMeetingMemberRole[])Enum.GetValues(typeof(ATCMeetingMemberRole));
        /// <summary>
        /// A single shared instance is returned for zero media. Callers must not write into the
        /// array, or later results for zero would change.
        /// </summary>
        private static readonly ATCMeetingMediaType[] EmptyMediaEnumerable = new ATCMeetingMediaType[0];
        /// <summary>
        /// Only these four media types are ever reported by ToEnumerable. Other bits in a media
        /// value are ignored.
        /// </summary>
        private static readonly ATCMeetingMediaType[] AllMediaEnumerable = new ATCMeetingMediaType[]
        {
            ATCMeetingMediaType.Audio,
            ATCMeetingMediaType.Video,
            ATCMeetingMediaType.ScreenSharing,
            ATCMeetingMediaType.Chat
        };

        #endregion

        /// <summary>
        /// Converts a <see cref="ATCMeetingSettingsProperty"/> flags value into a list of associated property enumeration values.
        /// Each value in the returned list represents a setting that is set in the provided flag combination.
        /// </summary>
        /// <param name="settingsProperties">The combined flags value representing one or more meeting setting properties.</param>
        /// <returns>A list of <see cref="ATCMeetingSettingsProperty"/> that correspond to the bits set in <paramref name="settingsProperties"/>.</returns>
        public static List<ATCMeetingSettingsProperty> ToList(this ATCMeetingSettingsProperty settingsProperties)
        {
            // Zero and composite members of the enum are skipped, so only single-bit values are
            // reported. Bits of the input that match no declared single-bit member are dropped.
            // For example, an input with the bits of two single-bit members set yields those two
            // members in declaration value order.
            var result = Enum.GetValues(typeof(ATCMeetingSettingsProperty)).Cast<ATCMeetingSettingsProperty>().Where(
                meetingSettingsProperty => meetingSettingsProperty != 0 &&
                                           meetingSettingsProperty.IsOnlyOneBitSet() &&
                                           (settingsProperties & meetingSettingsProperty) == meetingSettingsProperty).ToList();
            // The returned list is never empty. When no known bit is set, it holds Empty instead.
            if (result.Count == 0)
            {
                result.Add(ATCMeetingSettingsProperty.Empty);
            }

            return result;
        }

        /// <summary>
        /// Validates the collection of member roles according to a specified validation type and a role threshold.
        /// </summary>
        /// <param name="rolesToValidate">The collection of ATCMeetingMemberRole objects to validate.</param>
        /// <param name="role">The role threshold used as the baseline for validation.</param>
        /// <param name="roleValidationType">The type of validation to perform on the role collection.</param>
        /// <param name="throws">A flag indicating whether an exception should be thrown if validation fails; false by default.</param>
        /// <returns>True if the collection passes validation according to the specified validation type; otherwise, false.</returns>
        public static bool Validate(this HashSet<ATCMeetingMemberRole> rolesToValidate, ATCMeetingMemberRole role, ATCRoleValidationType roleValidationType, bool throws = false)
        {
            if (TryValidate(rolesToValidate, role, roleValidationType, out var errorMessage))
            {
                return true;
            }

            // Only a failed validation is turned into InvalidOperationException here. An unknown
            // validation type already throws ArgumentOutOfRangeException from TryValidate.
            if (throws)
            {
                throw new InvalidOperationException(errorMessage);
            }

            return false;
        }

        /// <summary>
        /// Attempts to validate a collection of member roles based on the specified validation type and a threshold role.
        /// </summary>
        /// <param name="rolesToValidate">The collection of member roles to validate.</param>
        /// <param name="role">The threshold role to compare against.</param>
        /// <param name="roleValidationType">The type of validation to perform, such as validating roles below or above a specified role.</param>
        /// <param name="errorMessage">When the method returns, contains an error message if validation fails; otherwise, null.</param>
        /// <returns>True if the roles to validate meet the specified criteria based on the validation type; otherwise, false.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if the <paramref name="roleValidationType"/> is not a recognized value of <see cref="ATCRoleValidationType"/>.</exception>
        public static bool TryValidate(this HashSet<ATCMeetingMemberRole> rolesToValidate, ATCMeetingMemberRole role, ATCRoleValidationType roleValidationType, out string errorMessage)
        {
            errorMessage = null;
            // A null or empty set fails before the validation type is examined. In that case even
            // an unrecognized type returns false rather than throwing.
            if (rolesToValidate == null || rolesToValidate.Count == 0)
            {
                errorMessage = "No roles to validate provided.";
                return false;
            }

            switch (roleValidationType)
            {
                case ATCRoleValidationType.HasRoleAndAllBelow:
                    return TryValidateHasRoleAndAllBelow(rolesToValidate, role, out errorMessage);
                case ATCRoleValidationType.HasRoleAndAllAbove:
                    return TryValidateHasRoleAndAllAbove(rolesToValidate, role, out errorMessage);
                default:
                    // This exception escapes from Validate as well, whatever its throws argument
                    // is.
                    throw new ArgumentOutOfRangeException(nameof(roleValidationType), roleValidationType, null);
            }
        }

        /// <summary>
        /// Validates that the collection of roles to validate contains the specified role and all roles that are below it,
        /// and does not include any roles higher than the specified role.
        /// </summary>
        /// <param name="rolesToValidate">The collection of roles to validate against the specified role.</param>
        /// <param name="role">The role to validate, with the expectation that all roles below it should also be present.</param>
        /// <param name="errorMessage">An error message indicating the reason for validation failure, or null if validation succeeds.</param>
        /// <returns>True if the validation succeeds, otherwise false.</returns>
        private static bool TryValidateHasRoleAndAllBelow(HashSet<ATCMeetingMemberRole> rolesToValidate, ATCMeetingMemberRole role, out string errorMessage)
        {
            errorMessage = null;
            // This check depends on the numeric order of ATCMeetingMemberRole. A role with a
            // larger underlying value counts as higher. Any role above the threshold fails
            // validation, even when all lower roles are present.
            foreach (var roleToCheck in rolesToValidate.Where(roleToValidate => roleToValidate > role))
            {
                // Only the first offending role is reported, but the message lists the whole set.
                errorMessage = $"Roles to validate {string.Join(", ", rolesToValidate)} contain role {roleToCheck} that is higher than {role}.";
                return false;
            }

            // Every declared role at or below the threshold must be present, including the
            // threshold itself and any zero-valued member. AllRoles comes from Enum.GetValues, so
            // adding a new enum member changes which sets pass.
            foreach (var roleToCheck in AllRoles.Where(r => r <= role))
            {
                if (!rolesToValidate.Contains(roleToCheck))
                {
                    errorMessage = $"Roles to validate {string.Join(", ", rolesToValidate)} is missing role {roleToCheck}.";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validates that a collection of meeting member roles includes a given role and all roles higher than it.
        /// Ensures that no roles lower than the specified role exist within the collection.
        /// </summary>
        /// <param name="rolesToValidate">The collection of meeting member roles to validate.</param>
        /// <param name="role">The base role used as a threshold for validation.</param>
        /// <param name="errorMessage">Outputs a validation error message if validation fails; null otherwise.</param>
        /// <returns>True if the collection satisfies the validation conditions; otherwise, false.</returns>
        private static bool TryValidateHasRoleAndAllAbove(HashSet<ATCMeetingMemberRole> rolesToValidate, ATCMeetingMemberRole role, out string errorMessage)
        {
            errorMessage = null;
            // This mirrors the below check: any role with a smaller underlying value than the
            // threshold fails validation immediately.
            foreach (var roleToCheck in rolesToValidate.Where(roleToValidate => roleToValidate < role))
            {
                errorMessage = $"Roles to validate {string.Join(", ", rolesToValidate)} contain role {roleToCheck} that is lower than {role}.";
                return false;
            }

            // Every declared role at or above the threshold must be present, including the
            // threshold itself.
            foreach (var roleToCheck in AllRoles.Where(r => r >= role))
            {
                if (!rolesToValidate.Contains(roleToCheck))
                {
                    errorMessage = $"Roles to validate {string.Join(", ", rolesToValidate)} is missing role {roleToCheck}.";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether the specified ATCMeetingMemberRole instance is equivalent to the Organizer role.
        /// </summary>
        /// <param name="role">Represents the role of a meeting member, specifically to check if it matches the 'Organizer' role.</param>
        /// <returns>True if the specified role corresponds to an Organizer; otherwise, false.</returns>
        public static bool IsOrganizer(this ATCMeetingMemberRole role)
        {
            return role == ATCMeetingMemberRole.Organizer;
        }

        /// <summary>
        /// Determines whether the specified role is an organizer, handling nullable enumeration types.
        /// </summary>
        /// <param name="role">The nullable ATCMeetingMemberRole to evaluate. This specifies the role of the meeting member, or null if no value is provided.</param>
        /// <returns>True if the specified role is equivalent to the organizer role; otherwise, false.</returns>
        internal static bool IsOrganizer(this ATCMeetingMemberRole? role)
        {
            // Null becomes the enum's zero value and then goes through the non-nullable check.
            return role.GetValueOrDefault().IsOrganizer();
        }

        /// <summary>
        /// Determines whether the specified ATCMeetingMemberRole role corresponds to an organizer role.
        /// </summary>
        /// <param name="role">An optional nullable value indicating whether a role has been defined, representing the meeting member's role.</param>
        /// <returns>True if the specified role corresponds to an organizer; otherwise, false.</returns>
        internal static bool IsOrganizer(this ATOptional<ATCMeetingMemberRole>? role)
        {
            // An unset or null optional is read as the default role before the check.
            return role.GetOptionalValueOrDefault().IsOrganizer();
        }

        /// <summary>
        /// Determines whether an ATCMeetingMemberRole role corresponds to a moderator or higher.
        /// </summary>
        /// <param name="role">The role to evaluate, representing the permissions of a meeting member.</param>
        /// <param name="orHigher">A value indicating whether to check for roles equal to or higher than the specified role.</param>
        /// <returns>True if the specified role matches or exceeds the moderator level, based on the given criteria; otherwise, false.</returns>
        public static bool IsModerator(this ATCMeetingMemberRole role, bool orHigher = false)
        {
            // The moderator hierarchy is written out explicitly. Only Moderator and Organizer
            // count, regardless of the enum's bits or numeric order.
            return orHigher ? role == ATCMeetingMemberRole.Moderator || role == ATCMeetingMemberRole.Organizer : role == ATCMeetingMemberRole.Moderator;
        }

        /// <summary>
        /// Determines whether the specified member role qualifies as a moderator or higher, based on the optional nullable role value.
        /// </summary>
        /// <param name="role">The meeting member's role, which can be null or have a specific value. Null is treated as ATCMeetingMemberRole.None.</param>
        /// <param name="orHigher">Indicates whether to check if the role is a moderator or a higher role. Defaults to false.</param>
        /// <returns>True if the specified role qualifies as a moderator or higher; otherwise, false.</returns>
        internal static bool IsModerator(this ATCMeetingMemberRole? role, bool orHigher = false)
        {
            // Null becomes the zero role, which never matches Moderator or Organizer unless one of
            // them is the zero value.
            return role.GetValueOrDefault().IsModerator(orHigher);
        }

        /// <summary>
        /// Determines whether an ATCMeetingMemberRole optional value equals or exceeds the Moderator role.
        /// </summary>
        /// <param name="role">Represents the role of a meeting member, potentially null, to be evaluated.</param>
        /// <param name="orHigher">Indicates whether to evaluate role could be higher than Moderator such as Organizer</param>
        /// <returns>True if the role is a moderator (or higher when requested); false if it is unset or lower.</returns>
        internal static bool IsModerator(this ATOptional<ATCMeetingMemberRole>? role, bool orHigher = false)
        {
            return role.GetOptionalValueOrDefault().IsModerator(orHigher);
        }

        /// <summary>
        /// Determines whether the specified member role is classified as an internal role, optionally including higher-level internal roles.
        /// </summary>
        /// <param name="role">The member role to evaluate. This can either be an internal role or another role type that may qualify based on hierarchy.</param>
        /// <param name="orHigher">Specifies whether to include roles higher in the hierarchy (based on the bitwise flags) when evaluating the role. Defaults to false.</param>
        /// <returns>True if the specified role is classified as internal, or higher if `orHigher` is set to true; otherwise, false.</returns>
        public static bool IsInternal(this ATCMeetingMemberRole role, bool orHigher = false)
        {
            // With orHigher, any role whose value shares a bit with Internal passes. The result
            // depends on the flag layout of the enum, not on the order of the values.
            return orHigher ? (role & ATCMeetingMemberRole.Internal) != 0 : role == ATCMeetingMemberRole.Internal;
        }

        /// <summary>
        /// Determines whether a given ATCMeetingMemberRole value represents an internal role, optionally considering higher-level roles.
        /// </summary>
        /// <param name="role">An optional nullable value indicating whether a role has been defined, representing the meeting member's role.</param>
        /// <param name="orHigher">If true, considers the specified role as internal or any higher-level roles that qualify as internal as well.</param>
        /// <returns>True if the role value represents an internal role, or higher depending on the value of the "orHigher" parameter; otherwise, false.</returns>
        internal static bool IsInternal(this ATCMeetingMemberRole? role, bool orHigher = false)
        {
            return role.GetValueOrDefault().IsInternal(orHigher);
        }

        /// <summary>
        /// Determines whether the given member role is internal or (optionally) higher within a hierarchy.
        /// </summary>
        /// <param name="role">The member role to evaluate, as an optional nullable ATCMeetingMemberRole value.</param>
        /// <param name="orHigher">A boolean indicating whether to check if the role is internal or a higher role in the hierarchy.</param>
        /// <returns>True if the role is internal or (if specified) higher in the hierarchy; otherwise, false.</returns>
        internal static bool IsInternal(this ATOptional<ATCMeetingMemberRole>? role, bool orHigher = false)
        {
            return role.GetOptionalValueOrDefault().IsInternal(orHigher);
        }

        /// <summary>
        /// Determines if the specified meeting member role is external or higher in hierarchy.
        /// </summary>
        /// <param name="role">The meeting member role to evaluate.</param>
        /// <param name="orHigher">Indicates whether to evaluate roles higher in hierarchy (such as moderator or organizer).</param>
        /// <returns>True if the role is external or higher in hierarchy, depending on the value of the "orHigher" parameter; otherwise, false.</returns>
        public static bool IsExternal(this ATCMeetingMemberRole role, bool orHigher = false)
        {
            // With orHigher, a role passes if it shares any bit with Internal or with External.
            // Every role that passes IsInternal with orHigher therefore also passes here.
            return orHigher ? (role & (ATCMeetingMemberRole.Internal | ATCMeetingMemberRole.External)) != 0 : role == ATCMeetingMemberRole.External;
        }

        /// <summary>
        /// Determines whether a nullable ATCMeetingMemberRole value is External, or with specifying orHigher a higher role like Internal, Moderator or Organizer.
        /// </summary>
        /// <param name="role">The role to check if it is external. Null is treated as ATCMeetingMemberRole.None.</param>
        /// <param name="orHigher">Indicates whether to evaluate higher roles in hierarchy.</param>
        /// <returns>True if the role is external, otherwise false.</returns>
        internal static bool IsExternal(this ATCMeetingMemberRole? role, bool orHigher = false)
        {
            return role.GetValueOrDefault().IsExternal(orHigher);
        }

        /// <summary>
        /// Determines whether an optional role is External, or with specifying orHigher a higher role in hierarchy. An unset role is treated as ATCMeetingMemberRole.None.
        /// </summary>
        /// <param name="role">The role to evaluate.</param>
        /// <param name="orHigher">Indicates whether to evaluate higher hierarchical roles.</param>
        /// <returns>True if the role is external (or higher when requested); otherwise, false.</returns>
        internal static bool IsExternal(this ATOptional<ATCMeetingMemberRole>? role, bool orHigher = false)
        {
            return role.GetOptionalValueOrDefault().IsExternal(orHigher);
        }

        /// <summary>
        /// Determines if the specified ATCMeetingMemberRole is equal to the None role.
        /// </summary>
        /// <param name="role">The role to check if it is equal to None.</param>
        /// <returns>True if the role is equal to None; otherwise, false.</returns>
        public static bool IsNone(this ATCMeetingMemberRole role)
        {
            return role == ATCMeetingMemberRole.None;
        }

        /// <summary>
        /// Determines whether the specified ATCMeetingMemberRole value is explicitly set to None.
        /// </summary>
        /// <param name="role">The ATCMeetingMemberRole value to check. If null, the result is false.</param>
        /// <returns>True if the role has a value equal to None; otherwise, false.</returns>
        internal static bool IsNone(this ATCMeetingMemberRole? role)
        {
            // Null is not equal to None here, so an unset nullable role returns false.
            // IsNullOrNone differs only on this point.
            return role == ATCMeetingMemberRole.None;
        }

        /// <summary>
        /// Determines if the specified ATCMeetingMemberRole value, which can be null, is equivalent to ATCMeetingMemberRole.None.
        /// </summary>
        /// <param name="role">The optional ATCMeetingMemberRole value to check. If this parameter is null, it is treated as ATCMeetingMemberRole.None.</param>
        /// <returns>True if the role parameter is null or set to ATCMeetingMemberRole.None; otherwise, false.</returns>
        internal static bool IsNullOrNone(this ATCMeetingMemberRole? role)
        {
            // Null becomes the enum's default (zero) value before the comparison.
            return role.GetValueOrDefault() == ATCMeetingMemberRole.None;
        }

        /// <summary>
        /// Determines whether an optional ATCMeetingMemberRole role is unset or set to 'None'.
        /// </summary>
        /// <param name="role">Represents the user's role in a meeting, possibly not specified.</param>
        /// <returns>True if the role is null, unset or explicitly set to None, otherwise false.</returns>
        internal static bool IsNullOrNone(this ATOptional<ATCMeetingMemberRole>? role)
        {
            // An unset optional, a null optional and an explicit None all give the same result
            // here.
            return role.GetOptionalValueOrDefault() == ATCMeetingMemberRole.None;
        }

        /// <summary>
        /// Determines if the specified member is flagged as deleted
        /// </summary>
        internal static bool IsDeleted(this ATOptional<ATCMeetingMemberFlags>? flags)
        {
            // An unset or null flags value counts as no flags, so it is never deleted.
            return (flags.GetOptionalValueOrDefault() & ATCMeetingMemberFlags.Deleted) != 0;
        }

        /// <summary>
        /// Determines if the specified member is flagged as temporary.
        /// </summary>
        /// <param name="flags">Represents the flags of ATCMeetingMemberFlags.Temporary flag.</param>
        /// <returns>True if the user's role is flagged as temporary, otherwise false.</returns>
        internal static bool IsTemporary(this ATOptional<ATCMeetingMemberFlags>? flags)
        {
            return (flags.GetOptionalValueOrDefault() & ATCMeetingMemberFlags.Temporary) != 0;
        }

        /// <summary>
        /// Determines if the specified member is flagged as intended for a new room.
        /// </summary>
        /// <param name="flags">The member flags to evaluate.</param>
        /// <returns>true if the member is flagged neither as deleted nor as temporary, otherwise false.</returns>
        internal static bool IsIntendedForNewRoom(this ATOptional<ATCMeetingMemberFlags>? flags)
        {
            // Both Deleted and Temporary must be clear. A Temporary member is still accepted for a
            // running room, which only excludes Deleted.
            return (flags.GetOptionalValueOrDefault() & (ATCMeetingMemberFlags.Deleted | ATCMeetingMemberFlags.Temporary)) == 0;
        }

        /// <summary>
        /// Determines if the specified member is flagged as intended for a running room.
        /// </summary>
        /// <param name="flags">Represents the flags associated with ATCMeetingMemberFlags and Deleted.</param>
        /// <returns>true if the user's role is flagged as not deleted, otherwise false.</returns>
        internal static bool IsIntendedForRunningRoom(this ATOptional<ATCMeetingMemberFlags>? flags)
        {
            return (flags.GetOptionalValueOrDefault() & ATCMeetingMemberFlags.Deleted) == 0;
        }

        /// <summary>
        /// Determines if the specified member flagged as removed from a meeting.
        /// </summary>
        /// <param name="flags">Represents the flags of ATCMeetingMemberFlags.RemovedFromRoom flag.</param>
        /// <returns>True if the user's role is flagged as removed, otherwise false.</returns>
        internal static bool IsRemovedFromRoom(this ATOptional<ATCMeetingMemberFlags>? flags)
        {
            return (flags.GetOptionalValueOrDefault() & ATCMeetingMemberFlags.RemovedFromRoom) != 0;
        }

        /// <summary>
        /// Creates a new <see cref="ATCMeetingMemberFlags"/> value by applying the specified transformation
        /// to the current flags, with an option to treat empty flags as an unset state.
        /// </summary>
        /// <param name="flags">The original <see cref="ATCMeetingMemberFlags"/>, or null to indicate no flags are currently set.</param>
        /// <param name="combine">A function that takes the current flags (or empty flags if null) and returns the new combined flags value. Can be null.</param>
        /// <param name="emptyToUnset">If true, an empty result from <paramref name="combine"/> will produce an unset optional value; otherwise, an empty value is set.</param>
        /// <returns>An optional containing the new combined flags value, or the unchanged <paramref name="flags"/> if <paramref name="combine"/> is null.</returns>
        internal static ATOptional<ATCMeetingMemberFlags>? CombineFlags(this ATOptional<ATCMeetingMemberFlags>? flags, Func<ATCMeetingMemberFlags, ATCMeetingMemberFlags> combine, bool emptyToUnset = false)
        {
            if (combine == null)
            {
                // With no combine function the input comes back unchanged, and emptyToUnset is not
                // applied to it.
                return flags;
            }

            // An unset or null input is combined as if it held no flags.
            var current = flags.GetOptionalValueOrDefault();
            var combined = combine(current);

            // An empty result becomes unset only when emptyToUnset is requested. Otherwise a set
            // optional holding zero is returned, which is different from unset.
            return emptyToUnset && combined == 0 ? combined.OptionalUnsetNullable() : combined.OptionalSetNullable();
        }

        /// <summary>
        /// Combines two possibly unset <see cref="ATOptional{ATCMeetingMemberFlags}"/> values using a bitwise OR operation and allows modification of the current flags using a custom function.
        /// If <paramref name="emptyToUnset"/> is true and the resulting flags are empty, the result will be an unset optional value.
        /// </summary>
        /// <param name="flags">The initial member flags to start with, or <c>null</c> if unset.</param>
        /// <param name="combine1">An optional additional flags value to combine with <paramref name="flags"/> using bitwise OR. Can be unset.</param>
        /// <param name="combine2">A function to further modify the combined flags value, or <c>null</c> to skip this step.</param>
        /// <param name="emptyToUnset">If true, an empty result will be treated as unset.</param>
        /// <returns>An optional containing the combined flags value, unset if the result is empty and emptyToUnset is true.</returns>
        internal static ATOptional<ATCMeetingMemberFlags>? CombineFlags(this ATOptional<ATCMeetingMemberFlags>? flags, ATOptional<ATCMeetingMemberFlags>? combine1, Func<ATCMeetingMemberFlags, ATCMeetingMemberFlags> combine2, bool emptyToUnset = false)
        {
            // A present combine1 makes flags set even when it holds zero. A null combine1 leaves
            // flags untouched, including its unset state.
            if (combine1.HasValue)
            {
                flags = flags.GetOptionalValueOrDefault() | combine1.GetOptionalValueOrDefault();
            }

            // The combine2 step runs after the OR, so it sees and can clear the bits that combine1
            // added.
            return flags.CombineFlags(combine2, emptyToUnset);
        }

        /// <summary>
        /// Converts a media type flags value into an array of the individual media types it contains.
        /// </summary>
        /// <param name="media">The <see cref="ATCMeetingMediaType"/> to convert into an array.</param>
        /// <returns>An array of the audio, video, screen sharing and chat media types set in <paramref name="media"/>.</returns>
        public static ATCMeetingMediaType[] ToEnumerable(this ATCMeetingMediaType media)
        {
            if (media == 0)
            {
                return EmptyMediaEnumerable;
            }

            return AllMediaEnumerable.Where(x => (media & x) != 0).ToArray();
        }

        /// <summary>
        /// Retrieves the appointment from the collection that is scheduled furthest into the future.
        /// </summary>
        /// <param name="appointments">An enumerable collection of appointments, or null if no appointments are available.</param>
        /// <returns>
        /// The appointment that is scheduled at the furthest point into the future.
        /// Returns null if no appointments are found in the collection or the collection is null.
        /// </returns>
        public static ATCMeetingAppointment GetFurthestFutureAppointment(this IEnumerable<ATCMeetingAppointment> appointments)
        {
            // This picks the latest start time with no reference to the current time. The result
            // can lie in the past when every appointment does.
            return appointments?.OrderByDescending(appointment => appointment.StartTime).FirstOrDefault();
        }

        /// <summary>
        /// Retrieves the appointment from the collection that is closest to the specified time.
        /// </summary>
        /// <param name="appointments">The collection of appointments to evaluate.</param>
        /// <param name="now">The reference time for determining the closest appointment.</param>
        /// <returns>The appointment from the collection closest to the specified time.</returns>
        public static ATCMeetingAppointment GetClosestAppointment(this IEnumerable<ATCMeetingAppointment> appointments, DateTime now)
        {
            // Past and future appointments are weighed equally by absolute distance. For example,
            // with now 10:00, an appointment at 09:50 wins over one at 10:20. On equal distance,
            // the earlier element in the input wins because OrderBy is stable.
            return appointments?.OrderBy(appointment => Math.Abs((now - appointment.StartTime).Ticks)).FirstOrDefault();
        }

        /// <summary>
        /// Retrieves the closest future appointment from a collection of meeting appointments, based on a specified point in the future.
        /// </summary>
        /// <param name="appointments">An enumerable collection of meeting appointments to evaluate.</param>
        /// <param name="now">The starting time for evaluating future appointments.</param>
        /// <returns>
        /// An ATCMeetingAppointment object representing the closest future appointment relative to the specified time;
        /// null if no such appointment exists or the input collection is null.
        /// </returns>
        public static ATCMeetingAppointment GetClosestFutureAppointment(this IEnumerable<ATCMeetingAppointment> appointments, DateTime now)
        {
            // The filter includes now, so an appointment starting exactly at now counts as future.
            // Among the remaining ones, the earliest start is chosen.
            return appointments?.Where(a => a.StartTime >= now).OrderBy(appointment => Math.Abs((now - appointment.StartTime).Ticks)).FirstOrDefault();
        }

        /// <summary>
        /// Retrieves future appointments from a collection, with the option to include additional appointments
        /// starting after a specified end date, if possible.
        /// </summary>
        /// <param name="appointments">The collection of appointments to analyze. May be null.</param>
        /// <param name="now">The current date and time used as a reference for determining if an appointment is in the future.</param>
        /// <param name="range">A tuple specifying whether to include the next available appointment, and the cutoff date for appointment selection.</param>
        /// <returns>
        /// An array of future ATCMeetingAppointment instances satisfying the defined range conditions, or an empty array if no appointments are found or applicable.
        /// </returns>
        public static ATCMeetingAppointment[] GetFutureAppointments(this IEnumerable<ATCMeetingAppointment> appointments, DateTime now, (bool, DateTime) range)
        {
            if (appointments == null)
            {
                return Array.Empty<ATCMeetingAppointment>();
            }

            // The list is created lazily so that IsValueCreated tells whether any appointment has
            // been added yet. No list is allocated when nothing qualifies.
            var resultLazy = new Lazy<List<ATCMeetingAppointment>>();
            // Only appointments starting at or after now are kept, so the absolute tick distance
            // grows with the start time. The loop therefore visits appointments in ascending start
            // order, and the first one past the cutoff ends it.
            foreach (var appointment in appointments.Where(a => a.StartTime >= now).OrderBy(appointment => Math.Abs((now - appointment.StartTime).Ticks)))
            {
                // Item2 is the cutoff and is inclusive: an appointment starting exactly at Item2
                // is still taken. For example, with now 10:00, cutoff 12:00 and starts 11:00,
                // 12:00 and 13:00, the result is 11:00 and 12:00.
                if (appointment.StartTime > range.Item2)
                {
                    // Item1 allows one appointment beyond the cutoff, but only when nothing inside
                    // the cutoff was found. For example, with now 10:00, cutoff 12:00, starts
                    // 13:00 and 14:00 and Item1 true, the result is only 13:00. With Item1 false
                    // the result is empty.
                    if (resultLazy.IsValueCreated || !range.Item1)
                    {
                        break;
                    }

                    resultLazy.Value.Add(appointment);
                    break;
                }

                resultLazy.Value.Add(appointment);
            }

            // Reading Value here would create an empty list, so an untouched Lazy is answered with
            // the shared empty array instead.
            if (!resultLazy.IsValueCreated)
            {
                return Array.Empty<ATCMeetingAppointment>();
            }

            return resultLazy.Value.ToArray();
        }

        /// <summary>
        /// Determines whether there exists at least one future appointment in the provided collection of meeting appointments.
        /// </summary>
        /// <param name="appointments">
        /// The enumerable collection of meeting appointments to check for future occurrences.
        /// Can be null.
        /// </param>
        /// <param name="now">
        /// The current date and time reference point used to evaluate whether an appointment is in the future.
        /// </param>
        /// <returns>
        /// True if there is at least one future appointment in the collection; otherwise, false if the collection is null or no future appointments exist.
        /// </returns>
        public static bool HasAnyFutureAppointment(this IEnumerable<ATCMeetingAppointment> appointments, DateTime now)
        {
            // Start times equal to now count as future, as in the other future queries.
            return appointments?.Where(a => a.StartTime >= now).Any() == true;
        }

        /// <summary>
        /// Determines whether there is any future appointment in the provided collection of appointments
        /// visible for a specific member based on their member ID.
        /// </summary>
        /// <param name="appointments">The collection of appointments to evaluate.</param>
        /// <param name="now">The reference time to determine future appointments, typically the current date and time.</param>
        /// <param name="memberId">The unique identifier of the member whose visibility of appointments is being checked. An empty id yields false.</param>
        /// <returns>True if at least one appointment in the collection is scheduled for the future and visible to the specified member; otherwise, false.</returns>
        public static bool HasAnyFutureAppointment(this IEnumerable<ATCMeetingAppointment> appointments, DateTime now, ATGuid memberId)
        {
            // An empty member id short-circuits to false before the collection is touched.
            return !memberId.IsEmptyGuid && appointments?.Where(a => a.StartTime >= now).Any(a => a.VisibleForMember(memberId)) == true;
        }

        /// <summary>
        /// Determines whether there is at least one visible appointment in the provided collection.
        /// </summary>
        /// <param name="appointments">
        /// The collection of appointments to check for visibility.
        /// </param>
        /// <returns>
        /// True if there is at least one visible appointment in the collection; otherwise, false.
        /// </returns>
        public static bool HasAnyVisibleAppointment(this IEnumerable<ATCMeetingAppointment> appointments)
        {
            return appointments?.Where(a => a.VisibleForUsers()).Any() == true;
        }

        /// <summary>
        /// Determines whether there is at least one visible appointment for a specific member in the provided collection.
        /// </summary>
        /// <param name="appointments">An enumerable collection of appointments to evaluate.</param>
        /// <param name="memberId">The unique identifier of the member for whom the visibility is being checked.</param>
        /// <returns>True if the member has at least one visible appointment; otherwise, false.</returns>
        public static bool HasAnyVisibleAppointment(this IEnumerable<ATCMeetingAppointment> appointments, ATGuid memberId)
        {
            // A null collection yields false because the null-conditional result is compared with
            // true.
            return !memberId.IsEmptyGuid && appointments?.Where(a => a.VisibleForMember(memberId)).Any() == true;
        }

        /// <summary>
        /// Determines whether a specific ATCMeetingAppointment is visible to a given member.
        /// </summary>
        /// <param name="appointment">
        /// The meeting appointment being evaluated for visibility.
        /// </param>
        /// <param name="memberId">
        /// The unique identifier of the member to check visibility for.
        /// </param>
        /// <returns>
        /// True if the specified appointment is visible to the given member; otherwise, false.
        /// </returns>
        public static bool VisibleForMember(this ATCMeetingAppointment appointment, ATGuid memberId)
        {
            // Only appointments that are visible to users in general can be visible to a single
            // member. An empty member id never sees anything.
            if (!appointment.VisibleForUsers() || memberId.IsEmptyGuid)
            {
                return false;
            }

            // A null or empty override list means the appointment is open to every member.
            // Otherwise only the listed members see it.
            return appointment.OverrideMembers?.Length is null or 0 || appointment.OverrideMembers.Contains(memberId);
        }

        /// <summary>
        /// Determines whether the appointment can be visible to users based on its state.
        /// </summary>
        /// <param name="appointment">
        /// The appointment to evaluate for visibility.
        /// </param>
        /// <returns>
        /// True if the appointment's state is <see cref="ATCMeetingAppointmentState.Activated"/> or <see cref="ATCMeetingAppointmentState.Closed"/>; otherwise, false.
        /// </returns>
        public static bool VisibleForUsers(this ATCMeetingAppointment appointment)
        {
            // Null is handled here, so VisibleForMember and the HasAny queries tolerate null
            // elements in the collection.
            if (appointment == null)
            {
                return false;
            }

            // Only Activated and Closed are visible. Every other state hides the appointment.
            return appointment.State == ATCMeetingAppointmentState.Activated || appointment.State == ATCMeetingAppointmentState.Closed;
        }

        /// <summary>
        /// Converts an IEnumerable of ATCMeetingAppointment to an ATCMeetingAppointmentCollection.
        /// </summary>
        /// <param name="appointments">A collection of appointments to be converted into an ATCMeetingAppointmentCollection.</param>
        /// <param name="nullToEmpty">Indicates whether a null input should be converted to an empty collection instead of returning null.</param>
        /// <returns>An ATCMeetingAppointmentCollection containing the provided appointments, or null if the input is null and nullToEmpty is false.</returns>
        public static ATCMeetingAppointmentCollection ToCollection(this IEnumerable<ATCMeetingAppointment> appointments, bool nullToEmpty = false)
        {
            // A null input is passed on to the collection constructor when nullToEmpty is set.
            return appointments == null && !nullToEmpty ? null : new ATCMeetingAppointmentCollection(appointments);
        }

        /// <summary>
        /// Converts an instance of ATCMeetingAppointment to an ATCMeetingAppointmentCollection.
        /// </summary>
        /// <param name="appointment">The appointment to convert to a collection.</param>
        /// <param name="nullToEmpty">Indicates whether a null appointment should result in an empty collection instead of a null return value.</param>
        /// <returns>An ATCMeetingAppointmentCollection containing the given appointment, or null if the appointment is null and nullToEmpty is false.</returns>
        public static ATCMeetingAppointmentCollection ToCollection(this ATCMeetingAppointment appointment, bool nullToEmpty = false)
        {
            // A null appointment is passed on to the collection constructor when nullToEmpty is
            // set.
            return appointment == null && !nullToEmpty ? null : new ATCMeetingAppointmentCollection(appointment);
        }

        /// <summary>
        /// Creates a new list containing the specified object.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the object to include in the list.
        /// </typeparam>
        /// <param name="obj">
        /// The object to be included in the new list.
        /// </param>
        /// <returns>
        /// A new list containing the specified object.
        /// </returns>
        internal static List<T> CreateList<T>(this T obj)
        {
            return new List<T> { obj };
        }
    }
}
