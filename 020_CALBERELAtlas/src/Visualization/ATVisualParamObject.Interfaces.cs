/*
 * Declares the parameter-object contracts of the visualization layer: named values read and
 * written by parameter name with per-parameter metadata and attributes, a UTC offset, an optional
 * DataSet of extended settings with a modified flag, and a formatter-type enum.
 */
using System;
using System.Data;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Used to declare the formatter that wiil be used to compare the ValueChanged Method
    /// </summary>
    public enum ATVisualParamChangeFormatterTypes
    {
        ExtendedSettings,
        ListOfExtendedSettings,
        DataSet,
        /// <summary>
        /// None is declared last, so its value is 3 and default(ATVisualParamChangeFormatterTypes)
        /// is ExtendedSettings, not None.
        /// </summary>
        None
    }

    public interface IATVisualParamObject
    {
        TimeSpan UtcOffset { get; set; }

        T GetParamCustomAttribute<T>(string paramName) where T : Attribute;
        ATVisualParameterInfo GetParamInfo(string paramName);
        object GetParamValue(string paramName);
        void SetParamInfoVisualInfo(ATVisualServices.EnVisualInfo visualInfo);
        void SetParamValue(string paramName, object paramValue);
        void UpdateChangeListeners();
    }

    public interface IATVisualParamObjectExtendedSettings
    {
        DataSet ExtendedSettings { get; set; }
        bool ExtendedSettingsModified { get; set; }
    }

    public interface IATVisualParameterInfo
    {
        string Description { get; set; }
        string HelpIndex { get; set; }
        bool IsMandatory { get; set; }
        string Label { get; set; }
        string Name { get; set; }
        ATVisualServices.EnVisualInfo VisualInfo { get; set; }
    }
}
