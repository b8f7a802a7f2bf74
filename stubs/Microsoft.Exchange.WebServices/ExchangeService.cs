// Stand-in for the EWS managed API (Exchange is a server that is not here): the service object. No request ever
// leaves this machine. Its mailbox is a CalendarStore: one a caller sets in Store, or else the calendar file that Url
// points at (a file path or file: URI), read on first use. AutodiscoverUrl resolves to the URL that the setting
// EWS_STANDIN_URL (environment variable) names; without it autodiscover fails as it does where no Exchange is found.
// A Url that is no file (e.g. the Office 365 address) fails every request with ServiceRequestException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion { Exchange2015, Exchange2016 }

    public enum ConnectingIdType { SmtpAddress }

    public delegate bool AutodiscoverRedirectionUrlValidationCallback(string redirectionUrl);

    public class ExchangeCredentials
    {
        public static implicit operator ExchangeCredentials(NetworkCredential credentials) => new WebCredentials(credentials);
    }

    public sealed class WebCredentials : ExchangeCredentials
    {
        public WebCredentials(ICredentials credentials) { Credentials = credentials; }

        public ICredentials Credentials { get; }
    }

    public sealed class OAuthCredentials : ExchangeCredentials
    {
        private readonly string m_token;

        public OAuthCredentials(string token) { m_token = token; }
    }

    public sealed class ImpersonatedUserId
    {
        private readonly ConnectingIdType m_idType;
        private readonly string m_id;

        public ImpersonatedUserId(ConnectingIdType idType, string id) { m_idType = idType; m_id = id; }
    }

    public class ServiceLocalException : Exception { public ServiceLocalException(string message) : base(message) { } }

    public class AutodiscoverLocalException : ServiceLocalException { public AutodiscoverLocalException(string message) : base(message) { } }

    public class ServiceRequestException : Exception { public ServiceRequestException(string message) : base(message) { } }

    public class ServiceResponseException : Exception { public ServiceResponseException(string message) : base(message) { } }

    public class ExchangeService
    {
        // Occurrences handed out by FindAppointments, so that Bind and BindToRecurringMaster find them by id.
        private readonly Dictionary<string, Appointment> m_occurrences = new Dictionary<string, Appointment>();

        public ExchangeService(ExchangeVersion requestedServerVersion) { }

        public bool UseDefaultCredentials { get; set; }

        public ExchangeCredentials Credentials { get; set; }

        public Uri Url { get; set; }

        public ImpersonatedUserId ImpersonatedUserId { get; set; }

        /// <summary>The mailbox this service serves; set it to serve given data, else it is read from the file at Url.</summary>
        public CalendarStore Store { get; set; }

        public void AutodiscoverUrl(string emailAddress) => AutodiscoverUrl(emailAddress, null);

        /// <summary>No redirection happens here, so the callback is never asked.</summary>
        public void AutodiscoverUrl(string emailAddress, AutodiscoverRedirectionUrlValidationCallback validateRedirectionUrlCallback)
        {
            Url = Autodiscover.AutodiscoverService.GetEwsUrl(emailAddress);
        }

        /// <summary>The calendar view of the mailbox's calendar folder (see FindAppointments(CalendarView)).</summary>
        public FindItemsResults<Appointment> FindAppointments(WellKnownFolderName parentFolderName, CalendarView calendarView) => FindAppointments(calendarView);

        internal CalendarStore GetStore()
        {
            if (Store != null)
                return Store;
            if (Url == null)
                throw new ServiceLocalException("The Url property on the ExchangeService object must be set.");
            if (!Url.IsFile)
                throw new ServiceRequestException($"The request failed: no Exchange server is reachable at {Url} (the stand-in serves a local calendar file only).");
            return Store = CalendarStore.Load(this, Url.LocalPath);
        }

        internal Appointment Find(string uniqueId)
        {
            Appointment found = GetStore().Appointments.FirstOrDefault(a => a.Id?.UniqueId == uniqueId);
            if (found == null && (uniqueId == null || !m_occurrences.TryGetValue(uniqueId, out found)))
                throw new ServiceResponseException("The specified object was not found in the store.");
            return found;
        }

        /// <summary>
        /// What a calendar view returns: single appointments and the occurrences and exceptions of the recurring series
        /// that overlap the view (never the masters), ordered by start, at most view.MaxItemsReturned.
        /// </summary>
        internal FindItemsResults<Appointment> FindAppointments(CalendarView view)
        {
            DateTime from = Utc(view.StartDate), to = Utc(view.EndDate);
            CalendarStore store = GetStore();
            var found = new List<Appointment>();
            foreach (Appointment appointment in store.Appointments)
            {
                if (appointment.AppointmentType == AppointmentType.Single)
                    found.Add(appointment);
                else if (appointment.AppointmentType == AppointmentType.RecurringMaster && appointment.Recurrence != null)
                    found.AddRange(Expand(appointment, store, to));
            }
            return new FindItemsResults<Appointment>(found
                .Where(a => Utc(a.Start) < to && Utc(a.End) > from).OrderBy(a => Utc(a.Start))
                .Take(view.MaxItemsReturned ?? int.MaxValue).Select(a => (Appointment)a.With(view.PropertySet)).ToList());
        }

        /// <summary>The series' instances up to 'to': each day of the pattern at the master's wall-clock time in its zone.</summary>
        private IEnumerable<Appointment> Expand(Appointment master, CalendarStore store, DateTime to)
        {
            TimeZoneInfo tz = master.StartTimeZone ?? TimeZoneInfo.Utc;
            DateTime start = Utc(master.Start);
            TimeSpan length = Utc(master.End) - start;
            TimeSpan timeOfDay = TimeZoneInfo.ConvertTimeFromUtc(start, tz).TimeOfDay;
            foreach (DateTime day in master.Recurrence.Days(TimeZoneInfo.ConvertTimeFromUtc(to, tz)))
            {
                DateTime wall = day + timeOfDay;
                DateTime original = TimeZoneInfo.ConvertTimeToUtc(tz.IsInvalidTime(wall) ? wall.AddHours(1) : wall, tz);
                if (master.DeletedOccurrences != null && master.DeletedOccurrences.Any(d => Utc(d.OriginalStart) == original))
                    continue;
                Appointment exception = store.Appointments.FirstOrDefault(x => x.AppointmentType == AppointmentType.Exception
                    && x.ICalUid == master.ICalUid && Utc(x.OriginalStart) == original);
                if (exception != null)
                {
                    yield return exception;
                    continue;
                }
                var occurrence = (Appointment)master.With(null);
                occurrence.ExtendedProperties = master.ExtendedProperties;
                occurrence.Id = new ItemId(master.Id?.UniqueId + "#" + original.ToString("yyyyMMddTHHmmssZ"));
                occurrence.AppointmentType = AppointmentType.Occurrence;
                occurrence.Recurrence = null;
                occurrence.DeletedOccurrences = null;
                occurrence.Start = occurrence.OriginalStart = original;
                occurrence.End = original + length;
                m_occurrences[occurrence.Id.UniqueId] = occurrence;
                yield return occurrence;
            }
        }

        internal static DateTime Utc(DateTime value)
        {
            return value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : DateTime.SpecifyKind(value, DateTimeKind.Utc);
        }
    }
}

namespace Microsoft.Exchange.WebServices.Autodiscover
{
    /// <summary>Finds the EWS URL of a mailbox: the one the setting EWS_STANDIN_URL names, for any address.</summary>
    public static class AutodiscoverService
    {
        public const string UrlSetting = "EWS_STANDIN_URL";

        public static Uri GetEwsUrl(string emailAddress)
        {
            string url = Environment.GetEnvironmentVariable(UrlSetting);
            if (string.IsNullOrWhiteSpace(url))
                throw new Data.AutodiscoverLocalException($"The Autodiscover service couldn't be located ({UrlSetting} is not set).");
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? uri : new Uri(Path.GetFullPath(url));
        }
    }
}
