using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices; // ExceptionDispatchInfo
using System.Threading.Tasks;
using System.Linq;
using System.Text;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Basic Atlas C# Services that have no other *.cs support file within Atlas
    /// </summary>
    public static class ATCSServices
    {
        /// <summary>
        /// Stelle eine Liste von Hashcodes zu einem kombinierten Hashcode zusammen
        /// </summary>
        public static Int32 CombineHashCodes(params Int32[] hashes) {
            // Each step shifts the running hash left by 5 and XORs in the next value, so order
            // matters: (1, 2) gives (1 << 5) ^ 2 = 34, while (2, 1) gives 65. Bits shifted past
            // bit 31 are dropped, so a value followed by seven or more others no longer affects
            // the result. An empty array yields 0, and a null array throws on Length.
            Int32 hash = 0;
            for (Int32 i = 0; i < hashes.Length; ++i) {
                hash <<= 5; // shift the existing hash bits to ~percolate upwards~ out of the way of the new hash
                hash ^= hashes[i]; // bring in the new hashed value
            }
            return hash;
        }

        /// <summary>
        /// Kombiniere mehrere Objekte bzw. deren HashCodes
        /// Hashing a Sequence of Objects
        /// </summary>
        public static Int32 CombineHashCodes(IEnumerable objects) {
            // A null sequence yields 0, as does an empty one.
            Int32 hash = 0;
            // sicherstellen, dass die Sequenz nicht NULL ist
            if (objects == null) {
                return hash;
            }
            // jedes einzelne Item verarbeiten
            IEnumerator enumerator = objects.GetEnumerator();
            while (enumerator.MoveNext()) {
                // A null item contributes this fixed value instead of a hash.
                Int32 hashItem = 1642088727;
                object o = enumerator.Current;
                if (o != null) {
                    // spezielle Behandlung bei Unterarrays ...
                    if (o is object[] subArray) {
                        // Arrays of any reference element type match object[] through array
                        // covariance, e.g. string[], and are hashed element by element through the
                        // params overload. Arrays such as int[] and other collections use their
                        // own GetHashCode.
                        hashItem = CombineHashCodes(subArray);
                    }
                    else {
                        hashItem = o.GetHashCode();
                    }
                }
                // Same shift-and-XOR step as the Int32 overload, so a sequence of Int32 values
                // hashes to the same result.
                hash <<= 5; 
                // den aktuellen HashCode exclusiv-verorden
                hash ^= hashItem;
            }
            return hash;
        }

        /// <summary>
        /// Kombinieren von mehreren Einzelobjekten, die jeweils nur einen HashCode-Wert haben.
        /// Hashing a Sequence of Objects
        /// </summary>
        public static Int32 CombineHashCodes(params object[] objects) {
            // A single object[] argument binds here unexpanded, so nested arrays from both object
            // overloads are hashed by this loop.
            Int32 hash = 0;
            // jedes einzelne Item verarbeiten
            for (Int32 i = 0; i < objects.Length; i++) {
                // Null items get the same fixed value as in the IEnumerable overload, so both
                // overloads agree for equal content.
                Int32 hashItem = 1642088727;
                object o = objects[i];
                if (o != null) {
                    // spezielle Behandlung bei Unterarrays ...
                    if (o is object[] subArray) {
                        hashItem = CombineHashCodes(subArray);
                    } else {
                        hashItem = o.GetHashCode();
                    }
                }

                hash <<= 5; 
                // den aktuellen HashCode exclusiv-verorden
                hash ^= hashItem;
            }
            return hash;
        }


        /// <summary>
        /// Berechnet einen Hashwert für ein Werteduo
        /// </summary>
        public static Int32 CombineHashCodes(Int32 hash1, Int32 hash2) {
            // Shift binds tighter than XOR, so this is (hash1 << 5) ^ hash2, the same value the
            // params Int32 overload gives for two values.
            return hash1 << 5 ^ hash2;
        }

        /// <summary>
        /// Berechnet einen Hashwert für ein Wertetriplet
        /// </summary>
        public static Int32 CombineHashCodes(Int32 hash1, Int32 hash2, Int32 hash3) {
            // This is the params loop unrolled: each earlier value is shifted 5 more bits for
            // every later value.
            return ((hash1 << 5) ^ hash2) << 5 ^ hash3;
        }

        /// <summary>
        /// Berechnet einen Hashwert für ein Wertequadrupel 
        /// </summary>
        public static Int32 CombineHashCodes(Int32 hash1, Int32 hash2, Int32 hash3, Int32 hash4) {
            return ((hash1 << 5 ^ hash2) << 5 ^ hash3) << 5 ^ hash4;
        }

        /// <summary>
        /// Berechnet einen Hashwert für ein Wertequintupel
        /// </summary>
        public static Int32 CombineHashCodes(Int32 hash1, Int32 hash2, Int32 hash3, Int32 hash4, Int32 hash5) {
            // hash1 ends up shifted by 20 bits, so only its low 12 bits reach the result.
            return (((hash1 << 5 ^ hash2) << 5 ^ hash3) << 5 ^ hash4) << 5 ^ hash5;
        }



        /// <summary>
        /// WithCancellation specfies how to unblock the discarded task that is guaranteed not to complete.
        /// Parallel Programming with .NET: https://blogs.msdn.microsoft.com/pfxteam/2011/11/10/cooperative-cancellation-and-disposal/, https://blogs.msdn.microsoft.com/pfxteam/2012/10/05/how-do-i-cancel-non-cancelable-async-operations/
        /// </summary>
        public static async Task<T> WithCancellation<T>(this Task<T> task, CancellationToken cancellationToken) {
            // An already canceled token throws before registering, even if the task has already
            // finished.
            if(cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(cancellationToken); }
            TaskCompletionSource<bool> cancelTcs = new TaskCompletionSource<bool>();
            // The registration only completes cancelTcs and leaves the source task running.
            // Disposing it when the block ends keeps a later cancellation from touching cancelTcs.
            using(CancellationTokenRegistration registration = cancellationToken.Register(s => ((TaskCompletionSource<bool>)s).TrySetResult(true), cancelTcs)) {
                object taskObject = task;
                // WhenAny does not throw for the source task's fault or cancellation. It only
                // reports which task finished first.
                Task anyTask = await Task.WhenAny(task, cancelTcs.Task).ContinueWithThreadPool(false);
                // When cancellation wins, the source task keeps running on its own, and its result
                // or exception does not reach this caller.
                if(taskObject != anyTask) { throw new OperationCanceledException(cancellationToken); }
            }
            // Awaiting the source again delivers its result or rethrows its exception or
            // cancellation, which WhenAny alone does not.
            return await task.ContinueWithThreadPool(false);
        }


        /// <summary>
        /// WithCancellation specfies how to unblock the discarded task that is guaranteed not to complete.
        /// Parallel Programming with .NET: https://blogs.msdn.microsoft.com/pfxteam/2011/11/10/cooperative-cancellation-and-disposal/
        /// </summary>
        public static Task<T> WithCancellation<T>(this Task<T> task, CancellationToken? cancellationToken) {
            // Without a token the task itself is returned, so no registration or extra task is
            // created.
            if(!cancellationToken.HasValue) { return task; }
            return task.WithCancellation(cancellationToken.Value);
        }


        /// <summary>
        /// Multiplexes the source task (support for canceling the await without having to cancel the asynchronous operation itself)
        /// http://blogs.msdn.com/b/pfxteam/archive/2012/10/05/how-do-i-cancel-non-cancelable-async-operations.aspx
        /// </summary>
        public static async Task WithCancellation(this Task task, CancellationToken cancellationToken) {
            if(cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(cancellationToken); }
            TaskCompletionSource<bool> cancelTcs = new TaskCompletionSource<bool>();
            using(CancellationTokenRegistration registration = cancellationToken.Register(s => ((TaskCompletionSource<bool>)s).TrySetResult(true), cancelTcs)) {
                object taskObject = task;
                Task anyTask = await Task.WhenAny(task, cancelTcs.Task).ContinueWithThreadPool(false);
                if(taskObject != anyTask) { throw new OperationCanceledException(cancellationToken); }
            }
            // Rethrows the source task's exception or cancellation, which the WhenAny result does
            // not carry.
            await task.ContinueWithThreadPool(false);
        }


        /// <summary>
        /// Multiplexes the source task (support for canceling the await without having to cancel the asynchronous operation itself)
        /// http://blogs.msdn.com/b/pfxteam/archive/2012/10/05/how-do-i-cancel-non-cancelable-async-operations.aspx
        /// </summary>
        public static Task WithCancellation(this Task task, CancellationToken? cancellationToken) {
            if(!cancellationToken.HasValue) { return task; }
            return task.WithCancellation(cancellationToken.Value);
        }





        /// <summary>
        /// Makes the WaitHandle consumable in an await operation.
        /// http://blogs.msdn.com/b/pfxteam/archive/2012/11/08/how-do-i-cancel-non-cancelable-async-operations.aspx
        /// </summary>
        public static TaskAwaiter GetAwaiter(this System.Threading.WaitHandle handle) {
            // This lets code write "await handle". The wait has no timeout, so the await completes
            // only once the handle is signaled.
            return handle.ToTask().GetAwaiter();
        }


        /// <summary>
        /// http://blogs.msdn.com/b/pfxteam/archive/2012/11/08/how-do-i-cancel-non-cancelable-async-operations.aspx
        /// </summary>
        public static Task ToTask(this System.Threading.WaitHandle handle, TaskCreationOptions opt = TaskCreationOptions.None) {
            // Timeout.Infinite is -1 ms, which RegisterWaitForSingleObject treats as no timeout.
            return ToTask(handle, TimeSpan.FromMilliseconds(Timeout.Infinite), opt);
        }


        /// <summary>
        /// http://blogs.msdn.com/b/pfxteam/archive/2012/11/08/how-do-i-cancel-non-cancelable-async-operations.aspx
        /// </summary>
        public static Task ToTask(this System.Threading.WaitHandle handle, TimeSpan a_timeout, TaskCreationOptions opt = TaskCreationOptions.None) {
            // opt goes to the completion source, e.g. to run continuations asynchronously.
            TaskCompletionSource<object> completionSource = new TaskCompletionSource<object>(opt);
            RegisteredWaitHandle registeredHandle = null;
            // executeOnlyOnce is true, so the callback runs once. A signal completes the task, and
            // a timeout cancels it; awaiting a canceled task throws TaskCanceledException. The
            // task never faults.
            registeredHandle = ThreadPool.RegisterWaitForSingleObject(handle, (state, timedOut) => {
                TaskCompletionSource<object> source = (TaskCompletionSource<object>)state;
                if(timedOut) {
                    source.TrySetCanceled();
                } else {
                    source.TrySetResult(null);
                }
            }, completionSource, a_timeout, true);
            // The continuation is attached only after registeredHandle is assigned, so its state
            // is set even if the handle was already signaled. Unregistering releases the
            // thread-pool wait once the task is done.
            completionSource.Task.ContinueWith((antecedent, state) => ((RegisteredWaitHandle)state).Unregister(null), registeredHandle, TaskScheduler.Default);
            return completionSource.Task;
        }


        /// <summary>
        /// Enables continuation on a wait handle.
        /// </summary>
        public static Task ContinueWith(this Task task, System.Threading.WaitHandle handle) {
            // The returned task completes once the task has finished and the handle is signaled,
            // because the handle task has no timeout.
            return Task.WhenAll(task, handle.ToTask());
        }


        /// <summary>
        /// Task.Delay with Timeout.Infinite never completes. This one instance is shared by every
        /// token that cannot be canceled.
        /// </summary>
        static readonly Task m_infiniteTask = Task.Delay(Timeout.Infinite);
        /// <summary>
        /// http://blogs.msdn.com/b/pfxteam/archive/2013/10/29/how-do-i-create-an-async-wrapper-for-an-existing-synchronous-method.aspx
        /// </summary>
        public static Task WhenCanceled(this CancellationToken cancellationToken) {
            // e.g. CancellationToken.None: the returned task never completes.
            if(!cancellationToken.CanBeCanceled) { return m_infiniteTask; }
            if(cancellationToken.IsCancellationRequested) { return Task.FromResult(true); }
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            // SetResult works here because the callback runs at most once for this new source.
            cancellationToken.Register(s => { ((TaskCompletionSource<bool>)s).SetResult(true); }, tcs);
            // handling the race condition if someone calls cancel after we've registered, but while we are preparing the tcs result.
            if(cancellationToken.IsCancellationRequested) { return Task.FromResult(true); }
            return tcs.Task;
        }


        /// <summary>
        /// http://blogs.msdn.com/b/pfxteam/archive/2012/10/05/how-do-i-cancel-non-cancelable-async-operations.aspx
        /// </summary>
        public static void Forget(this Task task) {}


        /// <summary>
        /// http://blogs.msdn.com/b/pfxteam/archive/2012/10/05/how-do-i-cancel-non-cancelable-async-operations.aspx
        /// </summary>
        public static void Forget<T>(this Task<T> task) {}


        /// <summary>
        /// Tut CancellationToken? - Null versions (wichtig wenn eine bool?-Abfrage stattfinden soll, dann wird ansonsten eine false-Termination durchgeführt)
        /// </summary>
        public static Boolean IsCancellationRequested(this CancellationToken? a_token) { if(!a_token.HasValue) { return default; } return a_token.Value.IsCancellationRequested; }


        /// <summary>
        /// Null- und Value-Versions an CancellationToken, Konvertierung ins .Net-Reflexionsmodell
        /// </summary>
        public static CancellationToken ToToken(this CancellationToken? a_token) { if (!a_token.HasValue) { return CancellationToken.None; } return a_token.Value; }


        /// <summary>
        /// Converts an exception to a faulted Task.
        /// More informations can be found here: https://msdn.microsoft.com/en-us/magazine/jj991977.aspx?f=255&MSPPError=-2147217396
        /// </summary>
        public static Task ToTask(this Exception a_exception) {
            // Capture keeps the original stack trace for when await rethrows the task's exception.
            ExceptionDispatchInfo ei = ExceptionDispatchInfo.Capture(a_exception);
            // RunSynchronously runs the throwing body on this thread, so the returned task is
            // already Faulted, with the exception inside its AggregateException.
            Task t = new Task(() => ei.Throw());
            t.RunSynchronously();
            return t;
        }

        /// <summary>
        /// Converts an exception to a faulted Task.
        /// More informations can be found here: https://msdn.microsoft.com/en-us/magazine/jj991977.aspx?f=255&MSPPError=-2147217396
        /// </summary>
        public static Task<T> ToTask<T>(this Exception a_exception) {
            ExceptionDispatchInfo ei = ExceptionDispatchInfo.Capture(a_exception);
            // The return is never reached, because Throw always throws. It only gives the lambda a
            // T result.
            Task<T> t = new Task<T>(() => { ei.Throw(); return default; });
            t.RunSynchronously();
            return t;
        }




        /// <summary>
        /// Erzeuge case-sensitive String aus Tuples
        /// </summary>
        /// <param name="a_flags">Tuple-Liste aus Char und boolschen Kennzeichen. Wird das Flag gesetzt, wird der Char uppercase
        /// ins String gerendert, andernfalls lowercase </param>
        /// <returns></returns>
        public static string TraceFlags(IEnumerable<Tuple<char, Boolean>> a_flags) {
            // A null sequence yields an empty string. Each flag maps to one char, e.g. ('r',
            // true), ('w', false) gives "Rw".
            if (a_flags == null) { 
                return ""; 
            }
            StringBuilder sb = new StringBuilder();
            // Elements must not be null; a null tuple throws on Item2.
            foreach (Tuple<char, Boolean> flag in a_flags) {
                if (flag.Item2) {
                    // Invariant casing keeps the output independent of the current culture, e.g.
                    // 'i' always becomes 'I'.
                    sb.Append(Char.ToUpperInvariant(flag.Item1));
                } else {
                    sb.Append(Char.ToLowerInvariant(flag.Item1));
                }
            }
            return sb.ToString();
        }


        /// <summary>
        /// Erzeuge case-sensitive String aus Tuples
        /// </summary>
        /// <param name="a_flags">Tuple-Liste aus Char und boolschen Kennzeichen. Wird das Flag gesetzt, wird der Char uppercase
        /// ins String gerendert, andernfalls lowercase </param>
        /// <returns></returns>
        public static string TraceFlags(params Tuple<char, Boolean>[] a_flags) {
            // Null and empty arrays both yield an empty string.
            if (a_flags == null || a_flags.Length <= 0) {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            foreach (Tuple<char, Boolean> flag in a_flags) {
                if (flag.Item2) {
                    sb.Append(Char.ToUpperInvariant(flag.Item1));
                } else {
                    sb.Append(Char.ToLowerInvariant(flag.Item1));
                }
            }
            return sb.ToString();
        }


        /// <summary>
        /// Erzeuge case-sensitive String aus Tuples
        /// </summary>
        /// <param name="a_flags">Tuple-Liste aus Char und boolschen Kennzeichen. Wird das Flag gesetzt, wird der Char uppercase
        /// ins String gerendert, andernfalls lowercase </param>
        /// <returns></returns>
        public static string TraceFlags(IEnumerable<(char, Boolean)> a_flags) {
            // Value tuples cannot be null, so only the sequence itself needs the check.
            if (a_flags == null) {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            foreach ((char, bool) flag in a_flags) {
                if (flag.Item2) {
                    sb.Append(Char.ToUpperInvariant(flag.Item1));
                } else {
                    sb.Append(Char.ToLowerInvariant(flag.Item1));
                }
            }
            return sb.ToString();
        }


        /// <summary>
        /// Erzeuge case-sensitive String aus Tuples
        /// </summary>
        /// <param name="a_flags">Tuple-Liste aus Char und boolschen Kennzeichen. Wird das Flag gesetzt, wird der Char uppercase
        /// ins String gerendert, andernfalls lowercase </param>
        /// <returns></returns>
        public static string TraceFlags(params (char, Boolean)[] a_flags) {
            if (a_flags == null || a_flags.Length <= 0) {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            foreach ((char, bool) flag in a_flags) {
                if (flag.Item2) {
                    sb.Append(Char.ToUpperInvariant(flag.Item1));
                } else {
                    sb.Append(Char.ToLowerInvariant(flag.Item1));
                }
            }
            return sb.ToString();
        }




        #region AtlasCSharpServices

        /// <summary>
        /// Invoke a handler saved: spezial EventHandler
        /// https://channel9.msdn.com/coding4fun/articles/Safely-Invoking-Events-in-NET ...
        /// </summary>
        /// <returns>Returns the count of fired delegates or -1 if no handler is attached</returns>
        public static int SaveInvoke(this EventHandler handler, object sender, EventArgs args) {
            // A null handler returns -1. Otherwise this returns the count of subscribers that
            // finished without throwing, which is 0 if all threw.
            if(handler == null) { return -1; }
            Int32 fireCount = 0;
            // Each subscriber is called separately and its exception is swallowed, so one failing
            // subscriber does not stop the rest and its exception never reaches the sender.
            foreach(Delegate d in handler.GetInvocationList()) {
                try {
                    EventHandler evh = (EventHandler)d;
                    evh(sender, args);
                    fireCount++;
                }
                catch(Exception) {
                }
            }
            return fireCount;
        }


        /// <summary>
        /// Invoke a handler saved: spezial EventHandler
        /// https://channel9.msdn.com/coding4fun/articles/Safely-Invoking-Events-in-NET ...
        /// </summary>
        /// <returns>Returns the count of fired delegates or -1 if no handler is attached</returns>
        public static int SaveInvoke(this EventHandler handler, object sender, Func<EventArgs> args) {
            if(handler == null) { return -1; }
            // -1 marks that args have not been built yet. The factory runs once, just before the
            // first subscriber.
            Int32 fireCount = -1;
            EventArgs cretargs = null;
            foreach(Delegate d in handler.GetInvocationList()) {
                try {
                    // fireCount is set before args() runs, so a throwing or null factory is not
                    // retried: that subscriber is skipped and the rest receive null args.
                    if(fireCount == -1) { fireCount = 0; cretargs = args(); }
                    EventHandler evh = (EventHandler)d;
                    evh(sender, cretargs);
                    fireCount++;
                }
                catch(Exception) {
                }
            }
            if(fireCount == -1) { fireCount = 0; }
            return fireCount;
        }

        /// <summary>
        /// Invoke a handler saved: generic EventHandler<typeparamref name="T"/>
        /// https://channel9.msdn.com/coding4fun/articles/Safely-Invoking-Events-in-NET ...
        /// </summary>
        /// <returns>Returns the count of fired delegates or -1 if no handler is attached</returns>
        public static int SaveInvoke<T>(this EventHandler<T> handler, object sender, T args) where T : EventArgs {
            if(handler == null) { return -1; }
            Int32 fireCount = 0;
            foreach(Delegate d in handler.GetInvocationList()) {
                try {
                    EventHandler<T> evh = (EventHandler<T>)d;
                    evh(sender, args);
                    fireCount++;
                }
                catch(Exception) {
                }
            }
            return fireCount;
        }

        /// <summary>
        /// Invoke a handler saved: generic EventHandler<typeparamref name="T"/>
        /// https://channel9.msdn.com/coding4fun/articles/Safely-Invoking-Events-in-NET ...
        /// </summary>
        /// <returns>Returns the count of fired delegates or -1 if no handler is attached</returns>
        public static int SaveInvoke<T>(this EventHandler<T> handler, object sender, Func<T> args, bool a_createEventArgsOnlyOnce = true) where T : EventArgs {
            // Returns -1 only for a null handler. A null factory gives default args.
            if(handler == null) { return -1; }
            Int32 fireCount = -1;
            T cretargs = default;
            foreach(Delegate d in handler.GetInvocationList()) {
                try {
                    // With a_createEventArgsOnlyOnce, every subscriber shares one args instance.
                    // Otherwise each later subscriber gets a fresh one from the factory. If the
                    // factory throws, that subscriber is skipped, and in shared mode the rest then
                    // get default.
                    if(fireCount == -1) { fireCount = 0; cretargs = args == null ? default : args(); } else { if (!a_createEventArgsOnlyOnce) { cretargs = args == null ? default : args(); } }
                    EventHandler<T> evh = (EventHandler<T>)d;
                    evh(sender, cretargs);
                    fireCount++;
                }
                catch(Exception) {
                }
            }
            if (fireCount == -1) { fireCount = 0; }
            return fireCount;
        }

        /// <summary>
        /// Invoke a handler saved: Spezialhandler für PropertyChangedEventHandler
        /// </summary>
        /// <returns>Returns the count of fired delegates or -1 if no handler is attached</returns>
        public static int SaveInvoke(this PropertyChangedEventHandler handler, object sender, PropertyChangedEventArgs args) {
            // Same contract as the EventHandler overload: -1 for null, otherwise the count of
            // subscribers that did not throw.
            if(handler == null) { return -1; }
            Int32 fireCount = 0;
            foreach(Delegate d in handler.GetInvocationList()) {
                try {
                    PropertyChangedEventHandler evh = (PropertyChangedEventHandler)d;
                    evh(sender, args);
                    fireCount++;
                }
                catch(Exception) {
                }
            }
            return fireCount;
        }

        /// <summary>
        /// Invoke a handler saved: Spezialhandler für NotifyCollectionChangedEventHandler
        /// </summary>
        /// <returns>Returns the count of fired delegates or -1 if no handler is attached</returns>
        public static int SaveInvoke(this NotifyCollectionChangedEventHandler handler, object sender, NotifyCollectionChangedEventArgs args) {
            // Same contract as the EventHandler overload.
            if(handler == null) { return -1; }
            Int32 fireCount = 0;
            foreach(Delegate d in handler.GetInvocationList()) {
                try {
                    NotifyCollectionChangedEventHandler evh = (NotifyCollectionChangedEventHandler)d;
                    evh(sender, args);
                    fireCount++;
                }
                catch(Exception) {
                }
            }
            return fireCount;
        }

        /// <summary>
        /// SmartDispose - Konzept von ATMultiSmartDispose
        /// </summary>
        public static Boolean SafeDispose(this Object a_this, Boolean? a_disposing = null) {
            // Returns true if SmartDispose or Dispose finished without throwing. Exceptions from
            // either are swallowed.
            Boolean isSafeDisposed = false;
            // SmartDispose runs first, whatever a_disposing is.
            if(a_this is IATSmartDisposable smd) {
                try { smd.SmartDispose(); isSafeDisposed = true; } catch(ObjectDisposedException) {} catch {}
            }
            // Null and true both dispose. Only an explicit false skips IDisposable.Dispose.
            if(a_disposing != false) {
                if(a_this is IDisposable dis) {
                    try { dis.Dispose(); isSafeDisposed = true; } catch(ObjectDisposedException) {} catch {}
                }
            }
            return isSafeDisposed;
        }


        /// <summary>
        /// No: https://stackoverflow.com/questions/8017369/how-to-get-time-from-other-time-zone
        /// Yes: https://stackoverflow.com/questions/786222/converting-datetimes-between-time-zones-in-c-sharp
        /// https://blogs.msdn.microsoft.com/bclteam/2007/06/07/datetime-and-time-zones-from-the-bcl-team-blog/
        /// </summary>
        public static DateTime ConvertTimeFromUtc(DateTime dateTime, TimeZoneInfo destinationTimeZone) {
            // Only Utc values are converted. Local and Unspecified values come back unchanged, and
            // a failing conversion, such as one with a null zone, returns the input.
            try {
                // Wenn auch nur bei einem der produktiven Aufrufe eine Kind-Property mit "[Unspecified-Time]" einlaufen sollte,
                // dann NIEMALS Konvertieren, das erbt dann auf dem Slaveteil jeweils die Zeitzoneneinstellungen für Änderungen
                if(dateTime.Kind == DateTimeKind.Utc) {
                    // e.g. 12:00 UTC to a zone at UTC+1 without daylight saving gives 13:00.
                    return TimeZoneInfo.ConvertTimeFromUtc(dateTime, destinationTimeZone);
                }
            }
            catch { } // exceptions die hier passieren sind NonFatal, Date ließ sich nicht umrechnen und ist nicht kompatibel
            return dateTime; // original
        }

        /// <summary>
        /// Vergleicht den Inhalt zweier SecureStrings; zwei null-Werte gelten als gleich.
        /// </summary>
        public static Boolean SecureStringEquals(System.Security.SecureString a_first, System.Security.SecureString a_second) {
            if(a_first == null || a_second == null) {
                return a_first == a_second;
            }
            if(a_first.Length != a_second.Length) {
                return false;
            }
            var first = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(a_first);
            var second = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(a_second);
            try {
                for(int i = 0; i < a_first.Length; i++) {
                    if(System.Runtime.InteropServices.Marshal.ReadInt16(first, i * 2) != System.Runtime.InteropServices.Marshal.ReadInt16(second, i * 2)) {
                        return false;
                    }
                }
                return true;
            }
            finally {
                System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(first);
                System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(second);
            }
        }

        #endregion
    }
}
