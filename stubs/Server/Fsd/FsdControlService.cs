// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd;
using NORVOLOR.Mustang.Acquisition.StandIn.Imaging;

namespace NORVOLOR.Mustang.Acquisition.StandIn.Fsd
{
    public sealed class FsdControlService : ImageService<FsdNode>, IFsdControl
    {
    }
}
