// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.FunctionalTest;
using NORVOLOR.Mustang.Acquisition.StandIn.Core;

namespace NORVOLOR.Mustang.Acquisition.StandIn.FunctionalTest
{
    public sealed class FunctionalTestService : PropertyBagService<FunctionalTestNode>, IFunctionalTestControl
    {
        public void ReloadFromServer() => this.Node.Reload();
    }
}
