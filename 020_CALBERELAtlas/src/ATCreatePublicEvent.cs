using System.Threading;
using System.Security.AccessControl;
using System.Security.Principal;

namespace CALBEREL.Atlas
{
// ----------------------------------------------------------------------
/// <summary>
///   Helper, um eine Event-Instanz zu erzeugen, welche von mehreren
///   Programmen (hier dem Service Manager und einem belibigen
///   Applikationsprogramm) benutzt werden kann.
/// </summary>
// ----------------------------------------------------------------------
public class ATCreatePublicEvent
{
    /// <summary> Event-Instanz erzeugen. </summary>
    /// <param name="manualReset">
    /// 
    ///   <see cref="EventWaitHandle.EventWaitHandle"
    ///    >EventWaitHandle-Konstruktor der .NET API</see>
    /// 
    /// </param>
    /// <param name="initialState">
    /// 
    ///   <see cref="EventWaitHandle.EventWaitHandle"
    ///    >EventWaitHandle-Konstruktor der .NET API</see>
    /// 
    /// </param>
    /// <param name="strName">
    /// 
    ///   <see cref="EventWaitHandle.EventWaitHandle"
    ///    >EventWaitHandle-Konstruktor der .NET API</see>
    /// 
    /// </param>
    public
    static
    EventWaitHandle	Create		(	bool	manualReset, 
                                        bool	initialState,
                                        string	strName		)
    {
        //
        // EventWaitetHandle-Instanz erzeugen, modifizierbar für Everyone ;
        //

        EventWaitHandleSecurity 
            securitySettings = new EventWaitHandleSecurity();
        // The rule gives the world SID full control, so processes under other accounts can open,
        // wait on and signal this named event. A service and a desktop application are one such
        // pair.
        EventWaitHandleAccessRule rule = 
                new EventWaitHandleAccessRule(
                        new SecurityIdentifier(
                            WellKnownSidType.WorldSid, null
                        ),
                        EventWaitHandleRights.FullControl,
                        AccessControlType.Allow);
        securitySettings.AddAccessRule(rule);
        bool result;
        // If an event with this name already exists, that event is opened instead, and
        // initialState and manualReset have no effect. The created flag in result is discarded, so
        // the caller cannot tell which case happened.
        return new EventWaitHandle(
                                    initialState,
                                    manualReset 
                                    ? EventResetMode.ManualReset
                                    : EventResetMode.AutoReset,
                                    strName,
                                    out result,
                                    securitySettings
                                    );

    } // Create
} // ATCreatePublicEvent
} // namespace CALBEREL.Atlas
