using System;
using System.Collections.Specialized;
using System.ComponentModel;

namespace CALBEREL.Atlas.Model
{
    /// <summary>
    /// This event object contains information about the collection item that has  
    /// been changed or removed. The implementor of RCInformation can use this object  
    /// to check the scope of the synchronization.  
    /// So when you insert more than one item into the collection and you catch the  
    /// event, you must create for each ATCollectionObserverEventArgs an instance and store  
    /// the information about the collection, the item, and the information about  
    /// whether the event was to add or to remove. When you know the scope of the synchronization  
    /// then you can handle more detailled. This means you can check all collection and properties  
    /// and synchronize the AMView.RCList object. For all objects, you have information about  
    /// the type of synchronization needed (Added, Remove).  
    /// </summary>  
    /// <typeparam name="TCollection"></typeparam> 
    /// <typeparam name="TCollectionItem"></typeparam> 
    public class ATCollectionObserverEventArgs<TCollection, TCollectionItem>: EventArgs
      where TCollection: class, INotifyPropertyChanged, INotifyCollectionChanged
    {
        /// <summary>  
        /// Create a new instance of this class.  
        /// </summary>  
        /// <param name="a_collection"></param>  
        public ATCollectionObserverEventArgs(TCollection a_collection, TCollectionItem a_item, NotifyCollectionChangedAction a_action)
        {
            // Properties are assigned before validation, so the check reads the Action property.
            this.Collection = a_collection;
            Item = a_item;
            Action = a_action;

            // Only Add and Remove are accepted; Replace, Move and Reset throw. A change involving
            // several items needs one instance per item.
            if (Action != NotifyCollectionChangedAction.Add && Action != NotifyCollectionChangedAction.Remove)
                throw new ArgumentOutOfRangeException("a_action");
        }

        /// <summary> Geänderte Value Variable. </summary>
        public TCollection Collection { get; private set; }
        public TCollectionItem Item { get; private set; }
        /// <summary>
        /// Unlike the other properties, Action has a public setter. The Add/Remove rule is enforced
        /// only in the constructor, so a later assignment can set any value.
        /// </summary>
        public NotifyCollectionChangedAction Action { get; set; }
        public string Trace()
        {
            // Item is formatted with its ToString; a null item prints as empty text.
            return string.Format("ATCollectionObserverEventArgs({0}): {1}", Action, Item);
        }
    }
}
