using System;

namespace CALBEREL.AddIn.Common
{
    public static class Enviroment
    {
        /// <summary>
        /// Reports the OS bitness through out_is64Bit; false and out_Exception when it cannot be read.
        /// </summary>
        public static bool Try_Is64BitOperatingSystem(Action<bool> out_is64Bit, Action<Exception> out_Exception)
        {
            try
            {
                out_is64Bit(Environment.Is64BitOperatingSystem);
                return true;
            }
            catch (Exception e)
            {
                out_Exception(e);
            }
            return false;
        }
    }
}
