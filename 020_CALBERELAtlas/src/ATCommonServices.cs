/*
 * Provides static helpers: an e-mail address check that delegates to EmailSyntaxValidator, and a
 * shared compatibility flag.
 */
using Microsoft.Practices.EnterpriseLibrary.Logging;


namespace CALBEREL.Atlas
{
    public static class ATCommonServices
    {
        private static bool s_forceCETCompatibility = false;

        public static bool IsValidEmailAddress(string a_emailAdress, bool a_checkValidDomain)
        {
            // Null or empty input returns false without calling the validator.
            if (a_emailAdress == null || a_emailAdress.Length == 0)
            {
                return false;
            }
            else
            {
    	        return EmailSyntaxValidator.Valid(a_emailAdress, a_checkValidDomain);
    	    }
        }

        public static bool ForceCETCompatibility
        {
            get { return s_forceCETCompatibility; }
            set
            {
                // Assigning false is ignored, so once true the flag stays true.
                if (value && !s_forceCETCompatibility)
                {
                    s_forceCETCompatibility = true;
                }
            }
        }
    }
}
