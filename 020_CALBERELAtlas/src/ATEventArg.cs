using System;

namespace CALBEREL.Atlas
{
    public class ATEventArg<T> : EventArgs
    {
        /// <summary>
        /// Set once in the constructor and read-only afterward, so handlers all see the same value.
        /// </summary>
        readonly T _EventData;
        public ATEventArg(T a_data)
        {
            this._EventData = a_data;
        }
        public T Data
        {
            get
            {
                return _EventData;
            }
        }
    }

    public static class ATEventArg
    {
        /// <summary>
        /// helper for EventArg used in raising event without creating separate class for it
        /// </summary>
        /// <param name="a_data">Data to pass via event mechanism</param>
        public static ATEventArg<T> Create<T>(T a_data)
        {
            // T is inferred from the argument, so callers need not name the type.
            return new ATEventArg<T>(a_data);
        }
    }

}
