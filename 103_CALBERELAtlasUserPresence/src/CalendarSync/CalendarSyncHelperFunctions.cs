/*
 * Writes objects as simple line-per-element XML text and reads them back, and prints debug dumps
 * of objects. Each writer appends one element to a shared StringBuilder, so callers emit start
 * node, value nodes and end node in order. Each reader first gets a node's text through the string
 * getValue, then parses it with a convert overload. A reader returns false on a missing, empty or
 * unparsable node and leaves the default value in its out parameter. printObject uses reflection
 * to dump an object graph down to a depth limit, and isEnumDefined checks enum values without
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.XPath;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;

#nullable enable
namespace CALBEREL.Atlas.UserPresence.CalendarSync
{
	[DataContract]
	public class CalendarSyncHelperFunctions
	{
        #region information_functions

        /// <summary>
        /// The name is written without escaping. Close the element with addEndNode after the nested
        /// addNode calls.
        /// </summary>
        protected static void addStartNode( StringBuilder sb, string a_name )
        {
            string sLine = string.Format( "<{0}>", a_name );
            sb.AppendLine( sLine );
        }

        protected static void addEndNode( StringBuilder sb, string a_name )
        {
            string sLine = string.Format( "</{0}>", a_name );
            sb.AppendLine( sLine );
        }

        protected static void addNodeNormalized( StringBuilder sb, string a_name, string? a_value )
        {
            // Each of <, > & and % becomes a space, so "a<b" is written as "a b" and cannot be
            // read back exactly, unlike with addNode. A null value writes an empty element.
            string sExportString = Regex.Replace( a_value ?? "", @"[<>&%]", " " );

            string sLine = string.Format( "<{0}>{1}</{0}>", a_name, sExportString );
            sb.AppendLine( sLine );
        }

        /// <summary>
        /// Writes the value XML-escaped, so a value holding markup characters is read back as
        /// written.
        /// </summary>
        protected static void addNode( StringBuilder sb, string a_name, string? a_value )
        {
            // A null value writes an empty element, and the string getValue reports an empty
            // element as false.
            string sValue = (null == a_value) ? "" : System.Security.SecurityElement.Escape( a_value );
            string sLine = string.Format( "<{0}>{1}</{0}>", a_name, sValue );
            sb.AppendLine( sLine );
        }
        
        protected static void addNode( StringBuilder sb, string a_name, ATGuid a_value )
        {
            // Read back by the ATGuid convert overload, which passes the text to the ATGuid string
            // constructor.
            string sValue = a_value.ToString();
            string sLine = string.Format( "<{0}>{1}</{0}>", a_name, sValue );
            sb.AppendLine( sLine );
        }

        protected static void addNode( StringBuilder sb, string a_name, int a_value )
        {
            int nValue = a_value;
            string sLine = string.Format( "<{0}>{1}</{0}>", a_name, nValue );
            sb.AppendLine( sLine );
        }
        
        protected static void addNode( StringBuilder sb, string a_name, DateTime a_value )
        {
            // Only the decimal tick count is written and Kind is dropped, so the DateTime reader
            // returns a value with Kind Unspecified.
            long nValue = a_value.Ticks;
            string sLine = string.Format( "<{0}>{1}</{0}>", a_name, nValue );
            sb.AppendLine( sLine );
        }

        protected static void addNode( StringBuilder sb, string a_name, bool a_value )
        {
            var bValue = a_value;
            // string.Format writes "True" or "False". The bool convert compares without case, so
            // "True" reads back as true.
            string sLine = string.Format( "<{0}>{1}</{0}>", a_name, bValue );
            sb.AppendLine( sLine );
        }

        protected static void addXml( StringBuilder sb, string? a_xml )
        {
            if (null == a_xml)
                return;

            // Appended as is, with no trailing newline and no check of the markup.
            sb.Append( a_xml );
        }

        /// <summary>
        /// Returns null when the node is null, when its inner markup is empty, or when reading the
        /// markup throws.
        /// </summary>
        protected static string? getInnerXml( XPathNavigator? xNode )
        {
            if (null == xNode)
                return null;

            try
            {
                string? sValue = xNode.InnerXml;

                if (false == string.IsNullOrEmpty( sValue ))
                    return sValue;
            }
            catch { /* intentional */ }

            return null;
        }

        protected static bool getValue( XPathNavigator? xNode, out int nValue )
        {
            nValue = 0;
            string? sValue = null;

            // An empty or missing node returns false here, and nValue stays 0.
            if (false == getValue( xNode, out sValue ))
                return false;

            return convert( sValue, out nValue );
        }

        protected static bool getValue( XPathNavigator? xNode, out bool bValue )
        {
            bValue = false;
            string? sValue = null;

            if (false == getValue( xNode, out sValue ))
                return false;

            return convert( sValue, out bValue );
        }

        protected static bool getValue( XPathNavigator? xNode, out ATGuid guidValue )
        {
            guidValue = new ATGuid();
            string? sValue = null;

            if (false == getValue( xNode, out sValue ))
                return false;

            return convert( sValue, out guidValue );
        }

        /// <summary>
        /// Parses through the long overload, matching the tick count the DateTime addNode overload
        /// writes.
        /// </summary>
        protected static bool getValue( XPathNavigator? xNode, out DateTime dtValue )
        {
            dtValue = new DateTime();
            string? sValue = null;

            if (false == getValue( xNode, out sValue ))
                return false;

            long lValue;
            // Uses the long overload because tick counts exceed the int range. A "0x" prefix is
            // accepted here too.
            if (false == convert( sValue, out lValue ))
                return false;

            dtValue = new DateTime( lValue );

            return true;
        }

        protected static bool getValue( XPathNavigator? xNode, out string? sValue )
        {
            sValue = null;

            if (null == xNode)
                return false;

            bool bResult = false;
            try
            {
                // Value is the text of the node and all its descendants. Empty text sets sValue to
                // "" but still returns false.
                sValue = xNode.Value;
                if (false == string.IsNullOrEmpty( sValue ))
                    bResult = true;
            }
            catch (Exception)
            {
                bResult = false;
            }

            return bResult;
        }

        protected static bool convert( string? sValue, out int nValue )
        {
            bool bResult = false;
            nValue = 0;

            if (string.IsNullOrEmpty( sValue ))
                return false;

            // Only a lowercase "0x" prefix followed by at least one digit selects base 16. "0x1F"
            // parses to 31. "0X1F" and a bare "0x" stay base 10 and fail.
            var nFromBase = 10;
            if (sValue.Length > 2 && sValue.StartsWith( "0x" ))
                nFromBase = 16;

            try
            {
                // In base 16 the text is read as a two's-complement bit pattern, so "0xFFFFFFFF"
                // gives -1 rather than failing. Format and overflow errors are caught and give
                // false with 0.
                nValue = Convert.ToInt32( sValue, nFromBase );
                bResult = true;
            }
            catch
            {
                nValue = 0;
                bResult = false;
            }

            return bResult;
        }

        protected static bool convert( string? sValue, out long lValue )
        {
            bool bResult = false;
            lValue = 0;

            if (string.IsNullOrEmpty( sValue ))
                return false;

            var nFromBase = 10;
            if (sValue.Length > 2 && sValue.StartsWith( "0x" ))
                nFromBase = 16;

            try
            {
                // Same base rule as the int overload, read as 64 bits.
                lValue = Convert.ToInt64( sValue, nFromBase );
                bResult = true;
            }
            catch
            {
                lValue = 0;
                bResult = false;
            }

            return bResult;
        }
        protected static bool convert( string? sValue, out bool bValue )
        {
            bValue = false;

            if (string.IsNullOrEmpty( sValue ))
                return false;

            // Any casing of "true" or "yes" gives true. Any other non-empty text, such as "1" or
            // "no", still returns success with false.
            if (0 == string.Compare( sValue, "true", true ))
            {
                bValue = true;
                return true;
            }

            if (0 == string.Compare( sValue, "yes", true ))
                bValue = true;

            return true;
        }

        protected static bool convert( string? sValue, out ATGuid guidValue )
        {
            guidValue = new ATGuid();

            if (string.IsNullOrEmpty( sValue ))
                return false;

            try
            {
                // Any exception from the ATGuid constructor is swallowed, so bad text gives false
                // and a default ATGuid.
                guidValue = new ATGuid( sValue );
                return true;
            }
            catch { }

            return false;
        }

        protected static void addDisplay( StringBuilder sb, string? a_name )
        {
            // A null name prints "n.a.".
            string sLine = a_name ?? "n.a.";
            sb.AppendLine( sLine );
        }

        protected static void addDisplay( StringBuilder sb, string? a_name, string? a_value )
        {
            string sValue = (null == a_value) ? "" : a_value;
            string sLine = $"{a_name}({sValue})";
            sb.AppendLine( sLine );
        }

        protected static void addDisplay( StringBuilder sb, string? a_name, ATGuid a_value )
        {
            string sValue = a_value.ToString();
            string sLine = $"{a_name}({sValue})";
            sb.AppendLine( sLine );
        }

        protected static void addDisplay( StringBuilder sb, string? a_name, int a_value )
        {
            int nValue = a_value;
            string sLine = $"{a_name}({nValue})";
            sb.AppendLine( sLine );
        }

        protected static void addDisplay( StringBuilder sb, string? a_name, DateTime a_value )
        {
            // ToString uses the current culture, and Kind is added to show whether the value is
            // UTC.
            string sLine = $"{a_name}({a_value.ToString()} {a_value.Kind})";
            sb.AppendLine( sLine );
        }

        protected static void addDisplay( StringBuilder sb, string? a_name, bool a_value )
        {
            var sValue = a_value ? "true" : "false";
            string sLine = $"{a_name}({sValue})";
            sb.AppendLine( sLine );
        }

        /// <summary>
        /// The depth counter drops by one per call before anything is printed. With the default 5,
        /// levels at counts 5 down to 0 are printed, which is six levels, and a call reached with
        /// -1 writes nothing, not even its name. Passing null removes the limit.
        /// </summary>
        public static void printObject(StringBuilder a_sb, object? a_item, Type? a_type = null, string? a_name = null, int a_indent = 0, int? a_maxDeph = 5)
        {
            if(a_maxDeph.HasValue)
            {
                if(a_maxDeph.Value < 0) return;
                a_maxDeph = a_maxDeph - 1;
            }

            // One space of indentation per nesting level.
            if(a_indent > 0) a_sb.Append(new String(' ', a_indent));
            if(a_name != null) a_sb.Append($"{a_name}: ");

            if(a_item == null)
            {
                if(a_type != null)
                {
                    a_sb.AppendLine($"<null> ({a_type.Name})");
                }
                else
                {
                    a_sb.AppendLine($"<null>");
                }
                return;
            }
            Type itemType = a_item.GetType();

            if(itemType == typeof(DateTime))
            {
                 var dt = (DateTime)a_item;
                 a_sb.AppendLine($"{a_item} {dt.Kind} ({itemType.Name})");
            } else a_sb.AppendLine($"{a_item} ({itemType.Name})");

            var itemCollection = a_item as IEnumerable;
            // Strings are left out here so they print as text rather than as characters. Each
            // element is labelled with its index right-aligned in three columns, as in "Item   0".
            // The properties of a collection are not printed.
            if (null != itemCollection && !(a_item is string))
            {
                var idx = 0;
                foreach (var entity in itemCollection)
                {
                    printObject(a_sb, entity, null, string.Format("Item {0,3}", idx++), a_indent + 1, a_maxDeph);
                }
            } 
            else if(!itemType.IsPrimitive && !itemType.IsEnum && itemType != typeof(string) && 
                    itemType != typeof(DateTime) && itemType != typeof(TimeSpan) &&
                    itemType != typeof(ATGuid))
            {
                // Only types left after the simple-value check reach this point. Indexers are
                // skipped because reading them needs index arguments.
                var props = itemType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                                    .Where(p => p.CanRead && p.GetIndexParameters().Length == 0);
                
                foreach(var propInfo in props)
                {
                    try
                    {
                        object? prop = propInfo.GetValue(a_item);
                        // This is a reference comparison: a property returning the same instance
                        // prints "<this>" instead of recursing. Longer cycles are stopped only by
                        // the depth limit.
                        if(prop != a_item)
                        {
                            printObject(a_sb, prop, propInfo.PropertyType, propInfo.Name, a_indent + 1, a_maxDeph);
                        }
                        else a_sb.AppendLine($"{new String(' ', a_indent + 1)}{propInfo.Name}: <this>");
                    }
                    catch(Exception x)
                    {
                        // An exception thrown by a getter is written inline with its full text,
                        // and the other properties are still printed.
                        a_sb.AppendLine($"{new String(' ', a_indent + 1)}{propInfo.Name} EXCEPTION: {x}");
                    }
                }
         
            }
        }

        #endregion information_functions

        #region helper_functions

        protected static bool isEnumDefined(Type a_enumType , int a_value)
        {
            try
            {
                // Enum.IsDefined throws when the type is not an enum or the int does not match the
                // enum's underlying type. Such cases, for example an enum based on byte, return
                // false here.
                if (Enum.IsDefined(a_enumType, a_value))        
                    return true;         
            }
            catch
            { /* intentional */ }

            return false;
        }

        #endregion helper_functions
    }
}
