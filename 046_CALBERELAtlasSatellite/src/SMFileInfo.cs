/*
 * Describes one file on a satellite by component, name, path and creation time, as a data
 * contract. GetAllLogFiles returns a list of these.
 */
namespace CALBEREL.Atlas.Satellite
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class SMFileInfo : IExtensibleDataObject
    {
        [DataMember] public string ComponentName { get; private set; }
        [DataMember] public string FileName { get; private set; }
        [DataMember] public string FilePath { get; private set; }
        [DataMember] public DateTime CreationTime { get; private set; }

        public SMFileInfo(string a_componentName,
            string a_fileName,
            string a_filePath,
            DateTime a_creationTime)
        {
            // Null component name, file name or path throws ArgumentNullException. The
            // DataContractSerializer does not run constructors, so deserialized instances skip
            // these checks.
            ComponentName = a_componentName ?? throw new ArgumentNullException(nameof(a_componentName));
            FileName = a_fileName ?? throw new ArgumentNullException(nameof(a_fileName));
            FilePath = a_filePath ?? throw new ArgumentNullException(nameof(a_filePath));
            CreationTime = a_creationTime;
        }

        /// <summary>
        /// Prints one "Label: value" pair per line. CreationTime is formatted with the current
        /// culture.
        /// </summary>
        public override string ToString()
        {
            return "ComponentName: " + ComponentName + Environment.NewLine +
                   "FileName: " + FileName + Environment.NewLine +
                   "FilePath: " + FilePath + Environment.NewLine +
                   $"CreationTime: {CreationTime}";
        }

        #region Implementation of IExtensibleDataObject

        /// <summary>
        /// Holds members sent by a peer that this class does not declare, so they survive a round
        /// trip.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        #endregion
    }
}
