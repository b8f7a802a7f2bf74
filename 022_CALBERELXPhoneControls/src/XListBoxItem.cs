/*
 * Defines the list item container used by XListBox, with styling dependency properties and a
 * read-only ElementPosition set through _SetElementPosition, together with its automation peer. On
 * unload, the item drops its template selector if it has been cut off from its data item, runs
 * ClearAllBindings, and removes its own Unloaded handler. The peer reports the item as a ListItem
 * and derives a group name for item status and help text. That name comes from the nearest
 * GroupItem ancestor's XExpander header, from a CollectionViewGroup name, or from an Item1
 * property on the data context. Group objects are turned into text by checking a federation enum,
 * then a Features property, then DisplayName and Name.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

using CALBEREL.XPhone.Controls.ElementPositioner;
using CALBEREL.XPhone.Controls.Enum;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;





namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// The class XListBoxItem represents a extended ListBoxItem. This class also implements IElementPositon for getting a position within a items control.
    /// </summary>
    [Description("The class XListBoxItem represents a extended ListBoxItem. This class also implements IElementPositon for getting a position within a items control.")]
    [Category("CALBEREL Additional")]
    public sealed class XListBoxItem : ListBoxItem, IElementPositon
    {
        /// <summary>
        /// The CornerRadius property defines the corner radius.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius",
            typeof(CornerRadius), typeof(XListBoxItem), new PropertyMetadata(new CornerRadius(0)));

        /// <summary>
        /// The HighlightCornerRadius defines a highlighted corner radius. 
        /// </summary>
        public static readonly DependencyProperty HighlightCornerRadiusProperty = DependencyProperty.Register("HighlightCornerRadius",
          typeof(CornerRadius), typeof(XListBoxItem), new PropertyMetadata(new CornerRadius(0)));

        /// <summary>
        /// The HighlightBorderThickness defines a highlighted border thickness.
        /// </summary>
        public static readonly DependencyProperty HighlightBorderThicknessProperty = DependencyProperty.Register("HighlightBorderThickness",
          typeof(Thickness), typeof(XListBoxItem), new PropertyMetadata(new Thickness(0)));

        /// <summary>
        /// The HighlightBorderBrush defines a border brush for a highligted border.
        /// </summary>
        public static readonly DependencyProperty HighlightBorderBrushProperty = DependencyProperty.Register("HighlightBorderBrush",
          typeof(Brush), typeof(XListBoxItem), new PropertyMetadata(null));

        /// <summary>
        /// The FocusColor defines the color for the focus border.
        /// </summary>
        public static readonly DependencyProperty FocusColorProperty = DependencyProperty.Register("FocusColor",
          typeof(Brush), typeof(XListBoxItem), new PropertyMetadata(null));

        /// <summary>
        /// PropertyKey for the ElementPosition property.
        /// </summary>
        public static DependencyPropertyKey ElementPositionPropertyKey = DependencyProperty.RegisterReadOnly("ElementPosition",
        typeof(ElementPosition), typeof(XListBoxItem), new PropertyMetadata(ElementPosition.Middle));

        /// <summary>
        /// The ElementPosition Property. It's a ReadOnly Property.
        /// </summary>
        public static readonly DependencyProperty ElementPositionProperty = ElementPositionPropertyKey.DependencyProperty;

        static XListBoxItem()
        {
            // Points the default style key at this type so the XListBoxItem theme style is used.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XListBoxItem), new FrameworkPropertyMetadata(typeof(XListBoxItem)));
        }

        public XListBoxItem()
        {
            Unloaded += OnUnloaded;
        }



        /// <summary>
        /// Gets or sets the CornerRadius.
        /// </summary>
        [Description("Gets or sets the CornerRadius.")]
        [Category("CALBEREL Additional")]
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Gets or sets the HightligtCornerRadius.
        /// </summary>
        [Description("Gets or sets the HightligtCornerRadius.")]
        [Category("CALBEREL Additional")]
        public CornerRadius HighlightCornerRadius
        {
            get { return (CornerRadius)GetValue(HighlightCornerRadiusProperty); }
            set { SetValue(HighlightCornerRadiusProperty, value); }
        }

        /// <summary>
        ///  Gets or sets the HighlightBorderThickness.
        /// </summary>
        [Description(" Gets or sets the HighlightBorderThickness.")]
        [Category("CALBEREL Additional")]
        public Thickness HighlightBorderThickness
        {
            get { return (Thickness)GetValue(HighlightBorderThicknessProperty); }
            set { SetValue(HighlightBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the HighlightBorderBrushProperty.
        /// </summary>
        [Description("Gets or sets the HighlightBorderBrushProperty.")]
        [Category("CALBEREL Additional")]
        public Brush HighlightBorderBrush
        {
            get { return (Brush)GetValue(HighlightBorderBrushProperty); }
            set { SetValue(HighlightBorderBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color of the focus border.
        /// </summary>
        [Description("Gets or sets the color of the focus border.")]
        [Category("CALBEREL Additional")]
        public Brush FocusColor
        {
            get { return (Brush)GetValue(FocusColorProperty); }
            set { SetValue(FocusColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the position of the element.
        /// </summary>
        [Description("Gets or sets the position of the element.")]
        [Category("CALBEREL Additional")]
        public ElementPosition ElementPosition
        {
            get { return (ElementPosition)GetValue(ElementPositionProperty); }
            private set { SetValue(ElementPositionPropertyKey, value); }
        }

        /// <summary>
        /// This is the public way to change ElementPosition. The property's setter is private and
        /// writes through the read-only key, so outside code cannot call SetValue on
        /// ElementPositionProperty directly.
        /// </summary>
        public void _SetElementPosition(ElementPosition position)
        {
            ElementPosition = position;
        }

        private void OnUnloaded(object sender, RoutedEventArgs args)
        {
            // Content equals BindingOperations.DisconnectedSource when the container has been
            // detached from its data item. Only then is the selector called with a null item and
            // cleared; a still-connected item keeps its selector.
            if (ContentTemplateSelector != null && BindingOperations.DisconnectedSource == Content)
            {
                ContentTemplateSelector.SelectTemplate(null, this);
                ContentTemplateSelector = null;
            }
            this.ClearAllBindings();

            // The handler removes itself, so this cleanup runs on the first unload only; a later
            // reload and unload of the same container does not repeat it.
            Unloaded -= OnUnloaded;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new XListBoxItemAutomationPeer(this);
        }
    }

    /// <summary>
    /// Derives from FrameworkElementAutomationPeer rather than the ListBoxItem peer, and supplies
    /// the ListItem control type and the "ListBoxItem" class name itself.
    /// </summary>
    public class XListBoxItemAutomationPeer : FrameworkElementAutomationPeer
    {
        public XListBoxItemAutomationPeer(XListBoxItem owner) : base(owner)
        {
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.ListItem;
        }

        protected override string GetClassNameCore()
        {
            return "ListBoxItem";
        }

        /// <summary>
        /// The group name becomes the ItemStatus when one is found; a null or blank result falls
        /// back to the base status.
        /// </summary>
        protected override string GetItemStatusCore()
        {
            // Finde die Gruppierung und den lokalisierten Namen
            var localizedGroupName = GetLocalizedGroupName();
            if (!string.IsNullOrWhiteSpace(localizedGroupName))
            {
                return localizedGroupName;
            }

            // Fallback auf Standard-Implementierung
            return base.GetItemStatusCore();
        }

        /// <summary>
        /// Joins the group name and the base help text as "name: help", so group "Favorites" with
        /// help "Online" gives "Favorites: Online". With no group name, the base help text is
        /// returned unchanged; with no base help text, the group name is returned alone.
        /// </summary>
        protected override string GetHelpTextCore()
        {
            var localizedGroupName = GetLocalizedGroupName();
            var baseHelpText = base.GetHelpTextCore();

            if (!string.IsNullOrWhiteSpace(localizedGroupName))
            {
                if (!string.IsNullOrWhiteSpace(baseHelpText))
                {
                    return localizedGroupName + ": " + baseHelpText;
                }
                return localizedGroupName;
            }

            return baseHelpText;
        }

        /// <summary>
        /// Returns the first source that applies, or null when none applies or something throws. A
        /// found expander ends the search with its header text, even if that text is empty. A
        /// CollectionViewGroup with a non-null name likewise ends it with whatever that name
        /// resolves to. The Item1 fallback runs only when neither of these applies.
        /// </summary>
        private string GetLocalizedGroupName()
        {
            try
            {
                // Suche in der visuellen Hierarchie nach der GroupItem
                GroupItem groupItem = null;
                // Walks up from the owner to the nearest GroupItem ancestor. For an item outside
                // any group, the loop reaches the root and groupItem stays null.
                DependencyObject node = VisualTreeHelper.GetParent(Owner);
                
                while (node != null)
                {
                    if (node is GroupItem gi)
                    {
                        groupItem = gi;
                        break;
                    }
                    node = VisualTreeHelper.GetParent(node);
                }

                if (groupItem != null)
                {
                    // Zuerst nach XExpander in der GroupItem suchen
                    var expander = FindVisualChild<XExpander>(groupItem);
                    if (expander != null)
                    {
                        return expander.GetHeaderText();
                    }

                    // Sonst nach CollectionViewGroup suchen
                    if (groupItem.Content is CollectionViewGroup cvg && cvg.Name != null)
                    {
                        return GetLocalizedGroupNameFromObject(cvg.Name);
                    }
                }

                // Alternative: Suche direkt im Owner Container
                if (Owner is System.Windows.Controls.ListBoxItem listBoxItem && listBoxItem.DataContext != null)
                {
                    // Prüfe auf Item1-Property - Fallback
                    var itemProperty = listBoxItem.DataContext.GetType().GetProperty("Item1");
                    // Item1 is looked up by reflection on the data context's runtime type, so a
                    // Tuple whose first element is the group key works. For Item1 =
                    // XPFederationGroup.Unprocessed, the result is the
                    // FederationContactRequestsGroup_UnProcessed resource.
                    if (itemProperty != null)
                    {
                        var itemValue = itemProperty.GetValue(listBoxItem.DataContext);
                        if (itemValue != null)
                        {
                            return GetLocalizedGroupNameFromObject(itemValue);
                        }
                    }
                }
            }
            catch
            {
                // Fehler ignorieren
            }

            return null;
        }

        /// <summary>
        /// Same depth-first, pre-order search as in XListBoxAutomationPeer: it returns the first T
        /// found, testing each child before its descendants and finishing a subtree before the next
        /// sibling.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                
                if (child is T typedChild)
                {
                    return typedChild;
                }
                
                var foundChild = FindVisualChild<T>(child);
                if (foundChild != null)
                {
                    return foundChild;
                }
            }
            return null;
        }



        /// <summary>
        /// Checks in a fixed order and returns at the first hit: the federation enum, then a
        /// Features property, then a non-blank DisplayName, then a non-blank Name; otherwise null.
        /// Exceptions from reflection or ToString also give null.
        /// </summary>
        private static string GetLocalizedGroupNameFromObject(object groupObject)
        {
            if (groupObject == null)
            {
                return null;
            }

            try
            {
                // XPFederationGroup Enum
                if (groupObject is XPFederationGroup fedGroup)
                {
                    // Only Unprocessed maps to the unprocessed text; every other enum value maps
                    // to the processed text.
                    return fedGroup == XPFederationGroup.Unprocessed 
                        ? Resource.FederationContactRequestsGroup_UnProcessed
                        : Resource.FederationContactRequestsGroup_Processed;
                }
                
                var type = groupObject.GetType();

                // Features-Property prüfen
                var featuresProperty = type.GetProperty("Features");
                if (featuresProperty != null)
                {
                    var featuresValue = featuresProperty.GetValue(groupObject);
                    if (featuresValue != null)
                    {
                        var featuresString = featuresValue.ToString();
                        // Matching is done on the Features value's text. Any value containing
                        // "Favourite" maps to favorites before "Default" is tested, so a value
                        // containing both gives favorites. Features is checked before DisplayName,
                        // so a matching Features value wins over a set display name.
                        if (featuresString == "IsFavourites" || featuresString.Contains("Favourite"))
                        {
                            return Resource.Principal_Favorites;
                        }
                        if (featuresString == "IsDefault" || featuresString.Contains("Default"))
                        {
                            return Resource.Principal_OtherContacts;
                        }
                    }
                }

                // Property "DisplayName" oder "Name" prüfen
                var displayNameProperty = type.GetProperty("DisplayName");
                if (displayNameProperty != null)
                {
                    // The as-cast yields null for a non-string value, which counts as blank and
                    // moves the check on to Name.
                    var displayName = displayNameProperty.GetValue(groupObject) as string;
                    if (!string.IsNullOrWhiteSpace(displayName))
                    {
                        return displayName;
                    }
                }

                var nameProperty = type.GetProperty("Name");
                if (nameProperty != null)
                {
                    var name = nameProperty.GetValue(groupObject) as string;
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        return name;
                    }
                }
            }
            catch
            {
                // Ignorieren
            }

            return null;
        }
    }
}
