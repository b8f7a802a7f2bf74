/*
 * Grades a password as None, Low, Middle or High by counting digits, letters and non-alphanumeric
 * characters and noting upper and lower case letters in one pass, then testing the strictest level
 * first.
 */
namespace CALBEREL.Atlas.User
{
    /* *************************************************************************
     * Public functions
     * ************************************************************************* */
    public static class ATUserPasswordComplexityHelper
    {
        public static ATUserPasswordComplexity GetPasswordComplexity(string password)
        {
            // Set default value.
            ATUserPasswordComplexity ret = ATUserPasswordComplexity.None;

            // A null password grades None rather than throwing.
            if (password == null)
                return ret;

            int countSpecialNumber = 0;
            int countDigits = 0;
            int countLetters = 0;
            bool hasUpper = false;
            bool hasLower = false;
            foreach (char ch in password)
            {
                if (char.IsDigit(ch))
                    countDigits++;

                if (char.IsLetter(ch))
                    countLetters++;

                if (char.IsUpper(ch))
                    hasUpper = true;

                if (char.IsLower(ch))
                    hasLower = true;

                // Anything that is neither letter nor digit, including spaces, counts as special.
                if (char.IsLetterOrDigit(ch))
                    continue;

                countSpecialNumber++;
            }

            // "Ab1!2?xy" has length 8, two specials, two digits and both cases, so it is High;
            // "abc123" is Middle, "abcdef" Low, and anything shorter than 6 characters None.
            if (password.Length >= 8 && countSpecialNumber >= 2 && countDigits >= 2 && hasUpper && hasLower)
            {
                ret = ATUserPasswordComplexity.High;
            }
            else
            {
                if (password.Length >= 6 && countLetters > 0 && (countSpecialNumber >= 1 || countDigits >= 1))
                {
                    ret = ATUserPasswordComplexity.Middle;
                }
                else
                {
                    if (password.Length >= 6)
                        ret = ATUserPasswordComplexity.Low;
                }
            }

            return ret;
        }
    }
}
