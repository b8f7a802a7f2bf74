namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// トレース設定定義
    /// </summary>
    /// <remarks>ここで定義しているNameは架空の値であっても全デーモンで一貫していないといけない</remarks>
    public static class MAPITraceDefines
    {
        /// <summary>
        /// 設定ファイルuAtlas.exe.configの<switchesにあるname属性の値</switches>
        /// </summary>
        public const string NameConfigSwitch = "MapiCommonSwitchOne";

        /// <summary>
        /// 設定ファイルuAtlas.exe.configの<source>にあるname属性の値</source>
        /// </summary>
        public const string NameConfigSource = "MapiCommonSourceOne";


        /// <summary>
        /// 実際にトレース出力に使用されるTraceSouce名
        /// </summary>
        public const string NameTraceSource = "MapiCommonTraceSource";


        /// <summary>
        /// <source name="XXX">XXXに対応するTraceListenerに紐付くSwitchで、その値をトレース使用の真偽値出力元にする</source>
        /// </summary>
        public const string NameTraceSourceSwitch = "MapiCommonTraceSourceSwitch";

        /// <summary>
        /// 設定ファイルにないデーモンを使用された場合にデフォルトで使われるソース名(※英語限定)
        /// </summary>
        public const string NameTraceSourceDefault = "MAPICommonSourceDefault";
    }
}
