/*
 * xUnit tests of the imaging client against the StandIn imaging node. They cover connecting,
 * acquisition events and pixel data, pause, resume and stop, simulation flags, configuration reads
 * and writes with their validation faults, batched writes, input change events, capabilities, and
 * the binary serializer. Most tests share one lazily created client. They read or change
 * server-side values directly through the node's property bag, and tests that change shared node
 * values such as Frames or HardwareSimulatedData set them back afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging.Simulator;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common.DataSerializer;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.DataSerializer;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.DataSerializer.Versions;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.Helper;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.Simulator;
using NORVOLOR.Mustang.Acquisition.StandIn.Imaging;
using Xunit;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.Imaging
{
    /// <summary>
    /// Membership in the xUnit "Imaging" collection keeps these tests from running in parallel with
    /// the collection's other tests.
    /// </summary>
    [Collection("Imaging")]
    public class ImagingTests
    {
        /// <summary>
        /// Created on first use and then reused by every test in the class, so the settings one
        /// test writes are still in place for the next.
        /// </summary>
        private static readonly Lazy<ImagingControlClient> SharedClient = new Lazy<ImagingControlClient>(() => new ImagingControlClient(StandIn.AddressOf<IImagingControl>(), "imaging tests"));

        private static ImagingControlClient Client => SharedClient.Value;

        private static ImagingNode Node => StandIn.Node<ImagingNode>();

        [Fact]
        public void ConnectOpensControlChannelAndDataStream()
        {
            // A separately named client, so its data-stream registration can be picked out of the
            // node's DataClients by that name.
            var client = new ImagingControlClient(StandIn.AddressOf<IImagingControl>(), "imaging connect");

            Assert.True(client.IsConnected);
            // The data stream registers after the constructor returns, so the test polls for it.
            Assert.True(Wait.Until(() => Node.DataClients.Any(id => id.Contains("imaging connect"))));
            Assert.Equal("Electron imager", new ImagingConfigurationHelper(client).TargetComponentInfo.Name);
            // Nothing is acquiring yet, so resume is refused.
            Assert.False(client.TryResumeAcquisition());
        }

        [Fact]
        public void DataProxyDisposedBeforeAnyClientStopsListening()
        {
            // Port 0 and a new instance; the proxy is disposed before any client has connected,
            // and the connection is expected to end up Disconnected.
            var connection = ConnectionFactory.ConnectionObject<IServerConnection>(ConnectionFactory.ConnectionInfoObject(new Uri("tcp://localhost:0/"), InstanceBehaviour.NewInstance, "early dispose"));
            new ImagingServerProxy(connection).Dispose();
            Assert.Equal(ConnectionStatus.Disconnected, connection.Status);
        }

        [Fact]
        public void AcquisitionSendsEventsInOrderAndPixelsFromTheSettings()
        {
            var configuration = new ImagingConfigurationHelper(Client);
            // Input 0 uses gain 2 and offset 0, and input 1 uses gain 1 and offset 100, so their
            // pixels are related in a fixed way, which is checked at the end.
            configuration.Dwell_µs = 2000;
            configuration.SetInputEnable(0, true);
            configuration.SetInputEnable(1, true);
            configuration.SetInputDigitalGain(0, 2);
            configuration.SetInputDigitalOffset(0, 0);
            configuration.SetInputDigitalGain(1, 1);
            configuration.SetInputDigitalOffset(1, 100);
            using (var helper = new ImagingAcquisitionHelper(Client))
            {
                var events = new ImageEvents(helper);
                helper.StartAcquisition();
                Assert.Equal(AcquisitionStates.Acquiring, helper.AcquisitionState);
                // Two enabled inputs give two sources, and each sends one end line; the node runs
                // two frames of 32 pixels by default.
                Assert.True(events.Ended(2));

                Assert.Equal(AcquisitionStates.None, helper.AcquisitionState);
                var expected = new[] { "start", "frame 1", "data 32", "done 1", "frame 2", "data 32", "done 2", "end Completed" };
                Assert.Equal(expected, events.Of(0));
                Assert.Equal(expected, events.Of(1));
                // Traced example: Pixels[1][0] is 2100, so the matching Pixels[0][0] must be 2 *
                // (2100 - 100) = 4000.
                Assert.Equal(events.Pixels[1].Select(p => 2 * (p - 100)), events.Pixels[0].Select(p => (int)p));
                // The first pixel of input 1 is expected to equal the dwell plus that input's
                // offset of 100.
                Assert.Equal(2000 + 100, events.Pixels[1][0]);
            }
        }

        [Fact]
        public void PauseResumeAndStopAnswerAsTheAcquisitionStands()
        {
            new ImagingConfigurationHelper(Client).Dwell_µs = 2000;
            // 50 frames at 2000 µs keep the acquisition running long enough for the pause and
            // resume calls below.
            Node.Frames = 50;
            using (var helper = new ImagingAcquisitionHelper(Client))
            {
                var events = new ImageEvents(helper);
                // Pause is refused before start.
                Assert.False(helper.TryPauseAcquisition());
                helper.StartAcquisition();
                Assert.True(helper.TryPauseAcquisition());
                // A second pause is refused while already paused, yet the state still reads
                // Acquiring.
                Assert.False(helper.TryPauseAcquisition());
                Assert.Equal(AcquisitionStates.Acquiring, helper.AcquisitionState);
                Assert.True(helper.TryResumeAcquisition());
                // Likewise a second resume is refused once resumed.
                Assert.False(helper.TryResumeAcquisition());
                helper.StopAcquisition();

                Assert.Equal(AcquisitionStates.None, helper.AcquisitionState);
                Assert.True(events.Ended(1));
                Assert.Equal("end Stopped", events.Of(0).Last());
                // Stopping must end the run before the last of the 50 frames completes.
                Assert.DoesNotContain("done 50", events.Of(0));
                Assert.False(helper.TryResumeAcquisition());
            }

            // Restores the two-frame default that other tests expect.
            Node.Frames = 2;
        }

        [Fact]
        public void SimulationFlagsFollowTheServer()
        {
            using (var helper = new ImagingAcquisitionHelper(Client))
            {
                var changed = new ConcurrentQueue<string>();
                helper.PropertyChanged += (sender, e) => changed.Enqueue(e.PropertyName);
                // The node starts with simulated hardware data on.
                Assert.True(helper.HardwareSimulatedData);

                Node.Bag.Set("HardwareSimulatedData", false);
                // The server-side change reaches the helper as a PropertyChanged event on another
                // thread, hence the wait.
                Assert.True(Wait.Until(() => changed.Contains(nameof(helper.HardwareSimulatedData))));
                Assert.False(helper.HardwareSimulatedData);
                // Restores the node's default for later tests.
                Node.Bag.Set("HardwareSimulatedData", true);

                helper.SubstituteHardwareSimulatedData = true;
                Assert.True(helper.SubstituteHardwareSimulatedData);
                Node.Bag.Set("SubstituteHardwareSimulatedData", false);
                // Read back with no wait, so the getter is expected to reflect the server's value
                // straight away.
                Assert.False(helper.SubstituteHardwareSimulatedData);
            }
        }

        [Fact]
        public void ConfigurationReadsAndWritesInputsAndRefusesWhatAnInputDoesNotSupport()
        {
            var helper = new ImagingConfigurationHelper(Client);
            // Writes one value of each kind, then reads them back through the helper or the node's
            // bag.
            helper.Dwell_µs = 12.5;
            helper.SetInputDigitalGain(1, 3.5);
            helper.SetInputDigitalOffset(1, 40);
            helper.SetInputInvert(1, true);
            helper.SetInputDelay_us(0, 2.5);
            helper.SetInputDelayEnable(0, true);
            helper.SetInputElectronicCompensationFactor(0, 0.25);
            helper.SetImageMixingSelect(0, ImageMixingSelect.Mix);
            helper.SetInputImagingInputVoltages(0, new ImagingInputVoltages(2, -2));
            helper.SetInputImagingInputSettings(0, new ImagingInputSettings(4));

            Assert.Equal(12.5, helper.Dwell_µs);
            Assert.Equal(3.5, helper.GetInputDigitalGain(1));
            Assert.Equal(40, helper.GetInputDigitalOffset(1));
            Assert.True(helper.GetInputInvert(1));
            Assert.Equal(2.5, helper.GetInputDelay_us(0));
            Assert.True(helper.GetInputDelayEnable(0));
            Assert.Equal(0.25, helper.GetInputElectronicCompensationFactor(0));
            Assert.Equal(ImageMixingSelect.Mix, helper.GetImageMixingSelect(0));
            Assert.Equal(-2, helper.GetInputImagingInputVoltages(0).Negative_V);
            // The filter is read from the node's bag under the "Input_0/ImagingInputSettings" key
            // rather than through the helper.
            Assert.Equal(4, Node.Bag.Get<ImagingInputSettings>("Input_0/ImagingInputSettings").Filter);
            // Attenuation, offset voltage and the inconsistency flag were never written, so their
            // defaults are expected.
            Assert.Equal(1.0, helper.GetInputImagingAttenuation(0).Factor);
            Assert.Equal(0.0, helper.GetInputOffsetVoltage(0));
            Assert.False(helper.GetInputConfigurationInconsistent(0));
            // Invert is set back before the refusal checks so later tests see the default.
            helper.SetInputInvert(1, false);

            // Input 1 has no electronic compensation or image mixing: each of these calls throws
            // NotSupportedException, except setting the mixing select, which throws
            // InvalidOperationException.
            Assert.Throws<NotSupportedException>(() => helper.GetInputElectronicCompensationFactor(1));
            Assert.Throws<NotSupportedException>(() => helper.SetInputElectronicCompensationFactor(1, 0.5));
            Assert.Throws<NotSupportedException>(() => helper.GetImageMixingSelect(1));
            Assert.Throws<InvalidOperationException>(() => helper.SetImageMixingSelect(1, ImageMixingSelect.Mix));
            // Out-of-range values come back as ValidationFault from the server; for example, 20 V
            // exceeds the 10 V limit and filter 3 is not among the allowed 1, 2 and 4 read in the
            // capability test.
            Assert.Throws<FaultException<ValidationFault>>(() => helper.SetInputDigitalGain(1, 1000));
            Assert.Throws<FaultException<ValidationFault>>(() => helper.SetInputImagingInputVoltages(0, new ImagingInputVoltages(20, -2)));
            Assert.Throws<FaultException<ValidationFault>>(() => helper.SetInputImagingInputSettings(0, new ImagingInputSettings(3)));
            // The refused gain left the earlier 3.5 in place.
            Assert.Equal(3.5, helper.GetInputDigitalGain(1));
        }

        [Fact]
        public void WriteCollectionSendsQueuedWritesAtOnce()
        {
            var helper = new ImagingConfigurationHelper(Client);
            helper.SetInputDigitalGain(0, 1);
            helper.StartWriteCollection();
            helper.SetInputDigitalGain(0, 4);
            helper.Dwell_µs = 3;
            // Between Start and Finish the writes are held back, so the node still shows the old
            // gain of 1.
            Assert.Equal(1, Node.Bag.Get<double>("Input_0/DigitalGain"));

            // Finish sends both queued writes together.
            helper.FinishWriteCollection();
            Assert.Equal(4, helper.GetInputDigitalGain(0));
            Assert.Equal(3, helper.Dwell_µs);

            helper.StartWriteCollection();
            helper.SetInputDigitalGain(0, 5);
            // Cancel drops the queued gain of 5.
            helper.CancelWriteCollection();
            Assert.Equal(4, helper.GetInputDigitalGain(0));
        }

        [Fact]
        public void WriteCollectionRulesAndRefusal()
        {
            var helper = new ImagingConfigurationHelper(Client);
            // Finish and Cancel need an open collection, and a second Start while one is open
            // throws.
            Assert.Throws<InvalidOperationException>(() => helper.FinishWriteCollection());
            Assert.Throws<InvalidOperationException>(() => helper.CancelWriteCollection());
            helper.StartWriteCollection();
            Assert.Throws<InvalidOperationException>(() => helper.StartWriteCollection());

            helper.SetInputDigitalOffset(0, 7);
            helper.SetInputDigitalGain(0, 500);
            // One invalid value in the batch (gain 500) makes Finish fail with a fault naming that
            // key, and the valid offset of 7 queued with it is not applied either.
            var fault = Assert.Throws<FaultException<ValidationFault>>(() => helper.FinishWriteCollection());
            Assert.Contains("Input_0/DigitalGain", fault.Detail.ToString());
            Assert.NotEqual(7, helper.GetInputDigitalOffset(0));

            // A new Start succeeds, so the failed Finish closed the collection.
            helper.StartWriteCollection();
            helper.CancelWriteCollection();
        }

        [Fact]
        public void InputPropertyChangedFiresForForwardedInputProperties()
        {
            var helper = new ImagingConfigurationHelper(Client);
            var seen = new ConcurrentQueue<ImagingInputPropertyChangedEventArgs>();
            helper.ImagingInputPropertyChanged += (sender, e) => seen.Enqueue(e);

            Node.Bag.Set("Input_1/Enable", true);
            Node.Bag.Set("Input_1/DigitalOffset", 12);

            // The event arrives asynchronously; NewValue is a boxed value, and the (ushort) cast
            // unboxes it, which only succeeds if it was boxed as ushort.
            Assert.True(Wait.Until(() => seen.Any(e => e.InputIndex == 1 && e.PropertyId == ImagingPropertyId.DigitalOffset && (ushort)e.NewValue == 12)));
            // Enable changes are expected not to be raised through this event.
            Assert.DoesNotContain(seen, e => e.PropertyId == ImagingPropertyId.Enable);
        }

        [Fact]
        public void CapabilityHelpersReadTheServersCapabilities()
        {
            var capabilities = new ImagingCapabilityHelper(Client);
            Assert.Equal(2, capabilities.AllowedNumberOfInputs);
            Assert.Equal(100000, capabilities.AllowedDwell_us.Max);
            Assert.Equal(0.1, capabilities.AllowedDigitalGain.Min);
            Assert.Equal(4095, capabilities.AllowedDigitalOffset.Max);
            Assert.Equal(0.1, capabilities.AllowedInputDelay_us.Step);
            Assert.Equal(1, capabilities.AllowedInputElectronicCompensationFactor.Max);
            Assert.Equal(-5, capabilities.AllowedInputOffsetVoltage.Min);
            Assert.Equal(new[] { 1, 2, 4 }, capabilities.AllowedInputSettings.Filters);
            Assert.Equal(10, capabilities.AllowedInputVoltageLimits.Maximum_V);

            // The simulator ranges are read through the same shared client.
            var simulator = new ImagingSimulatorCapabilityHelper(Client);
            Assert.Equal(-10, simulator.DriftRate_X.Min);
            Assert.Equal(10, simulator.DriftRate_Y.Max);
            Assert.Contains(ImagingSimulatorImagePattern.Flat, simulator.ImagePattern);
            Assert.Equal(100u, simulator.Noise.Max);
            Assert.Equal(16u, simulator.ScaleCapabilities.Max);
        }

        [Fact]
        public void SerializerPacksAndUnpacksItemsPacketsAndHeaders()
        {
            var serializer = ImagingSerializerClientFactory.SerializerInstance();
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // Of the three pixels, the result below shows that only 8 and 7 are packed, with
            // feature 5 and pixel index offset 30.
            serializer.SerializeImagingData(serializer.PackImageData(new ushort[] { 9, 8, 7 }, 5, 30, 2, 4), writer);
            // A frame-starting item: a header declaring a 4-byte payload, followed by the int 3 as
            // that payload.
            serializer.WriteData(new SerializerDataHeader(1, (int)ImagingBufferType.AcquisitionFrameStarting, 4), writer);
            writer.Write(3);
            // The whole item stream is wrapped as one packet for input 2 with packet id 17.
            var packet = serializer.PackImageData(stream.ToArray(), 2, 17);

            // Unpacking returns the inner bytes along with the input and packet id.
            var data = serializer.UnpackImageData(packet, out var input, out var packetId);
            Assert.Equal((2, 17), (input, packetId));
            var items = serializer.DeserializeImagingData(data).ToList();
            Assert.Equal("ImageData AcquisitionFrameStarting", string.Join(" ", items.Select(i => i.ImagingBufferType)));
            // Rebuilds image data for source 2 from the first item; DataOffset 12 is where the
            // pixel bytes start in Data.
            var image = serializer.PackImageData(2, items[0]);
            Assert.Equal((2, 5, 30, 12), (image.SourceId, image.FeatureId, image.PixelIndexOffset, image.DataOffset));
            // Pixels 8 and 7 as little-endian ushort bytes.
            Assert.Equal(new byte[] { 8, 0, 7, 0 }, image.Data.Skip(image.DataOffset));
            Assert.Equal(3, BitConverter.ToInt32(items[1].Buffer, 0));
            // The two buffers are separate arrays, so a set holding a single item shows that
            // ImagingBufferItem equality and hashing compare the type and the buffer contents.
            Assert.Single(new HashSet<ImagingBufferItem> { items[1], new ImagingBufferItem(ImagingBufferType.AcquisitionFrameStarting, BitConverter.GetBytes(3)) });

            var framed = new MemoryStream();
            serializer.WriteData(packet, new BinaryWriter(framed));
            var header = serializer.ReadData(new BinaryReader(new MemoryStream(framed.ToArray())));
            // The framing header carries version 1, message type 0 and the packet length as
            // payload length.
            Assert.Equal((1, 0, packet.Length), (header.Version, header.MessageType, header.PayloadLength));
        }

        [Fact]
        public void SerializerRefusesBadInput()
        {
            var serializer = ImagingSerializerVersion1.Instance();
            // An Unknown item cannot be serialized, and a non-image item cannot be packed as image
            // data.
            Assert.Throws<InvalidOperationException>(() => serializer.SerializeImagingData(new ImagingBufferItem(ImagingBufferType.Unknown, null), new BinaryWriter(new MemoryStream())));
            Assert.Throws<InvalidOperationException>(() => serializer.PackImageData(0, new ImagingBufferItem(ImagingBufferType.AcquisitionStarting, null)));
            // Too-short input is refused, as is a valid packet cut to 15 bytes.
            Assert.Throws<ArgumentException>(() => serializer.UnpackImageData(new byte[11], out _, out _));
            Assert.Throws<ArgumentException>(() => serializer.UnpackImageData(serializer.PackImageData(new byte[4], 0, 0).Take(15).ToArray(), out _, out _));

            var stream = new MemoryStream();
            serializer.WriteData(new SerializerDataHeader(2, 1, 0), new BinaryWriter(stream));
            // An item header with version 2 is refused; ToList forces any deferred enumeration so
            // the error is raised inside the lambda.
            Assert.Throws<InvalidDataException>(() => serializer.DeserializeImagingData(stream.ToArray()).ToList());
            Assert.Throws<InvalidDataException>(() => serializer.ReadData(new BinaryReader(new MemoryStream(new byte[12]))));

            // Only version 1 can be set up, and afterwards the server factory hands out the same
            // instance as ImagingSerializerVersion1.Instance().
            Assert.Throws<NotSupportedException>(() => ImagingSerializerServerFactory.InitialiseSerializerInstance(2));
            ImagingSerializerServerFactory.InitialiseSerializerInstance(1);
            Assert.Same(serializer, ImagingSerializerServerFactory.SerializerInstance());
        }
    }
}
