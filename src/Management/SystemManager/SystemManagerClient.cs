using System;
using System.ServiceModel;
using Microsoft.Win32;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.SystemManager
{
    /// <summary>
    /// Duplex client of the system manager, at the address of the setting "Acquisition
    /// Server\SystemManagerAddress"; its notifications go to the given receiver.
    /// </summary>
    public class SystemManagerClient : DuplexClientBase<ISystemManager>
    {
        public SystemManagerClient(ISystemManagerNotify callback)
            : this(callback, new Uri(RegistryEntry.GetValue("Acquisition Server", "SystemManagerAddress", RegistryView.Registry32)
                                     ?? throw new EndpointNotFoundException("No address is set for the system manager.")))
        {
        }

        private SystemManagerClient(ISystemManagerNotify callback, Uri address)
            : base(new InstanceContext(callback), BindingHelper.GetBindingForAddress(address), new EndpointAddress(address))
        {
        }

        public ServiceInformation[] GetServiceList() => this.Channel.GetServiceList();
    }
}
