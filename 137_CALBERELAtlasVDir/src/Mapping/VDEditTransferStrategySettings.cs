/*
 * Holds an ordered array of edit operations for the edit transfer strategy and persists it. Binary
 * serialization stores the array itself under the key "o". XML export writes a
 * "TransferStrategySettings" element with type "VDEditTransferStrategy", a Version child and one
 * child for each operation that can export itself. CreateFromXml reverses this by passing each
 * EditOperation element's type attribute to a switch, which calls the matching operation class's
 * CreateFromXml. HasConstantOperations and IsEmpty only inspect the array.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace CALBEREL.Atlas.VDir.Mapping
{
    [Serializable]
    public class VDEditTransferStrategySettings 
        : IVDTransferStrategySettings, ISerializable, IVDConfigExporter
    {
        public const string StrategyType = "VDEditTransferStrategy";

        int m_version;

        public VDEditTransferStrategySettings()
        { }

        public VDEditTransferStrategySettings(IVDEditOperation[] a_operations)
        {
            Operations = a_operations;
        }

        public IVDEditOperation[] Operations { get; set; }

        #region IVDTransferStrategySettings Members

        string IVDTransferStrategySettings.StrategyType
        {
            get { return StrategyType; }
        }

        #endregion

        #region Serializable
        internal VDEditTransferStrategySettings(SerializationInfo info, StreamingContext context)
        {
            m_version = info.GetInt32("v");
            // The stored array is read back as one object, so each element's type must be
            // serializable.
            Operations = (IVDEditOperation[])info.GetValue("o", typeof(IVDEditOperation[]));
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("v", m_version);
            info.AddValue("o", Operations);
        }
        #endregion
        #region IVDConfigExporter Members

        public XElement CreateConfigXml()
        {
            XElement elem = new XElement("TransferStrategySettings", new XAttribute("type", StrategyType));
            elem.Add(new XElement("Version", m_version));
            // Operations must be non-null here; an empty array yields only the Version child.
            // Operations that do not implement IVDConfigExporter are left out of the XML, so they
            // are lost after an export and re-import.
            foreach (IVDEditOperation operation in Operations)
            {
                IVDConfigExporter exporter = operation as IVDConfigExporter;
                if (exporter != null)
                {
                    elem.Add(exporter.CreateConfigXml());
                }
            }
            return elem;
        }

        public static IVDTransferStrategySettings CreateFromXml(XElement a_xmlConfig)
        {
            VDEditTransferStrategySettings result = new VDEditTransferStrategySettings();

            XElement elem = a_xmlConfig.Element("Version");
            if (elem != null)
            {
                result.m_version = Convert.ToInt32(elem.Value);
            }

            List<IVDEditOperation> operations = new List<IVDEditOperation>();
            // Descendants also finds nested EditOperation elements. An unknown type is left out
            // of the array.
            foreach (XElement operationConfig in a_xmlConfig.Descendants("EditOperation"))
            {
                // EditOperation elements without a type attribute are skipped.
                XAttribute attribute = operationConfig.Attribute("type");
                if (attribute != null)
                {
                    IVDEditOperation operation = CreateVDEditOperationFromXml(attribute.Value, operationConfig);
                    if (operation != null)
                    {
                        operations.Add(operation);
                    }
                }
            }
            // After CreateFromXml, Operations is never null, though it may be empty.
            result.Operations = operations.ToArray();

            return result;
        }

        /// <summary>
        /// Each case compares against the OperationType constant of one class, so these constants
        /// must stay distinct. A null return tells the caller to drop the element.
        /// </summary>
        static IVDEditOperation CreateVDEditOperationFromXml(string a_operationType, XElement a_operationConfig)
        {
            switch (a_operationType)
            {
                case VDCopyOperation.OperationType:
                    return VDCopyOperation.CreateFromXml(a_operationConfig);
                case VDMidOperation.OperationType:
                    return VDMidOperation.CreateFromXml(a_operationConfig);
                case VDLeftOperation.OperationType:
                    return VDLeftOperation.CreateFromXml(a_operationConfig);
                case VDRightOperation.OperationType:
                    return VDRightOperation.CreateFromXml(a_operationConfig);
                case VDSplitOperation.OperationType:
                    return VDSplitOperation.CreateFromXml(a_operationConfig);
                case VDRegularExpressionOperation.OperationType:
                    return VDRegularExpressionOperation.CreateFromXml(a_operationConfig);
                case VDConstantOperation.OperationType:
                    return VDConstantOperation.CreateFromXml(a_operationConfig);
            }
            // unknown operation
            return null;
        }
        #endregion

        public bool HasConstantOperations()
        {
            if (Operations == null || Operations.Length == 0) 
                return false;
            // Array.Find returns only the first constant operation. For example, [Copy,
            // Constant(""), Constant("x")] gives false, because only the empty first constant is
            // checked.
            var constOperation = Array.Find(Operations, op => op.OperationType == VDConstantOperation.OperationType);
            return (constOperation != null && !string.IsNullOrEmpty((constOperation as VDConstantOperation).Constant));
        }

        public bool IsEmpty()
        {
            // Returns true only for a null or zero-length array; for such an array
            // HasConstantOperations already returns false.
            return (Operations == null || Operations.Length == 0) && !HasConstantOperations();
        }
    }
}
