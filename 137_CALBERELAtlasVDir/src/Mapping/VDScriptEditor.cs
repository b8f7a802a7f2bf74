using System;
using System.Xml.Linq;

namespace CALBEREL.Atlas.VDir.Mapping
{
    /// <summary>
    /// Implementation of an editor strategy for merging column values.
    /// </summary>
    public class VDEditTransferStrategy : IVDTransferStrategy
    {
        #region IVDTransferStrategy Members

        /// <summary>
        /// Applies specific operations ("Mapping Editor") on the source values and copies the result into the destination value.
        /// </summary>
        /// <param name="a_sourceVals">Original values</param>
        /// <param name="a_mappingEntry">Mapping information</param>
        /// <param name="a_recordNo">Record number</param>
        /// <param name="a_skipOnMissingSource"><b>True</b>, if the data shall not be transferred in case of missing original value</param>
        /// <param name="a_param">Unused</param>
        /// <param name="a_destVal">Destination value</param>
        /// <param name="a_moreValuesAvailable">Multi-values indicator</param>
        /// <param name="a_addPostRecordProzessing">Use this parameter if a post record processing is required after mapping values. Due the fact that all transfer strategies are scanned in multiple threads this is not possible inside the strategy itself.
        /// <c>AddPostRecordProzessing</c> supports it to collect such post record processes and allows any caller to execute them safely after mapping all values.</param>
        /// <returns>true, if the target value must be stored, otherwise false</returns>
        /// <exception cref="VDGeneralException">Any exception will be wrapped into an VDGeneralException and thrown.</exception>
        public bool Transfer(IVDRecord a_sourceVals, VDMappingEntry a_mappingEntry, int a_recordNo, bool a_skipOnMissingSource, object a_param, IVDValue a_destVal, ref bool a_moreValuesAvailable, AddPostRecordProzessing a_addPostRecordProzessing)
        {
            // An entry whose settings are of another type fails here with InvalidCastException,
            // before any operation runs and outside any wrapping try.
            VDEditTransferStrategySettings settings = (VDEditTransferStrategySettings)a_mappingEntry.TransferStrategySettings;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Operations run in their configured order and their outputs are joined with no
            // separator. With source "ABCDEFG", VDLeftOperation(0, 2) followed by
            // VDRightOperation(0, 2) on the same column gives "AB" + "FG" = "ABFG".
            foreach (IVDEditOperation op in settings.Operations)
            {
                string sourceValue = string.Empty;
                IVDValue sourceColumnValue = null;
                // An operation without a ColumnID, or whose column is missing from the record,
                // still runs but receives an empty string.
                if (op.ColumnID != null)
                {
                    a_sourceVals.TryGetValue(op.ColumnID, out sourceColumnValue);
                }
                // Only the first value of a multi-valued source column is used. A column with zero
                // values is treated like a missing column.
                if (sourceColumnValue != null && sourceColumnValue.ValueCount > 0)
                {
                    sourceValue = sourceColumnValue.GetStringValue(0);
                }
                // A null result from Execute appends nothing, so it counts as empty for the skip
                // check below.
                sb.AppendFormat("{0}", op.Execute(sourceValue));
            }
            // Skipping happens only when every operation produced an empty string. Without the
            // skip flag, an empty string is still stored as the destination value.
            if (a_skipOnMissingSource && sb.Length == 0)
            {
                return false;
            }
            // The destination column is assigned before the value is added, and exactly one value
            // is added per call.
            a_destVal.Column = a_mappingEntry.Destination;
            a_destVal.AddValue(sb.ToString());
            return true;
        }

        #endregion
    }

