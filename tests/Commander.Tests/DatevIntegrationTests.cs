/*
 * Runs the DATEV buddy integration against a suite object and a CTI client that record what
 * reaches them, with the running-object table replaced by a dictionary keyed by class id.
 * EnableRot installs a Harmony transpiler, once per process, on three methods that call ROT,
 * redirecting those calls to the static methods here. Each test registers or removes the suite in
 * s_rot before its scenario. The tests cover calls passed from the buddy to the suite, a dial
 * passed from the suite through the buddy's registered adapter to the CTI client, and a call made
 * while the suite is absent being sent later as a journal entry.
 */
using System;
using System.Collections.Generic;
using Datev.Cti.Buddylib;
using HarmonyLib;
using XPDatevIntegration;
using XPDatevIntegrationInterface;
using Xunit;

namespace Commander.Tests
{
    /// <summary>
    /// Mono has no running-object table (oleaut32): the test plays it by patching ROT's imports
    /// with a table kept here, and plays the DATEV suite and the CTI client with recording objects.
    /// </summary>
    public class DatevIntegrationTests
    {
        /// <summary>
        /// Static, so shared by both tests and by the patched code; every access here takes a lock
        /// on it.
        /// </summary>
        static readonly Dictionary<Guid, object> s_rot = new Dictionary<Guid, object>();
        static Harmony s_harmony;

        static void EnableRot()
        {
            lock (s_rot)
            {
                // A non-null Harmony instance marks the patches as applied, so later calls return
                // at once and no method is patched twice.
                if (s_harmony != null) return;
                s_harmony = new Harmony("tests.commander.rot");
                var transpiler = new HarmonyMethod(typeof(DatevIntegrationTests), nameof(UseTestRot));
                // The three members are found by name and parameter types, so these must match the
                // buddy's code exactly.
                s_harmony.Patch(AccessTools.Method(typeof(XPDatevIntegration.XPDatevIntegration), "TryGetDatevClient"), transpiler: transpiler);
                s_harmony.Patch(AccessTools.Constructor(typeof(BuddyController), new[] { typeof(IDatevIntegrationCTIClient) }), transpiler: transpiler);
                s_harmony.Patch(AccessTools.Method(typeof(BuddyController), "Dispose", new[] { typeof(bool) }), transpiler: transpiler);
            }
        }

