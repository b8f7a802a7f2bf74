/*
 * Settings for the script transfer strategy. They hold the user's C# source for a Transfer
 * function, and the assembly name and script manager used when it runs. TransfererClassSourceCode
 * and DefaultTransferFunctionSourceCode are two halves of one partial class, ScriptTransferer. The
 * fixed half exposes GetScriptTransferDelegate, which wraps InternalTransfer, and InternalTransfer
 * forwards to the user's static Transfer. Only the version and the source code persist, in binary
 * ("v", "cfsc") and XML form. ScriptAssemblyName and ScriptManager are not saved and must be set
 * again after loading.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using System.Xml.Linq;

using System.Collections.Specialized;

namespace CALBEREL.Atlas.VDir.Mapping
{
    [Serializable]
    public class VDScriptTransferStrategySettings : IVDTransferStrategySettings, ISerializable, IVDConfigExporter
    {
        public const string StrategyType = "VDScriptTransferStrategy";

        /// <summary>
        /// These names match the method and class declared in TransfererClassSourceCode; changing
        /// one without the other makes them disagree.
        /// </summary>
        public const string GetDelegateMethodName = "GetScriptTransferDelegate";
        public const string TransfererClassName = "ScriptTransferer";

        /// <summary>
        /// The fixed half derives from MarshalByRefObject and returns a ScriptTransferDelegate. It
        /// compiles only if the user half defines a static Transfer that takes
        /// Dictionary&lt;string, StringCollection&gt; and returns StringCollection.
        /// </summary>
        public const string TransfererClassSourceCode =
@"
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using CALBEREL.Atlas.VDir.Mapping;

public partial class ScriptTransferer : MarshalByRefObject
{
    public static ScriptTransferDelegate GetScriptTransferDelegate()
    {
        return new ScriptTransferDelegate(InternalTransfer);
    }

    public static StringCollection InternalTransfer(Dictionary<string, StringCollection> a_sourceColumns)
    {
        return Transfer(a_sourceColumns);
    }
}";
        /// <summary>
        /// For each column, the default produces one string of the form "name:value value ". For
        /// example, {"A": ["x","y"]} gives "A:x y ", including the trailing space.
        /// </summary>
        public const string DefaultTransferFunctionSourceCode = 
@"using System;
using System.Collections.Generic;
using System.Collections.Specialized;

public partial class ScriptTransferer
{
    /// <summary>
    /// The following code example shows how to enumerate selected 
    /// columns and their values using the KeyValuePair structure.
    /// </summary>
    /// <param name=""a_sourceColumns"">
    /// Each element of this dictionary consist of selected column name
    /// and its value (or values if current datasource is a databases
    /// with multiple value columns).
    /// </param>
    public static StringCollection Transfer(Dictionary<string, StringCollection> a_sourceColumns)
    {
        StringCollection result = new StringCollection();
        foreach (KeyValuePair<string, StringCollection> sourceColumn in a_sourceColumns)
        {
            string columnName = sourceColumn.Key;
            string columnValues = string.Empty;
            foreach (string columnValue in sourceColumn.Value)
            {
                columnValues += string.Format(""{0} "", columnValue);
            }
            result.Add(string.Format(""{0}:{1}"", columnName, columnValues));
        }
        return result;
    }
}";
        int m_version;

        /// <summary>
        /// New settings start with the default source, so IsUserCode returns false for them.
        /// </summary>
        public VDScriptTransferStrategySettings()
            : this(DefaultTransferFunctionSourceCode)
        {
        }

        public VDScriptTransferStrategySettings(string a_transferFunctionSourceCode)
        {
            TransferFunctionSourceCode = a_transferFunctionSourceCode;
        }

        public string ScriptAssemblyName { get; set; }

        public string TransferFunctionSourceCode { get; set; }

        public VDScriptManager ScriptManager { get; set; }

        #region IVDTransferStrategySettings Members

        string IVDTransferStrategySettings.StrategyType
        {
            get { return StrategyType; }
        }

        #endregion

        #region Serializable
        /// <summary>
        /// Only the version and the source code are restored; ScriptAssemblyName and ScriptManager
        /// stay null.
        /// </summary>
        internal VDScriptTransferStrategySettings(SerializationInfo info, StreamingContext context)
        {
            m_version = info.GetInt32("v");
            TransferFunctionSourceCode = info.GetString("cfsc");
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("v", m_version);
            info.AddValue("cfsc", TransferFunctionSourceCode);
        }
        #endregion
        #region IVDConfigExporter Members

        public XElement CreateConfigXml()
        {
            XElement elem = new XElement("TransferStrategySettings", new XAttribute("type", StrategyType));
            elem.Add(new XElement("Version", m_version));
            elem.Add(new XElement("TransferFunctionSourceCode", TransferFunctionSourceCode));
            return elem;
        }

        public static IVDTransferStrategySettings CreateFromXml(XElement a_xmlConfig)
        {
            // Starts from the default source, so a missing TransferFunctionSourceCode element
            // keeps the default code.
            VDScriptTransferStrategySettings result = new VDScriptTransferStrategySettings();

            XElement elem = a_xmlConfig.Element("Version");
            if (elem != null)
            {
                result.m_version = Convert.ToInt32(elem.Value);
            }

            elem = a_xmlConfig.Element("TransferFunctionSourceCode");
            if (elem != null)
            {
                result.TransferFunctionSourceCode = elem.Value;
            }

            return result;
        }
        #endregion

        /// <summary>
        /// The comparison is an exact string match, so any edit of the default text, even
        /// whitespace, counts as user code.
        /// </summary>
        public bool IsUserCode()
        {
            if (string.IsNullOrEmpty(TransferFunctionSourceCode))
                return false;
            else if (TransferFunctionSourceCode == DefaultTransferFunctionSourceCode
                || TransferFunctionSourceCode == TransfererClassSourceCode)
                return false;
            else
                return true;
        }
    }
}
