/*
 * Finds the groupware sync factory through the assembly-qualified type name and checks the start
 * method's signature and its argument checks. It also checks the mapping from names to groupware
 * types and the rejection of Auto.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using CALBEREL.Atlas.XPhoneConnector;
using Xunit;

namespace Foundation.Tests
{
    public class XpSyncInterfaceTests
    {
        [Fact]
        public void Factory_is_found_by_the_name_the_client_model_loads_and_checks_the_groupware_name()
        {
            // The client model (113) resolves the factory by this assembly-qualified name.
            var factory = Type.GetType("CALBEREL.Atlas.XPhoneConnector.CALBERELXpSyncFactory, XpSyncInterface");
            // The overload is picked by its exact parameter types (string, bool?), so changing
            // either one breaks this lookup.
            var start = factory.GetMethod("StartGroupWareSyncAsync", new[] { typeof(string), typeof(bool?) });
            Assert.Equal(typeof(Task<int>), start.ReturnType);
            // "OUTLOOK" leads to ArgumentOutOfRangeException and a whitespace-only name to
            // ArgumentNullException; both arrive wrapped by reflection.
            var ex = Assert.Throws<TargetInvocationException>(() => start.Invoke(null, new object[] { "OUTLOOK", null }));
            Assert.IsType<ArgumentOutOfRangeException>(ex.InnerException);
            ex = Assert.Throws<TargetInvocationException>(() => start.Invoke(null, new object[] { " ", true }));
            Assert.IsType<ArgumentNullException>(ex.InnerException);

            Assert.Equal(EnCALBERELGroupWareSync.Outlook, CALBERELXpSyncFactory.GroupWareTypeFromString("outlook"));
            // Matching ignores case, and the Notes program identifier also maps to Notes.
            Assert.Equal(EnCALBERELGroupWareSync.Notes, CALBERELXpSyncFactory.GroupWareTypeFromString("XpSyncNotes.CAppSync"));
            // Auto is a valid enum value, yet creating a sync object for it is refused.
            Assert.Throws<ArgumentOutOfRangeException>(() => CALBERELXpSyncFactory.CreateGroupWareSync(EnCALBERELGroupWareSync.Auto));
        }
    }
}
