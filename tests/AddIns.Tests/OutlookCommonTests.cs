/*
 * Exercises shared add-in helpers without Outlook. MediateBetweenAddIns calls methods on another
 * add-in's automation object, found by ProgId. ModifyRibbonXml rewrites tab lines, file version
 * strings are mapped to OutlookVersions, and creating a Redemption session fails without a
 * registered COM server. Mediator and AddIns build the common fixture: a mediator whose error
 * lines are collected, and a two-entry add-in list in which only the UM entry carries a
 * UmAddInModule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.AddIn.Outlook.Common;
using Microsoft.Office.Core;
using Xunit;

namespace AddIns.Tests
{
    public class OutlookCommonTests
    {
        // The companion add-in's automation object, as the host hands it out through COMAddIn.Object.
        public class UmAddInModule
        {
            /// <summary>
            /// Set by SyncAddOn_is_Hidden, so a test can see that a method with no result was
            /// really called on this object.
            /// </summary>
            public bool SyncHiddenCalled;
            public List<ResolvedUMContact> Get_Resolved_ContactData_From_OL_Form(string a_entryId) =>
                new List<ResolvedUMContact> { new ResolvedUMContact { EntryId = a_entryId, Name = "N" } };
            public void SyncAddOn_is_Hidden() { SyncHiddenCalled = true; }
            public string Get_Domain_Fax() => "fax.local";
            /// <summary>
            /// Throws on purpose, so mediation's failure path can be checked through the error log.
            /// </summary>
            public object Fails() => throw new InvalidOperationException("boom");
        }

        private static (MediateBetweenAddIns, List<string>) Mediator()
        {
            var errors = new List<string>();
            var m = new MediateBetweenAddIns();
            m.Out_Log_Debug += _ => { };
            // Errors are collected so tests can assert that none occurred, or that exactly one
            // names the failing method; debug output is dropped.
            m.Out_Log_Error += errors.Add;
            return (m, errors);
        }

        private static COMAddInList AddIns(UmAddInModule a_um)
        {
            var list = new COMAddInList();
            // The sync entry carries a plain object with none of the called methods, so a call can
            // only succeed through the entry matched by ProgId.
            list.Add(new COMAddInEntry { ProgId = AddInConsts.ProgIDs.AddOn_Sync, Object = new object() });
            list.Add(new COMAddInEntry { ProgId = AddInConsts.ProgIDs.AddOn_Um, Object = a_um });
            return list;
        }

        [Fact]
        public void Mediation_calls_the_other_addin_by_ProgId_and_hands_back_its_result()
        {
            var um = new UmAddInModule();
            var (m, errors) = Mediator();
            bool? found = null;
            var contacts = new List<ResolvedUMContact>();
            // The first callback gets whether the ProgId was in the list. The second gets the
            // method's return value, here a list of ResolvedUMContact that is added to contacts.
            m.In_Execute<IEnumerable<ResolvedUMContact>>(AddIns(um), AddInConsts.ProgIDs.AddOn_Um,
                AddInConsts.MethodNames_in_other_AddIn.AddIn_UM.Get_Resolved_ContactData_From_OL_Form,
                new object[] { "E1" }, x => found = x, contacts.AddRange);
            Assert.True(found);
            Assert.Equal("E1", contacts.Single().EntryId);

            // This overload has no result type and calls the method only for its effect, here
            // setting SyncHiddenCalled.
            m.In_Execute(AddIns(um), AddInConsts.ProgIDs.AddOn_Um, AddInConsts.MethodNames_in_other_AddIn.AddIn_UM.SyncAddIn_Is_Hidden, x => found = x);
            Assert.True(um.SyncHiddenCalled);
            Assert.Empty(errors);
        }

        [Fact]
        public void Mediation_reports_missing_addin_skips_a_result_of_another_type_and_logs_failures()
        {
            var (m, errors) = Mediator();
            bool? found = null;
            var results = 0;
            // A ProgId absent from the list reports false, and no method is invoked.
            m.In_Execute<int>(AddIns(new UmAddInModule()), "Other.AddinModule", "Get_Domain_Fax", new object[0], x => found = x, _ => results++);
            Assert.False(found);

            // The add-in is found, so found becomes true, but Get_Domain_Fax returns a string
            // rather than an int: the result callback is skipped and results stays 0.
            m.In_Execute<int>(AddIns(new UmAddInModule()), AddInConsts.ProgIDs.AddOn_Um, "Get_Domain_Fax", new object[0], x => found = x, _ => results++);
            Assert.True(found);
            Assert.Equal(0, results);

            found = null;
            // found is reset so the test can tell whether a throwing call reports at all. It stays
            // null, and exactly one error line names the method.
            m.In_Execute<object>(AddIns(new UmAddInModule()), AddInConsts.ProgIDs.AddOn_Um, "Fails", new object[0], x => found = x, _ => results++);
            Assert.Null(found);
            Assert.Contains("Fails", errors.Single());
        }

        [Fact]
        public void Ribbon_xml_gets_fixed_visible_only_on_lines_of_the_listed_tabs()
        {
            var nl = Environment.NewLine;
            var xml = "<tab idMso=\"TabMail\" getVisible=\"getVisible_Callback\">" + nl +
                      "<tab idMso=\"TabCalendar\" getVisible=\"getVisible_Callback\">";
            // Only the TabCalendar line has its getVisible attribute replaced by visible="false".
            // The result also ends with a newline after the last line.
            var result = new ModifyRibbonXml().ReplaceGetVisibleWithVisible(xml, new List<string> { "TabCalendar" }, false);
            Assert.Equal("<tab idMso=\"TabMail\" getVisible=\"getVisible_Callback\">" + nl +
                         "<tab idMso=\"TabCalendar\" visible=\"false\">" + nl, result);
        }

        [Fact]
        public void Outlook_file_version_maps_to_a_supported_version_only_from_14_to_20()
        {
            Assert.Equal(OutlookVersions.V2016, OutlookVersion.CheckOutlookVersionFromFileVersionInfo("16"));
            Assert.Equal(OutlookVersions.V20, OutlookVersion.CheckOutlookVersionFromFileVersionInfo("20.0.1.2"));
            Assert.True(OutlookVersions.IsSupportedVersion(OutlookVersion.CheckOutlookVersionFromFileVersionInfo("14")));
            // 12 lies below the supported range, so its mapped value is reported as unsupported.
            Assert.False(OutlookVersions.IsSupportedVersion(OutlookVersion.CheckOutlookVersionFromFileVersionInfo("12")));
        }

        [Fact]
        public void Redemption_without_registered_com_server_reports_failure_instead_of_throwing()
        {
            Exception error = null;
            object session = null;
            // The outcome arrives through the two callbacks and the return value: false, an
            // exception and no session, without anything being thrown.
            Assert.False(Redemption.Try_RDOSession_Create(x => session = x, x => error = x));
            Assert.Null(session);
            Assert.NotNull(error);
        }
    }
}
