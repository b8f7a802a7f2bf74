using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;

using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Represents a contact group that can be shown or hidden.
    /// </summary>
    public class XPContactGroupManagementItem : ATPropertyChangedBase
    {
        /// <summary>Gets the group.</summary>
        public CLSGroup Group { get; private set; }

        /// <summary>Gets a value whether whether this is a server group.</summary>
        public bool IsServerGroup { get { return Group.IsServerGroup(); } }

        /// <summary>Gets or sets whether the Group is visible.</summary>
        [ATSupportPropertyChanged(true)]
        public bool IsVisible
        {
            // Reads false until a value has been set. The constructor always sets one.
            get { return AutoGet(false); }
            set { AutoSet(value); }
        }

        /// <summary>
        /// The <see cref="ATPropertyInfo"/> for the <see cref="IsVisible"/> property.
        /// </summary>
        public static readonly ATPropertyInfo IsVisibleProperty = ATPropertyInfo.Create<XPContactGroupManagementItem>(
            (a_item => (Object)a_item.IsVisible), true);

        /// <summary>
        /// Create a new instance
        /// </summary>
        /// <param name="a_group">The contact group.</param>
        /// <param name="a_isVisible">Whether the group is visible.</param>
        public XPContactGroupManagementItem(CLSGroup a_group, bool a_isVisible)
        {
            // Group is not checked for null. IsServerGroup and ToString both dereference it.
            Group = a_group;
            IsVisible = a_isVisible;
        }

        /// <summary>
        /// Returns a readable string for the item
        /// </summary>
        /// <returns> A string describing <see cref="XPContactGroupManagementItem"/> instance.</returns>
        public override string ToString()
        {
            // Uses Group.Name, so it needs a non-null Group.
            return $"{Group.Name}: IsVisible={IsVisible}, IsServerGroup={IsServerGroup}";
        }
    }
}
