/*
 * Formats field values for display and reads them typed with defaults, and picks a visualization
 * extension to show a contact. VDCDisplay turns a raw string into one of several display forms.
 * The field accessors resolve Flat_Default per field name and then use VDCDisplay.
 * TryGetValueOrDefault and GetValueOrDefault return a default for a null field or a type mismatch,
 * either as a value or from a factory called only when needed. The visualization helpers filter a
 * contact's visualization extensions step by step: valid, generic or specific, and editable. They
 * then show the first one left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace CALBEREL.Atlas.VDir.Contacts
{
    #region Field extensions

    public static class VDCFieldExtensionMethods
    {
        /// <summary>
        /// Display string
        /// </summary>
        /// <param name="a_value"></param>
        /// <param name="a_format"></param>
        /// <returns></returns>
        public static string VDCDisplay(this string a_value, VDCStringDisplay a_format = VDCStringDisplay.Default)
        {
            // Native returns the value untouched, including null. Every other format turns null or
            // empty into String.Empty.
            if (a_format == VDCStringDisplay.Native)
            {
                return a_value;
            }

            if (String.IsNullOrEmpty(a_value))
            {
                return String.Empty;
            }

            switch (a_format)
            {
                case VDCStringDisplay.Default:
                    // Default trims surrounding whitespace and strips line breaks at either end,
                    // keeping inner line breaks.
                    a_value = a_value.Trim();
                    while (a_value.StartsWith(Environment.NewLine))
                    {
                        a_value = a_value.Remove(0, Environment.NewLine.Length).TrimStart();
                    }

                    while (a_value.EndsWith(Environment.NewLine))
                    {
                        a_value = a_value.Remove(a_value.Length - Environment.NewLine.Length).TrimEnd();
                    }

                    break;

                case VDCStringDisplay.Flat_Default:
                case VDCStringDisplay.Flat_Space:
                    // Example: "Line1" + NewLine + "Line2" becomes "Line1 Line2".
                    a_value = a_value.Replace(Environment.NewLine, @" ").Trim();
                    break;

                case VDCStringDisplay.Flat_Comma:
                    // Formats with Default first, so no comma appears at the ends. Example:
                    // "Street 1" + NewLine + "City" becomes "Street 1, City".
                    a_value = a_value.VDCDisplay(VDCStringDisplay.Default).Replace(Environment.NewLine, @", ");
                    break;
            }

            // A format not matched by the switch returns the value as is.
            return a_value;
        }

        public static string GetValueOrDefault(
            this VDCField a_this,
            String a_default = @"",
            VDCStringDisplay a_display = VDCStringDisplay.Native)
        {
            if (a_this == null)
            {
                // A null field formats the default instead; the default display here is Native, so
                // it comes back unchanged.
                return a_default.VDCDisplay(a_display);
            }

            if (a_display == VDCStringDisplay.Flat_Default)
            {
                // Flat_Default is resolved to a concrete flat format chosen for this field's name.
                a_display = VDCFields.FlatStringDisplay(a_this.Name);
            }

            return a_this.Value.VDCDisplay(a_display);
        }

        public static string GetDisplayString(this VDCField a_this, VDCStringDisplay a_display = VDCStringDisplay.Default)
        {
            if (a_this == null)
            {
                // Unlike GetValueOrDefault, a null field gives an empty string and no default is
                // formatted.
                return String.Empty;
            }

            if (a_display == VDCStringDisplay.Flat_Default)
            {
                a_display = VDCFields.FlatStringDisplay(a_this.Name);
            }

            return a_this.Value.VDCDisplay(a_display);
        }

        public static string GetFlatString(this VDCField a_this)
        {
            return a_this.GetDisplayString(VDCStringDisplay.Flat_Default);
        }

        /// <summary>
        /// Default for invalid cast or null
        /// </summary>
        /// <param name="a_default"></param>
        public static T TryGetValueOrDefault<T>(this VDCField a_this, T a_default = default(T))
        {
            // For string, any field type works: its Value is returned directly, and only a null
            // field yields the default.
            if (typeof(T) == typeof(String))
            {
                if (a_this == null)
                {
                    return a_default;
                }

                return (T)(Object)a_this.Value;
            }

            // For other types, the field must be a VDCField<T>. For example, a VDCField<int> asked
            // for long yields the default.
            VDCField<T> value = a_this as VDCField<T>;
            if (value == null)
            {
                return a_default;
            }

            return value.Value;
        }

        /// <summary>
        /// Default for invalid cast or null
        /// </summary>
        /// <param name="a_getDefault"></param>
        public static T TryGetValueOrDefault<T>(this VDCField a_this, Func<T> a_getDefault)
        {
            if (typeof(T) == typeof(String))
            {
                if (a_this == null)
                {
                    // The factory runs only when a default is needed; a null factory yields
                    // default(T).
                    if (a_getDefault != null)
                    {
                        return a_getDefault();
                    }

                    return default(T);
                }

                return (T)(Object)a_this.Value;
            }

            VDCField<T> value = a_this as VDCField<T>;
            if (value == null)
            {
                if (a_getDefault != null)
                {
                    return a_getDefault();
                }

                return default(T);
            }

            return value.Value;
        }

        /// <summary>
        /// Default for null
        /// </summary>
        /// <param name="a_default"></param>
        public static T GetValueOrDefault<T>(this VDCField<T> a_this, T a_default = default(T))
        {
            // The typed overloads handle only a null field, because the type is fixed by
            // VDCField<T>.
            if (a_this == null)
            {
                return a_default;
            }

            return a_this.Value;
        }

        /// <summary>
        /// Default for null
        /// </summary>
        /// <param name="a_getDefault"></param>
        public static T GetValueOrDefault<T>(this VDCField<T> a_this, Func<T> a_getDefault)
        {
            if (a_this == null)
            {
                if (a_getDefault != null)
                {
                    return a_getDefault();
                }

                return default(T);
            }

            return a_this.Value;
        }
    }

    #endregion

    #region Visualization extensions

    namespace Visualization
    {
        public static class VDCContactVisualizationExtensionMethods
        {
            public static System.Threading.Tasks.Task ShowVisualizationAsync(
                this VDCContact a_this,
                System.Windows.Interop.IWin32Window a_parent = null,
                bool? a_showReadonly = null,
                bool? a_genericVisualization = null,
                bool a_preferSpecificVisualization = true)
            {
                // Runs the synchronous ShowVisualization on a thread pool thread and returns that
                // task.
                return System.Threading.Tasks.Task.Run(() => a_this.ShowVisualization(
                    a_parent,
                    a_showReadonly,
                    a_genericVisualization,
                    a_preferSpecificVisualization));
            }

            public static void ShowVisualization(
                this VDCContact a_this,
                System.Windows.Interop.IWin32Window a_parent = null,
                bool? a_showReadonly = null,
                bool? a_genericVisualization = null,
                bool a_preferSpecificVisualization = true)
            {
                IEnumerable<IVDCContactVisualization> extensions;
                // With a_preferSpecificVisualization, a_genericVisualization is ignored.
                // Non-generic extensions are tried first without throwing, and then generic ones
                // with throwing enabled.
                if (a_preferSpecificVisualization)
                {
                    if (!VDCContactVisualizationExtensionMethods.TryGetVisualization(
                        a_this,
                        out extensions,
                        a_showReadonly,
                        false,
                        false))
                    {
                        VDCContactVisualizationExtensionMethods.TryGetVisualization(
                            a_this,
                            out extensions,
                            a_showReadonly,
                            true,
                            true);
                    }
                }
                else
                {
                    // A single attempt with the caller's generic filter; it throws when nothing
                    // fits.
                    VDCContactVisualizationExtensionMethods.TryGetVisualization(
                        a_this,
                        out extensions,
                        a_showReadonly,
                        a_genericVisualization,
                        true);
                }

                if (extensions != null)
                {
                    // Only the first remaining extension is shown, in the order the collection
                    // returned them.
                    extensions.First().Show(a_this, a_parent, a_showReadonly);
                }
            }

            public static bool CanShowVisualization(
                this VDCContact a_this,
                bool? a_showReadonly = null,
                bool? a_genericVisualization = null)
            {
                IEnumerable<IVDCContactVisualization> extensions;
                // Never throws for a missing or unsuitable visualization; it reports that as
                // false.
                return VDCContactVisualizationExtensionMethods.TryGetVisualization(
                    a_this,
                    out extensions,
                    a_showReadonly,
                    a_genericVisualization,
                    false);
            }

            /// <summary>
            /// Each stage below either returns false or throws ApplicationException, depending on
            /// a_throwException. The stages are: no extensions, no visualization extensions, none
            /// valid for the contact, none left after the filters.
            /// </summary>
            private static bool TryGetVisualization(
                VDCContact a_contact,
                out IEnumerable<IVDCContactVisualization> a_extensions,
                bool? a_showReadonly = null,
                bool? a_genericVisualization = null,
                bool a_throwException = false)
            {
                a_extensions = null;

                if (!a_contact.HasExtensions)
                {
                    if (a_throwException)
                    {
                        throw new ApplicationException(@"Visualization not initialized");
                    }
                    else
                    {
                        return false;
                    }
                }

                List<IVDCContactVisualization> extensions =
                    a_contact.Extensions.FindAll<IVDCContactVisualization>().ToList();

                if (extensions.Count == 0)
                {
                    if (a_throwException)
                    {
                        throw new ApplicationException(@"Visualization not initialized");
                    }
                    else
                    {
                        return false;
                    }
                }

                // IsValid is checked against this contact before the caller's filters are applied.
                extensions = extensions.Where((IVDCContactVisualization x) => x.IsValid(a_contact)).ToList();

                if (extensions.Count == 0)
                {
                    if (a_throwException)
                    {
                        throw new ApplicationException(@"No valid visualization extension");
                    }
                    else
                    {
                        return false;
                    }
                }

                if (a_genericVisualization.HasValue)
                {
                    extensions =
                        extensions.Where((IVDCContactVisualization x) => x.IsGeneric == a_genericVisualization.Value).ToList();
                }

                // Only an explicit false requires editable extensions; null or true keeps
                // read-only ones.
                if (a_showReadonly.HasValue && !a_showReadonly.Value)
                {
                    extensions = 
                        extensions.Where((IVDCContactVisualization x) => x.CanEdit).ToList();
                }

                if (extensions.Count == 0)
                {
                    if (a_throwException)
                    {
                        throw new ApplicationException(@"No suitable visualization extension");
                    }
                    else
                    {
                        return false;
                    }
                }

                // we use the first visualization, decoration is not supported here
                a_extensions = extensions;
                return true;
            }
        }
    }

    #endregion // Visualization
}
