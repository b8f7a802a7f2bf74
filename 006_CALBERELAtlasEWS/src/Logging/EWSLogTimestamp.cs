using System;

namespace CALBEREL.Atlas.EWS.Logging
{
//===================================================================
public class 
EWSLogTimestamp
{
    // Members

    protected DateTime
    _start;

    /// <summary>
    /// Both fields stay at DateTime.MinValue until StartUtc and StopUtc are called. With only
    /// StartUtc called, the duration is negative.
    /// </summary>
    protected DateTime
    _end;


    /** <summary>Construktor.</summary>
     */
    public 
    EWSLogTimestamp()
    {
    }

    /** <summary>Remember starting point.</summary>
     *  <returns>On success, return true.</returns>
     */
    public bool
    StartUtc()
    {
        try
        {
            // UTC keeps durations free of local clock shifts such as daylight saving changes.
            _start = DateTime.UtcNow;

            return true;
        }
        catch
        {
        }
        return false;
    }

    /** <summary>Remember stop point.</summary>
     *  <returns>On success, return true.</returns>
     */
    public bool
    StopUtc()
    {
        try
        {
            _end = DateTime.UtcNow;

            return true;
        }
        catch
        {
        }
        return false;
    }

    /** <summary>Get normalized string time.</summary>
     *  <returns>Return normalized start UTC time, or empty string on error.</returns>
     *  <remarks>Normalized for filenames.</remarks>
     */
    public string
    GetStartUtcLog()
    {
        return ToDisplayString(_start);
    }

    /** <summary>Get normalized string time.</summary>
     *  <returns>Return normalized end UTC time, or empty string on error.</returns>
     *  <remarks>Normalized for filenames.</remarks>
     */
    public string
    GetStopUtcLog()
    {
        return ToDisplayString(_end);
    }

    /** <summary>Return normalized string duration in the form: dd.hh:mm:ss.ms.</summary>
     *  <returns>Return normalized day diff.hours.minutes.seconds.milliseconds, or empty string on error.</returns>
     *  <remarks>Normalized for filenames.</remarks>
     */
    public string
    GetDurationLog()
    {
        try
        {
            TimeSpan span = _end - _start;
            // 1 day, 2 h, 3 min and 4.5 s gives "01.02:03:04.500". "dd" prints at least two
            // digits, so 120 days gives "120". A negative span prints without a minus sign.
            return span.ToString(@"dd\.hh\:mm\:ss\.fff");
        }
        catch
        {
        }
        return "";
    }

    /** <summary>Return duration as TimeSpan.</summary>
     *  <returns>Return timespan, or zero on errors.</returns>
     */
    public TimeSpan
    GetDuration()
    {
        try
        {
            return _end - _start;
        }
        catch
        {
        }
        return TimeSpan.Zero;
    }

    /** <summary>Return normalized date and time.</summary>
     *  <returns>Return string in the form tsyyyy-MM-dd-HH-mm-ss.msfff.</returns>
     */
    public static string
    ToDisplayString(DateTime date)
    {
        try
        {
            // Milliseconds are not zero-padded: 7 ms gives "ms7" and 70 ms gives "ms70".
            return string.Format("ts{0}.ms{1}", date.ToString("yyyy-MM-dd-HH-mm-ss"), date.Millisecond);
        }
        catch
        {
        }
        return "";
    }
}
}   // namespace CALBEREL.Atlas.EWS.Logging
