/*
 * Checks the ED data serializers: the versioned packet format handed out by the server and client
 * factories, the decoder for pixel records, and the memory-mapped channel carrying encoded pixel
 * events from a writer to a reader in one process. The server serializer version is chosen
 * process-wide through EdSerializerServerFactory, so the test that selects version 1 restores
 * version 2 in finally. Both memory-map tests release every instance they create with FreeObject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.DataSerializer;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.DataSerializer.Versions;
using Xunit;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.Ed
{
    [Collection("Ed")]
    public class EdSerializerTests
    {
        [Fact]
        public void BothVersionsPackAndUnpackTheSameData()
        {
            var data = new byte[] { 1, 2, 3, 4, 5 };
            try
            {
                // Selecting version 1 makes the factory hand out the version 1 singleton.
                EdSerializerServerFactory.InitialiseSerializerInstance(1);
                var server = EdSerializerServerFactory.SerializerInstance();
                Assert.Same(EdSerializerVersion1.Instance(), server);
                // Packing carries segment 3 and packet id 77 along with the 5 data bytes.
                var packed = server.PackEdData(data, 3, 77);
                Assert.Equal(data, server.UnpackEdData(packed, out var segment, out var packetId));
                Assert.Equal((3, 77), (segment, packetId));

                var client = EdSerializerClientFactory.SerializerInstance();
                Assert.Equal(2, client.SerializerVersion);
                // The version 2 client reads a version 1 packet and gives the payload's position
                // in it: offset 12, length 5.
                client.UnpackEdData(packed, out segment, out packetId, out var offset, out var length);
                Assert.Equal((3, 77, 12, 5), (segment, packetId, offset, length));
                // 15 bytes cannot hold the 12-byte offset plus 5 payload bytes, so the truncated
                // packet is refused.
                Assert.Throws<ArgumentException>(() => client.UnpackEdData(packed.Take(15).ToArray(), out segment, out packetId, out offset, out length));

                var stream = new MemoryStream();
                // Writing to a stream adds a frame whose first three bytes are checked; reading it
                // back yields message type 0 and the packed length.
                server.WriteData(packed, new BinaryWriter(stream));
                Assert.Equal(new byte[] { 0xA5, 0x5A, 1 }, stream.ToArray().Take(3));
                stream.Position = 0;
                var header = client.ReadData(new BinaryReader(stream));
                Assert.Equal((0, packed.Length), (header.MessageType, header.PayloadLength));

                // An unsupported version throws and leaves the current instance in place.
                Assert.Throws<NotSupportedException>(() => EdSerializerServerFactory.InitialiseSerializerInstance(3));
                Assert.Same(server, EdSerializerServerFactory.SerializerInstance());
            }
            finally
            {
                // Restores version 2 for the other tests.
                EdSerializerServerFactory.InitialiseSerializerInstance(2);
            }
        }

        [Fact]
        public void DecoderRejectsForeignDataAndSkipsUnknownRecords()
        {
            Assert.Throws<ArgumentNullException>(() => EdDataDecoder.UnpackEdPixelData(0, 0, null));
            var unknown = new byte[] { 0xFF, 0xFF, 7, 0, 0, 0, 42, 3, 0, 0, 0, 9, 9, 9, 0xFF, 0xFF, 0, 0, 0, 0, 129, 0, 0, 0, 0 };
            // The buffer decodes into two records: one whose type the enum does not define,
            // returned with offset and type but no buffer, then an AcquisitionStarting record.
            var records = EdDataDecoder.UnpackEdPixelData(0, unknown.Length, unknown).Select(r => (r.PixelIndexOffset, r.EdBufferType, r.Buffer)).ToList();
            Assert.Equal(new[] { (7, (EdBufferType)42, (byte[])null), (0, EdBufferType.AcquisitionStarting, (byte[])null) }, records);
            // Changing this byte makes decoding throw; ToList forces the lazy enumeration so the
            // exception surfaces inside Assert.Throws.
            unknown[14] = 0;
            Assert.Throws<InvalidDataException>(() => EdDataDecoder.UnpackEdPixelData(0, unknown.Length, unknown).ToList());
        }

        [Fact]
        public void DecoderReadsTheRejectCountOfABusyTimeUpdate()
        {
            // The payload is live and real time as doubles followed by the rejected count as a
            // 64-bit integer.
            var payload = new[] { BitConverter.GetBytes(10.0), BitConverter.GetBytes(12.0), BitConverter.GetBytes(800UL) }.SelectMany(b => b).ToArray();
            // The record is a fixed prefix, the BusyTimeUpdate type byte, the payload length as
            // four bytes, then the payload.
            var record = new byte[] { 0xFF, 0xFF, 0, 0, 0, 0, (byte)EdBufferType.BusyTimeUpdate }.Concat(BitConverter.GetBytes(payload.Length)).Concat(payload).ToArray();
            // The decoded record is disposable, hence the using block.
            using (var busy = EdDataDecoder.UnpackEdPixelData(0, record.Length, record).Single())
            {
                Assert.Equal((10.0, 12.0, 800L), (busy.LiveTime_µs, busy.RealTime_µs, busy.RejectedEventCount));
            }
        }

        [Fact]
        public void MemoryMapCarriesPixelEventsWithinTheProcess()
        {
            // The writer instance is created with true and the reader with false, both at index 0.
            var server = EdMemoryMapSerializerFactory.Instance("ed_1", 0, true);
            var client = EdMemoryMapSerializerFactory.Instance("Index1", 0, false);
            try
            {
                server.EncodeNewPixel(0);
                // Pixel 0 gets channel 100 three times and channel 200 once.
                new[] { 100, 100, 200, 100 }.ToList().ForEach(server.EncodeSpectrumEvent);
                server.EncodeStrobeEvent(5);
                server.EncodeBusyTime(10, 12, 2);
                server.EncodeNewPixel(1);
                Enumerable.Repeat(300, 20).ToList().ForEach(server.EncodeSpectrumEvent);
                server.EncodeAdjustedTime(4, 5);
                // Adjusted times add up: 4 + 4 = 8 live and 5 + 5 = 10 real for pixel 1.
                server.EncodeAdjustedTime(4, 5);

                var spectrum = new List<(int, short, byte)>();
                var strobe = new List<(int, short, byte)>();
                var pixels = new List<(int, double, double, long, long)>();
                // Decoding two pixels reports each channel once per pixel with its event count,
                // plus one summary per pixel.
                client.DecodeEvents(2, (p, c, n) => spectrum.Add((p, c, n)), (p, c, n) => strobe.Add((p, c, n)), (p, live, real, rejects, counts, strobes, hasSpectrum, hasStrobe) => pixels.Add((p, live, real, rejects, counts)));

                Assert.Equal(new[] { (0, (short)100, (byte)3), (0, (short)200, (byte)1), (1, (short)300, (byte)15) }, spectrum);
                Assert.Equal(new[] { (0, (short)5, (byte)1) }, strobe);
                // Pixel 0 carries the busy time 10 and 12 with 2 rejects and 4 counts; pixel 1
                // gets the summed adjusted times and no rejects.
                Assert.Equal(new[] { (0, 10.0, 12.0, 2L, 4L), (1, 8.0, 10.0, 0L, 15L) }, pixels);
            }
            finally
            {
                // Releases the reader before the writer.
                EdMemoryMapSerializerFactory.FreeObject(client);
                EdMemoryMapSerializerFactory.FreeObject(server);
            }
        }

        [Fact]
        public async Task MemoryMapClientLeavesTheCreationMutexFree()
        {
            var server = EdMemoryMapSerializerFactory.Instance("ed_1", 0, true);
            // Stands for another process opening the map, which keeps the named mutex alive.
            using (var mutex = new Mutex(false, "Global\\Sync_351FFF46_1_0"))
            {
                // The reader is opened on another thread; if it kept the mutex, WaitOne would time
                // out after 5 s, or throw for an abandoned mutex once that thread ended.
                var client = await Task.Run(() => EdMemoryMapSerializerFactory.Instance("Index1", 0, false));
                try
                {
                    Assert.True(mutex.WaitOne(5000));
                    // Released again so that later openers are not blocked.
                    mutex.ReleaseMutex();
                }
                finally
                {
                    EdMemoryMapSerializerFactory.FreeObject(client);
                    EdMemoryMapSerializerFactory.FreeObject(server);
                }
            }
        }
    }
}
