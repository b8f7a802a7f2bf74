/*
 * Parses a comma- or semicolon-separated list into an enum value, keeping only tokens that exactly
 * match a name of the enum type and dropping the rest without notice. If anything throws, it falls
 * back to a plain Enum.Parse of the raw text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CALBEREL.Atlas.VDir
{
    public static class VDEnumHelper
    {
        public static object SafeParse(Type a_enumType, string a_value)
        {
            try
            {
                var enumValues = new HashSet<string>(Enum.GetNames(a_enumType));
                var tempList = new List<string>(a_value.Split(new[]{',', ';'}, StringSplitOptions.RemoveEmptyEntries));

                for (var i = 0; i < tempList.Count; i++)
                {
                    tempList[i] = tempList[i].Trim();
                }

                // Intersect keeps the order of first appearance, drops duplicates and is
                // case-sensitive, so " A; B ;x;A" with enum names A and B becomes "A,B".
                var validValues = tempList.Intersect(enumValues);

                var filteredValues = new StringBuilder();

                foreach (string value in validValues)
                {
                    if (filteredValues.Length != 0)
                        filteredValues.Append(",");

                    filteredValues.Append(value);
                }

                if(filteredValues.Length > 0)
                    return Enum.Parse(a_enumType, filteredValues.ToString());
            }
            catch (Exception)
            {
                // Could throw exception which is not interesting, by parsing a valid string e.g. "XCard,PersonalContacts" (of VDImpExpConfiguration.TransferMode)
                try{return Enum.Parse(a_enumType, a_value);}catch{}
            }

            // Reached when no token matches or both parses fail; the result is a boxed int 0, not
            // a value of a_enumType.
            return default(int);
        }
    }
}
