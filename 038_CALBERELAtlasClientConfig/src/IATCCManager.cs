/*
 * Lets callers raise a section-changed notification for one user and one or more server sections.
 */
using System.ServiceModel;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Document;
using CALBEREL.Atlas.License;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.ClientConfig
{
    public interface IATCCManager
    {
        void FireOnSectionChanged(ATGuid aUserGuid, CCServerSectionType aServerSection);
    }
}
