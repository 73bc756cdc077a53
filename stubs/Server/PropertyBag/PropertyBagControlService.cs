// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.StandIn.Core;

namespace NORVOLOR.Mustang.Acquisition.StandIn.PropertyBag
{
    public sealed class PropertyBagControlService : PropertyBagService<PropertyBagNode>, IPropertyBagControl
    {
    }
}
