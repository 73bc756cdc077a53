/*
 * A value pairing an imaging buffer type with its bytes, where equality compares the buffer
 * contents element by element rather than the array reference. Two items with null buffers are
 * equal when their types match. Hashing uses only the type and the buffer length, so unequal items
 * often collide. For example, type value 2 with a 10-byte buffer hashes to (2*397)^10 = 794^10 =
 * 784, and a default item hashes to 0^-1 = -1.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging
{
    public struct ImagingBufferItem : IEquatable<ImagingBufferItem>
    {
        public ImagingBufferItem(ImagingBufferType bufferType, byte[] buffer)
        {
            this.Buffer = buffer;
            this.ImagingBufferType = bufferType;
        }

        public byte[] Buffer { get; }
        public ImagingBufferType ImagingBufferType { get; }

        public bool Equals(ImagingBufferItem other)
        {
            if (this.Buffer != null)
            {

                // SequenceEqual walks both arrays, so the cost grows with buffer length.
                return other.Buffer != null &&
                    this.Buffer.SequenceEqual(other.Buffer) &&
                    this.ImagingBufferType == other.ImagingBufferType;
            }
            else
            {
                // Here this.Buffer is null, so the reference comparison is true only when
                // other.Buffer is null too.
                return this.Buffer == other.Buffer &&
                       this.ImagingBufferType == other.ImagingBufferType;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is ImagingBufferItem)
            {
                return this.Equals((ImagingBufferItem)obj);
            }

            return false;
        }

        /// <summary>
        /// Built from the buffer type and the buffer's length, which equal items share, so equal
        /// items get equal hashes without reading the buffer.
        /// </summary>
        public override int GetHashCode()
        {
            return ((int)this.ImagingBufferType * 397) ^ (this.Buffer?.Length ?? -1);
        }

        public static bool operator ==(ImagingBufferItem b1, ImagingBufferItem b2)
        {
            return b1.Equals(b2);
        }

        public static bool operator !=(ImagingBufferItem b1, ImagingBufferItem b2)
        {
            return !b1.Equals(b2);
        }
    }

}
