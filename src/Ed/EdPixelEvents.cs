/*
 * A mutable holder for one decoded Ed record that is recycled through a static concurrent stack.
 * GetInstance pops a pooled object or creates a new one. Dispose resets every field and pushes the
 * object back. Because disposal returns the instance for reuse, a holder must not be touched after
 * Dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed
{
    public sealed class EdPixelEvents : IDisposable
    {
        /// <summary>
        /// The constructor is private, so new instances come only through GetInstance.
        /// </summary>
        private EdPixelEvents()
        {
        }

        public int PixelIndexOffset { get; set; }

        public EdBufferType EdBufferType { get; set; }

        public int BufferDataOffset { get; set; }

        public int BufferDataLength { get; set; }

        public byte[] Buffer { get; set; }

        public double LiveTime_µs { get; set; }

        public double RealTime_µs { get; set; }

        public long RejectedEventCount { get; set; }

        private static readonly ConcurrentStack<EdPixelEvents> Pool =
            new ConcurrentStack<EdPixelEvents>();

        /// <summary>
        /// This empties the pool only; instances currently in use still return to the pool when
        /// disposed.
        /// </summary>
        public static void ClearPool()
        {
            Pool.Clear();
        }

        public static EdPixelEvents GetInstance()
        {
            EdPixelEvents instance;
            if (Pool.TryPop(out instance))
            {
                return instance;
            }
            else
            {
                return new EdPixelEvents();
            }
        }

        public void Dispose()
        {
            PixelIndexOffset = 0;
            // Resetting here means a popped instance starts with Unknown type, zero counters and a
            // null Buffer.
            EdBufferType = EdBufferType.Unknown;
            BufferDataOffset = 0;
            BufferDataLength = 0;
            Buffer = null;
            LiveTime_µs = 0.0;
            RealTime_µs = 0.0;
            RejectedEventCount = 0;

            Pool.Push(this);
        }
    }
}
