using System.Collections.Generic;
using System.Data;
using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.Endpoint.XPS;
using CALBEREL.Atlas.VDir.Filter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;
using Xunit;

namespace VDirEngine.Tests
{
    public class XpsFilterTests
    {
        /// <summary>
        /// An endpoint whose mapping takes VDir schema attributes to the columns of the XPS contact
        /// table, as the XPS endpoint's field mapper names them.
        /// </summary>
        private sealed class XpsTableEndpoint : VDEndpointBase
        {
            private readonly Dictionary<string, VDMapping> m_mapping = new Dictionary<string, VDMapping>();

            public XpsTableEndpoint(IVDVirtualDirectory a_vd, params string[] a_attributes) : base(a_vd)
            {
                var mapping = new VDMapping { Name = "XPS" };
                foreach (string attribute in a_attributes)
                {
                    var entry = new VDMappingEntry
                    {
                        Source = new IVDColumn[] { VDConfigSchema.DefaultSchema.GetAttribute(attribute) },
                        Destination = new VDColumn(FieldMapper.SchemaIdToTableColumn(attribute)),
                        TransferStrategySettings = new VDCopyTransferStrategySettings(),
                    };
                    mapping.AddMappingEntry(entry);
                }
                m_mapping[mapping.Name] = mapping;
            }

            public override string GetProxyType() => "XPS";
            public override ATGuid Guid { get; } = ATGuid.NewGuid();
            public override string GetEndpointType() => "XPS";
            public override string Name => "XPS";
            public override IVDEndpointAdminConfig GetEndpointConfig() => null;
            public override void CleanUp() { }
            public override Dictionary<string, VDMapping> Mapping => m_mapping;
            public override ATGuid DialParamGuid => ATGuid.EmptyGuid();
            public override VDPhoneNumberFormat PhoneNumberFormat => VDPhoneNumberFormat.NotDefined;
            public override bool Autostart => true;
            public override int SizeLimit => 0;
        }

        /// <summary>
        /// An LDAP filter string is parsed into an RfcFilter, turned by the engine's filter walk
        /// (BasicFilter) into the query over the denormalized contact table, with the schema
        /// attributes replaced by the XPS table columns of the field mapper, and the query is
        /// evaluated on a table of contacts.
        /// </summary>
        [Fact]
        public void LdapFilterBecomesAQueryOverTheXpsColumns()
        {
            Assert.Equal("NAME", FieldMapper.SchemaIdToTableColumn("sn"));
            Assert.Equal("givenName", FieldMapper.TableColumnToSchemaId("FIRSTNAME"));

            var filter = new RfcFilter("(&(|(sn=Mei*)(givenName=Erika))(!(company=ACME))(objectClass=*))");
            var vdir = new VirtualDirectory(new VDDirectorySerial("LOCAL"));
            var endpoint = new XpsTableEndpoint(vdir, "sn", "givenName", "company");

            string where = new DenormalizedEntryFilterGenerator(endpoint).Create(filter);

            Assert.Contains("NAME", where);
            Assert.Contains("FIRSTNAME", where);
            Assert.Contains("COMPANY", where);
            Assert.DoesNotContain("givenName", where);

            var table = new DataTable();
            table.Columns.Add("NAME");
            table.Columns.Add("FIRSTNAME");
            table.Columns.Add("COMPANY");
            table.Rows.Add("Meier", "Hans", "ACME");
            table.Rows.Add("Meissner", "Jan", "Beta GmbH");
            table.Rows.Add("Schulz", "Erika", "Gamma AG");
            table.Rows.Add("Wagner", "Peter", "Delta KG");

            var names = table.Select(where).Select(r => (string)r["NAME"]).OrderBy(n => n).ToArray();

            Assert.Equal(new[] { "Meissner", "Schulz" }, names);
        }

        /// <summary>
        /// A phone number search without an attribute name looks in every mapped phone column.
        /// </summary>
        [Fact]
        public void PhoneNumberSearchWithoutAttributeLooksInEveryPhoneColumn()
        {
            VDTelephonyServices.Init(TestEnvironment.CreateClientConfig());
            var vdir = new VirtualDirectory(new VDDirectorySerial("LOCAL"));
            var endpoint = new XpsTableEndpoint(vdir, "sn", "telephoneNumber", "mobile");

            string where = new DenormalizedEntryFilterGenerator(endpoint).Create(new RfcFilter("(:1.3.6.1.4.1.453.33.333:=0307654321)"));

            var table = new DataTable();
            table.Columns.Add("NAME");
            table.Columns.Add("CNOCOMPANY");
            table.Columns.Add("CNOMOBILE");
            table.Rows.Add("Meier", "0891234567", "");
            table.Rows.Add("Schulz", "", "0307654321");

            Assert.Equal(new[] { "Schulz" }, table.Select(where).Select(r => (string)r["NAME"]).ToArray());
        }
    }
}
