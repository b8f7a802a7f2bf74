/*
 * Checks that SelectPhoneNumberForm, given a /contactId list of angle-bracketed sip: and tel:
 * URIs, fills its tree with one node per contact it can resolve, in argument order, each holding
 * that contact's phone numbers. The test first writes the registry values the form reads. It then
 * installs a LyncClient with three contacts as LyncClient.Running and reads the form's private
 * tree through reflection. The running client, the user key the test created and the temporary
 * registry directory are cleared again in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CALBEREL.Xphone.Skype;
using Microsoft.Lync.Model;
using Microsoft.Win32;
using Xunit;

namespace WinFormsTools.Tests
{
    public class XphoneSkypeTests
    {
        /// <summary>
        /// The URI is "tel:" plus the number without spaces, so "+49 40 555123" becomes
        /// "tel:+4940555123", the form that the tel: entry in /contactId uses to find Bert.
        /// </summary>
        private static ContactEndpoint Phone(ContactEndpointType a_type, string a_number) =>
            new ContactEndpoint(a_type, a_number, "tel:" + a_number.Replace(" ", ""));

        [Fact]
        public void Number_picker_lists_the_numbers_of_the_sip_and_tel_contacts_in_argument_order()
        {
            // The form reads HKCU ...\UCSingleSignOn Language and HKLM ...\XPhone50 InstallPath; on Mono HKLM lives under MONO_REGISTRY_PATH.
            string regDir = Path.Combine(Path.GetTempPath(), "skype-reg-" + Guid.NewGuid().ToString("N"));
            // This is set before the first LocalMachine write so that HKLM lands in the fresh
            // temporary directory.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", regDir);
            // This is true only when Software\CALBEREL did not exist yet, so the finally deletes
            // the tree only if this test created it.
            bool ownUserKey = Registry.CurrentUser.OpenSubKey(@"Software\CALBEREL") == null;
            try
            {
                using (var sso = Registry.CurrentUser.CreateSubKey(@"Software\CALBEREL\UCSingleSignOn"))
                    sso.SetValue("Language", "en-US");
                using (var xphone = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WOW6432Node\CALBEREL\XPhone50"))
                    xphone.SetValue("InstallPath", "xphone");

                LyncClient.Running = new LyncClient(new[]
                {
                    new Contact("sip:anna@example.test", "Anna Berg",
                        Phone(ContactEndpointType.MobilePhone, "+49 170 7654321"),
                        Phone(ContactEndpointType.WorkPhone, "+49 30 1234567"),
                        new ContactEndpoint(ContactEndpointType.Uri, "sip:anna@example.test", "sip:anna@example.test"),
                        new ContactEndpoint(ContactEndpointType.OtherPhone, "no number", "tel:none")),
                    new Contact("sip:bert@example.test", "Bert Roth", Phone(ContactEndpointType.HomePhone, "+49 40 555123")),
                    new Contact("sip:cora@example.test", "Cora Lind"),
                });
                // The fourth URI matches no contact and gets no node, so the tree holds three
                // entries.
                using (var form = new SelectPhoneNumberForm(new[] { "/userId=sip:me@example.test",
                    "/contactId=<sip:anna@example.test><tel:+4940555123><sip:cora@example.test><sip:nobody@example.test>" }))
                {
                    var tree = (TreeView)typeof(SelectPhoneNumberForm).GetField("treeViewNumbers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    Assert.Equal(new[] { "Anna Berg", "Bert Roth", "Cora Lind" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                    // Anna's work number comes first as Office, ahead of Mobile, and her Uri
                    // endpoint and the "no number" entry get no child.
                    Assert.Equal(new[] { "Office: +49 30 1234567", "Mobile: +49 170 7654321" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                    Assert.Equal(new[] { "Private: +49 40 555123" }, tree.Nodes[1].Nodes.Cast<TreeNode>().Select(n => n.Text));
                    // Cora has no endpoints and gets a single search entry instead of numbers.
                    Assert.Equal(new[] { "Start search" }, tree.Nodes[2].Nodes.Cast<TreeNode>().Select(n => n.Text));
                    Assert.Same(tree.Nodes[0].Nodes[0], tree.SelectedNode);
                }
            }
            finally
            {
                LyncClient.Running = null;
                if (ownUserKey)
                    Registry.CurrentUser.DeleteSubKeyTree(@"Software\CALBEREL", false);
                // Cleanup is best effort, and any error while deleting the directory is ignored.
                try { Directory.Delete(regDir, true); } catch { }
            }
        }
    }
}
