// Stand-in for Microsoft.Graph.Core 2.x (see Requests.cs): value types, collection page, errors and the marker
// interfaces that the Graph model classes name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Xml;

namespace Microsoft.Graph
{
    /// <summary>An OData Edm.Date ("yyyy-MM-dd").</summary>
    [JsonConverter(typeof(DateConverter))]
    public class Date
    {
        internal Date(DateTime dateTime) { DateTime = dateTime; }
        public Date(int year, int month, int day) : this(new DateTime(year, month, day)) { }
        internal DateTime DateTime { get; set; }
        public int Year { get { return DateTime.Year; } }
        public int Month { get { return DateTime.Month; } }
        public int Day { get { return DateTime.Day; } }
        public override string ToString() { return DateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); }
    }

    public class DateConverter : JsonConverter<Date>
    {
        public override Date Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return new Date(DateTime.ParseExact(reader.GetString(), "yyyy-MM-dd", CultureInfo.InvariantCulture));
        }
        public override void Write(Utf8JsonWriter writer, Date value, JsonSerializerOptions options) { writer.WriteStringValue(value.ToString()); }
    }

    /// <summary>An OData Edm.TimeOfDay ("HH:mm:ss[.fffffff]").</summary>
    [JsonConverter(typeof(TimeOfDayConverter))]
    public class TimeOfDay
    {
        internal TimeOfDay(DateTime dateTime) { DateTime = dateTime; }
        public TimeOfDay(int hour, int minute, int second) : this(new DateTime(1, 1, 1, hour, minute, second)) { }
        internal DateTime DateTime { get; set; }
        public int Hour { get { return DateTime.Hour; } }
        public int Minute { get { return DateTime.Minute; } }
        public int Second { get { return DateTime.Second; } }
        public override string ToString() { return DateTime.ToString("HH:mm:ss.fffffff", CultureInfo.InvariantCulture); }
    }

    public class TimeOfDayConverter : JsonConverter<TimeOfDay>
    {
        public override TimeOfDay Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return new TimeOfDay(DateTime.MinValue.Add(TimeSpan.Parse(reader.GetString(), CultureInfo.InvariantCulture)));
        }
        public override void Write(Utf8JsonWriter writer, TimeOfDay value, JsonSerializerOptions options) { writer.WriteStringValue(value.ToString()); }
    }

    /// <summary>An OData Edm.Duration (ISO 8601, e.g. "PT1H").</summary>
    [JsonConverter(typeof(DurationConverter))]
    public class Duration
    {
        public Duration(TimeSpan timeSpan) { TimeSpan = timeSpan; }
        public Duration(string duration) { TimeSpan = XmlConvert.ToTimeSpan(duration); }
        internal TimeSpan TimeSpan { get; set; }
        public override string ToString() { return XmlConvert.ToString(TimeSpan); }
    }

    public class DurationConverter : JsonConverter<Duration>
    {
        public override Duration Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) { return new Duration(reader.GetString()); }
        public override void Write(Utf8JsonWriter writer, Duration value, JsonSerializerOptions options) { writer.WriteStringValue(value.ToString()); }
    }

    public interface ICollectionPage<T> : IList<T>
    {
        IList<T> CurrentPage { get; }
        IDictionary<string, object> AdditionalData { get; set; }
    }

    public class CollectionPage<T> : ICollectionPage<T>
    {
        public CollectionPage() { CurrentPage = new List<T>(); }
        public CollectionPage(IList<T> currentPage) { CurrentPage = currentPage; }

        public IList<T> CurrentPage { get; private set; }
        public IDictionary<string, object> AdditionalData { get; set; }

        public T this[int index] { get { return CurrentPage[index]; } set { CurrentPage[index] = value; } }
        public int Count { get { return CurrentPage.Count; } }
        public bool IsReadOnly { get { return CurrentPage.IsReadOnly; } }
        public int IndexOf(T item) { return CurrentPage.IndexOf(item); }
        public void Insert(int index, T item) { CurrentPage.Insert(index, item); }
        public void RemoveAt(int index) { CurrentPage.RemoveAt(index); }
        public void Add(T item) { CurrentPage.Add(item); }
        public void Clear() { CurrentPage.Clear(); }
        public bool Contains(T item) { return CurrentPage.Contains(item); }
        public void CopyTo(T[] array, int arrayIndex) { CurrentPage.CopyTo(array, arrayIndex); }
        public bool Remove(T item) { return CurrentPage.Remove(item); }
        public IEnumerator<T> GetEnumerator() { return CurrentPage.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Error
    {
        [JsonPropertyName("code")] public string Code { get; set; }
        [JsonPropertyName("message")] public string Message { get; set; }
        [JsonPropertyName("innerError")] public Error InnerError { get; set; }
        [JsonExtensionData] public IDictionary<string, object> AdditionalData { get; set; }

        public override string ToString()
        {
            return "Code: " + Code + Environment.NewLine + "Message: " + Message + (InnerError == null ? "" : Environment.NewLine + "Inner error:" + Environment.NewLine + InnerError);
        }
    }

    public class ErrorResponse
    {
        [JsonPropertyName("error")] public Error Error { get; set; }
        [JsonExtensionData] public IDictionary<string, object> AdditionalData { get; set; }
    }

    public class ServiceException : Exception
    {
        public ServiceException(Error error, Exception innerException = null)
            : this(error, null, default(HttpStatusCode), innerException) { }

        public ServiceException(Error error, HttpResponseHeaders responseHeaders, HttpStatusCode statusCode, Exception innerException = null)
            : base(error?.ToString(), innerException)
        {
            Error = error;
            ResponseHeaders = responseHeaders;
            StatusCode = statusCode;
        }

        public ServiceException(Error error, HttpResponseHeaders responseHeaders, HttpStatusCode statusCode, string rawResponseBody, Exception innerException = null)
            : this(error, responseHeaders, statusCode, innerException)
        {
            RawResponseBody = rawResponseBody;
        }

        public Error Error { get; private set; }
        public HttpResponseHeaders ResponseHeaders { get; private set; }
        public HttpStatusCode StatusCode { get; private set; }
        public string RawResponseBody { get; private set; }

        /// <summary>True when the error or one of its inner errors has this code.</summary>
        public bool IsMatch(string errorCode)
        {
            for (var error = Error; error != null; error = error.InnerError)
                if (string.Equals(error.Code, errorCode, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        public override string ToString()
        {
            return "Status Code: " + StatusCode + Environment.NewLine + base.ToString();
        }
    }

    public class ReferenceRequestBody
    {
        [JsonPropertyName("@odata.id")] public string ODataId { get; set; }
    }

    public class ODataMethodStringResponse { [JsonPropertyName("value")] public string Value { get; set; } }
    public class ODataMethodIntResponse { [JsonPropertyName("value")] public int? Value { get; set; } }
    public class ODataMethodBooleanResponse { [JsonPropertyName("value")] public bool? Value { get; set; } }

    // Marker interfaces named by Graph model classes (upload sessions, encrypted change notifications).
    public interface IUploadSession { }
    /// <summary>
    /// IDecryptableContent and the interfaces below are empty in this stub. In the Graph library
    /// they declare members, such as the encrypted data and its key, so nothing can be read through
    /// these interfaces here.
    /// </summary>
    public interface IDecryptableContent { }
    public interface IEncryptedContentBearer<T> { }
    public interface ITokenValidable<T1, T2> { }
    public interface IEncryptableSubscription { }
}
