using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
  /** 
   * converts a sample row to a ldap result object 
   */
  internal class CLTMAPISampleRowConverter
  {
    /**
     * default ctor
     */
    public CLTMAPISampleRowConverter() 
    {
    }
  }
}
