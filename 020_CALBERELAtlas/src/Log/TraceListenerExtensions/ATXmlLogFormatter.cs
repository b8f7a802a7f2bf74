/*
 * Turns a log entry into XML text by reflection. Format writes into a StringBuilder through an
 * XmlTextWriter using the invariant culture. It first writes an optional TraceRecord element with
 * the severity, a fixed identifier and a short preview of the message. It then writes an element
 * named after the entry's runtime type, holding one child element per readable property. When the
 * TraceRecord is included, the result has two top-level elements and is therefore an XML fragment
 * rather than a document.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;

namespace CALBEREL.Atlas.Log.TraceListenerExtensions
{
    class ATXmlLogFormatter : LogFormatter
    {
        /// <summary>
        /// Preview length in characters; longer messages are cut to this many characters and marked
        /// with an ellipsis.
        /// </summary>
        private const int MaxLogDescriptionLength = 200;

        private readonly bool m_writeTraceRecord;

        public ATXmlLogFormatter(bool a_writeTraceRecord)
        {
            m_writeTraceRecord = a_writeTraceRecord;
        }

        public override string Format(LogEntry a_log)
        {
            var sb = new StringBuilder();

            using (var writer = new XmlTextWriter(new StringWriter(sb, CultureInfo.InvariantCulture)))
            {
                if (m_writeTraceRecord)
                {
                    FormatTraceRecord(a_log, writer);
                }

                Format(a_log, writer);
            }

            return sb.ToString();
        }

        private void FormatTraceRecord(LogEntry a_log, XmlWriter a_writer)
        {
            if (a_log == null) return;

            a_writer.WriteStartElement("TraceRecord");
            a_writer.WriteAttributeString("Severity", a_log.LoggedSeverity);
            a_writer.WriteElementString("TraceIdentifier", "http://trace.example/TraceInfo.aspx");
            a_writer.WriteElementString("Description", GetDescriptionForTraceRecord(a_log));
            a_writer.WriteEndElement();
        }

        /// <summary>
        /// Generates description for TraceRecord element, i.e. preview of message. If message is longer than MaxLogDescriptionLength, then Message is truncated.
        /// Appends to Description with '...' when its all.
        /// </summary>
        /// <param name="a_log">LogEntry to take from Message.</param>
        /// <returns>Description for TraceRecord element.</returns>
        private string GetDescriptionForTraceRecord(LogEntry a_log)
        {
            // Example: a 250-character message in category General becomes "General: " plus its
            // first 200 characters plus " ...", while a 50-character message is kept whole.
            if (a_log.Message.Length > MaxLogDescriptionLength)
            {
                string truncatedMessage = a_log.Message.Substring(0, Math.Min(a_log.Message.Length, MaxLogDescriptionLength));
                return String.Format("{0}: {1} ...", GetCategory(a_log), truncatedMessage);
            }

            return String.Format("{0}: {1}", GetCategory(a_log), a_log.Message);
        }

        /// <summary>
        /// Returns used Category of log.
        /// </summary>
        /// <param name="a_log">LogEntry to take Category from.</param>
        /// <returns>Used category. When there is more than one Category specifieid takes the last one.</returns>
        private string GetCategory(LogEntry a_log)
        {
            // With no categories the preview starts with ": ", because the empty string is still
            // formatted in front of the colon.
            if (a_log.CategoriesStrings == null || a_log.CategoriesStrings.Length == 0)
            {
                return string.Empty;
            }

            return a_log.CategoriesStrings[a_log.CategoriesStrings.Length - 1];
        }

        /// <summary>
        /// Recursive. Objects whose type code is Object get one element per property, while
        /// strings, numbers, dates and other primitives become the text of their root element. Null
        /// values and null collection items produce no element at all.
        /// </summary>
        private void Format(object a_obj, XmlWriter a_writer)
        {
            if (a_obj == null) return;

            a_writer.WriteStartElement(CreateRootName(a_obj));

            if (Type.GetTypeCode(a_obj.GetType()) == TypeCode.Object)
            {
                PropertyInfo[] props = a_obj.GetType().GetProperties();
                foreach (var property in props)
                {
                    // Indexers are skipped because GetValue is called without index arguments, and
                    // write-only properties have nothing to read.
                    if (!property.CanRead || property.GetIndexParameters().Length > 0)
                    {
                        continue;
                    }

                    a_writer.WriteStartElement(property.Name);
                    // Strings are enumerable but have TypeCode.String, so only collections such as
                    // lists, arrays and dictionaries take this branch. Each item goes through
                    // Format and is therefore wrapped in an element named after its own type.
                    if (typeof(IEnumerable).IsAssignableFrom(property.PropertyType) && Type.GetTypeCode(property.PropertyType) == TypeCode.Object)
                    {
                        var enumerable = (IEnumerable)property.GetValue(a_obj, null);
                        if (enumerable != null)
                        {
                            foreach (object obj in enumerable)
                            {
                                Format(obj, a_writer);
                            }
                        }
                    }
                    else
                    {
                        a_writer.WriteString(ConvertToString(property, a_obj));
                    }

                    a_writer.WriteEndElement();
                }
            }
            else
            {
                a_writer.WriteString(a_obj.ToString());
            }

            a_writer.WriteEndElement();
        }

        /// <summary>
        /// Example: List`1 becomes List_1 and String[] becomes String__, since those characters
        /// aren't allowed in an element name.
        /// </summary>
        private string CreateRootName(object a_obj)
        {
            //escape generic type chars and array chars
            string name = a_obj.GetType().Name.Replace('`', '_').Replace('[', '_').Replace(']', '_').Replace(',', '_');
            return name;
        }

        /// <summary>
        /// Null property values become empty elements instead of being left out.
        /// </summary>
        private string ConvertToString(PropertyInfo a_propertyInfo, object a_obj)
        {
            object value = a_propertyInfo.GetValue(a_obj, null);
            if (value == null)
            {
                return string.Empty;
            }

            return value.ToString();
        }
    }
}
