/*
 * Server-side meeting options that add a keyed object map beside the string Options of the base
 * DTO. Clone gives each copy its own dictionaries and clears ExtensionData, and CreateKeyObject
 * builds an option that holds a single key/value pair.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using CALBEREL.Atlas.ConferenceLib.Connection;

namespace CALBEREL.Atlas.ConferenceLib.Server
{
    internal class ATCMeetingOptionsSrv : ATCMeetingOptionsDto
    {
        // imported from input for ATCMeetingObjectOptions
        public Dictionary<string /*key*/, object?>? ObjectOptions { get; set; }

        public override ATCMeetingOptionsDto Clone()
        {
            // MemberwiseClone shares reference fields, so both dictionaries are re-created below;
            // the objects stored as ObjectOptions values are still shared between original and
            // clone.
            var clone = (ATCMeetingOptionsSrv)MemberwiseClone();
            clone.ExtensionData = null;

            if (Options != null)
            {
                clone.Options = new Dictionary<string, string>(Options);
            }

            if (ObjectOptions != null)
            {
                clone.ObjectOptions = new Dictionary<string, object?>(ObjectOptions);
            }
            return clone;
        }

        public static ATCMeetingOptionsDto CreateKeyObject(string key, object? value, ATCMeetingOptionType type = ATCMeetingOptionType.Unknown, ATGuid? id = null)
        {
            return new ATCMeetingOptionsSrv
            {
                Type = type,
                Id = id,
                ObjectOptions = new Dictionary<string, object?> { { key, value } }
            };
        }
    }
}
