/*
 * A XAML trigger action that, when its trigger fires, writes PropertyValue into the property named
 * PropertyName on TargetObject. If TargetObject is unset, it writes to the element the action is
 * attached to. The property is found by reflection and the value is converted to the property's
 * type first. All three inputs are dependency properties, so they can be bound in XAML, and Invoke
 * reads their current values only when it runs.
 */
using System;
using System.Reflection;
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace CALBEREL.XPhone.TriggerActions
{
    public class SetPropertyAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.Register(nameof(PropertyName), typeof(string), typeof(SetPropertyAction));

        public static readonly DependencyProperty PropertyValueProperty =
            DependencyProperty.Register(nameof(PropertyValue), typeof(object), typeof(SetPropertyAction));

        public static readonly DependencyProperty TargetObjectProperty =
            DependencyProperty.Register(nameof(TargetObject), typeof(object), typeof(SetPropertyAction));


        public string PropertyName
        {
            get { return (string) GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }

        public object PropertyValue
        {
            get { return GetValue(PropertyValueProperty); }
            set { SetValue(PropertyValueProperty, value); }
        }

        public object TargetObject
        {
            get { return GetValue(TargetObjectProperty); }
            set { SetValue(TargetObjectProperty, value); }
        }

        protected override void Invoke(object a_parameter)
        {
            // An explicit TargetObject takes priority over AssociatedObject, the element the
            // trigger is attached to; if both are null the action does nothing.
            var target = TargetObject ?? AssociatedObject;

            if (target == null)
                return;

            var targetObjectType = target.GetType();
            // Both public and non-public instance properties are searched; an unknown name ends
            // the action quietly at the next check, while a null PropertyName makes
            // Type.GetProperty throw.
            var propertyInfo =
                targetObjectType.GetProperty(PropertyName, BindingFlags.Instance | BindingFlags.Public |
                                                           BindingFlags.NonPublic | BindingFlags.InvokeMethod);

            if (propertyInfo == null)
                return;

            // Nullable properties are converted to their underlying type, because
            // Convert.ChangeType cannot target Nullable<T>; for example the string "5" for an int?
            // property becomes a boxed 5, and a null PropertyValue is written as null.
            if (propertyInfo.PropertyType.IsGenericType &&
                propertyInfo.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                var underlyingType = Nullable.GetUnderlyingType(propertyInfo.PropertyType);
                if (underlyingType != null)
                    propertyInfo.SetValue(target,
                        PropertyValue == null ? null : Convert.ChangeType(PropertyValue, underlyingType));
            }
            else
            {
                // A value that is already of the property's type, or derives from it, is written
                // unchanged; anything else goes through Convert.ChangeType, so the string "true"
                // becomes true for a bool property.
                propertyInfo.SetValue(target,
                    propertyInfo.PropertyType.IsInstanceOfType(PropertyValue)
                        ? PropertyValue
                        : Convert.ChangeType(PropertyValue, propertyInfo.PropertyType));
            }
        }
    }
}
