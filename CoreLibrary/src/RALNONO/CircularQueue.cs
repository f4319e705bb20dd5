/*
 * Implements a fixed-capacity ring buffer of T in which _Begin marks the next element to read and
 * _End the next slot to write; the two are equal when the queue is empty. Enqueue and both Dequeue
 * overloads take _Lock before checking room and copying, while Read, Used, Clean and the other
 * checks run without it. Copies go through Buffer.BlockCopy, which counts bytes, so every index is
 * multiplied by the element size given to the constructor.
 */
using System;
using System.Linq;


namespace CoreLibrary.RALNONO
{
    public partial class CircularQueue<T>
    {
        private T[] _Data;
        private int _Begin;
        private int _End;
        private object _Lock = new object();

        /// <summary>
        /// Must equal the byte size of T, e.g. 2 for short, because BlockCopy offsets and lengths
        /// are in bytes; the default 1 fits byte arrays.
        /// </summary>
        private int _SizeOf_T = 1;

        public CircularQueue(int size = 1 << 20, int t_sizeof_bytes = 1)
        {
            _Data = new T[size];
            _SizeOf_T = t_sizeof_bytes;
        }

        public void Clean()
        {
            _Begin = _End = 0;
        }

        public int Capacity => _Data.Length;

        public bool IsEmpty()
        {
            return _Begin == _End;
        }

        public bool IsFull()
        {
            return (_Begin - _End) == 1;
        }

        public int Used()
        {
            if (_Begin > _End)
            {
                return Capacity - _Begin + _End;
            }

            return _End - _Begin;
        }

        public int Free()
        {
            return Capacity - Used();
        }

        public bool CanEnqueue(T[] data)
        {
            if (IsFull())
            {
                return false;
            }

            // Requiring Free to exceed the length keeps one slot unused, so a full buffer never
            // looks empty: with capacity 8 and an empty queue, 7 elements fit and 8 are refused.
            if (Free() <= data.Length)
            {
                return false;
            }

            return true;
        }

        public bool CanDequeue(int count)
        {
            return Used() >= count;
        }

        public void Enqueue(T[] data)
        {
            lock (_Lock)
            {
                if (!CanEnqueue(data))
                {
                    // Callers that must not throw should check CanEnqueue first.
                    throw new StackOverflowException();
                }

                EnqueueInt(data);
            }
        }

        private void EnqueueInt(T[] data)
        {
            // A write that would reach the array end is split: with capacity 8, _End 6 and 3
            // elements, 2 go to slots 6 and 7, 1 goes to slot 0, and _End becomes 1.
            if ((_End + data.Length)*_SizeOf_T < _Data.Length*_SizeOf_T)
            {
                Buffer.BlockCopy(data, 0, _Data, _End*_SizeOf_T, data.Length*_SizeOf_T);
            }
            else
            {
                Buffer.BlockCopy(data, 0, _Data, _End*_SizeOf_T, (_Data.Length - _End)*_SizeOf_T);
                Buffer.BlockCopy(data, (_Data.Length - _End)*_SizeOf_T, _Data, 0,
                    (data.Length - _Data.Length + _End)*_SizeOf_T);
            }

            _End = (_End + data.Length)%_Data.Length;
        }

        public T[] Dequeue(int count)
        {
            lock (_Lock)
            {
                if (Used() < count)
                {
                    return null;
                }

                return DequeueInt(count);
            }
        }

        public T[] Dequeue(T[] prefix, T[] suffix)
        {
            lock (_Lock)
            {
                if (IsEmpty())
                {
                    return null;
                }

                // A head that does not start with prefix returns null and removes nothing, so the
                // data stays until Clean or a count-based Dequeue.
                if (!IsStartsWith(prefix, _Begin))
                {
                    return null;
                }

                // Scans from offset 0 for the first suffix match and removes everything through
                // the suffix's last element as one frame.
                for (int n = 0; n < Used(); n++)
                {
                    if (IsStartsWith(suffix, _Begin + n))
                    {
                        return DequeueInt(n + suffix.Length);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Copies count elements starting from offset from past _Begin without moving it; the copy
        /// happens even when the result is false, which signals that from + count is not below
        /// Used.
        /// </summary>
        public bool Read(int from, int count, out T[] result)
        {
            var canCount = from + count < Used();
            result = new T[count];
            var start = (from + _Begin)%_Data.Length;
            if ((start + result.Length)*_SizeOf_T < _Data.Length*_SizeOf_T)
            {
                Buffer.BlockCopy(_Data, start*_SizeOf_T, result, 0, result.Length*_SizeOf_T);
            }
            else
            {
                Buffer.BlockCopy(_Data, start*_SizeOf_T, result, 0,
                    (_Data.Length - start)*_SizeOf_T);
                Buffer.BlockCopy(_Data, 0, result, (_Data.Length - start)*_SizeOf_T,
                    (count - _Data.Length + start)*_SizeOf_T);
            }

            return canCount;
        }

        private T[] DequeueInt(int count)
        {
            T[] data = new T[count];
            if ((_Begin + data.Length)*_SizeOf_T < _Data.Length*_SizeOf_T)
            {
                Buffer.BlockCopy(_Data, _Begin*_SizeOf_T, data, 0, data.Length*_SizeOf_T);
            }
            else
            {
                Buffer.BlockCopy(_Data, _Begin*_SizeOf_T, data, 0, (_Data.Length - _Begin)*_SizeOf_T);
                Buffer.BlockCopy(_Data, 0, data, (_Data.Length - _Begin)*_SizeOf_T,
                    (count - _Data.Length + _Begin)*_SizeOf_T);
            }

            // Modulo wraps the read index, e.g. capacity 8, _Begin 6 and count 3 give 1.
            _Begin = (_Begin + count)%_Data.Length;
            return data;
        }
    }
}