    /// <summary>
    /// This operation extracts a configurable amount of characters at a configurable position beginning from the left.
    /// </summary>
    [Serializable]
    public class VDLeftOperation : IVDEditOperation, System.Runtime.Serialization.ISerializable, IVDConfigExporter
    {
        /// <summary>
        /// Type name
        /// </summary>
        public const string OperationType = "VDLeftOperation";
        int m_version = 0;
        #region Constructor / Destructor
        /// <summary>
        /// Constructor
        /// </summary>
        public VDLeftOperation()
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_columnID">Column ID</param>
        public VDLeftOperation(object a_columnID)
        {
            this.ColumnID = a_columnID;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_columnID">Column ID</param>
        /// <param name="a_indexFromLeft">Start index</param>
        /// <param name="a_length">The number of chars to extract</param>
        public VDLeftOperation(object a_columnID, int a_indexFromLeft, int a_length)
        {
            this.ColumnID = a_columnID;
            this.IndexFromLeft = a_indexFromLeft;
            this.Length = a_length;
        }
        #endregion
        #region properties
        /// <summary>
        /// Gets or sets the start character index
        /// </summary>
        public int IndexFromLeft { get; set; }
        /// <summary>
        /// Gets or sets the range of characters to extract
        /// </summary>
        public int Length { get; set; }
        #endregion
        #region IVDEditOperation Members
        string IVDEditOperation.OperationType
        {
            get { return OperationType; }
        }

        /// <summary>
        /// Column ID (optional)
        /// </summary>
        public object ColumnID { get; set; }

        /// <summary>
        /// Executes the instruction. The referenced source value must be provided externally.
        /// </summary>
        /// <param name="a_sourceValue">Source value</param>
        /// <returns>Result</returns>
        /// <exception cref="VDGeneralException">Any exception will be wrapped into an VDGeneralException and thrown.</exception>
        public string Execute(string a_sourceValue)
        {
            try
            {
                // Null or empty input always yields an empty result, so an operation without a
                // source contributes nothing to the merged value.
                if (String.IsNullOrEmpty(a_sourceValue))
                {
                    return string.Empty;
                }
                // A negative start yields an empty result instead of an exception. A start equal
                // to the source length passes this check and also ends up empty.
                if (this.IndexFromLeft < 0 || this.IndexFromLeft > a_sourceValue.Length)
                {
                    return string.Empty;
                }
                else if (this.IndexFromLeft + this.Length > a_sourceValue.Length)
                {
                    return a_sourceValue.Substring(this.IndexFromLeft);
                }
                else
                {
                    // With "ABCDEFG", IndexFromLeft 2 and Length 3 gives "CDE".
                    return a_sourceValue.Substring(this.IndexFromLeft, this.Length);
                }
            }
            catch (Exception e)
            {
                // Any Substring failure, such as one caused by a negative Length, surfaces as
                // VDGeneralException.
                throw new VDGeneralException(e);
            }
        }
        #endregion
        #region ISerializable Members
        /// <summary>
        /// Used to streamline the object
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // These keys must match the deserialization constructor below. Renaming them makes
            // previously serialized operations unreadable.
            info.AddValue("v", m_version);
            info.AddValue("c", ColumnID);
            info.AddValue("il", this.IndexFromLeft);
            info.AddValue("l", this.Length);
        }
        /// <summary>
        /// Used to reconstruct the object from the serialized data
        /// </summary>
        internal VDLeftOperation(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // SerializationInfo throws SerializationException when a key is absent, so every key
            // written by GetObjectData is required here.
            m_version = info.GetInt32("v");
            this.ColumnID = info.GetValue("c", typeof(object));
            this.IndexFromLeft = info.GetInt32("il");
            this.Length = info.GetInt32("l");
        }
        #endregion
        #region IVDConfigExporter Members

        /// <summary>Serializes this object.</summary>
        public XElement CreateConfigXml()
        {
            // The element names must stay in step with CreateFromXml. The type attribute carries
            // OperationType.
            XElement ret = new XElement("EditOperation", new XAttribute("type", OperationType));
            ret.Add(new XElement("Version", m_version));
            ret.Add(new XElement("ColumnID", this.ColumnID));
            ret.Add(new XElement("IndexFromLeft", this.IndexFromLeft));
            ret.Add(new XElement("Length", this.Length));
            return ret;
        }
        /// <summary>Deserializes this object.</summary>
        public static IVDEditOperation CreateFromXml(XElement a_xmlConfig)
        {
            // Elements that are missing leave the defaults in place: 0 for the integers and null
            // for ColumnID. A non-numeric integer element throws FormatException from
            // Convert.ToInt32, and that exception is not wrapped.
            VDLeftOperation op = new VDLeftOperation();
            XElement settings = a_xmlConfig.Element("Version");
            if (settings != null)
            {
                op.m_version = Convert.ToInt32(settings.Value);
            }
            settings = a_xmlConfig.Element("ColumnID");
            if (settings != null)
            {
                // ColumnID always comes back as a string, whatever type it had when it was
                // exported.
                op.ColumnID = settings.Value;
            }
            settings = a_xmlConfig.Element("IndexFromLeft");
            if (settings != null)
            {
                op.IndexFromLeft = Convert.ToInt32(settings.Value);
            }
            settings = a_xmlConfig.Element("Length");
            if (settings != null)
            {
                op.Length = Convert.ToInt32(settings.Value);
            }
            return op;
        }

