/*
 * Splits a range of a received byte array into consecutive records and yields one pooled
 * EdPixelEvents per record. Each record is an 11-byte header followed by a payload. The header
 * holds two marker bytes, a 4-byte pixel index offset, a 1-byte buffer type and a 4-byte payload
 * length. Time-update records are decoded into fields. Data-bearing records are not copied; the
 * result points back into the source array. Decoding is lazy, so records are only read as the
 * sequence is enumerated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using log4net;
using log4net.Util;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed
{
    public static class EdDataDecoder
    {
        private static readonly ILog Log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This flag is shared by every call and is never reset, so after the first unhandled
        /// buffer type is logged, later ones are silent for the rest of the process.
        /// </summary>
        private static bool unidentifiedBufferTypeLogged = false;

        private const int MagicNumberLow = 0xFF;
        private const int MagicNumberHigh = 0xFF;
        private const int EventOffsetMagicLow = 0;
        private const int EventOffsetMagicHigh = 1;
        /// <summary>
        /// These are header positions relative to the start of a record; the payload begins at byte
        /// 11, so a record with a 24-byte payload occupies 35 bytes.
        /// </summary>
        private const int EventOffsetPixelIndexOffsetOffset = 2; // 4 bytes
        private const int EventOffsetBufferType = 6; // 1 byte
        private const int EventOffsetBufferLength = 7; // 4 bytes
        private const int EventOffsetBufferStart = 11;

        /// <summary>
        /// The time buffer holds live time at byte 0, real time at byte 8 (both doubles) and the
        /// reject count at byte 16.
        /// </summary>
        private const int TimeBufferOffsetLive_µs = 0; // doubles
        private const int TimeBufferOffsetReal_µs = 8;
        private const int TimeBufferOffsetRejectCount = 16; // 64bit unsigned int

        public static IEnumerable<EdPixelEvents> UnpackEdPixelData(int dataOffset, int dataLength, byte[] data)
        {
            // The check sits outside the iterator method, so a null array throws at call time
            // rather than on the first MoveNext.
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            return UnpackEdPixelDataImpl(dataOffset, dataLength, data);
        }

        private static IEnumerable<EdPixelEvents> UnpackEdPixelDataImpl(int dataOffset, int dataLength, byte[] data)
        {
            int offset = dataOffset;

            // Records are laid end to end, and the loop stops once the running offset reaches the
            // end of the range. For example, with dataOffset 100, dataLength 70 and two records of
            // 24-byte payloads, it reads at 100 and 135, then stops at 170.
            while (offset < dataOffset + dataLength)
            {
                // A bad marker throws in the middle of enumeration, and records already yielded
                // stay with the consumer.
                if (data[offset + EventOffsetMagicLow] != MagicNumberLow
                    || data[offset + EventOffsetMagicHigh] != MagicNumberHigh)
                {
                    throw new InvalidDataException("Ed data stream does not conform to expected format.");
                }

                // The consumer returns this object to the pool by disposing it.
                EdPixelEvents unpacked = EdPixelEvents.GetInstance();

                unpacked.PixelIndexOffset = BitConverter.ToInt32(data, offset + EventOffsetPixelIndexOffsetOffset);
                unpacked.EdBufferType = (EdBufferType)data[offset + EventOffsetBufferType];

                // The length is read for every buffer type, because it is needed to step past the
                // payload even when the payload is ignored.
                int bufferLength = BitConverter.ToInt32(data, offset + EventOffsetBufferLength);

                switch (unpacked.EdBufferType)
                {
                default:
                    // Unknown type values from the byte cast land here and are still yielded, with
                    // only the header fields set.
                    if (!unidentifiedBufferTypeLogged)
                    {
                        unidentifiedBufferTypeLogged = true;
                        Log.Warn($"Unhandled buffer type: {unpacked.EdBufferType}.  Suppressing log of further unhandled buffer types");
                    }

                    break;

                case EdBufferType.AcquisitionStarting:
                    // don't both sending data - added for capability test
                    break;

                case EdBufferType.AdjustedTimeUpdate:
                case EdBufferType.BusyTimeUpdate:
                    // Both time-update types carry doubles at payload offsets 0 and 8; only
                    // BusyTimeUpdate also reads the unsigned 64-bit reject count at offset 16,
                    // which is cast to long.
                    unpacked.LiveTime_µs = BitConverter.ToDouble(
                        data,
                        offset + EventOffsetBufferStart + TimeBufferOffsetLive_µs);

                    unpacked.RealTime_µs = BitConverter.ToDouble(
                        data,
                        offset + EventOffsetBufferStart + TimeBufferOffsetReal_µs);

                    if (unpacked.EdBufferType == EdBufferType.BusyTimeUpdate)
                    {
                        unpacked.RejectedEventCount = (long)BitConverter.ToUInt64(
                            data,
                            offset + EventOffsetBufferStart + TimeBufferOffsetRejectCount);
                    }

                    break;

                case EdBufferType.SpectrumEvents:
                case EdBufferType.StrobeEvents:
                case EdBufferType.BinnedSpectrumArray:
                case EdBufferType.BinnedStrobeArray:
                case EdBufferType.AdcSampleRate:
                case EdBufferType.AdcSampleEvents:
                case EdBufferType.BufferedData:
                    // With a zero length, the buffer fields keep their defaults of zero and null.
                    if (bufferLength != 0)
                    {
                        // Buffer refers to the caller's array itself, so that array must stay
                        // unchanged while the yielded object is in use.
                        unpacked.BufferDataOffset = offset + EventOffsetBufferStart;
                        unpacked.BufferDataLength = bufferLength;
                        unpacked.Buffer = data;
                    }

                    break;
                }

                // The offset moves forward before the yield, so resuming the iterator starts at
                // the next header.
                offset += EventOffsetBufferStart + bufferLength;
                yield return unpacked;
            }
        }
    }
}
