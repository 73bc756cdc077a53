using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.FunctionalTest;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.FunctionalTest.Helpers;
using Xunit;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.FunctionalTest
{
    /// <summary>
    /// Tests of one xUnit collection run one after another, which keeps these tests from rebuilding
    /// the inventory under each other.
    /// </summary>
    [Collection("FunctionalTest")]
    public class FunctionalTestHelperTests
    {
        private static readonly Lazy<FunctionalTestControlClient> SharedClient = new Lazy<FunctionalTestControlClient>(() => new FunctionalTestControlClient(StandIn.AddressOf<IFunctionalTestControl>()));

        private static FunctionalTestControlClient Client => SharedClient.Value;

        /// <summary>
        /// Lists the full paths of the Set entries under "PropertyInventory/", which are the
        /// inventory's components. The ordinal comparison keeps the prefix match exact.
        /// </summary>
        private static List<string> Components() => Client.PropertyBag.GetAvailableObjects().Where(i => i.FullPath.ToString().StartsWith("PropertyInventory/", StringComparison.Ordinal) && i.RetrivalType == PropertyObjectStorageType.Set).Select(i => i.FullPath.ToString()).ToList();

        [Fact]
        public void ReloadFromServerRebuildsTheInventoryAndTheBagRereadsIt()
        {
            var before = Components();
            Assert.Equal(4, before.Count);

            Client.ReloadFromServer();

            var after = Components();
            Assert.Equal(4, after.Count);
            // After the rebuild no path matches an old one; the old component's Gain is gone while
            // the new one has it.
            Assert.Empty(after.Intersect(before));
            Assert.True(Client.PropertyBag.Contains(after[0] + "/Gain"));
            Assert.False(Client.PropertyBag.Contains(before[0] + "/Gain"));
        }

        [Fact]
        public void MapsComponentsByTypeCategoryAndIndex()
        {
            var helper = new FunctionalTestHelper(Client);

            Assert.Equal(2, helper.GetComponentTypeCount(ComponentType.Ed, ComponentCategory.Controller));
            Assert.Equal(new ComponentIdentifier(ComponentType.BeamControl, ComponentCategory.Controller), helper.GetComponentIdentifier(ComponentType.BeamControl, ComponentCategory.Controller));
            // The server lists the channels last first; the index follows the location.
            Assert.Equal(0, helper.GetComponentIdentifier(ComponentType.Ed, 1, ComponentCategory.Controller).Location);
            Assert.Equal(1, helper.GetComponentIdentifier(ComponentType.Ed, 2, ComponentCategory.Controller).Location);

            // Ed without an index is ambiguous with two channels, ExpansionPort is not in the
            // inventory, and index 3 is past the two channels; each throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => helper.GetComponentIdentifier(ComponentType.Ed, ComponentCategory.Controller));
            Assert.Throws<InvalidOperationException>(() => helper.GetComponentIdentifier(ComponentType.ExpansionPort, ComponentCategory.Controller));
            Assert.Throws<InvalidOperationException>(() => helper.GetComponentIdentifier(ComponentType.Ed, 3, ComponentCategory.Controller));

            // Raising the channel count to 3 and reloading gives a third ED channel at location 2.
            // The finally block puts back two channels even if the asserts fail.
            helper.SetValue<string, int>("EdChannelCount", 3);
            try
            {
                helper.ReloadInventoryFromServer();
                Assert.Equal(3, helper.GetComponentTypeCount(ComponentType.Ed, ComponentCategory.Controller));
                Assert.Equal(2, helper.GetComponentIdentifier(ComponentType.Ed, 3, ComponentCategory.Controller).Location);
            }
            finally
            {
                helper.SetValue<string, int>("EdChannelCount", 2);
                helper.ReloadInventoryFromServer();
            }
        }

        [Fact]
        public void ReadsWritesAndExecutesByComponentAndByRootId()
        {
            var helper = new FunctionalTestHelper(Client);
            var first = helper.GetComponentIdentifier(ComponentType.Ed, 1, ComponentCategory.Controller);
            var second = helper.GetComponentIdentifier(ComponentType.Ed, 2, ComponentCategory.Controller);

            // Writes reach only the component named: the second channel's Gain becomes 2.5 while
            // the first keeps 1.0.
            helper.SetValue(second, (PropertyPath)"Gain", 2.5);
            helper.SetValue<string, bool>(second, "Enabled", false);
            Assert.Equal(2.5, helper.GetValue<double>(second, (PropertyPath)"Gain"));
            Assert.False(helper.GetValue<string, bool>(second, "Enabled"));
            Assert.Equal(1.0, helper.GetValue<string, double>(first, "Gain"));

            // Reset on one component puts its Gain back to 1.0.
            helper.ExecuteObject(second, (PropertyPath)"Reset");
            Assert.Equal(1.0, helper.GetValue<double>(second, (PropertyPath)"Gain"));
            helper.SetValue(first, (PropertyPath)"Gain", 4.0);
            helper.ExecuteObject<string>(first, "Reset");
            Assert.Equal(1.0, helper.GetValue<string, double>(first, "Gain"));

            helper.SetValue(first, (PropertyPath)"Gain", 3.0);
            helper.SetValue(second, (PropertyPath)"Enabled", false);
            // ResetAll is a root command with no component. It resets both channels, Gain to 1.0
            // and Enabled to true, and leaves EdChannelCount at 2.
            helper.ExecuteObject<string>("ResetAll");
            Assert.Equal(1.0, helper.GetValue<double>(first, (PropertyPath)"Gain"));
            Assert.True(helper.GetValue<bool>(second, (PropertyPath)"Enabled"));
            Assert.Equal(2, helper.GetValue<string, int>("EdChannelCount"));

            // ContainsProperty finds commands such as Reset as well as values, reports false for
            // Offset, and also takes a root path with no component.
            Assert.True(helper.ContainsProperty(first, (PropertyPath)"Reset"));
            Assert.True(helper.ContainsProperty<string>(second, "Gain"));
            Assert.False(helper.ContainsProperty<string>(second, "Offset"));
            Assert.True(helper.ContainsProperty((PropertyPath)"EdChannelCount"));
        }

        [Fact]
        public void RefusesOutOfRangeValuesUnknownComponentsAndStaleReferences()
        {
            var helper = new FunctionalTestHelper(Client);
            var channel = helper.GetComponentIdentifier(ComponentType.Ed, 1, ComponentCategory.Controller);

            // Gain 9.0 is refused by the server's validation with a ValidationFault.
            Assert.Throws<FaultException<ValidationFault>>(() => helper.SetValue(channel, (PropertyPath)"Gain", 9.0));
            // There is no ED channel at index 7, so the read throws KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => helper.GetValue<double>(new ComponentIdentifier(ComponentType.Ed, 7, ComponentCategory.Controller), (PropertyPath)"Gain"));

            // Rebuilding through the client rather than the helper leaves the helper pointing at
            // the old paths. Reads through it throw until the helper reloads, after which the same
            // identifier works again.
            Client.ReloadFromServer();
            Assert.Throws<KeyNotFoundException>(() => helper.GetValue<double>(channel, (PropertyPath)"Gain"));
            helper.ReloadInventoryFromServer();
            Assert.Equal(1.0, helper.GetValue<double>(channel, (PropertyPath)"Gain"));
        }

        [Fact]
        public void ComponentIdentifiersFromEnumsAndStringsCompareByValue()
        {
            var channel = new ComponentIdentifier(ComponentType.Ed, 1, ComponentCategory.Controller);

            // Prints as Type_Index.Category, or as Type.Category for an identifier without an
            // index.
            Assert.Equal("Ed_1.Controller", channel.ToString());
            // Names given as strings are matched ignoring case and printed in the enum's own
            // casing.
            Assert.Equal("ExpansionPort.Module", new ComponentIdentifier("expansionport", "MODULE").ToString());
            Assert.True(channel == new ComponentIdentifier("ed", "1", "controller"));
            // Identifiers that compare equal also hash equal, so either form can serve as a
            // dictionary key.
            Assert.Equal(channel.GetHashCode(), new ComponentIdentifier("Ed", "1", "Controller").GetHashCode());
            // An identifier without an index differs from one with index 1.
            Assert.True(channel != new ComponentIdentifier(ComponentType.Ed, ComponentCategory.Controller));
            // Equals is false against the identifier's own string form and against null.
            Assert.False(channel.Equals((object)"Ed_1.Controller"));
            Assert.False(channel.Equals(null));

            // "Fsd" names no ComponentType, so it throws ArgumentException; the index "one" is not
            // a number, so it throws FormatException.
            Assert.Throws<ArgumentException>(() => new ComponentIdentifier("Fsd", "Controller"));
            Assert.Throws<FormatException>(() => new ComponentIdentifier("Ed", "one", "Controller"));
        }
    }
}
