using System;
using System.Collections.Generic;
using System.Threading;

namespace CALBEREL.Atlas.Threading
{
    /// <summary>
    /// Thread-safe value.
    /// </summary>
    public class ATThreadSafeValue<T> where T : struct
    {
        /// <summary>
        /// Every read and write goes through _lock, so multi-word structs are never seen
        /// half-written.
        /// </summary>
        private T _value;
        private readonly object _lock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="ATThreadSafeValue{T}"/> class.
        /// </summary>
        /// <param name="initialValue">Initial value.</param>
        public ATThreadSafeValue(T initialValue = default)
        {
            _value = initialValue;
        }

        /// <summary>
        /// Gets or sets the atomic value.
        /// </summary>
        public T Value
        {
            get { lock (_lock) { return _value; } }
            set { lock (_lock) { _value = value; } }
        }

        /// <summary>
        /// Replaces the value with a new value produced by a callback function, 		
        /// as an atomic operation. Callback is allowed to return the same value.
        /// </summary>
        public T Update(Func<T, T> transform)
        {
            // The transform runs while the lock is held, so it must not block long or re-enter
            // this instance from another thread.
            lock (_lock)
                return _value = transform(_value);
        }

        /// <summary>
        /// Replaces the value with a new value produced by a callback function, 		
        /// as an atomic operation. Value may be updated only if exlusive lock can be aquired for <paramref name="timeout"/>. Callback is allowed to return the same value.
        /// </summary>
        public bool TryUpdate(Func<T, T> transform, TimeSpan timeout, out T newValue)
        {
            // A zero timeout makes this a single non-blocking attempt.
            if (Monitor.TryEnter(_lock, timeout)) 
            {
                try
                {
                    newValue = _value = transform(_value);
                    return true;
                }
                finally
                {
                    Monitor.Exit(_lock);
                }
            }
            else
            {
                // On timeout newValue is default, not the current value. Check the return value
                // before using it.
                newValue = default(T);
                return false;
            }
        }

        /// <summary>
        /// Replaces the value with a new value produced by a callback function, 		
        /// as an atomic operation. Value may be updated only if exlusive lock is obtianed immediately. Callback is allowed to return the same value.
        /// </summary>
        public bool TryUpdateImmediate(Func<T, T> transform, out T newValue)
        {
            return TryUpdate(transform, TimeSpan.Zero, out newValue);
        }

        /// <summary>
        /// Compares value with cmp under a lock. If not equal, quits. If it matches,
        /// Value is set to newValue.
        /// Only if new value is actually stored (comparison succeded) true is returned.
        /// </summary>
        public bool CompareExchange(T expectedValue, T newValue)
        {
            lock (_lock)
            {
                // Uses value equality for the struct type, not reference identity.
                if (EqualityComparer<T>.Default.Equals(_value, expectedValue))
                {
                    _value = newValue;
                    return true;
                } 
                return false;
            }
        }
        /// <summary>
        /// Reads under the lock through Value.
        /// </summary>
        public override string ToString() => Value.ToString();
    }
}
