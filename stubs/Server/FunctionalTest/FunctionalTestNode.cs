// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.Linq;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;
using NORVOLOR.Mustang.Acquisition.StandIn.Core;

namespace NORVOLOR.Mustang.Acquisition.StandIn.FunctionalTest
{
    /// <summary>
    /// The functional test node: an inventory of the simulated components, each a node
    /// PropertyInventory/&lt;guid&gt; named "Type[_Location].Category" with a Gain, an Enabled
    /// flag and a Reset command. The root holds EdChannelCount, the number of ED channels that the
    /// inventory holds from the next reload on, and ResetAll. A reload rebuilds the inventory with
    /// new references.
    /// </summary>
    public sealed class FunctionalTestNode : Node
    {
        private const string Inventory = "PropertyInventory";
        private readonly object syncObject = new object();

        public FunctionalTestNode()
        {
            this.Bag.Add("EdChannelCount", 2, new CapabilityRange<int>(1, 4));
            this.Bag.AddCommand("ResetAll", parameter => this.ResetAll());
            this.Reload();
        }

        public void Reload()
        {
            lock (this.syncObject)
            {
                this.Bag.Remove(Inventory);
                this.Bag.AddNode(Inventory);

                // The channels are listed as the hardware enumerates them, the last one first.
                for (var location = this.Bag.Get<int>("EdChannelCount") - 1; location >= 0; location--)
                {
                    this.AddComponent($"{ComponentType.Ed}_{location}.{ComponentCategory.Controller}");
                }

                this.AddComponent($"{ComponentType.BeamControl}.{ComponentCategory.Controller}");
                this.AddComponent($"{ComponentType.ExpansionPort}.{ComponentCategory.Module}");
            }
        }

        private void AddComponent(string displayName)
        {
            var path = new PropertyPath(Inventory + "/" + Guid.NewGuid());
            this.Bag.AddNode(path, displayName);
            this.Bag.Add(path.Combine("Gain"), 1.0, new CapabilityRange<double>(0.5, 8));
            this.Bag.Add(path.Combine("Enabled"), true);
            this.Bag.AddCommand(path.Combine("Reset"), parameter => this.Reset(path));
        }

        private void Reset(PropertyPath component)
        {
            this.Bag.SetAll(new[] { new PropertyObjectIdValuePair(component.Combine("Gain"), 1.0), new PropertyObjectIdValuePair(component.Combine("Enabled"), true) });
        }

        private void ResetAll()
        {
            lock (this.syncObject)
            {
                foreach (var component in this.Bag.Information.Where(i => i.RetrivalType == PropertyObjectStorageType.Set && i.FullPath.ToString().StartsWith(Inventory + "/", StringComparison.Ordinal)))
                {
                    this.Reset(component.FullPath);
                }
            }
        }
    }
}
