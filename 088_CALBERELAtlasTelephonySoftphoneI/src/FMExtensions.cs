/*
 * Static extension helpers connect the IceLink media library to the softphone. They adapt library
 * futures to tasks and edit SDP messages in place. They turn connection statistics into QoS
 * snapshots and trace text, and they change connection internals through reflection. ToQoSSnapshot
 * gets its rates by diffing the current statistics against an earlier sample, and Trace builds on
 * that snapshot. Most methods swallow every exception and return a neutral value such as false,
 * null, 0 or an empty snapshot instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using CALBEREL.Common;
using VALMEBEX.IceLink;
using VALMEBEX.IceLink.Sdp.Rtp;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    public static class FMExtensions
    {
        /// <summary>
        /// Returns an already-completed task when the future is null (result is null) or has
        /// succeeded. A failed future with an exception is handed to the exception's own ToTask
        /// extension. In every other state, including a failure whose Exception is null, the task
        /// completes later through the future's callbacks.
        /// </summary>
        public static Task<T> ToTask<T>(this Future<T> a_this)
            where T : class
        {
            if (a_this == null) return Task.FromResult<T>(default(T));

            if (a_this.State == FutureState.Successful)
            {
                return Task.FromResult(a_this.Result);
            }
            else if (a_this.State == FutureState.Failure
                && a_this.Exception != null)
            {
                return a_this.Exception.ToTask<T>();
            }
            else
            {
                // TrySetResult and TrySetException do nothing when the task is already completed,
                // so a repeated callback cannot throw here.
                var ret = new TaskCompletionSource<T>();
                a_this.Then(
                    r =>
                    {
                        ret.TrySetResult(r);
                        return;
                    },
                    x =>
                    {
                        ret.TrySetException(x);
                        return;
                    }
                );
                return ret.Task;
            }
        }

        /// <summary>
        /// Replaces and/or appends parts of the audio transport protocol (e.g. “RTP/SAVPF”).
        /// </summary>
        public static void ChangeTransportProtocol(this VALMEBEX.IceLink.Sdp.Message a_sdp,
            IEnumerable<Tuple<string, string>> a_replace = null,
            IEnumerable<string> a_add = null)
        {
            // The token list is local and TransportProtocol is only assigned at the end, so an
            // exception swallowed by the catch leaves the SDP unchanged.
            try
            {
                if (a_replace == null && a_add == null) return;
                if (a_sdp == null || a_sdp.MediaDescriptions == null) return;

                // Only the first audio media description is edited; any other audio or video
                // descriptions keep their protocol.
                var mdescr = a_sdp.MediaDescriptions.FirstOrDefault(x => x.IsAudio);
                if (mdescr == null || mdescr.Media == null) return;

                // For example, "RTP/SAVPF" splits into [RTP, SAVPF]; the pair (SAVPF, SAVP) turns
                // it into "RTP/SAVP", and a pair (SAVPF, null) removes the token to give "RTP".
                var protos = (mdescr.Media.TransportProtocol ?? string.Empty)
                    .Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                    .ToList();

                if (a_replace != null)
                {
                    foreach (var replace in a_replace)
                    {
                        // Only the first occurrence of each Item1 is replaced. Pairs run in order,
                        // so a later pair can match a token that an earlier pair inserted.
                        var index = protos.IndexOf(replace.Item1);
                        if (index >= 0)
                        {
                            protos.RemoveAt(index);
                            if (replace.Item2 != null)
                            {
                                protos.Insert(index, replace.Item2);
                            }
                        }
                    }
                }

                if (a_add != null)
                {
                    // Added tokens are appended after the replacements and are not checked against
                    // existing tokens, so duplicates are possible.
                    protos.AddRange(a_add);
                }

                mdescr.Media.TransportProtocol = string.Join("/", protos);
            }
            catch {}
        }

        /// <summary>
        /// Gives each media description that lacks a stream identifier an attribute whose value is
        /// its position. Null entries are skipped without advancing the counter. Descriptions that
        /// already have one still advance it, so with three descriptions where the second already
        /// has an id, the first gets "0" and the third gets "2".
        /// </summary>
        public static void AddMediaStreamIds(this VALMEBEX.IceLink.Sdp.Message a_sdp)
        {
            try
            {
                if (a_sdp == null || a_sdp.MediaDescriptions == null) return;

                int i = 0;
                foreach (var mdescr in a_sdp.MediaDescriptions)
                {
                    if (mdescr == null) continue;
                    if (mdescr.GetMediaStreamIdentifierAttribute() == null)
                    {
                        mdescr.AddMediaAttribute(
                            new VALMEBEX.IceLink.Sdp.MediaStreamIdAttribute(i.ToString())
                        );
                    }
                    ++i;
                }
            }
            catch { }
        }

        /// <summary>
        /// Adds a format-parameters attribute ("useinbandfec=X;stereo=Y") for the opus payload type
        /// of each audio description that does not already have one. With arguments 1 and 0 the
        /// value is "useinbandfec=1;stereo=0".
        /// </summary>
        public static void AddOpusFormat(
            this VALMEBEX.IceLink.Sdp.Message a_sdp,
            int a_useInbandFec,
            int a_stereo
        ) {
            try
            {
                if (a_sdp == null || a_sdp.MediaDescriptions == null) return;

                foreach (var mdescr in a_sdp.MediaDescriptions)
                {
                    // is audio description?
                    if (mdescr?.IsAudio != true) continue;

                    // any media attributes?
                    if (mdescr.MediaAttributes == null) continue;

                    // does default map say opus and no format parameters?
                    MapAttribute opusMapAttr = null;
                    // Only the first rtpmap named opus is tracked. A format-parameters attribute
                    // is recognised only if it appears after that rtpmap, because before it
                    // opusMapAttr is still null.
                    foreach (var attr in mdescr.MediaAttributes)
                    {
                        if (attr == null) continue;

                        if (attr.AttributeType == global::VALMEBEX.IceLink.Sdp.AttributeType.RtpMap &&
                            opusMapAttr == null)
                        {
                            var mapAttr = (MapAttribute)attr;
                            if (mapAttr.FormatName == "opus")
                            {
                                opusMapAttr = mapAttr;
                            }
                        }
                        else if (attr.AttributeType == global::VALMEBEX.IceLink.Sdp.AttributeType.FormatParameters 
                            && opusMapAttr != null
                            && ((VALMEBEX.IceLink.Sdp.FormatParametersAttribute)attr).Format == opusMapAttr.PayloadType)
                        {
                            // Finding existing opus parameters ends the whole method, so any later
                            // audio descriptions are not processed.
                            return;
                        }
                    }

                    if (opusMapAttr != null)
                    {
                        mdescr.AddMediaAttribute(
                            new VALMEBEX.IceLink.Sdp.FormatParametersAttribute(opusMapAttr.PayloadType,
                            string.Format("useinbandfec={0};stereo={1}",
                            a_useInbandFec, a_stereo))
                        );
                    }
                }
            } catch { }
        }

        /// <summary>
        /// A null MediaDescriptions makes Any throw, and the catch turns that into false.
        /// </summary>
        public static bool HasVideo(this VALMEBEX.IceLink.Sdp.Message a_sdp)
        {
            try
            {
                if (a_sdp != null)
                    return a_sdp.MediaDescriptions.Any(m => m.IsVideo);
            }
            catch {}

            return false;
        }

        /// <summary>
        /// Builds a readable QoS line from the current statistics, or from a caller-supplied
        /// snapshot when a_getSnapshot is given; in that case a_previousStats is ignored. If an
        /// exception occurs partway, the text built so far is still returned.
        /// </summary>
        public static StringBuilder Trace(
            this ConnectionStats a_currentStats,
            ConnectionStats a_previousStats = null,
            Func<ATTQoSSnapshot> a_getSnapshot = null,
            bool a_singleLineFormat = true
        ) {
            var sb = new StringBuilder();
            
            if (a_currentStats == null)
            {
                sb.Append("QoS-Snapshot: <NULL>");
                return sb;
            }
            
            try {
                var media = a_currentStats.MediaStream;
                if (media == null)
                {
                    sb.Append("QoS-Snapshot: Media=<NULL>");
                    return sb;
                }
                
                // The separator is written before each field after the header: ";\t" keeps
                // everything on one line, otherwise each field gets its own line.
                var newline = a_singleLineFormat
                    ? new Action(() => sb.Append(";\t"))
                    : new Action(() => sb.AppendLine());

                var snap = a_getSnapshot == null
                    ? a_currentStats.ToQoSSnapshot(a_previousStats)
                    : a_getSnapshot();

                sb.AppendFormat("QoS-Snapshot: {0}, {1}",
                    media.Timestamp.ToString("HH:mm:ss.fff"), media.Id);
                newline();

                sb.AppendFormat("MOS: {0:0.0}/{1}", snap.MOS, snap.MOSDescription);
              
                var rx = media.Receiver;
                var tx = media.Sender;
                // RTT is printed exactly once: inside the receiver block when a sender also
                // exists, otherwise in the sender block below.
                if (rx != null)
                {
                    var jitter = rx.Jitter;
                    newline();
                    sb.AppendFormat("Jitter-ms: {0}", jitter);

                    if (tx != null)
                    {
                        newline();
                        sb.AppendFormat("RTT-ms: {0}", snap.RoundTripTime);
                    }

                    newline();
                    sb.AppendFormat("RX-bytes: {0}", rx.BytesReceived);
                    newline();
                    sb.AppendFormat("RX-kbps: {0}", snap.ByteRateRX);

                    var codec = rx.Codec;
                    newline();
                    sb.AppendFormat("RX-pl%: {0:0.0}", snap.PacketLossRateRX);
                    newline();
                    sb.AppendFormat("RX-p#: {0}", rx.PacketsReceived);
                    newline();
                    sb.AppendFormat("RX-pl#: {0}", rx.PacketsLost);
                    newline();
                    sb.AppendFormat("RX-pd#: {0}", rx.PacketsDiscarded);

                    if (codec != null)
                    {
                        newline();
                        sb.AppendFormat("RX-codec: {0}", codec.Name);
                        newline();
                        sb.AppendFormat("RX-codec-clk: {0}", codec.ClockRate);
                    }
                }

                if (tx != null)
                {
                    if (rx == null)
                    {
                        newline();
                        sb.AppendFormat("RTT-ms: {0}", snap.RoundTripTime);
                    }

                    newline();
                    sb.AppendFormat("TX-bytes: {0}", tx.BytesSent);
                    newline();
                    sb.AppendFormat("TX-kbps: {0}", snap.PacketRateTX);
                    newline();
                    sb.AppendFormat("TX-p: {0}", tx.PacketsSent);

                    var codec = tx.Codec;
                    if (codec != null)
                    {
                        newline();
                        sb.AppendFormat("TX-codec: {0}", codec.Name);
                        newline();
                        sb.AppendFormat("TX-codec-clk: {0}", codec.ClockRate);
                    }
                }
            } catch {}

            return sb;
        }

        /// <summary>
        /// A missing receiver or sender does not disqualify the stats. The lifted comparison with
        /// null yields false, so only a present receiver with jitter 0 or less, or a present sender
        /// with negative RTT, returns false.
        /// </summary>
        public static bool IsValidForQoS(this ConnectionStats a_stats)
        {
            if (a_stats == null) return false;
            try {
                var media = a_stats.MediaStream;
                if (media == null) return false;

                if (media.Receiver?.Jitter <= 0) return false;

                if (media.Sender?.RoundTripTime < 0) return false;

                return true;
            } catch {}

            return false;
        }

        /// <summary>
        /// Every metric starts at -1 (timestamp at MinValue) to mean "unknown", and a metric keeps
        /// that value whenever its inputs are missing or its delta cannot be computed. The
        /// buffer-size argument is passed through unchanged, and the buffer-discard count is added
        /// to the discarded packets in the interval loss rate.
        /// </summary>
        public static ATTQoSSnapshot ToQoSSnapshot(
            this ConnectionStats a_currentStats,
            ConnectionStats a_previousStats = null,
            int a_rxBufferSize = 0,
            int a_rxBufferDiscarded = 0
        ) {
            var nowUtc = DateTime.MinValue;
            string codec = null;
            double loudness = -1.0;
            int jitter = -1;
            int rtt = -1;
            int byteRateTx = -1;
            int packRateTx = -1;
            int byteRateRx = -1;
            int packRateRx = -1;
            double packLossRateRx = -1.0;
            bool validMOS = false;
            bool hasSenderStats = false;

            try
            {
                if (a_currentStats != null)
                {
                    var media = a_currentStats.MediaStream;
                    if (media != null)
                    {
                        nowUtc = media.Timestamp;
                        
                        // Multiple media streams per connection also happen as soon as 
                        // we have a receiver and sender for each media type, e.g. two 
                        // senders and receivers in case of one video and one audio stream. 
                        // Other media streams are only considered if the main media 
                        // stream (Media property) has no receiver.
                        var recv = media.Receiver
                                   ?? a_currentStats.MediaStreams
                                        .FirstOrDefault(ms => ms.Receiver != null)
                                        ?.Receiver;
                        // The codec name comes from the receiver first. The sender's codec is used
                        // only when the receiver gave none.
                        if (recv != null)
                        {
                            var codecStats = recv.Codec;
                            jitter = recv.Jitter;
                            if (codecStats != null && string.IsNullOrWhiteSpace(codec))
                                codec = codecStats.Name;
                        }

                        // Receivers from all media streams are collected, so byte and packet
                        // deltas below are sums over every stream.
                        var receivers = a_currentStats.MediaStreams
                            .Select(ms => ms.Receiver).Where(x => x != null).ToList();
                        
                        if (receivers.Count > 0 && a_previousStats != null)
                        {
                            var prevReceivers = a_previousStats.MediaStreams
                                .Select(ms => ms.Receiver).Where(x => x != null).ToList();
                            
                            if (prevReceivers.Count > 0)
                            {
                                // The interval length is taken from the first current receiver
                                // whose Id also occurs among the previous receivers. The counts,
                                // however, are summed over all receivers.
                                var receiverPair = FindFirstEqualItems(
                                    receivers, prevReceivers, CompareReceiverStats);
                                
                                if (receiverPair != null)
                                {
                                    var ts2old = receiverPair.Value.Item1.Timestamp - 
                                                 receiverPair.Value.Item2.Timestamp;
                                    
                                    if (ts2old > TimeSpan.Zero)
                                    {
                                        var bytesNew = receivers
                                                           .Sum(x => x.BytesReceived) -           
                                                       prevReceivers
                                                           .Sum(x => x.BytesReceived);
                                                   
                                        // Bits divided by milliseconds gives kbit/s. For example,
                                        // 40,000 new bytes over 2,000 ms give 320,000 / 2,000 =
                                        // 160.
                                        if (bytesNew >= 0)
                                            byteRateRx = (int)(bytesNew * 8 / ts2old.TotalMilliseconds);
                                        
                                        var packsNew = receivers
                                                           .Sum(x => x.PacketsReceived) -            
                                                       prevReceivers
                                                           .Sum(x => x.PacketsReceived);
                                                       
                                        // For example, 100 new packets over 2 s give 50 packets
                                        // per second.
                                        if (packsNew >= 0) 
                                            packRateRx = (int)(packsNew / ts2old.TotalSeconds);
                                        
                                        // The interval loss rate is only computed when more than
                                        // 10 new packets arrived; smaller intervals fall back to
                                        // the cumulative rate below.
                                        if (packsNew > 10)
                                        {
                                            var packsLost = (double)receivers
                                                                .Sum(x => x.PacketsLost) -            
                                                            prevReceivers
                                                                .Sum(x => x.PacketsLost);
                                            
                                            var packsTrashed = (double)receivers
                                                                   .Sum(x => x.PacketsDiscarded) -   
                                                               prevReceivers
                                                                   .Sum(x => x.PacketsDiscarded) +
                                                               a_rxBufferDiscarded;
                                            
                                            // Discarded packets count as losses. For example, 5
                                            // lost, 3 discarded plus 2 buffer discards, and 95
                                            // received give 100 * (5 + 5) / (5 + 95) = 10%.
                                            if (packsLost >= 0)
                                                packLossRateRx = 100 * (packsLost + packsTrashed) 
                                                                 / (packsLost + packsNew);
                                        }
                                    }
                                }
                            }
                        }

                        if (receivers.Any(x => x.PacketsReceived > 0))
                            validMOS = true;

                        // Falls back to lifetime totals when no interval rate was computed.
                        // validMOS guarantees that some receiver has PacketsReceived > 0, so the
                        // divisor is positive.
                        if (validMOS && packLossRateRx == -1)
                        {
                            var packsLost = (double)receivers.Sum(x => x.PacketsLost);
                            var packsTrashed = (double)receivers.Sum(x => x.PacketsDiscarded);
                            var packsTotal = (double)receivers.Sum(x => x.PacketsReceived);
                            packLossRateRx = 100 * (packsLost + packsTrashed) / (packsLost + packsTotal);
                        }
                        // A computed rate above 100% is reported as unknown (-1).
                        if (packLossRateRx > 100) packLossRateRx = -1;

                        var senders = a_currentStats.MediaStreams
                            .Select(ms => ms.Sender).Where(x => x != null).ToList();

                        var send = media.Sender ?? senders.FirstOrDefault();
                        if (send != null)
                        {
                            rtt = send.RoundTripTime;
                            var codecStats = send.Codec;
                            if (codecStats != null && string.IsNullOrWhiteSpace(codec))
                                codec = codecStats.Name;
                        }
                        else if (validMOS)
                        {
                            // hasSenderStats becomes true only when no sender statistics exist at
                            // all while receivers did receive packets.
                            hasSenderStats = true;
                        }

                        if (senders.Count > 0 && a_previousStats != null)
                        {
                            var prevSenders = a_previousStats.MediaStreams
                                .Select(ms => ms.Sender).Where(x => x != null).ToList();
                            
                            if (prevSenders.Count > 0)
                            {
                                var senderPair = FindFirstEqualItems(
                                    senders, prevSenders, CompareSenderStats);
                                
                                if (senderPair != null)
                                {
                                    var ts2old = senderPair.Value.Item1.Timestamp - 
                                                 senderPair.Value.Item2.Timestamp;
                                    
                                    if (ts2old > TimeSpan.Zero)
                                    {
                                        var bytesNew = senders.Sum(x => x.BytesSent) - 
                                                       prevSenders.Sum(x => x.BytesSent);
                                
                                        // Unlike the receiver side, a zero byte delta leaves the
                                        // TX byte rate at -1 instead of 0.
                                        if (bytesNew > 0)
                                            byteRateTx = (int)(bytesNew * 8 / ts2old.TotalMilliseconds);
                                        
                                        var packsNew = senders.Sum(x => x.PacketsSent) -        
                                                       prevSenders.Sum(x => x.PacketsSent);
                                        
                                        if (packsNew >= 0) 
                                            packRateTx = (int)(packsNew / ts2old.TotalSeconds);
                                    }
                                }
                            }
                        }

                        // Packets sent are enough to make the snapshot valid even when nothing was
                        // received.
                        if (!validMOS && senders.Any(x => x.PacketsSent > 0))
                        {
                            validMOS = true;
                        }
                    }
                }
            }
            catch {}

            // Null stats, a missing media stream, no traffic in either direction, or an exception
            // before validMOS was set all produce the empty snapshot. Past this point
            // a_currentStats is therefore non-null.
            if (!validMOS) 
                return ATTQoSSnapshot.Empty;

            if ((ConfigInternal.TestFlags & 2) != 0)
            {
                // Simulate buffer/network gaps by the count of logged audio gaps
                packRateTx = FMLogProvider.GetLogFilterCount(global::VALMEBEX.IceLink.Log.Provider, "SoundReframer/AudioGap");
            }
            
            return new ATTQoSSnapshot(
                nowUtc,
                codec,
                loudness,
                jitter,
                rtt,
                byteRateTx,
                packRateTx,
                byteRateRx,
                packRateRx,
                packLossRateRx,
                ( a_currentStats.IsHost, a_currentStats.IsReflexive, a_currentStats.IsRelayed ),
                hasSenderStats,
                a_rxBufferSize
            );
        }

        /// <summary>
        /// Nested scan that returns the first pair in a_list1 order whose items match, or null when
        /// nothing matches. Without a comparer it falls back to Comparer&lt;T&gt;.Default ordering,
        /// which throws for types that are not comparable; both callers pass a comparer.
        /// </summary>
        private static (T, T)? FindFirstEqualItems<T>(
           IEnumerable<T> a_list1, 
           IEnumerable<T> a_list2, 
           IEqualityComparer<T> a_equals = null)
        {
            if (a_list1 == null || a_list2 == null) 
                return null;

            foreach (var item1 in a_list1)
            {
                foreach (var item2 in a_list2)
                {
                    if (a_equals != null)
                    {
                        if (!a_equals.Equals(item1, item2))
                            continue;
                        
                        return (item1, item2);
                    }

                    if (Comparer<T>.Default.Compare(item1, item2) != 0)
                        continue;
                    
                    return (item1, item2);
                }
            }

            return null;
        }

        /// <summary>
        /// Receiver and sender stats are paired by Id only, so two items whose Ids are both null
        /// also count as equal.
        /// </summary>
        private static readonly IEqualityComparer<MediaReceiverStats> CompareReceiverStats = 
            new LambdaEqualityComparer2<MediaReceiverStats>(
                (s1, s2) => string.Equals(s1?.Id, s2?.Id)
            );
        
        private static readonly IEqualityComparer<MediaSenderStats> CompareSenderStats = 
            new LambdaEqualityComparer2<MediaSenderStats>(
                (s1, s2) => string.Equals(s1?.Id, s2?.Id)
            );
        
        /// <summary>
        /// The as-cast returns null when the media object does not implement the interface.
        /// </summary>
        public static IFMLocalMedia FM(this LocalMedia a_media)
        {
            return a_media as IFMLocalMedia;
        }

        public static IFMLocalMedia FM(this Tuple<LocalMedia, Task> a_media)
        {
            // A null tuple, or an Item1 that does not implement the interface, yields null.
            return (a_media as Tuple<LocalMedia, Task>)?.Item1 as IFMLocalMedia;
        }

        public static IFMRemoteMedia FM(this RemoteMedia a_media)
        {
            return a_media as IFMRemoteMedia;
        }

        /// <summary>
        /// Asks the video model for the view type through its custom-view-data channel. It falls
        /// back to typeof(object) when the model is null or returns null, and the cast throws if
        /// the model returns something other than a Type.
        /// </summary>
        public static Type GetViewType(this ATTSoftphoneClientVideoModel a_videoModel)
        {
            return (Type)a_videoModel?.GetCustomViewData(ATTSoftphoneClientVideoModel.CustomViewData.IceLink_GetViewType, null)
                   ?? typeof(object);
        }

        /// <summary>
        /// A null model yields null, but a null config throws. The frame rate is truncated to int
        /// and passed as a one-element value tuple.
        /// </summary>
        public static VideoSource CreateScreenVideoSource(this ATTSoftphoneClientVideoModel a_videoModel,
            VideoConfig a_config)
        {
            if (a_videoModel == null) return null;
            if (a_config == null) throw new ArgumentNullException(nameof(a_config));

            return (VideoSource)a_videoModel.GetCustomViewData(
                ATTSoftphoneClientVideoModel.CustomViewData.IceLink_GetScreenVideoSource, ValueTuple.Create((int)a_config.FrameRate));
        }
        
        /// <summary>
        /// Both sink factories return null for a null model and otherwise return whatever object
        /// the model supplies for the matching key.
        /// </summary>
        public static object CreateLocalViewSink(this ATTSoftphoneClientVideoModel a_videoModel)
        {
            if (a_videoModel == null) return null;

            return a_videoModel.GetCustomViewData(ATTSoftphoneClientVideoModel.CustomViewData.IceLink_GetLocalViewSink, null);
        }
        
        public static object CreateRemoteViewSink(this ATTSoftphoneClientVideoModel a_videoModel)
        {
            if (a_videoModel == null) return null;

            return a_videoModel.GetCustomViewData(ATTSoftphoneClientVideoModel.CustomViewData.IceLink_GetRemoteViewSink, null);
        }
        
        /// <summary>
        /// The shifts run after the transport bits are set and in a fixed order. UDP gives 1, TCP
        /// 2, secure TCP 2&lt;&lt;2 = 8, TURN over UDP 1&lt;&lt;4 = 16, secure TURN over TCP
        /// 2&lt;&lt;2&lt;&lt;4 = 128. A server flagged both UDP and TCP starts from 3.
        /// </summary>
        internal static int IceServerFilterFlags(this IceServer a_iceServer)
        {
            if (a_iceServer == null) return 0;

            try
            {
                var flags = 0;
                if (a_iceServer.IsUdp) flags |= 1;
                if (a_iceServer.IsTcp) flags |= 2;
                if (a_iceServer.IsSecure) flags <<= 2;
                if (a_iceServer.IsTurn) flags <<= 4;
                return flags;
            }
            catch { }
            return 0;
        }
        
        /// <summary>
        /// The forced controlling role is applied right after SetRemoteDescription is called,
        /// before its future completes. The returned task follows that future, not the role change.
        /// </summary>
        internal static Task<SessionDescription> SetRemoteDescriptionWithIceRole(
            this VALMEBEX.IceLink.Connection a_connection, 
            SessionDescription a_description)
        {
            var ret = a_connection.SetRemoteDescription(a_description);
            if (ConfigInternal.ForceIceRoleControlling)
            {
                a_connection.SetIceRole(IceRole.Controlling);
            }
            return ret.ToTask();
        }
        
        /// <summary>
        /// Reads the IceRole property through reflection and writes it only when the value differs,
        /// passing non-public instance binding flags to the setter call.
        /// </summary>
        internal static void SetIceRole(this VALMEBEX.IceLink.Connection a_connection, IceRole a_role)
        {
            var ir = a_connection.GetType().GetProperty("IceRole");
            var tb = (IceRole)ir.GetValue(a_connection);

            if (tb != a_role)
                ir.SetValue(a_connection, a_role, 
                    BindingFlags.NonPublic | BindingFlags.Instance, null, null, null);
        }
        
        /// <summary>
        /// Does nothing unless the config flag is set. Otherwise it writes -1 into the connection's
        /// private _IceTieBreaker field through reflection.
        /// </summary>
        internal static void SetUnbeatableTieBreaker(this VALMEBEX.IceLink.Connection a_connection)
        {
            if (!ConfigInternal.EnableUnbeatableTieBreaker) return;
            var tb = a_connection.GetType().GetField("_IceTieBreaker",
                BindingFlags.NonPublic | BindingFlags.Instance);
            tb.SetValue(a_connection, -1L);
        }
    }
}
