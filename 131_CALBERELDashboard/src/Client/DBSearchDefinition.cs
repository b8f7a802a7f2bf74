/*
 * Holds an immutable search request: search items plus a description, language, e-mail and an
 * optional call context. Equality compares the items in order and the three strings, but not the
 * call context.
 */
namespace CALBEREL.Dashboard.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Newtonsoft.Json;

    public struct DBSearchDefinition : IEquatable<DBSearchDefinition>
    {
        /// <summary>
        /// The null list selects the enumerable constructor, because a struct item cannot be null.
        /// Empty therefore gets a zero-length Items array, and IsEmpty is true for it.
        /// </summary>
        public static readonly DBSearchDefinition Empty = new DBSearchDefinition(null, null, null, null);

        public DBSearchDefinition(DBSearchItem a_item, string a_description, string a_Language = null, string a_EMail = null)
            : this()
        {
            Description = a_description;
            Language = a_Language;
            EMail = a_EMail;
            // Wraps the single item in a one-element array; CallContext stays null with this
            // constructor.
            Items = new[] { a_item };
        }

        public DBSearchDefinition(IEnumerable<DBSearchItem> a_items, string a_description, string a_Language = null, string a_EMail = null, DBCallContext? a_callContext = null)
            : this()
        {
            Description = a_description;
            Language = a_Language;
            EMail = a_EMail;
            // A null list becomes an empty array; otherwise the sequence is copied into a new
            // array.
            Items = a_items != null ? a_items.ToArray() : new DBSearchItem[0];
            CallContext = a_callContext;
        }

        public string Description { get; private set; }
        public string Language { get; private set; }
        public string EMail { get; private set; }
        public DBSearchItem[] Items { get; private set; }
        public DBCallContext? CallContext { get; }

        [JsonIgnore]
        public bool IsEmpty => Items.Length == 0;

        public bool Equals(DBSearchDefinition? other)
        {
            if (!other.HasValue) { return false; }
            return Equals(other.Value);
        }

        public bool Equals(DBSearchDefinition other)
        {
            return Items.SequenceEqual(other.Items)
                && string.Equals(Description, other.Description)
                && string.Equals(Language, other.Language)
                && string.Equals(EMail, other.EMail);
        }
    }
}
