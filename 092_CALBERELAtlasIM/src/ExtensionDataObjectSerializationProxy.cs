/*
 * Resolve the problem that ExtensionDataObject lost its data when the object is transferred via .Net Remoting. 
 */

using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;

namespace CALBEREL.Atlas.IM
{
    /*
     * Resolve the problem that ExtensionDataObject lost its data when the object is transferred via .Net Remoting. 
     */
    [Serializable]
    public struct ExtensionDataObjectSerializationProxy : ISerializable
    {
        #region Implicit Operators
        /// <summary>
        /// These implicit conversions let a field of this struct type sit behind a property typed
        /// ExtensionDataObject, as IMAttachment.ExtensionData does, with no explicit wrapping at
        /// either end.
        /// </summary>
        public static implicit operator ExtensionDataObjectSerializationProxy(ExtensionDataObject a_data)
        {
            return new ExtensionDataObjectSerializationProxy(a_data);
        }

        public static implicit operator ExtensionDataObject(ExtensionDataObjectSerializationProxy a_proxy)
        {
            return a_proxy.ExtensionData;
        }
        #endregion
        #region Member Variables
        /// <summary>
        /// A null field is how missing extension data is represented, in both
        /// default(ExtensionDataObjectSerializationProxy) and a deserialized instance.
        /// </summary>
        private readonly ExtensionDataObject m_extensionDataField;
        #endregion
        #region Properties
        public ExtensionDataObject ExtensionData
        {
            get { return m_extensionDataField; }
        }
        #endregion
        #region Construction
        public ExtensionDataObjectSerializationProxy(ExtensionDataObject a_extensionData)
        {
            m_extensionDataField = a_extensionData;
        }
        #endregion
        #region ISerializable Members
        /// <summary>
        /// The deserialization constructor reads back the XML string that GetObjectData stored
        /// under the "ExtensionData" key. A null or empty string means there was no extension data.
        /// </summary>
        public ExtensionDataObjectSerializationProxy(SerializationInfo a_info, StreamingContext a_context)
        {
            string data = (string)a_info.GetValue("ExtensionData", typeof(string));
            if (!string.IsNullOrEmpty(data))
            {
                // The contract proxy declares no data members, so DataContractSerializer keeps
                // every element it reads in the proxy's ExtensionData. That captured object
                // becomes this struct's value.
                var value = DataContractSerializerHelper.LoadFromXML<ExtensionDataObjectSerializationContractProxy>(data);
                this.m_extensionDataField = ((value == null) ? null : value.ExtensionData);
            }
            else
            {
                this.m_extensionDataField = null;
            }
        }

        /// <summary>
        /// The XML string is stored under the key "ExtensionData", and the deserialization
        /// constructor reads that same key. Renaming the key on only one side makes the reader find
        /// no value.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo a_info, StreamingContext a_context)
        {
            if (this.ExtensionData != null)
            {
                // The ExtensionDataObject is wrapped in an IExtensibleDataObject so that
                // DataContractSerializer writes its unknown members out as XML elements.
                ExtensionDataObjectSerializationContractProxy proxy = new ExtensionDataObjectSerializationContractProxy { ExtensionData = ExtensionData, };

                var data = DataContractSerializerHelper.GetXml(proxy);
                a_info.AddValue("ExtensionData", data);
            }
            else
            {
                // A null entry is still added under the key, so that GetValue in the
                // deserialization constructor finds it and sees null.
                a_info.AddValue("ExtensionData", null);
            }
        }
        #endregion
        #region ExtensionDataObjectSerializationContractProxy
        /// <summary>
        /// The contract name and the empty namespace fix the root element of the stored XML.
        /// Writing and reading both use this type, so the two sides match.
        /// </summary>
        [DataContract(Name = "ExtensionData", Namespace = "")]
        sealed class ExtensionDataObjectSerializationContractProxy : IExtensibleDataObject
        {
            #region Implement IExtensibleDataObject Members
            private ExtensionDataObject m_extensionDataField;

            public ExtensionDataObject ExtensionData
            {
                get { return this.m_extensionDataField; }
                set { this.m_extensionDataField = value; }
            }
            #endregion
        }
        #endregion
    }
}
