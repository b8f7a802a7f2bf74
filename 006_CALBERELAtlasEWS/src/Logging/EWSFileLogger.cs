using CALBEREL.Atlas.Log;
using System;
using System.IO;

namespace CALBEREL.Atlas.EWS.Logging
{
//===================================================================
public class 
EWSFileLogger
: 
    EWSStreamLogger
  , IEWSLogEx
  , IATLog
  , IDisposable
{
    // Members

    protected readonly IATLog
    _logger;


    // Constructors
    //---------------------------------------------------------------
    /** <summary>Constructor with log level.</summary>
     */
    public 
    EWSFileLogger(ATLogLevel a_level, IATLog a_logger)
    : base(CreateTextfile(a_logger), a_level)
    {
        // The base constructor has already run CreateTextfile by this point, so the file is open
        // before _logger is set. If it returned null, OutStream stays null and every write is
        // skipped.
        _logger = ATLogVerifier.Verify(a_logger);
    }

    /** <summary>Constructor, logs all levels.</summary>
     */
    public 
    EWSFileLogger(IATLog a_logger)
    : base(CreateTextfile(a_logger), ATLogLevel.DebugHigh)
    {
        _logger = ATLogVerifier.Verify(a_logger);
    }

    /** <summary>Destructor, ensure IDisposable.</summary>
     */
  ~ EWSFileLogger()
    {
        // Dispose only calls Close, and Close does nothing once OutStream is null, so running it
        // again from the finalizer after an explicit Dispose is harmless.
        Dispose();
    }

    // IDisposable
    //---------------------------------------------------------------
    /** <summary>Tidy up all resources before destroying the object</summary>
     */
    public void
    Dispose()
    {
        Close();
    }

    
    // Operations
    //---------------------------------------------------------------
    /** <summary>Duplicate the logger.</summary>
     *  <returns>Return a duplicated logger instance, ot null on error.</returns>
     */
    public IEWSLogEx
    Clone()
    {
        return null;
    }

    /** <summary>Close file stream.</summary>
     */
    public void
    Close()
    {
        try
        {
            // Detach the writer before flushing so that a second Close, or the finalizer, finds
            // null and returns. Log calls made after this point are skipped rather than hitting a
            // closed writer.
            var outStream = OutStream;
            OutStream = null;

            if (null != outStream)
            {
                outStream.Flush();
                outStream.Close();
                outStream.Dispose();
            }
        }
        catch(Exception ex)
        {
            // Close failures are only reported and never rethrown, so Dispose and the finalizer do
            // not throw.
            _logger.WARNING(ex);
        }
    }

    /** <summary>Open file stream.</summary>
     *  <returns>Return true on success, false otherwise.</returns>
     */
    public bool
    Open()
    {
        try
        {
            return true;
        }
        catch
        {
        }

        return false;
    }

    /** <summary>Flush buffered content into the stream.</summary>
     *  <returns>Return true on success, false otherwise.</returns>
     */
    protected override bool
    Flush(TextWriter writer)
    {
        try
        {
            var swriter = writer as StreamWriter;
            if (null != swriter)
            {
                swriter.Flush();
            }
        }
        catch(Exception ex)
        {
            _logger.ERROR(ex);
        }
        return true;
    }

    // Helper
    //---------------------------------------------------------------
    /** <summary>Create real textfile for logging</summary>
     *  <returns>Return StreamWriter opened for the file, null on error.</returns>
     */
    protected static StreamWriter
    CreateTextfile(IATLog a_logger)
    {
        IATLog logger = ATLogVerifier.Verify(a_logger);

        // Each call yields a new timestamped name in the temp "lib" folder with counter 0 and the
        // default suffix.
        string path = EWSLogHelper.CreateTestFullpath("EwsLib");

        return CreateTextfile(path, logger);
    }

    /** <summary>Create real textfile for logging</summary>
     *  <returns>Return StreamWriter opened for the file, null on error.</returns>
     */
    protected static StreamWriter
    CreateTextfile(string path, IATLog a_logger)
    {
        // An empty path gives a null writer, and the logger then writes nothing.
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }

        IATLog logger = ATLogVerifier.Verify(a_logger);
        try
        {
            // false means an existing file is overwritten, not appended to.
            return new StreamWriter(path, false);
        }
        catch(Exception ex)
        {
            logger.ERROR(ex);
        }
        return null;
    }
}
}   // namespace CALBEREL.Atlas.EWS.Logging
