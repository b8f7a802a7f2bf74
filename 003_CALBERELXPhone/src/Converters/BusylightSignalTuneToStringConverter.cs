/*
 * Turns a BusylightSignalTune into the localized Resource text that names it and turns that text
 * back into the enum. Convert hands recognized enum values to ProcessBusylightSignalTune, whose
 * switch pairs each of the nine tunes with one Resource entry. ConvertBack walks the same nine
 * entries in the same order. A round trip therefore keeps its value only while the two switches
 * stay in step. In both directions an unknown input ends as FairyTale and its Fairy text.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CALBEREL.XPhone.Enums;

using GalaSoft.MvvmLight;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Converts the <see cref="BusylightSignalTune"/> to its string representation.
    /// </summary>
    public sealed class BusylightSignalTuneToStringConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // In a designer the fixed text "Deactivated" is returned without touching Resource,
            // whatever the bound value is.
            if (ViewModelBase.IsInDesignModeStatic)
            {
                return "Deactivated";
            }

            if (a_value is BusylightSignalTune)
            {
                var busylight = ((BusylightSignalTune)a_value);
                return ProcessBusylightSignalTune(busylight);
            }

            // Input that is not a BusylightSignalTune, null included, is handed back unchanged, so
            // the target receives the raw value.
            return a_value;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // A null or non-string value matches no case, because a type pattern never matches
            // null. The first case whose Resource text equals the string wins, so two entries with
            // identical text would always resolve to the earlier tune.
            switch (a_value as string)
            {
                // For example, FairyTale is shown as the Fairy entry by
                // ProcessBusylightSignalTune, and that same text lands here and yields FairyTale
                // again.
                case string value when value == Resource.ConfigurationGeneral_ExtendedBusylightSignalTune_Fairy:
                    {
                        return BusylightSignalTune.FairyTale;
                    }
                case string value when value == Resource.ConfigurationGeneral_ExtendedBusylightSignalTune_Funky:
                    {
                        return BusylightSignalTune.Funky;
                    }
                case string value when value == Resource.ConfigurationGeneral_ExtendedBusylightSignalTune_IM1:
                    {
                        return BusylightSignalTune.im1;
                    }
                case string value when value == Resource.ConfigurationGeneral_ExtendedBusylightSignalTune_KuandoTrain:
                    {
                        return BusylightSignalTune.KuandoTrain;
                    }
                case string value when value == Resource.ConfigurationGeneral_ExtendedBusylightSignalTune_OpenOffice:
                    {
                        return BusylightSignalTune.OpenOffice;
                    }
                case string value when value == Resource.ConfigurationGeneral_ExtendedBusylightSignalTune_Quiet:
                    {
                        return BusylightSignalTune.Quiet;
                    }
                case string value when value == Resource.ConfigurationGeneral_ExtendedBusylightSignalTune_TelephoneNordic:
                    {
                        return BusylightSignalTune.TelephoneNordic;
                    }
                case string value when value == Resource.ConfigurationGeneral_ExtendedBusylightSignalTune_TelephoneOriginal:
                    {
                        return BusylightSignalTune.TelephoneOriginal;
                    }
                case string value when value == Resource.ConfigurationGeneral_ExtendedBusylightSignalTune_TelephonePickMeUp:
                    {
                        return BusylightSignalTune.TelephonePickMeUp;
                    }
            }

            // Text that equals none of the nine entries, for example after the Resource language
            // changed under an already stored string, becomes FairyTale.
            return BusylightSignalTune.FairyTale;
        }

        private static object ProcessBusylightSignalTune(BusylightSignalTune a_value)
        {
            // Each of the nine listed members returns its own Resource entry. The IM1 entry
            // belongs to the member spelled im1.
            switch (a_value)
            {
                case BusylightSignalTune.FairyTale:
                {
                        return Resource.ConfigurationGeneral_ExtendedBusylightSignalTune_Fairy;
                }
                case BusylightSignalTune.Funky:
                {
                        return Resource.ConfigurationGeneral_ExtendedBusylightSignalTune_Funky;
                }
                case BusylightSignalTune.im1:
                {
                        return Resource.ConfigurationGeneral_ExtendedBusylightSignalTune_IM1;
                }
                case BusylightSignalTune.KuandoTrain:
                {
                        return Resource.ConfigurationGeneral_ExtendedBusylightSignalTune_KuandoTrain;
                }
                case BusylightSignalTune.OpenOffice:
                {
                        return Resource.ConfigurationGeneral_ExtendedBusylightSignalTune_OpenOffice;
                }
                case BusylightSignalTune.Quiet:
                {
                        return Resource.ConfigurationGeneral_ExtendedBusylightSignalTune_Quiet;
                }
                case BusylightSignalTune.TelephoneNordic:
                {
                        return Resource.ConfigurationGeneral_ExtendedBusylightSignalTune_TelephoneNordic;
                }
                case BusylightSignalTune.TelephoneOriginal:
                {
                        return Resource.ConfigurationGeneral_ExtendedBusylightSignalTune_TelephoneOriginal;
                }
                case BusylightSignalTune.TelephonePickMeUp:
                {
                        return Resource.ConfigurationGeneral_ExtendedBusylightSignalTune_TelephonePickMeUp;
                }
            }

            // Reached only for a value outside the nine members, such as an integer cast to the
            // enum, which is then shown with the Fairy text.
            return Resource.ConfigurationGeneral_ExtendedBusylightSignalTune_Fairy;
        }
    }
}
