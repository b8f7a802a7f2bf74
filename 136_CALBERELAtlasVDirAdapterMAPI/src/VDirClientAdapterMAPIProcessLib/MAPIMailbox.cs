using System.Runtime.InteropServices;

namespace VDirClientAdapterMAPIProcessLib
{
    /// <summary>
    /// CoClass interface of the out-of-process mailbox server (CLSID MAPIMailboxClient.SGuidMAPIMailboxClass).
    /// </summary>
    [ComImport]
    [Guid("512C57B8-A590-47E9-86BE-4CCF029386AC")]
    public interface MAPIMailbox : IMAPIMailbox
    {
    }
}
