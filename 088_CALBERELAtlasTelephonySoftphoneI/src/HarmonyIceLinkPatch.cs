using CALBEREL.Atlas.Log;
using VALMEBEX.IceLink;
using VALMEBEX.IceLink.Stun;
using HarmonyLib;
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    // Solves testautomation problem
    // Sometimes ICE Gathering (candidate harvesting) causes a thread abortion because the local network interface is removed after IceLink.Softphone.Account.Login(). IceLink cannot handle this exception.
    // The plan was to replace the Account creation with our platform datagram sockets. This is difficult to develop and test, so we patch IceLink to reach the same goal.

    internal static class HarmonyIceLinkPatch
    {
        static readonly object _lock = new object();

        public static bool IsPatched { get; private set; }

        public static void Patch(bool a_enable = true, IATLog a_log = null)
        {
            if (!a_enable) {
                UnPatch(a_log);
                return;
            }

            lock (_lock) {

                if (IsPatched) {
                    return;
                }

                try {

                    a_log?.INFO(() => "Patching IceLink...");

#if DEBUG
                    Harmony.DEBUG = true;
#else
                    Harmony.DEBUG = false;
                    FileLog.LogWriter = StreamWriter.Null;

#endif
                    var harmony = new Harmony("IceLink.patch");
                    harmony.PatchAll();

                    a_log?.INFO(() => "Patching IceLink finished");

                    IsPatched = true;

                }
                catch (Exception ex) {
                    a_log?.ERROR(() => $"Patching failed: {ex}");
                }
            }
        }

        public static void UnPatch(IATLog a_log = null)
        {
            lock (_lock) {

                if (!IsPatched) {
                    return;
                }

                try {
                    a_log?.INFO(() => $"UnPatching IceLink...");

                    var harmony = new Harmony("IceLink.patch");
                    harmony.UnpatchAll(harmony.Id);

                    a_log?.INFO(() => $"UnPatching IceLink finished");
                    IsPatched = false;
                }
                catch (Exception ex) {
                    a_log?.ERROR(() => $"UnPatching failed: {ex}");
                }
            }
        }

        [HarmonyPatch("VALMEBEX.IceLink.Ice.DatagramSocketManager", "TryDispatchStunMessage")]
        public class Patch_DatagramSocketManager_TryDispatchStunMessage
        {
            static IDataBufferPool _DataBufferPool;
            static VALMEBEX.IceLink.ILog _Log;
            static MethodInfo _miTurnPreProcess;

            // PROBLEM: When datagamsocket was closed then we get an ObjectDisposedException, if we try to send a stun message
            // FIX: Return this problem as an error and call DatagramSocketManager.Stop to handle this protocol error
            static bool Prefix(object __instance, ref bool __result, object e, ref VALMEBEX.IceLink.Error error)
            {
                if (_DataBufferPool is null) {
                    _DataBufferPool = Traverse.Create(__instance.GetType()).Field("_DataBufferPool").GetValue() as IDataBufferPool;
                }

                if (_Log is null) {
                    _Log = Traverse.Create(__instance.GetType()).Field("_Log").GetValue() as VALMEBEX.IceLink.ILog;
                }

                var x = __instance.GetType().GetProperty("Socket");
                var val = x.GetValue(__instance);
                var y = val as VALMEBEX.IceLink.DatagramSocket;
                var socket = y;
                try {
                    if (socket is null || socket.IsClosed) {
                        error = new VALMEBEX.IceLink.Error(ErrorCode.DatagramSocketClosed, new Exception("Datagram socket is closed."));
                        __result = false;
                        return false;
                    }

                    var message = Traverse.Create(e).Property("Message").GetValue<VALMEBEX.IceLink.Stun.Message>();
                    var pooledBuffer = _DataBufferPool.Take(message.GetLength());

                    try {
                        message.WriteTo(pooledBuffer);

                        var address = Traverse.Create(e).Property("Address").GetValue<VALMEBEX.IceLink.TransportAddress>();
                        DataBuffer buffer = null;
                        var turnRelay = Traverse.Create(e).Property("TurnRelay").GetValue<VALMEBEX.IceLink.TransportAddress>();

                        if (_miTurnPreProcess is null) {
                            _miTurnPreProcess = AccessTools.Method(__instance.GetType(), "TurnPreProcess"); // throws exception when i set signature (type null gets a problem)
                        }

                        object[] parameters = new object[] { pooledBuffer, address, turnRelay, null, null };
                        _miTurnPreProcess.Invoke(__instance, parameters);

                        buffer = parameters[3] as DataBuffer;

                        address = parameters[4] as VALMEBEX.IceLink.TransportAddress;

                        if (!socket.IsClosed) {
                            error = socket.Send(buffer, address.IPAddress, address.Port);
                            if (!(error is null)) {
                                return false;
                            }
                        }

                        error = null;
                        __result = true;
                    }
                    finally {
                        pooledBuffer.Free();
                    }
                }
                catch (Exception ex) {
                    error = new VALMEBEX.IceLink.Error(ErrorCode.DatagramSocketSendFailed, ex);
                    _Log.Error($"Could not send message: {ex.Message}");
                    __result = false;
                }

                return false;
            }
        }

        // PROBLEM: Send() must not throw an ObjectDisposedException when the DatagramSocket was closed.
        // Also unhandled SocketExceptions must be avoided. -> ObjectDisposedException must be temarily filterd and gatherer must be disposed via FIX1
        // FIX: Disposed object check additionally to the CLOSED check
        // FIX: Handle different IceLink socket types for IPV6 and IPV4
        [HarmonyPatch(typeof(VALMEBEX.IceLink.UdpSocket), "DoSend")]
        public class Patch_UdpSocket_DoSend
        {
            static VALMEBEX.IceLink.ILog _Log;
            static Traverse _IsIPV6;

            static bool Prefix(VALMEBEX.IceLink.UdpSocket __instance, ref VALMEBEX.IceLink.Error __result, bool ____IPv6 /* private member, must not null!!! */, VALMEBEX.IceLink.DataBuffer buffer, string ipAddress, int port)
            {
                if (_Log is null) {
                    _Log = Traverse.Create(typeof(VALMEBEX.IceLink.UdpSocket)).Field("_Log").GetValue() as VALMEBEX.IceLink.ILog;
                }

                try {

                    if (_IsIPV6 is null) {
                        _IsIPV6 = Traverse.Create(typeof(UdpSocket)).Method("IsIPv6", new Type[] { typeof(string) });
                    }

                    var isIPV6 = _IsIPV6.GetValue<bool>(ipAddress);
                    if (isIPV6 != ____IPv6) {
                        __result = new VALMEBEX.IceLink.Error(ErrorCode.DatagramSocketAddressFamilyMismatch,
                            $"Attempted to send data to IP {ipAddress} (IPv{(isIPV6 ? "6" : "4")}) from socket bound to {__instance.LocalIPAddress} (IPv{(____IPv6 ? "6" : "4")}).");
                        return false;
                    }

                    var sock = __instance.Socket;
                    var result = -1;

                    if (!(sock is null) && !(__instance.IsClosed)) {
                        var ipEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(ipAddress), port);
                        result = sock.SendTo(buffer.Data, buffer.Index, buffer.Length, System.Net.Sockets.SocketFlags.None, ipEndPoint);
                    }

                    if (result > 0) {
                        __result = null;
                        return false;
                    }

                    __result = ____IPv6
                        ? new VALMEBEX.IceLink.Error(ErrorCode.DatagramSocketSendFailed,
                            $"Error occurred on socket [{__instance.LocalIPAddress}]:{__instance.LocalPort}.")
                        : new VALMEBEX.IceLink.Error(ErrorCode.DatagramSocketSendFailed,
                            $"Error occurred on socket {__instance.LocalIPAddress}:{__instance.LocalPort}.");
                }
                catch (System.Net.Sockets.SocketException ex) when (ex.SocketErrorCode == System.Net.Sockets.SocketError.WouldBlock ||
                ex.SocketErrorCode == System.Net.Sockets.SocketError.NoBufferSpaceAvailable ||
                ex.SocketErrorCode == System.Net.Sockets.SocketError.IOPending ||
                ex.SocketErrorCode == System.Net.Sockets.SocketError.TimedOut ||
                (ConfigInternal.UdpSocketErrorFilter?.Contains((int)ex.SocketErrorCode) == true)
                ) {
                    var msg = $"Temporarily failed to send on UDP socket to {ipAddress}:{port}. Message: {ex.Message}";
                    _Log.Debug(msg, ex);
                    __result = null;
                    return false;
                }
                catch (System.Net.Sockets.SocketException ex) when (ex.SocketErrorCode == System.Net.Sockets.SocketError.NetworkUnreachable) {
                    // FIX1 we want a return with a defined error so gatherer can be aborted
                    __result = new VALMEBEX.IceLink.Error(ErrorCode.DatagramSocketNetworkIsUnreachable, ex);
                    return false;
                }
                catch (Exception ex) {
                    var msg = $"Failed to send on UDP socket to {ipAddress}:{port}. Message: {ex.Message}";
                    _Log.Warn(msg, ex);
                    __result = new VALMEBEX.IceLink.Error(ErrorCode.DatagramSocketSendFailed, ex);
                }
                return false;
            }
        }

        [HarmonyPatch("VALMEBEX.IceLink.Ice.DatagramSocketManager", "SendStunMessage")]
        public class Patch_DatagramSocketManager_SendStunMessage
        {
            static VALMEBEX.IceLink.ILog _Log;
            static MethodInfo _miTryDispatchStunMessage;

            // Problem: Dispose() is called after access. this throws an ObjectDisposedException which causes a Thread.ThreadAbortException which is fatal for IceLink
            // FIX: We handle the Dispose() by setting Status, retaining the Error code.
            // Problem: Throws an System.Reflection.TargetInvocationException which stops IceLink processing, and we cant connect audio / video streams
            // Error is thrown during Account.Login() - there is already a Dispose() whitin IceGatherer.
            // FIX: Now keeping connection alive because of unhandled gathering exception by ignoring exception which occurs during gathering. We keep IceGatherer instance active.
            static bool Prefix(object __instance, object context)
            {
                if (_Log is null) {
                    _Log = Traverse.Create(__instance.GetType()).Field("_Log").GetValue() as VALMEBEX.IceLink.ILog;
                }

                VALMEBEX.IceLink.Error error = null;
                if (_miTryDispatchStunMessage is null) {
                    _miTryDispatchStunMessage = AccessTools.Method(__instance.GetType(), "TryDispatchStunMessage"); // throws exception when i set signature (type null gets a problem)
                }

                object[] parameters = new object[] { context, null };
                bool correct = (bool)_miTryDispatchStunMessage.Invoke(__instance, parameters);
                if (correct || Traverse.Create(__instance).Property("State").GetValue<IceGatheringState>() == IceGatheringState.Closed) {
                    return false;
                }
                error = parameters[1] as VALMEBEX.IceLink.Error;

                var onFailure = Traverse.Create(context).Property("OnFailure").GetValue() as MulticastDelegate;
                if (onFailure is null) {
                    _Log.Debug($"Unable to send request: {error.GetDescription()}");
                }
                else {
                    var type = AccessTools.TypeByName("VALMEBEX.IceLink.Ice.SendRequestFailureArgs");
                    var ctor = AccessTools.Constructor(type, null);
                    var failureArgs = ctor.Invoke(null);

                    Traverse.Create(failureArgs).Property("CandidatePairId").SetValue(Traverse.Create(context).Property("CandidatePairId").GetValue());
                    Traverse.Create(failureArgs).Property("Error").SetValue(error);
                    Traverse.Create(failureArgs).Property("Address").SetValue(Traverse.Create(context).Property("Address").GetValue());
                    Traverse.Create(failureArgs).Property("TurnRelay").SetValue(Traverse.Create(context).Property("TurnRelay").GetValue());

                    var handler = onFailure.GetInvocationList().FirstOrDefault();
                    handler?.Method.Invoke(handler.Target, new object[] { failureArgs });
                }

                Traverse.Create(__instance).Property("Error").SetValue(error); // "Error" is protected member
                if (error.Code == ErrorCode.DatagramSocketNetworkIsUnreachable) {
                    _Log.Debug($"Keeping gatherer alive after error: {error.GetDescription()}");
                    return false;
                }

                Traverse.Create(__instance).Property("State").SetValue(IceGatheringState.Failed);

                return false;
            }
        }
    }
}
