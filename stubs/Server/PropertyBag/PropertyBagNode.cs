// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.StandIn.Core;

namespace NORVOLOR.Mustang.Acquisition.StandIn.PropertyBag
{
    /// <summary>
    /// A node that offers only its property bag: a name, a counter that a command resets, and a
    /// settings node.
    /// </summary>
    public sealed class PropertyBagNode : Node
    {
        public PropertyBagNode()
        {
            this.Bag.Add("Name", "Stand-in box");
            this.Bag.Add("Counter", 0, new CapabilityRange<int>(0, 100), "counts");
            this.Bag.AddCommand("ResetCounter", parameter => this.Bag.Set("Counter", parameter ?? 0));
            this.Bag.AddNode("Settings");
            this.Bag.Add("Settings/Gain", 1.0, new CapabilitySteppedRange<double>(0, 10, 0.5), "dB", formatString: "F1");
            this.Bag.Add("Settings/Enabled", false);
        }
    }
}
