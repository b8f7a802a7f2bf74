/*
 * Reads and writes string SOAP headers under a fixed namespace for the connection context. Both
 * methods skip a null message, log failures at trace level and do not throw.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel.Channels;

namespace CALBEREL.Atlas.Connection
{
	public static class ATConnectionContextMessageModifier
	{
		public const string HeaderName_CALBERELCustomID		= "CALBERELCustomID";
		public const string HeaderName_CALBERELInstanceID	= "CALBERELInstanceID";

		private const string HeaderNamespace = "http://CALBEREL.XPhone.ConnectionContext";

		public static void AddValueToMessage(ref Message a_message, string a_name, string a_value)
		{
			if (a_message != null)
			{
				try
				{
					// Removing first keeps at most one header per name, so a repeated add replaces
					// the value instead of duplicating it.
					a_message.Headers.RemoveAll(a_name, HeaderNamespace);

					var header = MessageHeader.CreateHeader(a_name, HeaderNamespace, a_value);
					a_message.Headers.Add(header);
				}
				catch (Exception ex)
				{
					AtlasCltLog.Connection.TRACE(ex);
				}
			}
		}

		public static string GetValueFromMessage(ref Message a_message, string a_name)
		{
			string value = null;
			if (a_message != null)
			{
				try
				{
					// FindHeader returns -1 when the header is absent, which gives null; several
					// matching headers make it throw, which is logged and also gives null.
					int index = a_message.Headers.FindHeader(a_name, HeaderNamespace);
					if (index >= 0)
					{
						value = a_message.Headers.GetHeader<string>(index);
					}
				}
				catch (Exception ex)
				{
					AtlasCltLog.Connection.TRACE(ex);
				}
			}
			return value;
		}
	}
}
