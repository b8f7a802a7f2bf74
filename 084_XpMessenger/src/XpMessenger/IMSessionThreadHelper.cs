/*
 * Bundles a WCFCommanderApiClient reference with an untyped object in two public fields.
 */
using XpDotNet.Util;

namespace XpMessenger;

internal class IMSessionThreadHelper
{
    public WCFCommanderApiClient refInstance;

    public object refUriList;
}
