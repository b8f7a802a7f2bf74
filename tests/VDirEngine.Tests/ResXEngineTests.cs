using CALBEREL.Atlas.VDir;
using Xunit;

namespace VDirEngine.Tests
{
    public class ResXEngineTests
    {
        /// <summary>
        /// The client-mode factories (004) log an unknown adapter or endpoint type with the engine's
        /// text, read through ATResourceServices from the VDirEngineCommon table, the type filled in.
        /// </summary>
        [Fact]
        public void UnknownObjectTypeLogTextNamesTheType()
        {
            Assert.Equal("Object type of module \"FOO\" is unknown.", ResXEngine.Ids_VDUnknownObjectType("FOO"));
        }
    }
}
