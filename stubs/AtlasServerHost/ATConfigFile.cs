// Stand-in for the configuration file of the XPhone server host (not in the tree): the values of it the
// VDir engine reads. The stand-in host configures no local contacts service, so its port is 0 until a host
// sets it.
namespace CALBEREL.Atlas.Config
{
    public static class ATConfigFile
    {
        public static int VDirNorroDorServicePort { get; set; }
    }
}
