using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// Fax cover page as the server offers it
    /// </summary>
    [Serializable]
    public class UMSFaxCoverPage
    {
        public UMSFaxCoverPage(ATGuid a_guid, string a_name, string a_description, string a_fileName)
        {
            Guid = a_guid;
            Name = a_name;
            Description = a_description;
            FileName = a_fileName;
        }

        public ATGuid Guid { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string FileName { get; private set; }

        /// <summary>
        /// true, if this is the default cover page
        /// </summary>
        public bool IsDefault { get; set; }
    }

    /// <summary>
    /// Collection of fax cover pages
    /// </summary>
    [Serializable]
    public class UMSFaxCoverPageCollection : List<UMSFaxCoverPage>
    {
    }
}
