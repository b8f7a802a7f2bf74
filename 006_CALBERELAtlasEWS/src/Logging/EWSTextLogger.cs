using System;
using System.IO;

namespace CALBEREL.Atlas.EWS.Logging
{
//===================================================================
public class 
EWSTextLogger
: EWSStreamLogger
, IDisplayLogger
{
    /** <summary>Constructor with log level.</summary>
     */
    public 
    EWSTextLogger(CALBEREL.Atlas.Log.ATLogLevel a_level)
    : base(new StringWriter(), a_level)
    {
    }

    /** <summary>Constructor with default log level.</summary>
     */
    public 
    EWSTextLogger()
    : base(new StringWriter(), CALBEREL.Atlas.Log.ATLogLevel.DebugHigh)
    {
        // Use default level
    }


    // Interface
    //---------------------------------------------------------------
    /** <summary>Convert log to a string.</summary>
     *  <returns>Return log as string, or empty string.</returns>
     */
    public string
    ToDisplayString()
    {
        // Every line is buffered in memory with no limit, and this returns everything written so
        // far.
        try
        {
            // If OutStream is null or not a StringWriter, the call below throws and the catch
            // returns an empty string.
            StringWriter stream = OutStream as StringWriter;
            return stream.ToString();
        }
        catch
        {
            /* Make compiler smile :-( */
        }

        return "";
    }
}
}   // namespace CALBEREL.Atlas.EWS.Logging
