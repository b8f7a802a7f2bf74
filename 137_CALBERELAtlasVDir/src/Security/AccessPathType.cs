/*
 * Lists the kinds of access path and declares one path, which reports its kind, ACE type, names,
 * key, whether it is a user, and a settable search.
 */
using CALBEREL.Atlas.VDir.Mapping;
using System.Diagnostics.Contracts;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.CompilerServices;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

namespace CALBEREL.Atlas.VDir.Security
{
    public enum AccessPathType
    {
        /// <summary>
        /// Members take values from 0 in order, so Endpoint is 0 and is also the default value.
        /// </summary>
        Endpoint,
        Atlas,
        AD,
        Wellknown,
        M365
    }

    public interface IVDAccessPath
    {
        AccessPathType PathType { get; }
        VDACEType ACEType { get; }
        string DisplayName { get; }
        string Name { get; }
        string Key { get; }
        bool IsUser ();
        AccessPathSearch Search { get; set; }
    }

}
