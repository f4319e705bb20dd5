using System.Collections.Generic;

namespace CoreLibrary.RALNONO
{
    public partial class CircularQueue<T>
    {
        /// <summary>
        /// True when the queued items from ring index <paramref name="index"/> on start with
        /// <paramref name="pattern"/>; items past the used part never match. Not locked.
        /// </summary>
        private bool IsStartsWith(T[] pattern, int index)
        {
            var offset = ((index - _Begin) % Capacity + Capacity) % Capacity;
            if (offset + pattern.Length > Used())
            {
                return false;
            }

            for (int i = 0; i < pattern.Length; i++)
            {
                if (!EqualityComparer<T>.Default.Equals(_Data[(index + i) % Capacity], pattern[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Drops <paramref name="skip"/> items and returns the <paramref name="count"/> after them, or
        /// returns null and consumes nothing when fewer than skip + count are queued.
        /// </summary>
        public T[] Dequeue(int skip, int count)
        {
            lock (_Lock)
            {
                if (Used() < skip + count)
                {
                    return null;
                }

                DequeueInt(skip);
                return DequeueInt(count);
            }
        }
    }
}