        // The callers' imports of oleaut32 are pointed at the same-named methods below.
        static IEnumerable<CodeInstruction> UseTestRot(IEnumerable<CodeInstruction> a_code)
        {
            foreach (var i in a_code)
            {
                // Only call operands declared on ROT are swapped. The replacement is looked up by
                // the same name among this class's non-public static methods, so its parameters
                // and return type must equal ROT's or the rewritten call would not fit the stack.
                if (i.operand is System.Reflection.MethodInfo m && m.DeclaringType == typeof(ROT))
                    i.operand = typeof(DatevIntegrationTests).GetMethod(m.Name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
                yield return i;
            }
        }

        /// <summary>
        /// Returns a non-zero failure code and a null object when nothing is registered under the
        /// class id; otherwise it returns 0 with the stored object.
        /// </summary>
        static uint GetActiveObject(ref Guid ClsId, ref uint reserved, out object pprot)
        {
            lock (s_rot) s_rot.TryGetValue(ClsId, out pprot);
            return pprot == null ? 0x800401E3u : 0u;
        }

        /// <summary>
        /// Registering again under the same class id replaces the earlier object; the registration
        /// number is always 1.
        /// </summary>
        static uint RegisterActiveObject(object pIUnknown, ref Guid refclsid, uint flags, out uint pdwRegister)
        {
            lock (s_rot) s_rot[refclsid] = pIUnknown;
            pdwRegister = 1;
            return 0;
        }

        /// <summary>
        /// Revoking removes nothing, so registered objects stay in s_rot until a test removes them.
        /// </summary>
        static uint RevokeActiveObject(uint pdwRegister, object reserved)
        {
            return 0;
        }

        class DatevSuite : IDatevCtiNotification
        {
            public readonly List<Tuple<string, IDatevCtiData>> Received = new List<Tuple<string, IDatevCtiData>>();
            /// <summary>
            /// NewCall writes a sync id into the data it receives; the test expects that id back on
            /// the data the buddy returns.
            /// </summary>
            public void NewCall(object pCallData) { var d = (IDatevCtiData)pCallData; d.SyncID = "sync-1"; Received.Add(Tuple.Create("NewCall", d)); }
            public void CallAdressatChanged(object pCallData) => Received.Add(Tuple.Create("CallAdressatChanged", (IDatevCtiData)pCallData));
            public void CallStateChanged(object pCallData) => Received.Add(Tuple.Create("CallStateChanged", (IDatevCtiData)pCallData));
            public void NewJournal(object pCallData) => Received.Add(Tuple.Create("NewJournal", (IDatevCtiData)pCallData));
        }

        class CtiClient : IDatevIntegrationCTIClient
        {
            /// <summary>
            /// Records every dial for the test to inspect; Drop keeps nothing.
            /// </summary>
            public readonly List<XPCallData> Dialled = new List<XPCallData>();
            public void Dial(XPCallData a_callData) => Dialled.Add(a_callData);
            public void Drop(XPCallData a_callData) { }
        }

        [Fact]
        public void New_call_and_state_change_reach_the_suite_and_a_suite_dial_reaches_the_cti_client()
        {
            EnableRot();
            var suite = new DatevSuite();
            // Registers the suite under its class id first, where the patched lookup can find it.
            lock (s_rot) s_rot[new Guid("A299D197-E7C3-43E2-8ACC-C608FC2A7806")] = suite;
            var buddy = new XPDatevIntegration.XPDatevIntegration();
            var cti = new CtiClient();
            Assert.True(buddy.Register(cti));

            var call = new XPCallData { CallGuid = Guid.NewGuid(), CallID = "c1", CalledNumber = "0815", Direction = CallDirection.eDirIncoming };
            var returned = buddy.NewCall(call, Guid.NewGuid());
            Assert.Equal("sync-1", returned.SyncID);
            Assert.True(returned.SentToDatev);
            call.CallState = CallState.eCSConnected;
            buddy.CallStateChanged(call, Guid.NewGuid());

            Assert.Equal(new[] { "NewCall", "CallStateChanged" }, suite.Received.ConvertAll(r => r.Item1));
            // A new incoming call is expected to reach the suite as offered, with its direction
            // and number copied.
            Assert.Equal(ENUM_CALLSTATE.eCSOffered, suite.Received[0].Item2.CallState);
            Assert.Equal(ENUM_DIRECTION.eDirIncoming, suite.Received[0].Item2.Direction);
            Assert.Equal("0815", suite.Received[0].Item2.CalledNumber);
            Assert.Equal(ENUM_CALLSTATE.eCSConnected, suite.Received[1].Item2.CallState);

            // The suite finds the buddy's CTI adapter in the ROT by its class id and dials through it.
            object adapter;
            // The only writers to s_rot are the test and the patched RegisterActiveObject, so this
            // entry comes from the buddy; the indexer throws if the buddy did not register it.
            lock (s_rot) adapter = s_rot[new Guid("D8CA0C15-8585-494A-93DF-07D706629793")];
            var dial = new DatevCallData { CalledNumber = "4711", AdressatenId = "a7", DataSource = "ds" };
            ((IDatevCtiControl)adapter).Dial(dial);
            var dialled = Assert.Single(cti.Dialled);
            Assert.Equal("4711", dialled.CalledNumber);
            Assert.Equal("a7", dialled.AdressatenId);
            // The test never set CallID on the dial data; after Dial, it and the forwarded call
            // carry the same id, and that id parses as a GUID.
            Assert.Equal(dial.CallID, dialled.CallID);
            Assert.True(Guid.TryParse(dialled.CallID, out _));
            buddy.Dispose();
        }

        [Fact]
        public void A_call_made_while_the_suite_is_not_running_is_sent_as_journal_entry_once_it_runs()
        {
            EnableRot();
            var clsid = new Guid("A299D197-E7C3-43E2-8ACC-C608FC2A7806");
            // s_rot is static, so the suite's class id is removed in case the other test left it
            // registered.
            lock (s_rot) s_rot.Remove(clsid);
            var buddy = new XPDatevIntegration.XPDatevIntegration();
            var user = Guid.NewGuid();
            buddy.NewCall(new XPCallData { CallGuid = Guid.NewGuid(), CallID = "c2", CalledNumber = "0815", Direction = CallDirection.eDirIncoming }, user);

            var suite = new DatevSuite();
            lock (s_rot) s_rot[clsid] = suite;
            // With the suite now registered, this call is expected to deliver the earlier call as
            // a NewJournal entry even though the list passed in is empty.
            buddy.SetLatestJournalEntries(new List<XPCallData>(), user);
            Assert.Equal("0815", Assert.Single(suite.Received, r => r.Item1 == "NewJournal").Item2.CalledNumber);
            buddy.Dispose();
        }
    }
}
