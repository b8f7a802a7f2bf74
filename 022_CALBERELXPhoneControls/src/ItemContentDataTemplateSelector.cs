using System;
using System.Windows;
using System.Windows.Controls;
using CALBEREL.XPhone.Model;


namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// Determines the template that will be used in the data grid when
    /// showing contact details.
    /// </summary>
    public sealed class ItemContentDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets/sets the label template.
        /// </summary>
        public DataTemplate BasicTemplate { get; set; }

        /// <summary>
        /// Gets/sets the call number template.
        /// </summary>
        public DataTemplate CallNumberTemplate { get; set; }

        /// <summary>
        /// Gets/sets the mobile call number template.
        /// </summary>
        public DataTemplate RedirectToMobileCallNumberTemplate { get; set; }

        /// <summary>
        /// Gets/sets the tuple&lt;string, string&gt; template.
        /// </summary>
        public DataTemplate TupleStringStringTemplate { get; set; }

        /// <summary>
        /// Gets/sets the Redmine relationship info button template.
        /// </summary>
        public DataTemplate RelationshipInfoTemplate { get; set; }

        /// <summary>
        /// Gets/sets the Redmine relationship info item template.
        /// </summary>
        public DataTemplate RelationshipTemplate { get; set; }


        /// <inheritdoc/>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Returns null when the container is not a FrameworkElement or the item is null.
            var presenter = container as FrameworkElement;
            if (presenter != null && item != null)
            {
                if (item is XPCallNumber)
                {
                    return CallNumberTemplate;
                }
                else if (item is Tuple<object, XPCallNumber>)
                {
                    return RedirectToMobileCallNumberTemplate;
                }
                else if (item is Tuple<string, string>)
                {
                    return TupleStringStringTemplate;
                }
                else if (item is XPRelationshipDataWithHelp)
                {
                    return RelationshipInfoTemplate;
                }
                else if (item is XPRelationshipData)
                {
                    return RelationshipTemplate;
                }
                // Any other item, strings included, gets BasicTemplate.
                return BasicTemplate;
            }
            return null;
        }
    }
}
