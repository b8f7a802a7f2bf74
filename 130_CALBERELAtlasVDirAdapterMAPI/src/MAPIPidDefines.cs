using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.Mapi;



namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// PID定数クラス
    /// </summary>
    class MAPIPidDefines
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MAPIPidDefines()
        {
        }
    }
}
