using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas
{
    public static class ATArgsHelper
    {
        /// <summary>
        /// Prüft ob a_args ein Element enthält das der a_searchedArg entspricht.
        /// </summary>
        public static bool ContainsArg(IEnumerable<string> a_args, string a_searchedArg) 
        {
            // Exact match ignoring case; a null args list yields false.
            return a_args != null && a_args.Any(a_arg => string.Compare(a_arg, a_searchedArg, System.StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// Prüft ob a_args ein Element enthält das dem Param (1. Stelle) einer using Formatierung entspricht und überprüft ob der Nummerierte Wert für einen int taugt.
        /// 
        /// Beispiele:
        ///  TryGetIntValueFromArgs(args, "-baudrate", out int value)
        ///    -baudrate=5 => true: value=5
        ///    -baudrate=Hallo => false: value=0
        ///    -baudrate=Hallo World => false: value=0
        ///    -baudrate Hallo World => false: value=0
        ///    -baudrate => false: value=0
        ///    -baudrategats => false: value=0
        /// </summary>
        /// <param name="a_args"></param>
        /// <param name="a_searchedArg"></param>
        /// <param name="a_value"></param>
        /// <returns></returns>
        public static bool TryGetIntValueFromArgs(IEnumerable<string> a_args, string a_searchedArg, out int a_value) 
        {
            var success = false;
            a_value = 0;

            if(a_args != null)
            {
                // Takes the first argument that starts with the name, so "-baudrategats=5" also
                // matches "-baudrate" and returns true with value 5. Any later occurrence is
                // ignored.
                var val = a_args.FirstOrDefault(a_arg => a_arg.StartsWith(a_searchedArg, System.StringComparison.InvariantCultureIgnoreCase));
                if (!string.IsNullOrEmpty(val))
                {
                    // Requires exactly one '=' with text on both sides; "-baudrate=5=6" fails,
                    // while "-baudrate= 5 " succeeds after trimming.
                    var valAsEnum = val.Split(new char[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
                    if(valAsEnum.Length == 2)
                        success = int.TryParse(valAsEnum[1].Trim(), out a_value); 
                }
            }

            return success;
        }
    }




}
