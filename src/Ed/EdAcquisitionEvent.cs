/*
 * An immutable pairing of a buffer type with an integer value; the one-argument constructor fills
 * in zero for the value.
 */
namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed
{
    public class EdAcquisitionEvent
    {
        public EdAcquisitionEvent(EdBufferType bufferType) 
            : this(bufferType, 0)
        {
        }

        public EdAcquisitionEvent(EdBufferType bufferType, int data)
        {
            BufferType = bufferType;
            Data = data;
        }

        public EdBufferType BufferType { get; }

        public int Data { get; }
    }
}
