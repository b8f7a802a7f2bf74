/*
 * Extension helpers that convert meeting option DTOs between lazy holders, single items and
 * arrays, then find options or option values by type and id. The lazy overloads never force
 * creation of their value.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace CALBEREL.Atlas.ConferenceLib.Connection;

public static class ATCMeetingOptionsDtoExtensions {

    public static ATCMeetingOptionsDto []? ToOptions ( this Lazy<List<ATCMeetingOptionsDto>>? options ) {
        // An untouched lazy list reads as no options (null) rather than being built just to be
        // converted.
        if ( options == null || !options.IsValueCreated ) {
            return null;
        }

        return options.Value.ToArray ();
    }

    public static ATCMeetingOptionsDto? ToOptions ( this Lazy<ATCMeetingOptionsDto>? options ) {
        if ( options == null || !options.IsValueCreated ) {
            return null;
        }

        return options.Value;
    }

    public static ATCMeetingOptionsDto []? ToOptions ( this ATCMeetingOptionsDto? option ) {
        // Unlike the lazy overloads, a null option gives an empty array rather than null.
        if ( option == null ) {
            return [];
        }

        return [option];

    }

    public static ATCMeetingOptionsDto? GetOptionByType ( this ATCMeetingOptionsDto []? options, ATCMeetingOptionType type, ATGuid id, bool throws = true ) {
        var opts  = options?.Where ( x => x.Type == type && x.Id == id ).ToList ();
        // When throws is true, more than one option with the same type and id is an error. When it
        // is false, the first match wins. A null array gives a null count, so no exception is
        // thrown and null is returned.
        if ( throws && opts?.Count > 1 ) {
            throw new ArgumentOutOfRangeException ( nameof ( options ), string.Format ( "To many options for type/id {0}/{1}", type, id ) );
        }
        return opts?.FirstOrDefault ();
    }

    public static ATCMeetingOptionsDto? AddKeyString ( this ATCMeetingOptionsDto? option, string key, string value ) {
        if ( option == null ) {
            return null;
        }

        if ( option.Options == null ) {
            option.Options = new Dictionary<string, string> () { [key] = value };
        } else {
            option.Options [key] = value;
        }
        return option;
    }

    public static string ? GetFirstKeyString ( this ATCMeetingOptionsDto []? options, string key, ATCMeetingOptionType type = ATCMeetingOptionType.Unknown, ATGuid? id = null ) {
        if ( options == null || key == null ) {
            return null;
        }
        // Only the first option matching type and id is searched. If that option lacks the key,
        // null is returned even when a later match has it.
        if ( options.FirstOrDefault ( o => o.Type == type && o.Id == id )?.Options?.TryGetValue ( key, out var v ) == true ) {
            return v;
        }
        return null;

    }
}
