using System;

namespace UMSMAPICalWrapper
{
    public partial class MAPITZParser
    {
        /// <summary>
        /// Creates MAPITZParser instance
        /// </summary>
        protected MAPITZParser()
        {

        }



        /// <summary>
        /// Returns whatever the native module reports; the default value created first is always
        /// overwritten.
        /// </summary>
        public static DateTime GetSystemtime()
        {
            DateTime t = new System.DateTime();

            t = CppCliModule.GetSystemTime();

            return t;
        }
    }//end of MAPITZParser

    /// <summary>
    /// Create a calendar
    /// Actually, MAPICalParser cannot create a calendar, yet
    /// </summary>
    public partial class MAPICalParser
    {
        /// <summary>
        /// Creates MAPICalParser instance
        /// </summary>
        public MAPICalParser()
        {
        }//end of MAPICalParser()

        /// <summary>
        /// Use only the copy constructor
        /// </summary>
        /// <param name="arg"></param>
        private MAPICalParser(MAPICalParser arg)
        {
        }//end of MAPICalParser(MAPICalParser& arg)

        /// <summary>
        /// Use only the assignment operator
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private MAPICalParser op_Assign(MAPICalParser arg)
        {
            // Returns itself without copying anything; being private, it blocks assignment from
            // outside the class.
            return this;
        }//END OF MAPICalParser& operator=(MAPICalParser& arg)

        static void test()
        {
        }//end of test()

        /// <summary>
        /// Returns a text representation of the calendar data in the buffer, or null on failure
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static string Print(byte[] buffer)
        {
            // Every exception from the inner print, including malformed buffer data, becomes a
            // null result, so callers must check for null rather than catch.
            string result = null;

            try
            {
                result = print(buffer);
            }
            catch (Exception)
            {
                result = null;
            }

            return result;
        }//end of Print()


} //end of MAPICalParser         
}// end of namespace UMSMAPICalWrapper
