using System;

namespace CALBEREL.AddIn.Word.Fax
{
    /// <summary>
    /// AddInWordException
    /// </summary>
    public class AddInWordException : Exception
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="a_message">a_message</param>
        public AddInWordException(String a_message)
            : base(a_message)
        {
        }
    }
}