        #endregion
    }

    /// <summary>
    /// This operation extracts the characters between a configurable position from the left and a configurable position from the right.
    /// </summary>
    [Serializable]
    public class VDMidOperation : IVDEditOperation, System.Runtime.Serialization.ISerializable, IVDConfigExporter
    {
        /// <summary>
        /// Type name
        /// </summary>
        public const string OperationType = "VDMidOperation";
        int m_version = 0;
        #region constructor / destructor
        /// <summary>
        /// Constructor
        /// </summary>
        public VDMidOperation()
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_columnID">Column ID</param>
        public VDMidOperation(object a_columnID)
        {
            this.ColumnID = a_columnID;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_columnID">Column ID</param>
        /// <param name="a_indexFromLeft">Start index</param>
        /// <param name="a_indexFromRight">The number of characters to skip at the end</param>
        public VDMidOperation(object a_columnID, int a_indexFromLeft, int a_indexFromRight)
        {
            this.ColumnID = a_columnID;
            this.IndexFromLeft = a_indexFromLeft;
            this.IndexFromRight = a_indexFromRight;
        }
        #endregion
        #region IVDEditOperation Members
        /// <summary>
        /// Gets or sets the start character index
        /// </summary>
        public int IndexFromLeft { get; set; }
        /// <summary>
        /// Gets or sets the stop character index
        /// </summary>
        public int IndexFromRight { get; set; }
        string IVDEditOperation.OperationType
        {
            get { return OperationType; }
        }
        /// <summary>
        /// Column ID (optional)
        /// </summary>
        public object ColumnID { get; set; }

        /// <summary>
        /// Executes the instruction. The referenced source value must be provided externally.
        /// </summary>
        /// <param name="a_sourceValue">Source value</param>
        /// <returns>Result</returns>
        /// <exception cref="VDGeneralException">Any exception will be wrapped into an VDGeneralException and thrown.</exception>
        public string Execute(string a_sourceValue)
        {
            try
            {
                if (String.IsNullOrEmpty(a_sourceValue))
                {
                    return string.Empty;
                }
                // A result must keep at least two characters. With "ABCDEFG" (length 7),
                // IndexFromLeft 2 and IndexFromRight 3 give 2 + 3 + 2 = 7, which is not greater
                // than 7, so the method continues. IndexFromRight 4 gives 8, and the result is
                // empty.
                if (this.IndexFromLeft + this.IndexFromRight + 2 > a_sourceValue.Length)
                {
                    return string.Empty;
                }
                else
                {
                    // The length is the source length minus both skips: 7 - 3 - 2 = 2, so
                    // "ABCDEFG" yields "CD". Negative indices pass the check above, and
                    // Substring's exception is wrapped.
                    return a_sourceValue.Substring(this.IndexFromLeft, a_sourceValue.Length - this.IndexFromRight - this.IndexFromLeft);
                }
            }
            catch (Exception e)
            {
                throw new VDGeneralException(e);
            }
        }
        #endregion
        #region ISerializable Members
        /// <summary>
        /// Used to streamline the object
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // These keys must match the deserialization constructor. The key "ir" here holds
            // IndexFromRight.
            info.AddValue("v", m_version);
            info.AddValue("c", ColumnID);
            info.AddValue("il", this.IndexFromLeft);
            info.AddValue("ir", this.IndexFromRight);
        }
        /// <summary>
        /// Used to reconstruct the object from the serialized data
        /// </summary>
        internal VDMidOperation(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            m_version = info.GetInt32("v");
            this.ColumnID = info.GetValue("c", typeof(object));
            this.IndexFromLeft = info.GetInt32("il");
            this.IndexFromRight = info.GetInt32("ir");
        }

        #endregion
        #region IVDConfigExporter Members

