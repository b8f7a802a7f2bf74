/*
 * Polls a check until it succeeds or the attempts run out, blocking the calling thread between
 * attempts and reporting a timeout through a callback.
 */
using System;

namespace CALBEREL.ControlCTI.XPhone
{
    internal static class RetrySomething
    {
        /// <summary>
        /// Defaults to 20 attempts 200 ms apart, about four seconds of waiting.
        /// </summary>
        public static void Excecute(Func<bool> a_isCheckSuccessfull,
                                                Action<bool> a_isTimedOut)
        {
            Excecute(a_isCheckSuccessfull, a_isTimedOut, 20, 200);
        }

        /// <summary>
        /// The check runs at least once, even if a_maxIterations is zero or less. A failed check
        /// always sleeps, including the last one, so a timeout comes after a_maxIterations waits.
        /// Success returns without calling a_isTimedOut.
        /// </summary>
        public static void Excecute(Func<bool> a_isCheckSuccessfull,
                                                 Action<bool> a_isTimedOut, int a_maxIterations, int a_msec2WaitBetweenIteration)
        {
            Int32 retries = 0;
            do {
                // if successful then leave
                if (a_isCheckSuccessfull()) {
                    return;
                }
                else {
                    // else count retry and wait before the next try
                    System.Threading.Thread.Sleep(a_msec2WaitBetweenIteration);
                    retries += 1;
                }
            }
            while (retries < a_maxIterations);
            // all retries failed - report timeout
            a_isTimedOut(true);
        }
    }
}
