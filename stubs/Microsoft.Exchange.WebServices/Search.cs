// Stand-in for the EWS managed API (Exchange is a server that is not here): folders, views, property sets, search
// filters and user configurations, answered from the service's CalendarStore (see ExchangeService).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum WellKnownFolderName { Calendar }

    public enum BasePropertySet { IdOnly, FirstClassProperties }

    public enum LogicalOperator { And, Or }

    public enum UserConfigurationProperties { XmlData }

    /// <summary>First-class properties always come back; extended properties only when listed here.</summary>
    public sealed class PropertySet : List<PropertyDefinitionBase>
    {
        public PropertySet(params PropertyDefinitionBase[] additionalProperties) : base(additionalProperties) { }

        /// <summary>
        /// The base property set argument is ignored in this stub, unlike the EWS managed API,
        /// where it picks IdOnly or FirstClassProperties as the base of the set.
        /// </summary>
        public PropertySet(BasePropertySet basePropertySet, params PropertyDefinitionBase[] additionalProperties) : base(additionalProperties) { }
    }

    /// <summary>A first-class property, read from the item by its name.</summary>
    public sealed class PropertyDefinition : PropertyDefinitionBase
    {
        private readonly string m_name;

        internal PropertyDefinition(string name) { m_name = name; }

        internal object GetValue(Item item) => item.GetType().GetProperty(m_name)?.GetValue(item);
    }

    public static class AppointmentSchema
    {
        public static readonly PropertyDefinition Start = new PropertyDefinition(nameof(Appointment.Start));

        public static readonly PropertyDefinition End = new PropertyDefinition(nameof(Appointment.End));
    }

    public sealed class CalendarView
    {
        public CalendarView(DateTime startDate, DateTime endDate, int maxItemsReturned)
        {
            StartDate = startDate;
            EndDate = endDate;
            MaxItemsReturned = maxItemsReturned;
        }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public int? MaxItemsReturned { get; set; }

        public PropertySet PropertySet { get; set; }
    }

    public sealed class FindItemsResults<TItem> : IEnumerable<TItem> where TItem : Item
    {
        private readonly List<TItem> m_items;

        internal FindItemsResults(List<TItem> items) { m_items = items; }

        public IEnumerator<TItem> GetEnumerator() => m_items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class SearchFilter
    {
        internal abstract bool Matches(Item item);

        public abstract class RelationalFilter : SearchFilter
        {
            private readonly PropertyDefinition m_property;
            private readonly object m_value;

            protected RelationalFilter(PropertyDefinition propertyDefinition, object value)
            {
                m_property = propertyDefinition;
                m_value = value;
            }

            protected int Compare(Item item) => Comparer.Default.Compare(Normalize(m_property.GetValue(item)), Normalize(m_value));

            private static object Normalize(object value) => value is DateTime dateTime ? ExchangeService.Utc(dateTime) : value;
        }

        public sealed class IsGreaterThanOrEqualTo : RelationalFilter
        {
            public IsGreaterThanOrEqualTo(PropertyDefinition propertyDefinition, object value) : base(propertyDefinition, value) { }

            internal override bool Matches(Item item) => Compare(item) >= 0;
        }

        public sealed class IsLessThanOrEqualTo : RelationalFilter
        {
            public IsLessThanOrEqualTo(PropertyDefinition propertyDefinition, object value) : base(propertyDefinition, value) { }

            internal override bool Matches(Item item) => Compare(item) <= 0;
        }

        public sealed class SearchFilterCollection : SearchFilter
        {
            private readonly LogicalOperator m_logicalOperator;
            private readonly SearchFilter[] m_filters;

            public SearchFilterCollection(LogicalOperator logicalOperator, params SearchFilter[] searchFilters)
            {
                m_logicalOperator = logicalOperator;
                m_filters = searchFilters;
            }

            internal override bool Matches(Item item) => m_logicalOperator == LogicalOperator.And
                ? m_filters.All(f => f.Matches(item)) : m_filters.Any(f => f.Matches(item));
        }
    }

    public sealed class CalendarFolder
    {
        private readonly ExchangeService m_service;

        private CalendarFolder(ExchangeService service) { m_service = service; }

        /// <summary>Opens the mailbox's calendar: fails here when the service has no calendar to serve.</summary>
        public static CalendarFolder Bind(ExchangeService service, WellKnownFolderName name, PropertySet propertySet)
        {
            // The folder name and property set are ignored here, unlike the EWS managed API, which
            // binds the named folder and loads the requested properties; any call binds to the
            // service's one calendar.
            service.GetStore();
            return new CalendarFolder(service);
        }

        public FindItemsResults<Appointment> FindAppointments(CalendarView view) => m_service.FindAppointments(view);
    }

    /// <summary>A named configuration of the mailbox (e.g. "CategoryList"); Update writes it back to the store.</summary>
    public sealed class UserConfiguration
    {
        private readonly ExchangeService m_service;
        private readonly string m_name;

        private UserConfiguration(ExchangeService service, string name)
        {
            m_service = service;
            m_name = name;
        }

        public byte[] XmlData { get; set; }

        public static UserConfiguration Bind(ExchangeService service, string name, WellKnownFolderName parentFolderName, UserConfigurationProperties properties)
        {
            if (!service.GetStore().UserConfigurations.TryGetValue(name, out byte[] xmlData))
                throw new ServiceResponseException("The specified object was not found in the store.");
            return new UserConfiguration(service, name) { XmlData = xmlData };
        }

        public void Update()
        {
            CalendarStore store = m_service.GetStore();
            store.UserConfigurations[m_name] = XmlData;
            store.Save();
        }
    }
}