        /// <summary>Serializes this object.</summary>
        public XElement CreateConfigXml()
        {
            // The element names must stay in step with CreateFromXml.
            XElement ret = new XElement("EditOperation", new XAttribute("type", OperationType));
            ret.Add(new XElement("Version", m_version));
            ret.Add(new XElement("ColumnID", this.ColumnID));
            ret.Add(new XElement("IndexFromLeft", this.IndexFromLeft));
            ret.Add(new XElement("IndexFromRight", this.IndexFromRight));
            return ret;
        }
        /// <summary>Deserializes this object.</summary>
        public static IVDEditOperation CreateFromXml(XElement a_xmlConfig)
        {
            // Missing elements keep the defaults of 0 and null. ColumnID is restored as a string.
            VDMidOperation op = new VDMidOperation();
            XElement settings = a_xmlConfig.Element("Version");
            if (settings != null)
            {
                op.m_version = Convert.ToInt32(settings.Value);
            }
            settings = a_xmlConfig.Element("ColumnID");
            if (settings != null)
            {
                op.ColumnID = settings.Value;
            }
            settings = a_xmlConfig.Element("IndexFromLeft");
            if (settings != null)
            {
                op.IndexFromLeft = Convert.ToInt32(settings.Value);
            }
            settings = a_xmlConfig.Element("IndexFromRight");
            if (settings != null)
            {
                op.IndexFromRight = Convert.ToInt32(settings.Value);
            }
            return op;
        }

        #endregion
    }

