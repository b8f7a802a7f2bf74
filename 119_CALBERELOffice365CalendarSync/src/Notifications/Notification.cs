/*
 * Json.NET fills these classes from a Graph change-notification body. The top-level "value" array
 * becomes a list of NotificationValue items. Each item carries its subscription id, client state,
 * change type and resource, plus an optional resourceData object. Every property is optional, and
 * a JSON null leaves the property unset.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace CALBEREL.Office365.CalendarSync.Notifications
{
	public class Notification
	{
		/// <summary>
		/// A body without "value", or with a null "value", leaves Values null.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "value", Required = Required.Default)]
		public List<NotificationValue> Values { get; set; }
	}

	public class NotificationValue
	{
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "subscriptionId", Required = Required.Default)]
		public string SubscriptionId { get; set; }

		/// <summary>
		/// The expiration timestamp is kept as raw text and is not parsed into a date.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "subscriptionExpirationDateTime", Required = Required.Default)]
		public string SubscriptionExpirationDateTime { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "clientState", Required = Required.Default)]
		public string ClientState { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "changeType", Required = Required.Default)]
		public string ChangeType { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "resource", Required = Required.Default)]
		public string Resource { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "resourceData", Required = Required.Default)]
		public NotificationResourceData ResourceData { get; set; }
	}

	public class NotificationResourceData
	{
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "@odata.type", Required = Required.Default)]
		public string ODataType { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "@odata.id", Required = Required.Default)]
		public string ODataId { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "@odata.etag", Required = Required.Default)]
		public string ODataEtag { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "id", Required = Required.Default)]
		public string Id { get; set; }
	}
}
