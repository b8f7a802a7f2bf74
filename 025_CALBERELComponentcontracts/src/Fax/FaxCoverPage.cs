/*
 * Describes one fax cover page as an ID, name, description and default flag, with string constants
 * that carry each property's name. IsEmpty treats a page as unset when its ID is missing or equals
 * the text of the empty GUID.
 */
using System;

namespace CALBEREL.Component.contracts.Fax
{
    public class FaxCoverPage
    {
        #region public constants

        /// <summary>
        /// Each constant holds exactly the name of the matching property, so code that refers to
        /// properties by name can use these instead of repeating literals.
        /// </summary>
        public const string Name_Description = "Description";
        public const string Name_IsDefaultCoverPage = "IsDefaultCoverPage";
        public const string Name_Name = "Name";
        public const string Name_ID = "ID";

        #endregion

        #region public properties

        public string Description { get; set; }
        public bool IsDefaultCoverPage { get; set; }
        public string Name { get; set; }
        public string ID { get; set; }

        public bool IsEmpty
        {
            get
            {
                // The comparison is ordinal, so only the default text form of Guid.Empty counts as
                // empty; the same GUID written in another format, such as with braces, gives
                // false.
                if (!string.IsNullOrEmpty(ID))
                {
                    return ID == System.Guid.Empty.ToString();
                }

                // A null or empty ID also makes the page empty.
                return true;
            }
        }

        #endregion

        #region public constructors

        /// <summary>
        /// All strings start empty rather than null, so a freshly built page reports IsEmpty as
        /// true.
        /// </summary>
        public FaxCoverPage()
        {
            Description = string.Empty;
            IsDefaultCoverPage = false;
            Name = string.Empty;
            ID = string.Empty;
        }

        #endregion
    }
}