    /// <summary>
    /// This operation extracts substrings from a source value based on a regular expression formula.
    /// </summary>
    [Serializable]
    public class VDRegularExpressionOperation : IVDEditOperation, System.Runtime.Serialization.ISerializable, IVDConfigExporter
    {
        /// <summary>
        /// Type name
        /// </summary>
        public const string OperationType = "VDRegularExpressionOperation";
        int m_version = 0;
        #region Constructor / Destructor
        /// <summary>
        /// Constructor
        /// </summary>
        public VDRegularExpressionOperation()
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_columnID">Column ID</param>
        public VDRegularExpressionOperation(object a_columnID)
        {
            this.ColumnID = a_columnID;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_columnID">Column ID</param>
        /// <param name="a_pattern">Regular expression</param>
        /// <param name="a_replacement">Replacement formula</param>
        public VDRegularExpressionOperation(object a_columnID, string a_pattern, string a_replacement)
        {
            this.ColumnID = a_columnID;
            this.Pattern = a_pattern;
            this.Replacement = a_replacement;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_columnID">Column ID</param>
        /// <param name="a_pattern">Regular expression</param>
        /// <param name="a_replacement">Replacement formula</param>
        /// <param name="a_regexOptions">RegEx options</param>
        public VDRegularExpressionOperation(object a_columnID, string a_pattern, string a_replacement, System.Text.RegularExpressions.RegexOptions a_regexOptions)
        {
            this.ColumnID = a_columnID;
            this.Pattern = a_pattern;
            this.Replacement = a_replacement;
            this.Options = a_regexOptions;
        }
        #endregion
        #region properties
        /// <summary>
        /// Gets or sets the regular expression
        /// </summary>
        public string Pattern { get; set; }
        /// <summary>
        /// Gets or sets the replacement instruction
        /// </summary>
        public string Replacement { get; set; }
        /// <summary>
        /// Gets or sets the regex options
        /// </summary>
        public System.Text.RegularExpressions.RegexOptions Options { get; set; }
        #endregion
        #region IVDEditOperation Members
        string IVDEditOperation.OperationType
        {
            get { return OperationType; }
        }

        /// <summary>
        /// Column ID (optional)
        /// </summary>
        public object ColumnID { get; set; }

        /// <summary>
        /// Executes the instruction. The referenced source value must be provided externally.
        /// </summary>
        /// <param name="a_sourceValue">Source value</param>
        /// <returns>Result</returns>
        /// <exception cref="VDGeneralException">Any exception will be wrapped into an VDGeneralException and thrown.</exception>
        public string Execute(string a_sourceValue)
        {
            // This check sits outside the try, so null or empty input returns empty without
            // passing through the wrapper.
            if (String.IsNullOrEmpty(a_sourceValue))
            {
                return string.Empty;
            }
            try
            {
                // Regex.Replace returns the input unchanged when nothing matches. Replacement may
                // use group references: pattern "(\d+)-(\d+)" with replacement "$2$1" turns
                // "12-34" into "3412". A null Pattern or an invalid pattern throws, and the
                // exception is wrapped.
                return System.Text.RegularExpressions.Regex.Replace(a_sourceValue, this.Pattern, this.Replacement, this.Options);
            }
            catch (Exception e)
            {
                throw new VDGeneralException(e);
            }
        }
        #endregion
        #region ISerializable Members
        /// <summary>
        /// Used to streamline the object
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // These keys must match the deserialization constructor below.
            info.AddValue("v", m_version);
            info.AddValue("c", this.ColumnID);
            info.AddValue("p", this.Pattern);
            info.AddValue("r", this.Replacement);
        }
        /// <summary>
        /// Used to reconstruct the object from the serialized data
        /// </summary>
        internal VDRegularExpressionOperation(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            m_version = info.GetInt32("v");
            this.ColumnID = info.GetValue("c", typeof(object));
            // Pattern and Replacement are read with GetString, so a null value stored by
            // GetObjectData comes back as null.
            this.Pattern = info.GetString("p");
            this.Replacement = info.GetString("r");
        }
        #endregion
        #region IVDConfigExporter Members

        /// <summary>Serializes this object.</summary>
        public XElement CreateConfigXml()
        {
            // The element names must stay in step with CreateFromXml.
            XElement ret = new XElement("EditOperation", new XAttribute("type", OperationType));
            ret.Add(new XElement("Version", m_version));
            ret.Add(new XElement("ColumnID", this.ColumnID));
            ret.Add(new XElement("Pattern", this.Pattern));
            ret.Add(new XElement("Replacement", this.Replacement));
            return ret;
        }
        /// <summary>Deserializes this object.</summary>
        public static IVDEditOperation CreateFromXml(XElement a_xmlConfig)
        {
            // Missing elements leave Pattern and Replacement null. ColumnID is restored as a
            // string.
            VDRegularExpressionOperation op = new VDRegularExpressionOperation();
            XElement settings = a_xmlConfig.Element("Version");
            if (settings != null)
            {
                op.m_version = Convert.ToInt32(settings.Value);
            }
            settings = a_xmlConfig.Element("ColumnID");
            if (settings != null)
            {
                op.ColumnID = settings.Value;
            }
            settings = a_xmlConfig.Element("Pattern");
            if (settings != null)
            {
                op.Pattern = settings.Value;
            }
            settings = a_xmlConfig.Element("Replacement");
            if (settings != null)
            {
                op.Replacement = settings.Value;
            }
            return op;
        }

        #endregion
    }

