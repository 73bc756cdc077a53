using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.StandIn.PropertyBag;
using Xunit;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.Foundation
{
    /// <summary>
    /// xUnit runs tests of one collection one after another, which keeps these tests from racing on
    /// the shared Counter and Settings values.
    /// </summary>
    [Collection("PropertyBag")]
    public class PropertyBagTests
    {
        private static readonly Lazy<PropertyBagControlClient> SharedClient = new Lazy<PropertyBagControlClient>(() => new PropertyBagControlClient(StandIn.AddressOf<IPropertyBagControl>()));

        private static IPropertyBag Bag => SharedClient.Value.PropertyBag;

        private enum RootId
        {
            Name,
            Counter,
        }

        /// <summary>
        /// Combined with the root "Settings", SettingsId.Gain addresses "Settings/Gain".
        /// </summary>
        private enum SettingsId
        {
            Gain,
            Enabled,
        }

        [Fact]
        public void ConnectsOnTheFirstCall()
        {
            // A fresh client, not the shared one, so the test can see IsConnected still false
            // before the first bag call.
            var client = new PropertyBagControlClient(StandIn.AddressOf<IPropertyBagControl>());
            Assert.False(client.IsConnected);
            // This first bag call is what makes the client connect.
            Assert.True(client.PropertyBag.Contains("Counter"));
            Assert.True(client.IsConnected);
        }

        [Fact]
        public async System.Threading.Tasks.Task ReadsAndWritesByIdUnderARootPath()
        {
            Assert.Equal("Stand-in box", Bag.GetValue<RootId, string>(RootId.Name));
            Bag.SetValue(RootId.Counter, 12);
            Assert.Equal(12, Bag.GetValue<int>(RootId.Counter));

            // The overload that takes a root path and an id writes to "Settings/Gain", which the
            // following read then checks.
            Bag.SetValue("Settings", SettingsId.Gain, 4.0);
            Assert.Equal(4.0, Bag.GetValue<SettingsId, double>("Settings", SettingsId.Gain));
            await Bag.SetValueAsync("Settings", SettingsId.Enabled, true);
            Assert.True(Bag.GetValue<SettingsId, bool>("Settings", SettingsId.Enabled));
        }

        [Fact]
        public void ServerDisconnectRaisesDisconnected()
        {
            var client = new PropertyBagControlClient(StandIn.AddressOf<IPropertyBagControl>());
            var disconnected = false;
            client.Disconnected += (sender, e) => disconnected = true;
            // The read makes the client connect, so the server has a session to drop.
            client.PropertyBag.GetValue<string>("Name");

            StandIn.Node<PropertyBagNode>().DisconnectSessions();

            // Disconnected arrives asynchronously, so the test polls for the flag instead of
            // checking it once.
            Assert.True(Wait.Until(() => disconnected));
        }

        [Fact]
        public void ReadsValuesWithTheirTypesAndConvertsNumbers()
        {
            Assert.Equal("Stand-in box", Bag.GetValue<string>("Name"));
            Bag.SetValue("Counter", 7);
            // The int 7 stored above reads back as long 7L and as double 7.0, so reads convert
            // between numeric types.
            Assert.Equal(7L, Bag.GetValue<long>("Counter"));
            Assert.Equal(7.0, Bag.GetValue<double>((PropertyPath)"Counter"));
            Assert.True(Bag.TryGetValue<bool>("Settings/Enabled", out _));
            // A missing path makes TryGetValue return false, while GetValue throws
            // KeyNotFoundException for the same path.
            Assert.False(Bag.TryGetValue<int>("Missing", out _));
            Assert.Throws<KeyNotFoundException>(() => Bag.GetValue<int>("Missing"));
        }

        [Fact]
        public void WriteOutsideTheCapabilityIsRefusedWithItsReason()
        {
            // 101 is outside Counter's capability (the write collection test below accepts 50), so
            // the server refuses the write with a ValidationFault whose detail names Counter. A
            // write to an unknown path throws KeyNotFoundException instead.
            var fault = Assert.Throws<FaultException<ValidationFault>>(() => Bag.SetValue("Counter", 101));
            Assert.Contains("Counter", fault.Detail.ToString());
            Assert.Throws<KeyNotFoundException>(() => Bag.SetValue("Missing", 1));
        }

        [Fact]
        public void ChangesReachEverySessionAsTypedValues()
        {
            var other = new PropertyBagControlClient(StandIn.AddressOf<IPropertyBagControl>());
            var seen = new ConcurrentQueue<PropertyObjectChangedEventArgs>();
            other.PropertyBag.PropertyChanged += (sender, e) => seen.Enqueue(e);
            // This read connects the second client so it receives the change callbacks.
            other.PropertyBag.GetValue<string>("Name");

            Bag.SetValue("Settings/Gain", 2.5);

            Assert.True(Wait.Until(() => seen.Any(e => e.FullPath == "Settings/Gain")));
            // State carries the new value as a double, not as text, so the cast succeeds.
            Assert.Equal(2.5, (double)seen.First(e => e.FullPath == "Settings/Gain").State);
        }

        [Fact]
        public async System.Threading.Tasks.Task WriteCollectionWritesAllOrNothing()
        {
            // Counter starts at 1 so the test can show that a refused collection left it
            // unchanged.
            Bag.SetValue("Counter", 1);
            var refused = Bag.CreateWriteCollection();
            refused.Add((PropertyPath)"Counter", 50);
            // 11.0 is above Gain's maximum of 10.0 (checked in DescribesObjectsWithCapabilities).
            // The whole collection is therefore refused, and Counter's valid 50 is not written
            // either; results holds exactly one entry.
            refused.Add((PropertyPath)"Settings/Gain", 11.0);
            var results = new ValidationResults();

            Assert.False(Bag.SetWriteCollection(refused, results));
            Assert.Single(results);
            Assert.Equal(1, Bag.GetValue<int>("Counter"));

            var accepted = Bag.CreateWriteCollection();
            accepted.Add((PropertyPath)"Counter", 50);
            accepted.Add((PropertyPath)"Settings/Enabled", true);
            // Both entries here are in range, so the async variant writes them both.
            Assert.True(await Bag.SetWriteCollectionAsync(accepted, new ValidationResults()));
            Assert.Equal(50, Bag.GetValue<int>("Counter"));
            Assert.True(Bag.GetValue<bool>("Settings/Enabled"));
        }

        [Fact]
        public void ExecutesCommands()
        {
            Bag.SetValue("Counter", 9);
            // Without an argument, ResetCounter sets 0; given 3, it sets Counter to 3. An unknown
            // command path throws KeyNotFoundException.
            Bag.ExecuteObject("ResetCounter");
            Assert.Equal(0, Bag.GetValue<int>("Counter"));
            Bag.ExecuteObject("ResetCounter", 3);
            Assert.Equal(3, Bag.GetValue<int>("Counter"));
            Assert.Throws<KeyNotFoundException>(() => Bag.ExecuteObject("Missing"));
        }

        [Fact]
        public void DescribesObjectsWithCapabilities()
        {
            Assert.Contains(Bag.GetAvailableObjects(), i => i.FullPath == "Settings/Gain");
            // For this bag, the listing with descendants has the same count as the plain listing.
            Assert.Equal(Bag.GetAvailableObjects().Count(), Bag.GetAvailableObjectsAndDescendants().Count());
            var gain = Bag.FindObjectInformation("Settings/Gain");
            Assert.Equal("dB", gain.Units);
            // ObjectDataType is a type name string that Type.GetType turns back into
            // typeof(double).
            Assert.Equal(typeof(double), Type.GetType(gain.ObjectDataType));
            var range = Assert.IsType<CapabilitySteppedRange<double>>(gain.Capability);
            Assert.Equal(10.0, range.Max);
            // "Settings", which holds Gain and Enabled, is described with storage type Set.
            Assert.Equal(PropertyObjectStorageType.Set, Bag.FindObjectInformation("Settings").RetrivalType);
            // An unknown path gives null here, unlike GetValue, which throws.
            Assert.Null(Bag.FindObjectInformation("Missing"));
        }
    }
}
