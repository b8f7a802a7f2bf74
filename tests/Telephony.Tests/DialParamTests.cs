/*
 * Tests the dial parameter configuration. ATTDPDialParam.CreateNew adds a dial param to an
 * ATTDPConfig. Rules go into DisplayToDialable as regular expressions or scripts, and
 * RunScriptsAsync compiles the scripts, returning 0 when none fails. ToConfig turns the config
 * into serializable objects and FromConfig rebuilds it from them. A CnoService made from those
 * objects turns display numbers into dialable ones.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Telephony.DialParam;
using Xunit;

namespace Telephony.Tests
{
    public class DialParamTests
    {
        /// <summary>
        /// Country 49, area 30, home number 1234. CreateNew has already put the dial param into
        /// a_config.
        /// </summary>
        private static ATTDPDialParam CreateBerlin(ATTDPConfig a_config)
        {
            var dp = ATTDPDialParam.CreateNew(a_config, "Berlin");
            dp.CountryCode = "49";
            dp.AreaCode = "30";
            dp.HomeNumber = "1234";
            return dp;
        }

        [Fact]
        public async Task RegexRulesAndScriptRuleGiveTheDialableNumber()
        {
            var config = new ATTDPConfig();
            var dp = CreateBerlin(config);
            // own exchange: extension only; own area: national without area code; the script adds the rest
            dp.DisplayToDialable.AddRegExp(@"^\+49301234(\d+)$", "$1");
            dp.DisplayToDialable.AddRegExp(@"^\+4930(\d+)$", "0$1");
            // The script builds its pattern from Own.CountryCode, so with "49" it matches
            // "^\+49(\d+)$" and replaces the number with "00" plus the digits.
            dp.DisplayToDialable.AddScript("Output.AddMatchReplace(@\"^\\+\" + Own.CountryCode + @\"(\\d+)$\", \"00$1\");");

            // 0 means no script failed.
            Assert.Equal(0, await dp.RunScriptsAsync(CancellationToken.None));

            // The config yields a single object, the Berlin dial param, and the number conversion
            // is built from it.
            var cno = config.ToConfig().Single().CreateCnoService(true, false, true);
            // "+4930123456" would also match the second rule and the script, yet the result is
            // "56", so the first added rule wins. "+4930987654" misses the first rule and gets
            // "0987654" from the second. "+4989123456" misses both Berlin rules and gets
            // "0089123456" from the script.
            Assert.Equal("56", new ATTCallNumber("+49301234" + "56", cno).GetDialableNumber());
            Assert.Equal("0987654", new ATTCallNumber("+4930987654", cno).GetDialableNumber());
            Assert.Equal("0089123456", new ATTCallNumber("+4989123456", cno).GetDialableNumber());
        }

        [Fact]
        public async Task ScriptCompileErrorIsReportedAtTheLineOfTheScript()
        {
            var config = new ATTDPConfig();
            var dp = CreateBerlin(config);
            // The undefined b stands on the script's second line, which is why the report shows
            // "(2,".
            dp.DisplayToDialable.AddScript("var a = 1;\nOutput.AddMatch(b);");
            var context = new ATTDPScriptEngine.ExecutionContext();

            // The context collects the count of failures and the text of the compile report.
            Assert.NotEqual(0, await dp.RunScriptsAsync(CancellationToken.None, context));

            Assert.Equal(1, context.Failed);
            // The report locates the error by the rule's path in the config and the script's line,
            // then repeats the faulty line indented by two spaces.
            Assert.Contains("DialParam[Berlin]/DisplayToDialable/Script[0](2,", context.Output);
            Assert.Contains("  Output.AddMatch(b);", context.Output);
            // A script that fails to compile leaves no result behind.
            Assert.Null(dp.DisplayToDialable.Script.Single().ScriptResult);
        }

        [Fact]
        public void ConfigRoundTripKeepsRulesAndScripts()
        {
            var config = new ATTDPConfig();
            var dp = CreateBerlin(config);
            dp.DisplayToDialable.AddRegExp(@"^\+4930(\d+)$", "0$1");
            dp.TieLineMatch.AddRegExp(@"^8\d{3}$");
            dp.DisplayToDialable.AddScript("Output.AddMatchReplace(\"x\", \"y\");");

            var copy = new ATTDPConfig();
            // A round trip: the objects of one config loaded into a new, empty config.
            copy.FromConfig(config.ToConfig());

            var loaded = copy.DialParams.Single();
            Assert.Equal("30", loaded.AreaCode);
            // A regex rule's value is a tuple of pattern and replacement, joined here with "|". A
            // script's value is its source. The rules keep the order in which they were added.
            Assert.Equal(new[] { @"^\+4930(\d+)$|0$1", "Output.AddMatchReplace(\"x\", \"y\");" },
                loaded.DisplayToDialable.Script.Select(s => s.ScriptType == ATTDPRegExpScriptType.RegExp
                    ? ((Tuple<string, string>)s.Value).Item1 + "|" + ((Tuple<string, string>)s.Value).Item2 : (string)s.Value));
            Assert.Equal(@"^8\d{3}$", loaded.TieLineMatch.RegExp.Single().Match);
            // A config just loaded counts as unchanged.
            Assert.False(copy.IsDirty);
        }

        [Fact]
        public void NamesAreUniqueInTheConfig()
        {
            var config = new ATTDPConfig();
            CreateBerlin(config);
            // Names are compared ignoring case, so "berlin" clashes with "Berlin", and the failed
            // create adds nothing.
            Assert.Throws<ArgumentException>(() => ATTDPDialParam.CreateNew(config, "berlin"));
            Assert.Single(config.DialParams);
            // A copy is named "Copy of " followed by the original's name.
            Assert.Equal("Copy of Berlin", config.DialParams[0].CreateCopy().Name);
        }

        /// <summary>The objects of a_config as the server gave them back, each with its own guid.</summary>
        private static ATTDPConfig Stored(ATTDPConfig a_config)
        {
            var objects = a_config.ToConfig();
            // Every object gets a new guid and a timestamp, as a record stored on the server would
            // have.
            objects.ForEach(x => { x.SetGuid(ATGuid.NewGuid()); x.ModifyTimeStamp = DateTime.UtcNow; });
            var stored = new ATTDPConfig();
            stored.FromConfig(objects);
            return stored;
        }

        [Fact]
        public void CopyOfAStoredDialParamIsANewRecord()
        {
            var config = new ATTDPConfig();
            CreateBerlin(config);
            var stored = Stored(config);
            stored.DialParams.Single().CreateCopy();
            // Two distinct guids show that the copy did not take over the stored record's guid.
            Assert.Equal(2, stored.ToConfig().Select(x => x.Guid).Distinct().Count());
        }

        [Fact]
        public void CopyOfAStoredTemplateIsANewRecord()
        {
            var config = new ATTDPConfig();
            ATTDPTemplate.CreateNew(config, "Template");
            var stored = Stored(config);
            stored.Templates.Single().CreateCopy();
            // The same holds for templates: the copy of a stored template gets a guid of its own.
            Assert.Equal(2, stored.ToConfig().Select(x => x.Guid).Distinct().Count());
        }

        [Fact]
        public void StoredDialParamWithCustomDisplayFormatAndNoXmlLoads()
        {
            // Built directly as a serial object, with VarConfig set but no XML.
            var serial = new ATTDialParamObjectSerial(ATGuid.NewGuid(), DateTime.UtcNow) { Name = "Berlin", CountryCode = "49", AreaCode = "30", HomeNumber = "1234", InternalCnoLength = 3 };
            serial.VarConfig["DefaultLineToDisplayFmt"] = "1";
            var config = new ATTDPConfig();
            config.FromConfig(new[] { serial });
            // The VarConfig value "1" loads as the Custom display format, and the raw string is
            // kept as well.
            Assert.Equal(ATTDPNumberDisplayFormat.Custom, config.DialParams.Single().DefaultLineToDisplayFormat);
            Assert.Equal("1", config.DialParams.Single().GetVarConfigString("DefaultLineToDisplayFmt"));
        }
    }
}