    /// <summary>
    /// This operation extracts a configurable amount of characters at a configurable position beginning from the right.
    /// </summary>
    [Serializable]
    public class VDRightOperation : IVDEditOperation, System.Runtime.Serialization.ISerializable, IVDConfigExporter
    {
        /// <summary>
        /// Type name
        /// </summary>
        public const string OperationType = "VDRightOperation";
        int m_version = 0;
        #region constructor / destructor
        /// <summary>
        /// Constructor
        /// </summary>
        public VDRightOperation()
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_columnID">Column ID</param>
        public VDRightOperation(object a_columnID)
        {
            this.ColumnID = a_columnID;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_columnID">Column ID</param>
        /// <param name="a_indexFromRight">Start index</param>
        /// <param name="a_length">The number of chars to extract</param>
        public VDRightOperation(object a_columnID, int a_indexFromRight, int a_length)
        {
            this.ColumnID = a_columnID;
            this.IndexFromRight = a_indexFromRight;
            this.Length = a_length;
        }
        #endregion
        #region properties
        /// <summary>
        /// Gets or sets the start character index
        /// </summary>
        public int IndexFromRight { get; set; }
        /// <summary>
        /// Gets or sets the range of characters to extract
        /// </summary>
        public int Length { get; set; }
        #endregion
        #region IVDEditOperation Members
        string IVDEditOperation.OperationType
        {
            get { return OperationType; }
        }
        /// <summary>
        /// Column ID (optional)
        /// </summary>
        public object ColumnID { get; set; }

        /// <summary>
        /// Executes the instruction. The referenced source value must be provided externally.
        /// </summary>
        /// <param name="a_sourceValue">Source value</param>
        /// <returns>Result</returns>
        /// <exception cref="VDGeneralException">Any exception will be wrapped into an VDGeneralException and thrown.</exception>
        public string Execute(string a_sourceValue)
        {
            try
            {
                if (String.IsNullOrEmpty(a_sourceValue))
                {
                    return string.Empty;
                }
                // IndexFromRight counts the characters skipped at the end. A negative value, or
                // one beyond the length, yields an empty result.
                if (this.IndexFromRight < 0 || this.IndexFromRight > a_sourceValue.Length)
                {
                    return string.Empty;
                }
                else if (this.IndexFromRight + this.Length > a_sourceValue.Length)
                {
                    return a_sourceValue.Substring(0, a_sourceValue.Length - this.IndexFromRight);
                }
                else
                {
                    // The start is 7 - 1 - 3 = 3 for "ABCDEFG" with IndexFromRight 1 and Length 3,
                    // which yields "DEF".
                    return a_sourceValue.Substring(a_sourceValue.Length - this.IndexFromRight - this.Length, this.Length);
                }
            }
            catch (Exception e)
            {
                throw new VDGeneralException(e);
            }
        }
        #endregion
        #region ISerializable Members
        /// <summary>
        /// Used to streamline the object
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // These keys must match the deserialization constructor. The key "ir" here holds
            // IndexFromRight.
            info.AddValue("v", m_version);
            info.AddValue("c", ColumnID);
            info.AddValue("ir", this.IndexFromRight);
            info.AddValue("l", this.Length);
        }
        /// <summary>
        /// Used to reconstruct the object from the serialized data
        /// </summary>
        internal VDRightOperation(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            m_version = info.GetInt32("v");
            this.ColumnID = info.GetValue("c", typeof(object));
            this.IndexFromRight = info.GetInt32("ir");
            this.Length = info.GetInt32("l");
        }
        #endregion
        #region IVDConfigExporter Members

        /// <summary>Serializes this object.</summary>
        public XElement CreateConfigXml()
        {
            // The element names must stay in step with CreateFromXml.
            XElement ret = new XElement("EditOperation", new XAttribute("type", OperationType));
            ret.Add(new XElement("Version", m_version));
            ret.Add(new XElement("ColumnID", this.ColumnID));
            ret.Add(new XElement("IndexFromRight", this.IndexFromRight));
            ret.Add(new XElement("Length", this.Length));
            return ret;
        }
        /// <summary>Deserializes this object.</summary>
        public static IVDEditOperation CreateFromXml(XElement a_xmlConfig)
        {
            // Missing elements keep the defaults of 0 and null. ColumnID is restored as a string.
            VDRightOperation op = new VDRightOperation();
            XElement settings = a_xmlConfig.Element("Version");
            if (settings != null)
            {
                op.m_version = Convert.ToInt32(settings.Value);
            }
            settings = a_xmlConfig.Element("ColumnID");
            if (settings != null)
            {
                op.ColumnID = settings.Value;
            }
            settings = a_xmlConfig.Element("IndexFromRight");
            if (settings != null)
            {
                op.IndexFromRight = Convert.ToInt32(settings.Value);
            }
            settings = a_xmlConfig.Element("Length");
            if (settings != null)
            {
                op.Length = Convert.ToInt32(settings.Value);
            }
            return op;
        }

        #endregion
    }

