using CALBEREL.XPGraphAPILibrary.Graph;

namespace CALBEREL.Office365.CalendarSync.Graph
{
    /// <summary>
    /// Provide methods to convert retreived data from the Graph Api.
    /// </summary>
    public interface IO365GraphDataConverter : IGraphDataConverter
    {
        /// <summary>
        /// Builds a recurrence pattern from its raw byte form.
        /// </summary>
        O365CalendarRecurrencePattern ConvertPattern(byte[] recPatternData);
    }
}
