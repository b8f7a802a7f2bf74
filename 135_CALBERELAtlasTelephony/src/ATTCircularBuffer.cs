/*
 * A fixed-size ring buffer that stores items in an array and reuses slots by wrapping indices.
 * m_head points at the oldest item, m_tail at the next slot to write, and m_size counts stored
 * items. Put calls write at the tail, while Get calls read from the head and consume what they
 * read. When AllowOverflow is set, a full buffer overwrites its oldest items. CopyTo, Contains,
 * ToArray and the enumerator walk from the head without consuming anything, and the Capacity
 * setter uses CopyTo to move the contents to a new array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

#pragma warning disable 1591    // disable warning on missing comments

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>Represents a circular (ring) buffer.</summary>
    /// <typeparam name="T">The type of objects to store in the buffer.</typeparam>
    public class ATTCircularBuffer<T> : ICollection<T>, ICollection
    {
        #region Fields

        /// <summary>
        /// m_capacity equals m_buffer.Length; m_size stays between 0 and m_capacity.
        /// </summary>
        private int      m_capacity;
        private int      m_size;
        private int      m_head;
        private int      m_tail;
        private T[]      m_buffer;
        [NonSerialized]
        private Object    syncRoot;
        #endregion Fields

		#region Constructor
		public ATTCircularBuffer( int a_capacity ) : this( a_capacity, false )
		{}

		public ATTCircularBuffer( int a_capacity, bool a_allowOverflow )
		{
			if ( a_capacity < 0 )   throw new ArgumentOutOfRangeException( nameof(a_capacity) );

			m_capacity = a_capacity;
			m_size     = 0;
			m_head     = 0;
			m_tail     = 0;
			m_buffer   = new T[a_capacity];

			AllowOverflow = a_allowOverflow;
		}

        #endregion Constructor

        #region Public members

        public bool AllowOverflow { get; set; }

        public int Capacity
        {
            get => this.m_capacity;
            set
            {
                if (value == this.m_capacity) { return; }

                // A new capacity below the stored count is rejected, so resizing never drops
                // items.
                if (value < this.m_size)
                {
                    throw new ArgumentOutOfRangeException();
                }

                T[] buffer = new T[value];

                if (this.m_size > 0)
                {
                    // CopyTo writes the items oldest first starting at index 0, which puts the
                    // data in order in the new array.
                    CopyTo( buffer );
                }

                this.m_buffer   = buffer;
                this.m_capacity = value;
                this.m_head     = 0;
                // After the copy the head is 0 and the tail sits just after the last item. If the
                // new array is exactly full, the tail wraps to 0. For example, 3 items moved into
                // capacity 6 give head 0 and tail 3.
                this.m_tail     = this.m_size == value ? 0 : this.m_size;
            }
        }

        public int Size => this.m_size;

        public bool Contains( T a_item )
        {
            int bufferIndex = this.m_head;
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            for (int i = 0; i < this.m_size; i++, bufferIndex++)
            {
                if (bufferIndex == this.m_capacity)
                {
                    bufferIndex = 0;
                }

                // A null search value matches a null slot directly, and the comparer is called
                // only for non-null slots.
                if (( a_item == null ) && ( this.m_buffer[bufferIndex] == null ))
                {
                    return true;
                }
                else if (( this.m_buffer[bufferIndex] != null ) &&
                          comparer.Equals( this.m_buffer[bufferIndex], a_item ))
                {
                    return true;
                }
            }
            return false;
        }

        public void Clear()
        {
            // Only the indices and count are reset; the old values stay in the array until they
            // are overwritten.
            this.m_size = 0;
            this.m_head = 0;
            this.m_tail = 0;
        }

        public int Put( T[] a_src )
        {
            return this.Put( a_src, 0, a_src.Length );
        }

		public int Put( T[] a_src, int a_offset, int a_count )
		{
			// Without AllowOverflow the whole block must fit in the free space, or nothing is
			// written.
			if ( !AllowOverflow && a_count > this.m_capacity - this.m_size )
			{
				throw new InvalidOperationException("Overflow");
			}

			int srcIndex = a_offset;
			// The tail wraps before each write. For example, with capacity 4, size 3, head 0 and
			// tail 3, putting 2 items writes slots 3 and 0 and leaves the tail at 1.
			for (int i = 0; i < a_count; i++, this.m_tail++, srcIndex++)
			{
				if (this.m_tail == this.m_capacity)
				{
					this.m_tail = 0;
				}

				this.m_buffer[this.m_tail] = a_src[srcIndex];
			}
			// Size is capped at capacity. After an overflow the head moves to the oldest surviving
			// item, which is the next write slot.
			if ( this.m_size + a_count > this.m_capacity )
			{
				// In that example 3 + 2 > 4, so the head moves to 1, which is the oldest surviving
				// item. The tail can be left equal to the capacity after the loop; that position
				// means slot 0.
				this.m_head = this.m_tail == this.m_capacity ? 0 : this.m_tail;
			}
			this.m_size = Math.Min( this.m_size + a_count, this.m_capacity );
			return a_count;
		}

        public void Put( T a_item )
        {
            // Without AllowOverflow a full buffer throws; with it, the write replaces the oldest
            // item.
            if (!AllowOverflow && this.m_size == this.m_capacity)
            {
                throw new InvalidOperationException("Overflow");
            }

			this.m_buffer[this.m_tail] = a_item;
			if (++this.m_tail == this.m_capacity)
			{
				this.m_tail = 0;
			}
			// An overflowing single Put keeps m_size at m_capacity and moves the head to the
			// oldest surviving item.
			if (this.m_size == this.m_capacity)
			{
				// The tail has just moved past the overwritten slot, so it now points at the
				// oldest item that remains.
				this.m_head = this.m_tail;
			}
			else
			{
				this.m_size++;
			}
		}

        public void Skip( int a_count )
        {
            // Skip moves the head and reduces m_size, and the single subtraction wraps
            // correctly only for counts up to the capacity.
            this.m_head += a_count;
            this.m_size -= a_count;
            if (this.m_head >= this.m_capacity) // Wrap
            {
                this.m_head -= this.m_capacity;
            }
        }

        public T[] Get( int a_count )
        {
            T[] dst = new T[a_count];
            this.Get( dst );
            return dst;
        }

        public int Get( T[] a_dst )
        {
            return this.Get( a_dst, 0, a_dst.Length );
        }

        public int Get( T[] a_dst, int a_offset, int a_count )
        {
            // Reading stops at the stored count. For example, asking for 5 items when 2 are stored
            // copies 2 and returns 2, and the rest of the destination is left as it was.
            int realCount = Math.Min(a_count, this.m_size);

            int dstIndex = a_offset;
            for (int i = 0; i < realCount; i++, this.m_head++, dstIndex++)
            {
                if (this.m_head == this.m_capacity)
                {
                    this.m_head = 0;
                }

                a_dst[dstIndex] = this.m_buffer[this.m_head];
            }

            // The items that were read are consumed: the head has already moved past them and the
            // count drops to match.
            this.m_size -= realCount;
            return realCount;
        }

        public T Get(  )
        {
            if (this.m_size == 0)
            {
                throw new InvalidOperationException( "Buffer empty" );
            }

            // The slot keeps its value after the read, but it counts as free and will be
            // overwritten by later Put calls.
            T item = this.m_buffer[this.m_head];
            if (++this.m_head == this.m_capacity)
            {
                this.m_head = 0;
            }
            this.m_size--;
            return item;
        }

        public void CopyTo( T[] a_array )
        {
            this.CopyTo( a_array, 0 );
        }

        public void CopyTo( T[] a_array, int a_arrayIndex )
        {
            this.CopyTo( a_array, a_arrayIndex, this.m_size );
        }

        public void CopyTo( T[] a_array, int a_arrayIndex, int a_count )
        {
            // Asking for more items than are stored throws. The head and count stay unchanged, so
            // nothing is consumed.
            if (a_count > this.m_size)
            {
                throw new InvalidOperationException( "Not enough data" );
            }
            int bufferIndex = this.m_head;
            for (int i = 0; i < a_count; i++, bufferIndex++, a_arrayIndex++)
            {
                if (bufferIndex == this.m_capacity) { bufferIndex = 0; }
                a_array[a_arrayIndex] = this.m_buffer[bufferIndex];
            }
        }

        public IEnumerator<T> GetEnumerator(  )
        {
            // The enumerator is lazy and reads m_head and m_size as it goes, so Put or Get calls
            // during enumeration change what it returns.
            for (int bufferIndex = this.m_head, i = 0; i < this.m_size; i++, bufferIndex++)
            {
                if (bufferIndex == this.m_capacity)
                {
                    bufferIndex = 0;
                }

                yield return this.m_buffer[bufferIndex];
            }
        }

        public T[] GetBuffer(  )
        {
            // Returns the internal array itself, in raw slot order rather than oldest first, so
            // writes to it change the buffer's contents.
            return this.m_buffer;
        }

        public T[] ToArray(  )
        {
            T[] dst = new T[this.m_size];
            this.CopyTo( dst );
            return dst;
        }
        #endregion
        #region ICollection<T> implementation

        // Count
        int ICollection<T>.Count => this.Size;

        // IsReadOnly
        bool ICollection<T>.IsReadOnly => false;

        // Add
        void ICollection<T>.Add( T item )
        {
            this.Put( item );
        }

        // Remove
        bool ICollection<T>.Remove( T item )
        {
            // Whatever the argument, a non-empty buffer gives up its oldest item through Get().
            if (this.m_size == 0)
            {
                return false;
            }
            else
            {
                this.Get();
                return true;
            }
        }

        // GetEnumerator
        IEnumerator<T> IEnumerable<T>.GetEnumerator(  )
        {
            return this.GetEnumerator();
        }

        #endregion

        #region ICollection implementation

        // Count
        int ICollection.Count => this.Size;

        // IsSynchronized
        bool ICollection.IsSynchronized => false;

        // SyncRoot
        Object ICollection.SyncRoot
        {
            get
            {
                if (this.syncRoot == null)
                {
                    // CompareExchange ensures that callers racing on the first access all get the
                    // same lock object.
                    Interlocked.CompareExchange( ref this.syncRoot, new Object(), null );
                }
                return this.syncRoot;
            }
        }

        // CopyTo
        void ICollection.CopyTo( Array array, int arrayIndex )
        {
            // The cast throws InvalidCastException when the array is not a T[].
            this.CopyTo( (T[])array, arrayIndex );
        }

        // GetEnumerator
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
#pragma warning restore 1591