    /// <summary>
    /// This operation splits a source value into parts based on a specified set of delimiter characters.
    /// </summary>
    [Serializable]
    public class VDSplitOperation : IVDEditOperation, System.Runtime.Serialization.ISerializable, IVDConfigExporter
    {
        /// <summary>
        /// Type name
        /// </summary>
        public const string OperationType = "VDSplitOperation";
        int m_version = 0;
        #region Constructor / Destructor
        /// <summary>
        /// Constructor
        /// </summary>
        public VDSplitOperation()
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_columnID">Column ID</param>
        public VDSplitOperation(object a_columnID)
        {
            this.ColumnID = a_columnID;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_columnID">Column ID</param>
        /// <param name="a_separator">Set of one or more delimitating chars</param>
        /// <param name="a_substringIndex">The starting point information of the separated substring</param>
        public VDSplitOperation(object a_columnID, char[] a_separator, int a_substringIndex)
        {
            this.ColumnID = a_columnID;
            this.Separator = a_separator;
            this.SubstringIndex = a_substringIndex;
        }
        #endregion
        #region properties
        /// <summary>
        /// Gets or sets the delimiter characters
        /// </summary>
        public char[] Separator { get; set; }
        /// <summary>
        /// Gets or set the start index
        /// </summary>
        public int SubstringIndex { get; set; }
        #endregion
        #region IVDEditOperation Members
        string IVDEditOperation.OperationType
        {
            get { return OperationType; }
        }

        /// <summary>
        /// Column ID (optional)
        /// </summary>
        public object ColumnID { get; set; }

        /// <summary>
        /// Executes the instruction. The referenced source value must be provided externally.
        /// </summary>
        /// <param name="a_sourceValue">Source value</param>
        /// <returns>Result</returns>
        /// <exception cref="VDGeneralException">Any exception will be wrapped into an VDGeneralException and thrown.</exception>
        public string Execute(string a_sourceValue)
        {
            try
            {
                if (String.IsNullOrEmpty(a_sourceValue))
                {
                    return string.Empty;
                }
                // Split is called without options, so empty entries are kept: "a;b;;c" split on
                // ';' gives "a", "b", "", "c". A null or empty Separator makes String.Split break
                // on white space.
                string[] strings = a_sourceValue.Split(this.Separator);
                // An index outside the parts yields an empty result. With four parts,
                // SubstringIndex 3 returns "c" and SubstringIndex 4 returns an empty string.
                if ((this.SubstringIndex < 0) || (strings.Length < this.SubstringIndex + 1))
                {
                    return string.Empty;
                }
                return strings[this.SubstringIndex];
            }
            catch (Exception e)
            {
                throw new VDGeneralException(e);
            }
        }
        #endregion
        #region ISerializable Members
        /// <summary>
        /// Used to streamline the object
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("v", m_version);
            info.AddValue("c", ColumnID);
            // The separator set is stored as a string and rebuilt with ToCharArray, which keeps
            // the order of the characters and any duplicates.
            info.AddValue("s", new string(Separator));
            info.AddValue("si", this.SubstringIndex);
        }
        /// <summary>
        /// Used to reconstruct the object from the serialized data
        /// </summary>
        internal VDSplitOperation(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // These keys must match GetObjectData above.
            m_version = info.GetInt32("v");
            this.ColumnID = info.GetValue("c", typeof(object));
            this.Separator = info.GetString("s").ToCharArray();
            this.SubstringIndex = info.GetInt32("si");
        }
        #endregion
        #region IVDConfigExporter Members

        /// <summary>Serializes this object.</summary>
        public XElement CreateConfigXml()
        {
            // The element names must stay in step with CreateFromXml.
            XElement ret = new XElement("EditOperation", new XAttribute("type", OperationType));
            ret.Add(new XElement("Version", m_version));
            ret.Add(new XElement("ColumnID", this.ColumnID));
            ret.Add(new XElement("Separator", new string(Separator)));
            ret.Add(new XElement("SubstringIndex", this.SubstringIndex));
            return ret;
        }
        /// <summary>Deserializes this object.</summary>
        public static IVDEditOperation CreateFromXml(XElement a_xmlConfig)
        {
            // A missing Separator element leaves Separator null, and Execute then splits on white
            // space. ColumnID is restored as a string.
            VDSplitOperation op = new VDSplitOperation();
            XElement settings = a_xmlConfig.Element("Version");
            if (settings != null)
            {
                op.m_version = Convert.ToInt32(settings.Value);
            }
            settings = a_xmlConfig.Element("ColumnID");
            if (settings != null)
            {
                op.ColumnID = settings.Value;
            }
            settings = a_xmlConfig.Element("Separator");
            if (settings != null)
            {
                op.Separator = settings.Value.ToCharArray();
            }
            settings = a_xmlConfig.Element("SubstringIndex");
            if (settings != null)
            {
                op.SubstringIndex = Convert.ToInt32(settings.Value);
            }
            return op;
        }

        #endregion
    }
}
