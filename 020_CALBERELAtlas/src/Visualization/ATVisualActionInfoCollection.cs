using System.Runtime.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// The collection behaves like a list, but it is addressed by ActionID ignoring case.
    /// DisplayOrder follows the order of insertion through Add.
    /// </summary>
    [CollectionDataContractAttribute()]
    public class ATVisualActionInfoCollection : List<ATVisualActionInfo>, IATVisualActionInfoCollection, IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the item with the specified key. 
        /// </summary>
        /// <value></value>
        public new ATVisualActionInfo this[string actionID]
        {
            get
            {
                return Find(delegate(ATVisualActionInfo a)
                {
                    // The lookup ignores case, so "Open" and "OPEN" are the same action. It
                    // returns null when there is no match.
                    return a.ActionID.Equals(actionID, StringComparison.InvariantCultureIgnoreCase);
                });
            }
            set
            {
                // Synchronize 
                lock (this.SyncRoot)
                {
                    // The setter replaces the first action with a matching ID, or appends one.
                    // Appending through base.Add leaves DisplayOrder unchanged, unlike Add.
                    if (this[actionID] == null) base.Add(value);
                    else base[IndexOf(this[actionID])] = value;
                }
            }
        }
            
        public object SyncRoot
        {
            get;
            private set;
        }
        
        #region Constructor(s)

        public ATVisualActionInfoCollection() 
            : base()
        {
            this.SyncRoot = new Object();
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Checks if the Collection contains the specified ActionInfo
        /// </summary>
        /// <param name="actionID">ActionID of the ActionInfo</param>
        /// <returns></returns>
        public bool Contains(string actionID)
        {
            ATVisualActionInfo info = this[actionID];
            return (info != null);
        }

        /// <summary>
        /// Adds an ActionInfo to this colection
        /// </summary>
        /// <param name="item"></param>
        public new void Add(ATVisualActionInfo item)
        {
            // DisplayOrder is overwritten with the current count. For example, a third item gets
            // 2, so any value the caller set before adding is lost.
            item.DisplayOrder = Count;
            base.Add(item);
        }

        /// <summary>
        /// Gets ActionInfo with specified menuSystemID
        /// </summary>
        /// <param name="menuSystemID"></param>
        /// <returns></returns>
        public ATVisualActionInfo GetByMenuID(int menuSystemID)
        {
            return Find(delegate(ATVisualActionInfo a)
            {
                return a.MenuSystemID == menuSystemID;
            });
        }

        /// <summary>
        /// The default action is the first one that carries a "DefaultAction" property. The
        /// property's value is not checked. Returns null if there is none.
        /// </summary>
        public ATVisualActionInfo GetDefault()
        {
            return Find(delegate(ATVisualActionInfo a)
            {
                return a.HasProperty("DefaultAction");
            });
        }

        /// <summary>
        /// Gets All ActionInfo objects in display order
        /// </summary>
        /// <returns></returns>
        public ATVisualActionInfo[] GetInDisplayOrder()
        {
            // OrderBy is a stable sort, so actions with equal DisplayOrder keep their list order.
            return this.OrderBy<ATVisualActionInfo, int>(a => a.DisplayOrder).ToArray();
        }
        #endregion        
    }
}
