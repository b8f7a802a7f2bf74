/*
 * Self-contained checks of many small SDK services: ATGuid, resource lookup, argument parsing,
 * query filters, async results, queues and locks, certificates, serialization, schedules,
 * cryptography, thread-safe lists, the XML trace listener, process helpers and observable
 * collections. Tests that need an external program write a shell script into a fresh temporary
 * folder, mark it executable with chmod and delete the folder in finally, so they need a Unix
 * shell. The UI culture is restored afterwards; the weak-event switch and the dispatcher
 * registration stay set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Collection;
using CALBEREL.Atlas.Cryptography;
using CALBEREL.Atlas.ExternalProcess.Server;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Log.TraceListenerExtensions;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Net;
using CALBEREL.Atlas.Query;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.ScheduleCollection;
using CALBEREL.Atlas.ScheduleCollection.Public;
using CALBEREL.Atlas.Serialisation;
using CALBEREL.Atlas.TPL;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Xunit;

namespace Core.Tests
{
    public class SdkLogicTests
    {
        [Fact]
        public void ATGuid_round_trips_through_its_text_and_works_as_a_key()
        {
            var guid = ATGuid.NewGuid();
            string text = guid.ToString();
            // 36 characters is the hyphenated form without braces: 32 hex digits and four hyphens.
            Assert.Equal(36, text.Length);
            // Parsing the upper-case text gives the same value, so parsing ignores case; the
            // constructor below also takes the braced form.
            Assert.Equal(guid, ATGuid.Parse(text.ToUpperInvariant()));
            Assert.True(guid == new ATGuid("{" + text + "}"));

            var map = new Dictionary<ATGuid, string> { { guid, "x" } };
            // A guid rebuilt from its bytes must hash and compare equal to be found as the
            // dictionary key.
            Assert.Equal("x", map[new ATGuid(guid.ToByteArray())]);

            Assert.True(ATGuid.EmptyGuid().IsEmptyGuid);
            // On failure the out form sets the empty guid, unlike the ref form below.
            Assert.False(ATGuid.TryParse("no guid", out ATGuid parsed));
            Assert.True(parsed.IsEmptyGuid);
            // The ref form leaves an initialized target untouched when the text is no guid.
            var target = guid;
            Assert.False(ATGuid.TryParse((object)"no guid", ref target));
            Assert.Equal(guid, target);
            Assert.Throws<FormatException>(() => ATGuid.Parse("no guid"));
        }

        [Fact]
        public void Resource_lookup_gives_the_text_or_reports_a_missing_key()
        {
            // In this test run the text found for this key is the key itself.
            Assert.Equal("ids_ConnectionServerNotAvailable", ATResourceServices.GetString("AtlasClt", "ids_ConnectionServerNotAvailable"));

            // Without throwing, a missing key yields the message of the exception that reports it.
            var missing = Assert.Throws<System.Resources.MissingManifestResourceException>(() => ATResourceServices.GetString("AtlasClt", "ids_NoSuchKey", true));
            // Without the third argument (true asks for a throw), the lookup returns that
            // exception's message instead.
            Assert.Equal(missing.Message, ATResourceServices.GetString("AtlasClt", "ids_NoSuchKey"));
            // No text is stated for these reports: they show the table, or the identifier no table is registered for.
            Assert.Equal("ids_ATResourceLoader CALBEREL.Atlas.AtlasClt AtlasCltExport", missing.Message);
            // An unregistered table raises ATResourceException, not the missing-resource
            // exception.
            var unknown = Assert.Throws<ATResourceException>(() => ATResourceServices.GetString("NoSuchResourceTable", "ids_Title", true));
            Assert.Equal("ids_ATResourceException2 NoSuchResourceTable", unknown.Message);
        }

        [Fact]
        public void Argument_helpers_find_flags_and_int_values()
        {
            var args = new[] { "-Silent", "-baudrate= 5 ", "-port=x" };
            // Names match case-insensitively; a null argument array gives false instead of
            // throwing.
            Assert.True(ATArgsHelper.ContainsArg(args, "-silent"));
            Assert.False(ATArgsHelper.ContainsArg(null, "-silent"));

            // Spaces around the number are allowed: " 5 " parses to 5.
            Assert.True(ATArgsHelper.TryGetIntValueFromArgs(args, "-baudrate", out int baudrate));
            Assert.Equal(5, baudrate);
            // A value that is no number gives false and leaves the out value 0.
            Assert.False(ATArgsHelper.TryGetIntValueFromArgs(args, "-port", out int port));
            Assert.Equal(0, port);
            // A second "=" makes the value unreadable, so the lookup fails.
            Assert.False(ATArgsHelper.TryGetIntValueFromArgs(new[] { "-baudrate=5=6" }, "-baudrate", out _));
        }

        [Fact]
        public void Query_filter_is_written_by_its_visitor_and_cloned_deeply()
        {
            var and = new ATQueryElementAnd(new ATQueryElementEqual("cn", "smith"), new ATQueryElementOr(new ATQueryElementPresent("mail"), new ATQueryElementPresent("tel")));
            var query = new ATQuery { Filter = and };
            // The visitor writes == for equality, "is ... present" for presence, and brackets
            // around each group.
            Assert.Contains("Filter = [((cn==smith) AND ((is mail present) OR (is tel present)))]", query.ToString());

            // The clone must be deep: an operand added to the cloned AND leaves the original with
            // its two operands.
            var clone = (ATQuery)query.Clone();
            ((ATQueryElementAnd)clone.Filter).AddOperand(new ATQueryElementPresent("sn"));
            Assert.Equal(2, and.Operands.Count);
            Assert.Contains("AND (is sn present)", clone.ToString());

            // An AND needs at least two operands.
            Assert.Throws<ArgumentException>(() => new ATQueryElementAnd(new ATQueryElementPresent("cn")));
        }

        [Fact]
        public void Async_result_waits_for_every_expected_call_and_a_timeout_is_not_synchronous()
        {
            int callbacks = 0;
            // The final argument 2 means two completions are needed before the result completes.
            var twoCalls = new ATAsyncResultVoid("Two", r => Interlocked.Increment(ref callbacks), null, 2);
            // The first call returns false; the result is not completed and the callback has not
            // run.
            Assert.False(twoCalls.SetAsCompleted(null, false));
            Assert.False(twoCalls.IsCompleted);
            Assert.Equal(0, callbacks);
            // The second call completes it, returns true and runs the callback exactly once.
            Assert.True(twoCalls.SetAsCompleted(null, false));
            Assert.True(twoCalls.IsCompleted);
            Assert.Equal(1, callbacks);

            var timedOut = new ATAsyncResultVoid("Slow", null, null);
            // A timeout completes the result, marks it as timed out and not as synchronous.
            timedOut.HandleTimeout();
            Assert.True(timedOut.IsCompleted && timedOut.CompletedWithTimeout);
            Assert.False(timedOut.CompletedSynchronously);
        }

        [Fact]
        public void Timed_queue_runs_items_queued_before_a_stop_once_started_again()
        {
            var queue = new ATTimedAutoQueue<int>(TimeSpan.FromMilliseconds(200));
            var executed = new List<int>();
            var done = new ManualResetEvent(false);
            // The handler may run off the test thread, hence the lock; done is set when the second
            // item arrives.
            queue.ExecuteRequested += (s, e) => { lock (executed) { executed.Add(e.Key); if (executed.Count == 2) done.Set(); } };
            queue.Start();
            queue.Add(1);
            // Item 1 is queued before Stop; after the restart it must still run, ahead of item 2.
            queue.Stop();
            queue.Start();
            queue.Add(2);

            Assert.True(done.WaitOne(TimeSpan.FromSeconds(5)));
            Assert.Equal(new[] { 1, 2 }, executed);
            queue.Stop();
        }

        [Fact]
        public void Async_lock_asked_with_a_cancelled_token_hands_out_no_slot()
        {
            var asyncLock = new ATAsyncLock();
            var cancelled = new CancellationToken(true);
            // Item2 tells whether the lock was taken; with a cancelled token it is false, with or
            // without a timeout.
            Assert.False(asyncLock.LockAsync(cancelled).Result.Item2);
            Assert.False(asyncLock.LockAsync(TimeSpan.FromSeconds(1), cancelled).Result.Item2);
            // A zero timeout still succeeds, so the cancelled requests left the lock free.
            Assert.True(asyncLock.LockAsync(TimeSpan.Zero).Result.Item2);
        }

        [Fact]
        public void Chained_continuation_does_not_run_once_its_token_is_cancelled()
        {
            var ran = new ManualResetEvent(false);
            var chained = System.Threading.Tasks.Task.FromResult(1).ContinueWithTaskRun(
                t => { ran.Set(); return System.Threading.Tasks.Task.FromResult(2); }, new CancellationToken(true));
            // Task implements IAsyncResult; its wait handle waits up to 5 s for the chained task
            // to end.
            Assert.True(((IAsyncResult)chained).AsyncWaitHandle.WaitOne(5000));
            Assert.True(chained.IsCanceled);
            // Another half second without the flag shows that the continuation body never ran.
            Assert.False(ran.WaitOne(500));
        }

        [Fact]
        public void Certificate_wildcard_after_a_prefix_covers_one_label_only()
        {
            // The common name is another host, so only the "ab*" entry in the name list can match.
            var cert = new ATCertificate("", "", "", "CN=other.example.com", "", new List<string> { "ab*.example.com" });
            Assert.True(cert.CheckFQDNValidation("abc.example.com"));
            // The wildcard covers a single label, so the extra label fails; below, "a" lacks the
            // "ab" prefix.
            Assert.False(cert.CheckFQDNValidation("abc.evil.example.com"));
            Assert.False(cert.CheckFQDNValidation("a.example.com"));
        }

        [Fact]
        public void Queries_and_large_data_round_trip_through_serialization()
        {
            // One element of each address kind sits inside an OR, round-tripped through the binary
            // string and compared by its written filter text.
            var query = new ATQuery { Filter = new ATQueryElementOr(new ATQueryElementSipAddress("sip", "sip:a@example.test"), new ATQueryElementXmppAddress("xmpp", "a@example.test"), new ATQueryElementEmailAddress("mail", "a@example.test"), new ATQueryElementImAddress("im", "a@example.test")) };
            var copy = (ATQuery)ATSerialisationServices.FromBinaryString(ATSerialisationServices.ToBinaryString(query));
            Assert.Equal(query.ToString(), copy.ToString());

            string text = new string('x', 100000);
            // A 100,000-character string must come back equal through data contract XML.
            Assert.Equal(text, ATSerialisationServices.DeserializeDataContractFromXml(ATSerialisationServices.SerializeDataContractAsXml(text), typeof(string)));
        }

        private class FaultWithMessageOnly : Exception
        {
            public FaultWithMessageOnly(string a_message) : base(a_message) { }
        }

        [Fact]
        public void Fault_reasons_keep_the_message_for_any_exception_type()
        {
            // The UI culture is per-thread state and is restored in finally so later tests on this
            // thread are unaffected.
            var old = System.Threading.Thread.CurrentThread.CurrentUICulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("de");
                var reason = ATResourceString.GetAsFaultReasons(new InvalidOperationException("Leitung belegt"));
                Assert.Equal("Leitung belegt", reason.GetMatchingTranslation(new System.Globalization.CultureInfo("de")).Text);

                reason = ATResourceString.GetAsFaultReasons(new FaultWithMessageOnly("Leitung belegt"));
                // Even for another culture, the test's own exception type yields its message.
                Assert.Equal("Leitung belegt", reason.GetMatchingTranslation(new System.Globalization.CultureInfo("fr")).Text);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = old;
            }
        }

        [Fact]
        public void Schedules_list_each_window_and_keep_this_years_exclusions()
        {
            // Monday appears in both entries: morning alone, and afternoon together with Tuesday.
            var days = new List<ATScheduledDays>
            {
                new ATScheduledDays(ATDaysOfWeek.Monday, new[] { new ATScheduledTime(new DateTime(2024, 1, 1, 8, 0, 0), new DateTime(2024, 1, 1, 12, 0, 0)) }),
                new ATScheduledDays(ATDaysOfWeek.Monday | ATDaysOfWeek.Tuesday, new[] { new ATScheduledTime(new DateTime(2024, 1, 1, 13, 0, 0), new DateTime(2024, 1, 1, 17, 0, 0)) }),
            };
            var monday = days.GetReachabilityTimes("de")[0];
            // Item2 holds both windows in start order on separate lines, formatted as hours with
            // "Uhr".
            Assert.Equal("08:00 Uhr - 12:00 Uhr" + Environment.NewLine + "13:00 Uhr - 17:00 Uhr", monday.Item2);

            // An annual overnight exclusion two years back whose date this year is still ahead.
            var start = DateTime.UtcNow.Date.AddDays(5).AddYears(-2).AddHours(22);
            var week = new ATScheduledWeek(null, new[] { new ATScheduledExclusion(Guid.NewGuid(), "Inventur", "", true, start, start.AddHours(8)) });
            var expected = start;
            // The expected start moves forward a year while its end lies before now. Two years
            // back it ended long ago; after two steps it ends five days ahead, so the loop stops.
            while (expected.AddHours(8) < DateTime.UtcNow)
                expected = expected.AddYears(1);
            Assert.Equal(expected, week.Exclusions[0].Start);

            // A config with an ended one-off exclusion equals its clone.
            var config = ATScheduledWeekConfigFactory.GetAnInstance();
            // A one-off exclusion that ended years ago must not make the clone compare unequal.
            config.AddExclusion(Guid.NewGuid(), "Betriebsausflug", "", false, new DateTime(2020, 5, 4, 10, 0, 0), new DateTime(2020, 5, 4, 12, 0, 0));
            Assert.True(config.IsEqual((IATScheduledWeekConfig)config.Clone()));
        }

        [Fact]
        public void Week_converted_to_utc_reads_its_times_in_the_schedule_zone()
        {
            // A fixed +3 hour zone without daylight saving, so every conversion is exactly three
            // hours.
            var zone = TimeZoneInfo.CreateCustomTimeZone("Plus3", TimeSpan.FromHours(3), "Plus3", "Plus3");
            var days = new[] { new ATScheduledDays(ATDaysOfWeek.Monday, new[] { new ATScheduledTime(new DateTime(2024, 1, 1, 8, 0, 0), new DateTime(2024, 1, 1, 12, 0, 0)) }) };
            // An overnight maintenance window next year.
            var start = new DateTime(DateTime.UtcNow.Year + 1, 1, 10, 22, 0, 0);
            var week = new ATScheduledWeek(days, new[] { new ATScheduledExclusion(Guid.NewGuid(), "Wartung", "", false, start, start.AddHours(8)) }, false, zone);

            var utc = week.ConvertToTimeZoneInfo(TimeZoneInfo.Utc);
            // Monday 08:00 in the zone is 05:00 UTC.
            Assert.Equal(TimeSpan.FromHours(5), utc.Days[0].Times.Values[0].Start.TimeOfDay);
            // Start 22:00 in the zone is 19:00 UTC; the end, 06:00 the next day in the zone, is
            // 03:00 UTC, which is start plus five hours.
            Assert.Equal(start.AddHours(-3), utc.Exclusions[0].Start);
            Assert.Equal(start.AddHours(5), utc.Exclusions[0].End);
        }

        [Fact]
        public void Worker_reports_in_schedule_when_the_week_has_no_change()
        {
            using (var worker = new ATScheduledWeekWorker(new ATScheduledWeek()))
            using (var fired = new System.Threading.ManualResetEventSlim())
            {
                CALBEREL.Atlas.ScheduleCollection.ATScheduledTimeChangedEventArgs args = null;
                worker.OnScheduleTimeChanged += (s, e) => { args = e; fired.Set(); };
                worker.Start();
                Assert.True(fired.Wait(5000));
                // The first report after Start must be the in-schedule kind.
                Assert.IsType<CALBEREL.Atlas.ScheduleCollection.ATScheduledTimeChangedToInScheduleEventArgs>(args);
                Assert.True(worker.IsStarted);
            }
        }

        [Fact]
        public void Signed_and_encrypted_messages_come_back_as_the_same_bytes()
        {
            // A fixed 16-byte key used for both directions.
            var key = new ATKey(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 });
            byte[] message = Encoding.UTF8.GetBytes("hello");

            byte[] signed = null, verified = null;
            // Each helper takes ref arrays and fills the output one.
            ATCryptographyBaseServices.SignMsg(key, ref message, ref signed);
            // Verification must succeed and return the original bytes.
            Assert.True(ATCryptographyBaseServices.VerifyMsg(key, ref signed, ref verified));
            Assert.Equal(message, verified);

            byte[] encrypted = null, decrypted = null;
            ATCryptographyBaseServices.EncryptMsg(key, ref message, ref encrypted);
            ATCryptographyBaseServices.DecryptMsg(key, ref encrypted, ref decrypted);
            Assert.Equal(message, decrypted);

            // A key or signature compared with null is simply unequal.
            Assert.False(key == null);
            // The overloaded comparisons with null must give a plain result without throwing.
            Assert.True(new ATSignature() != null);
        }

        [Fact]
        public void Sorted_add_places_a_new_number_by_the_comparer()
        {
            var list = new ATThreadSafeList<int> { 1, 3 };
            // The comparer puts 2 between 1 and 3 instead of appending it.
            Assert.True(list.TryAddSorted(2, Comparer<int>.Default));
            Assert.Equal(new[] { 1, 2, 3 }, list);
        }

        [Fact]
        public void Try_add_with_a_comparer_or_a_predicate_adds_a_missing_number()
        {
            var list = new ATThreadSafeList<int> { 1, 3 };
            // With an equality comparer, the missing 2 is appended and the existing 3 refused.
            Assert.True(list.TryAdd(2, EqualityComparer<int>.Default));
            Assert.False(list.TryAdd(3, EqualityComparer<int>.Default));
            // No item satisfies x == 4, so 4 is added at the end, giving 1, 3, 2, 4.
            Assert.True(list.TryAdd(4, x => x == 4));
            Assert.Equal(new[] { 1, 3, 2, 4 }, list);
        }

        [Fact]
        public void Replace_or_remove_by_a_predicate_that_matches_nothing_keeps_a_zero()
        {
            // The leading 0 must survive both calls: a predicate that matches nothing removes and
            // replaces nothing.
            var list = new ATThreadSafeList<int> { 0, 1 };
            list.TryRemove(x => x == 9);
            // With no match, AddOrReplace appends 5.
            list.AddOrReplace(5, x => x == 9);
            Assert.Equal(new[] { 0, 1, 5 }, list);
        }

        [Fact]
        public void Xml_trace_listener_writes_plain_messages_and_log_entries()
        {
            // A unique file in the temp folder, deleted in finally.
            var file = Path.Combine(Path.GetTempPath(), "trace-" + Guid.NewGuid().ToString("N") + ".svclog");
            try
            {
                var prepared = new XPathDocument(new StringReader("<Custom>prepared</Custom>")).CreateNavigator();
                using (var listener = new ATXmlWriterTraceListener(file))
                {
                    // A message without arguments, as Trace.TraceInformation passes it.
                    listener.TraceEvent(null, "Src", TraceEventType.Information, 1, "Connected {1}", null);
                    // An XmlLogEntry is written as a TraceRecord element containing its message.
                    listener.TraceData(null, "Src", TraceEventType.Information, 2, new XmlLogEntry { Message = "first entry" });
                    // The prepared XML set on the entry appears in the file as it stands.
                    listener.TraceData(null, "Src", TraceEventType.Information, 3, new XmlLogEntry { Message = "second entry", Xml = prepared });
                    listener.Flush();
                }
                // Read after the using block has closed the listener and its file.
                var text = File.ReadAllText(file);
                // "{1}" stays literal: with null arguments the text is not formatted.
                Assert.Contains("Connected {1}", text);
                Assert.Contains("<TraceRecord", text);
                Assert.Contains("first entry", text);
                Assert.Contains("<Custom>prepared</Custom>", text);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Suspend_helper_is_disposed_with_and_without_an_active_suspension()
        {
            int raised = 0;
            // The callback counts only completed notifications.
            var changes = new ATAutoSuspendChanges((completed, data) => { if (completed) raised++; return null; }, null);
            using (changes.Suspend())
                Assert.True(changes.IsSuspendChangesActive);
            // Ending the suspension raised one completed notification.
            Assert.Equal(1, raised);

            // The owner disposes it at the end of its lifetime, when nothing is suspended.
            changes.Dispose();
            Assert.False(changes.IsSuspendChangesActive);
            // Disposing while nothing is suspended raises no further notification.
            Assert.Equal(1, raised);
        }

        [Fact]
        public void Enforced_log_state_is_transferred_by_the_data_contract_serializer()
        {
            var serializer = new DataContractSerializer(typeof(EnforcedClientLogUserState));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, EnforcedClientLogUserState.LogsRequested);
                stream.Position = 0;
                // The enum value must come back unchanged through a serializer made for its type
                // alone.
                Assert.Equal(EnforcedClientLogUserState.LogsRequested, serializer.ReadObject(stream));
            }
        }

        [Fact]
        public void Process_connector_reports_a_worker_that_ended()
        {
            var folder = Path.Combine(Path.GetTempPath(), "worker-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var worker = Path.Combine(folder, "worker");
            // A script that exits at once with 0, so the process ends right after starting.
            File.WriteAllText(worker, "#!/bin/sh\nexit 0\n");
            // WaitForExit makes sure the mode is set before the starter runs the script.
            Process.Start("chmod", "+x " + worker).WaitForExit();
            try
            {
                var starter = new ATProcessStarter(null, folder, "worker");
                using (var aborted = new ManualResetEventSlim())
                using (var connector = new ATProcessConnector<IDisposable>(null, starter, null, ""))
                {
                    connector.ProcessAborted += (s, e) => aborted.Set();
                    starter.Start("");
                    // The ended script must raise ProcessAborted, and IsProcessAborted must report
                    // it.
                    Assert.True(aborted.Wait(5000));
                    Assert.True(connector.IsProcessAborted);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Dumpcap_adapter_list_finds_the_loopback_adapter()
        {
            var folder = Path.Combine(Path.GetTempPath(), "dumpcap-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var dumpcap = Path.Combine(folder, "dumpcap.exe");
            // The fake dumpcap.exe prints a fixed listing: a number, a device name, an optional
            // (*) marker, then a description.
            File.WriteAllText(dumpcap, "#!/bin/sh\ncat <<'EOF'\n1. \\Device\\NPF_Loopback (*) UX Network Dispatcher Virtual Miniport Driver\n"
                + "2. \\Device\\NPF_{5DED40E8-D965-4F53-B928-AA9C2C32EF8D} (Intel(R) I210 Gigabit Network Connection Driver)\nEOF\n");
            Process.Start("chmod", "+x " + dumpcap).WaitForExit();
            try
            {
                var infos = new ATWinDumpAdapterInfos();
                // On failure the error text becomes the assertion message.
                Assert.True(infos.TryReload(out string error, null, folder), error);
                Assert.Equal(2, infos.AdapterList.Count);
                // The entry marked as loopback is picked, with index 1 and the description that
                // follows the (*).
                Assert.True(infos.TryGetDefaultLoopbackAdapter(out ATWinDumpAdapter loopback, out error), error);
                Assert.Equal(1, loopback.Index);
                Assert.Equal("UX Network Dispatcher Virtual Miniport Driver", loopback.Description);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Converting_read_only_view_shows_the_items_already_in_its_source()
        {
            // A process-wide switch, set before the collections are built and not reset
            // afterwards.
            ATWeakEventManagerServices.UseWPFImplementation = false;
            var source = new ATObservableCollection<int>(new[] { 1, 2 }, false);
            var view = new ATReadOnlyObservableCollection<string>(source, false, x => "#" + x);
            // Items already in the source appear converted as soon as the view exists.
            Assert.Equal(new[] { "#1", "#2" }, view.ToList());

            source.Add(3);
            // A later Add to the source appears converted at the end of the view.
            Assert.Equal(new[] { "#1", "#2", "#3" }, view.ToList());
        }

        [Fact]
        public void Auto_dispatcher_registered_again_for_a_type_replaces_the_first()
        {
            var second = new SynchronizationContext();
            ATModelServices.EnableAutoDispatcher<SdkLogicTests>(new SynchronizationContext());
            // A second registration for the same type must replace the first context.
            ATModelServices.EnableAutoDispatcher<SdkLogicTests>(second);
            Assert.True(ATModelServices.UseDispatcher<SdkLogicTests>(out var used));
            Assert.Same(second, used);
        }
    }
}
