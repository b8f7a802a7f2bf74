using System.IO;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Mapi;
using CALBEREL.Atlas.VDir.Adapter.MAPI;
using Xunit;

namespace MapiAdapters.Tests
{
    public class MapiAtlasConfigTests
    {
        /// <summary>An adapter's configuration as the MAPI adapters derive it (a singleton per adapter name).</summary>
        public sealed class TestAdapterConfig : MAPIAtlasConfig<TestAdapterConfig>
        {
            protected override string getAdapterName() => "CLTMAPI";
        }

        /// <summary>
        /// -adn:&lt;name&gt; on the command line selects &lt;name&gt;.config.xml beside the adapter's assembly; its profile,
        /// MAPI and log settings are read, and the log level is handed to the caller's callback.
        /// </summary>
        [Fact]
        public void ReadsTheAdapterConfigXmlNamedOnTheCommandLine()
        {
            string dir = Path.GetDirectoryName(new System.Uri(typeof(MAPIAtlasConfigFunctions).Assembly.CodeBase).LocalPath);
            File.WriteAllText(Path.Combine(dir, "MapiTestAdapter.config.xml"),
                "<configuration><adapter><CLTMAPI><profile><Name>Outlook</Name><Type>3</Type></profile>" +
                "<mapi><pid ResolutionType=\"Late\"/></mapi><log Level=\"Debug\"/></CLTMAPI></adapter></configuration>");
            ATLogLevel? handedLevel = null;

            var config = TestAdapterConfig.GetInstance(new[] { "-x", "-adn:MapiTestAdapter" }, a_level => { handedLevel = a_level; return true; });

            Assert.Equal("Outlook", config.ProfileName);
            Assert.Equal(ATMAPIProfileType.UseExisting, config.ProfileType);
            Assert.Equal(MAPIPidResolutionType.LatePidResolution, config.PidResolutionType);
            Assert.Equal(ATLogLevel.Debug, handedLevel);
        }

        /// <summary>-key:value and /key=value switches; everything after the first separator is the value.</summary>
        [Fact]
        public void CommandLineSwitchesOverrideByKey()
        {
            var parser = new MAPICommandLineParser(new[] { "Profile", "Folder" });
            parser.Match(new[] { "-profile:Outlook", "/FOLDER=Kontakte", "-other:1", "-dir:C:\\x" });

            Assert.Equal("Outlook", parser["Profile"].Value);
            Assert.Equal("Kontakte", parser["folder"].Value);
            Assert.Null(parser["other"]);

            Assert.Equal("C:\\x", MAPICommandLineArg.Parse("-dir:C:\\x").Value);
            Assert.Null(MAPICommandLineArg.Parse("-:v"));
        }
    }
}
