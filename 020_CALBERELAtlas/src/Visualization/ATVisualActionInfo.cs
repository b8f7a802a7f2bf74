using System.Runtime.Serialization;
using System;


namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Only members marked DataMember travel over the wire. ExtensionData keeps unknown members
    /// when an object passes through a newer or older contract.
    /// </summary>
    [DataContract]
    public class ATVisualActionInfo : IATVisualActionInfo, IExtensibleDataObject
    {
        /// <summary>
        /// Defines a name that is unique over all actionmanagers and
        /// will be used in the clientside menu-tree
        /// </summary>
        [DataMember]
        public string ActionID { get; private set; }

        /// <summary>
        /// Name of action, will be used in context menu, menu bar and toolbar
        /// </summary>
        [DataMember]
        public string DisplayName { get; set; }

        /// <summary>
        /// Order of actions in context menu, menu bar and toolbar
        /// </summary>
        [DataMember]
        public int DisplayOrder { get; set; }

        /// <summary>
        /// Gets or sets the extension data object that contains data that is not recognized as belonging to the data contract.
        /// </summary>
        /// <returns>The extension data object.</returns>
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Id (see CALBEREL.AtlasMenuSystem.IDs) of this menu action. Workflow Actions (AtlasServer.Workflow) all have MenuSystemID "6"
        /// Refresh (ObjTree) has MenuSystemID "7"
        /// </summary>
        [DataMember]
        public int MenuSystemID { get; set; }

        /// <summary>
        /// All additional informations'
        /// </summary>
        [DataMember]
        public ATVisualActionInfoPropertyCollection Properties { get; private set; }
        
        /// <summary>
        /// Text that will shown as tooltip if mouse hower over toolbar button
        /// </summary>
        [DataMember]
        public string ToolTip { get; set; }

        /// <summary>
        /// If this property is set to true, the client has to call GetActionInfo before it creates the menu
        /// for this object to refresh the ActionInfo
        /// </summary>
        [DataMember]
        public bool UpdateActionInfoBeforeDisplay { get; set; }

        /// <summary>
        /// Creates new ActionInfo object
        /// </summary>
        /// <param name="actionID">Defines a name that is unique over all actionmanagers and will be used in the clientside menu-tree</param>
        /// <param name="displayName">Name of action, will be used in context menu, menu bar and toolbar</param>
        public ATVisualActionInfo(string actionID, string displayName)
        {
            // Both the ID and the display name are required. ActionInfoCollection compares
            // ActionID without a null check, so a null value here would fail later.
            if (actionID == null || displayName == null)
                throw new ArgumentNullException();

            this.ActionID = actionID;
            this.DisplayName = displayName;
            this.Properties = new ATVisualActionInfoPropertyCollection();
            // Properties is created here and has a private setter, so the SyncRoot used by the
            // property methods is always available after construction.
            this.UpdateActionInfoBeforeDisplay = false;
        }
        
        /// <summary>
        /// Adds new property
        /// </summary>
        /// <param name="key">Property name</param>
        /// <param name="value">Property value</param>
        public void AddProperty(string key, object value)
        {
            // Null keys and null values are both refused. Assigning to an existing key replaces
            // its value instead of throwing.
            if(key == null || value == null)throw new ArgumentNullException();

            // Every property access takes the collection's SyncRoot, so concurrent add, clear, get
            // and check calls do not interleave.
            lock (this.Properties.SyncRoot)
            {
                this.Properties[key] = value;
            }
        }

        /// <summary>
        /// Clear Properties
        /// </summary>
        public void ClearProperties()
        {
            lock (this.Properties.SyncRoot)
            {
                this.Properties.Clear();
            }
        }

        /// <summary>
        /// Gets property corresponding to key
        /// </summary>
        /// <param name="key">Key of property</param>
        /// <returns>Corresponding value</returns>
        public object GetProperty(string key)
        {
            lock (Properties.SyncRoot)
            {
                // This reads through the collection's indexer. What it returns for a missing key
                // depends on ATVisualActionInfoPropertyCollection, so check with HasProperty
                // first.
                return Properties[key];
            }
        }
        /// <summary>
        /// Checks if property key exists 
        /// </summary>
        /// <param name="key">Key of property</param>
        /// <returns>True if key exists</returns>
        public bool HasProperty(string key)
        {
            lock (this.Properties.SyncRoot)
            {
                return Properties.ContainsKey(key);
            }
        }     
    }
}
