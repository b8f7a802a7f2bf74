/*
 * Writes and reads the send order number as a string message header with a fixed name and
 * namespace.
 */
using System;
using System.ServiceModel.Channels;

namespace CALBEREL.Atlas.Connection.WcfExtensions
{
  public static class ATSendOrderNumberMessageModifier
  {
    #region private const fields

    private const string HeaderName = "CALBERELOrderNr";
    private const string HeaderNamespace = "http://CALBEREL.XPhone.OrderNr";

    #endregion

    #region public static methods

    public static void AddValueToMessage(ref Message a_message, string a_value)
    {
      try
      {
        // First remove the possibly existing old value
        a_message.Headers.RemoveAll(HeaderName, HeaderNamespace);
        // mustUnderstand is false, so a receiver that does not know the header may ignore it.
        var header = MessageHeader.CreateHeader(HeaderName, HeaderNamespace, a_value, false);
        a_message.Headers.Add(header);
      }
      catch (Exception ex)
      {
        // Failures are only traced, and the message may then be sent without the number header.
        AtlasCltLog.Connection.TRACE(ex);
      }

    }

    public static string GetValueFromMessage(Message a_message)
    {
      return GetValueFromMessageHeaders(a_message.Headers);
    }

    /// <summary>
    /// Returns null when the header is missing or cannot be read; read errors are only traced.
    /// </summary>
    public static string GetValueFromMessageHeaders(MessageHeaders a_messageHeaders)
    {
      string value = null;
      try
      {
        int index = a_messageHeaders.FindHeader(HeaderName, HeaderNamespace);
        if (index >= 0)
          value = a_messageHeaders.GetHeader<string>(index);
      }
      catch (Exception ex)
      {
        AtlasCltLog.Connection.TRACE(ex);
      }
      return value;
    }

    #endregion
  }
}
