/*
 * Describes one mapping rule: which source columns feed which destination attribute, under which
 * transfer-strategy settings and flags. The convenience constructors all pass through the array
 * constructor, which resolves the destination name through the default config schema. Instances
 * persist through ISerializable under short keys and export as a MappingEntry XML element.
 * VDMapping keys entries by Destination.ID, so Destination must be set before the entry is added
 * there.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace CALBEREL.Atlas.VDir.Mapping
{
    /// <summary>
    /// Eine Instanz eines VDMappingEntry. Instanzen dieses Types müssen dem Member der Instanz-Klasse VDMapping von der Callerseite beigefügt werden.
    /// </summary>
    [Serializable]
    public class VDMappingEntry : ISerializable
    {
        /// <summary>
        /// Leaves Destination, Source and settings null and Flags at the enum default.
        /// CreateConfigXml tolerates this, but VDMapping.AddMappingEntry reads Destination.ID.
        /// </summary>
        public VDMappingEntry()
        {
        }

        /// <summary>
        /// Der Konstruktor mit der üblichen Standardausstattung eines Mapping-Entry
        /// für einen VDirAttribut, bestehend aus einer Quellspalte, dem Zielattribut
        /// und den TransferStrategySettings.
        /// </summary>
        /// <param name="a_sourceColumnName"></param>
        /// <param name="a_vdirAttributeName"></param>
        public VDMappingEntry(string a_sourceColumnName, string a_vdirAttributeName, IVDTransferStrategySettings a_transferSettings)
            : this(new IVDColumn[]{new VDColumn(a_sourceColumnName)}, a_vdirAttributeName, a_transferSettings, VDMappingEntryFlags.None)
        { }

        /// <summary>
        /// The more parameterized ctor which additionally takes the entry flags
        /// </summary>
        public VDMappingEntry(string a_sourceColumnName, string a_vdirAttributeName, IVDTransferStrategySettings a_transferSettings, VDMappingEntryFlags a_flags)
            : this(new IVDColumn[] { new VDColumn(a_sourceColumnName) }, a_vdirAttributeName, a_transferSettings, a_flags)
        { }

        /// <summary>
        /// The more parameterized ctor to allow performing of IVDirColumn in addition to a column which defines the table which should be queried
        /// </summary>
        /// <param name="a_sourceColumn"></param>
        public VDMappingEntry(IVDColumn a_sourceColumn, string a_vdirAttributeName, IVDTransferStrategySettings a_transferSettings, VDMappingEntryFlags a_flags)
            : this(a_sourceColumn == null ? null : new IVDColumn[] { a_sourceColumn }, a_vdirAttributeName, a_transferSettings, a_flags)
        { }

        /// <summary>
        /// The destination is looked up by attribute name rather than created. A null source array
        /// is kept as null, as when the single-column constructor receives a null column, and the
        /// shown strategies then treat the source as missing.
        /// </summary>
        public VDMappingEntry(IVDColumn[] a_sourceColumns, string a_vdirAttributeName, IVDTransferStrategySettings a_transferSettings, VDMappingEntryFlags a_flags)
        {
            Destination = VDConfigSchema.DefaultSchema.GetAttribute(a_vdirAttributeName);
            Source = a_sourceColumns;
            TransferStrategySettings = a_transferSettings;
            Flags = a_flags;
        }

        public IVDColumn Destination { get; set; }
        public IVDColumn[] Source { get; set; }
        public IVDTransferStrategySettings TransferStrategySettings { get; set; }
        public VDMappingEntryFlags Flags { get; set; }

        #region Allgorithm-spezifische Methoden

        /// <summary>
        /// Only serialised and read back; new instances always carry 0.
        /// </summary>
        int m_version = 0;

        /// <summary>
        /// The keys "v", "d", "s", "tss" and "f" must match GetObjectData exactly, or
        /// deserialisation fails.
        /// </summary>
        internal VDMappingEntry(SerializationInfo info, StreamingContext context)
        {
            m_version = info.GetInt32("v");
            Destination = (IVDColumn)info.GetValue("d", typeof(IVDColumn));
            Source = (IVDColumn[])info.GetValue("s", typeof(IVDColumn[]));
            TransferStrategySettings = (IVDTransferStrategySettings)info.GetValue("tss", typeof(IVDTransferStrategySettings));
            Flags = (VDMappingEntryFlags)info.GetValue("f", typeof(VDMappingEntryFlags));
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("v", m_version);
            info.AddValue("d", Destination);
            info.AddValue("s", Source);
            info.AddValue("tss", TransferStrategySettings);
            info.AddValue("f", Flags);
        }

        #endregion

        #region VDConfigExport zur Novetierung des Admintools

        /// <summary>
        /// Destination, each source column and the settings are exported only when they implement
        /// IVDConfigExporter; anything else is left out without notice. Each exportable source
        /// column gets its own Source element, so two columns produce two Source elements.
        /// </summary>
        public XElement CreateConfigXml()
        {
            XElement conf = new XElement("MappingEntry");

            IVDConfigExporter dest = Destination as IVDConfigExporter;
            if (dest != null)
            {
                XElement destConfExp = new XElement("Destination");
                destConfExp.Add(dest.CreateConfigXml());
                conf.Add(destConfExp);
            }

            if (Source != null)
            {
                foreach (IVDColumn aColumn in Source)
                {
                    IVDConfigExporter source = aColumn as IVDConfigExporter;
                    if (source != null)
                    {
                        XElement sourceConfExp = new XElement("Source");
                        sourceConfExp.Add(source.CreateConfigXml());
                        conf.Add(sourceConfExp);
                    }
                }
            }

            IVDConfigExporter tss = TransferStrategySettings as IVDConfigExporter;
            if (tss != null)
            {
                conf.Add(tss.CreateConfigXml());
            }

            // Flags are written as the enum's name text, for example "None".
            conf.Add(new XElement("Flags", Flags.ToString()));

            return conf;
        }

        #endregion

    }
}
