/*
 * Static JSON helpers shared by the TURN and statistics classes for reading responses shaped as
 * {"s":…, "v":…}. Each helper catches its own exceptions and answers with null, false, 0 or
 * DateTime.MinValue, so callers test results instead of handling parse errors. Callers chain them:
 * confirm that "s" is ok, fetch "v" or its iceServers object, then read named fields and convert
 * them to numbers or dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CALBEREL.Atlas.StunTurn.TurnProvider
{
    public class ATXirsysProvider
    {
        // -------------------------------------------------------
        // JSON parsing helper functions
        // -------------------------------------------------------

        // Response Regular Turn:
        // -----------------------
        // { "s":"ok", "v": 
        //   { "iceServers":   {
        //                      "username":"x",
        //                      "credential":"y",
        //                      "urls":["a","b","c"]
        //                     }
        //   }
        // }
        //
        protected static JObject getIceServersSafe(JObject a_jobjResponse)
        {
            try
            {
                // The cast throws when "v" or "iceServers" is missing or is not an object, for
                // example an array. The catch turns that into null.
                return (JObject)a_jobjResponse["v"]["iceServers"];
            }
            catch { }

            return null;
        }


        // Response Regular Turn:
        // -----------------------
        // { "s":"ok", "v": 
        //   { "iceServers":   {
        //                      "username":"x",
        //                      "credential":"y",
        //                      "urls":["a","b","c"]
        //                     }
        //   }
        // }
        //
        protected static bool getTurnQueryResultSafe(JObject a_jobjResponse)
        {
            try
            {
                string _strOK = getValueSafe(a_jobjResponse, "s");
                // The comparison ignores case, so "OK" also passes. A missing "s" gives null,
                // which never equals "ok", so the result is false.
                if (string.Compare("ok", _strOK, ignoreCase: true) == 0) { return true; }

                return false;
            }
            catch { }

            return false;
        }


        // Response Regular Turn:
        // -----------------------
        // { "s":"ok", "v": 
        //   { "iceServers":   {
        //                      "username":"x",
        //                      "credential":"y",
        //                      "urls":["a","b","c"]
        //                     }
        //   }
        // }
        //
        protected static JObject getDataSafe(JObject a_jobjResponse)
        {
            try
            {
                // Gives null when "v" is absent or holds an array rather than an object.
                return (JObject)a_jobjResponse["v"];
            }
            catch { }

            return null;
        }

        // Response Detailed Statistics:
        // --------------------------------
        // {
        //   s: "ok",
        //   v: [
        //     {
        //       route: "/turn/session?r=1529874291704",
        //       sum: 185,
        //       min: "0",
        //       max: 80,
        //       count: 18
        //     }
        //   ]
        // }
        protected static JContainer getContainerSafe(JObject a_jobjResponse)
        {
            try
            {
                // Unlike getDataSafe, this accepts either an object or an array under "v", as the
                // statistics response carries an array.
                return (JContainer)a_jobjResponse["v"];
            }
            catch { }

            return null;
        }


        protected static string getValueSafe(JObject a_json, string a_valName)
        {
            if (a_json == null) { return null; }
            try
            {
                // A missing key makes the indexer return null. A nested object or array fails the
                // JValue cast and is reported as null too. Numbers come back as text, so 80
                // becomes "80".
                var jv = (JValue)a_json[a_valName];
                if (jv == null) { return null; }

                return jv.ToString();
            }
            catch { }

            return null;
        }


        protected static List<string> getStringValuesSafe(JObject a_json, string a_keyName)
        {
            if (a_json == null) { return null; }
            try
            {
                var lstResult = new List<string>();

                // Reads the children of "urls". A missing "urls" throws on null, and the outer
                // catch turns that into null. A string instead of an array has no children and
                // gives an empty list.
                var lstValues = a_json["urls"].Children();
                foreach (var t in lstValues)
                {
                    try
                    {
                        // Entries that are not plain values fail this cast and are skipped one by
                        // one, so ["a",{},"b"] yields a and b.
                        var jv = (JValue)t;
                        if (jv != null)
                        {
                            lstResult.Add(jv.ToString());
                        }
                    }
                    catch { }
                }

                return lstResult;
            }
            catch { }

            return null;
        }




        protected static bool getValuesSafe(JContainer a_jprop, Func<string, JObject, bool> a_fnParseChild)
        {
            // Null input, an empty container or a missing callback returns false without calling
            // anything.
            if (a_jprop == null) { return false; }
            if (a_jprop.Count < 1) { return false; }
            if (a_fnParseChild == null) { return false; }

            try
            {
                var bResult = true;

                var lstChilds = a_jprop.Children();
                foreach (var d in lstChilds)
                {
                    try
                    {
                        // Children that are not properties throw on this cast and are skipped by
                        // the inner catch. A property whose value is not an object reaches the
                        // callback with null.
                        var prop = (JProperty)d;
                        if (prop != null)
                        {
                            var name = prop.Name;
                            var value = prop.Value;

                            var jvalueDetails = value as JObject;
                            bResult = a_fnParseChild(name, jvalueDetails);
                            // A false answer from the callback stops the walk and returns false.
                            // Otherwise the result is true, even if some children were skipped.
                            if (!bResult) { return false; }
                        }
                    }
                    catch { }
                }

                return true;
            }
            catch { }

            return false;
        }



        protected static DateTime convertToDateTime(string a_sdt)
        {
            DateTime dtMinvalue = DateTime.MinValue;

            if (a_sdt == null) { return dtMinvalue; }

            var delimiter = new Char[] { ':' };
            // Expects colon-separated year:month:day with an optional fourth part for the hour.
            // Parts beyond four are ignored. Fewer than three parts gives MinValue. So does any
            // value DateTime rejects, such as month 13 or a non-numeric part read as 0.
            var parts = a_sdt.Split(delimiter);
            if (parts == null) { return dtMinvalue; }

            int iLength = parts.Length;
            if (iLength < 3) { return dtMinvalue; }

            try
            {
                int year = toIntSafe(parts[0]);
                int month = toIntSafe(parts[1]);
                int day = toIntSafe(parts[2]);

                int hour = 0;
                if (iLength > 3) { hour = toIntSafe(parts[3]); }

                return new DateTime(year, month, day, hour, 0, 0);
            }
            catch { }

            return dtMinvalue;
        }



        protected static int toIntSafe(string a_snum)
        {
            if (a_snum == null) { return 0; }
            try
            {
                // Convert.ToInt32 throws on non-numeric or out-of-range text, and both cases end
                // as 0. So "x" and "99999999999" each read as 0.
                return Convert.ToInt32(a_snum);
            }
            catch { }

            return 0;
        }


        // Removes Hours Minutes Seconds
        protected static DateTime NormalizeToDays(DateTime a_dt)
        {
            // Time of day is dropped, and the result's Kind is Unspecified whatever the input's
            // Kind was.
            return new DateTime(a_dt.Year, a_dt.Month, a_dt.Day);
        }


        // Removes Minutes and Seconds
        protected static DateTime NormalizeToHours(DateTime a_dt)
        {
            return new DateTime(a_dt.Year, a_dt.Month, a_dt.Day, a_dt.Hour, 0, 0);
        }


        protected static int ToNumberSafe(string a_sNumber)
        {
            if (a_sNumber == null) { return 0; }
            try
            {
                // Anything that is not a whole int, such as "12.5" or "abc", yields 0.
                if (int.TryParse(a_sNumber, out int inum)) { return inum; }
            }
            catch { }

            return 0;
        }


        #region Keys

        public static class Keys
        {
            public const string Ident = "Ident";
            public const string Secret = "Secret";
            public const string Channel = "Channel";
        }

        #endregion


        #region Stats


        public class Stats : ATXirsysStats
        {
            #region c'tor

            public Stats()
            {
            }

            #endregion
        }

        #endregion
    }
}
