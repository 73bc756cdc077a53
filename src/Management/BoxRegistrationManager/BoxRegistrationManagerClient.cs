/*
 * Connects to the box registration manager over a session-based duplex channel and passes its two
 * queries and the registration call straight to that channel.
 */
using System;
using System.ServiceModel;
using Microsoft.Win32;
using NORVOLOR.Mustang.Acquisition.CommonData.Management.BoxRegistration;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.BoxRegistrationManager
{
    /// <summary>
    /// Duplex client of the box registration manager, at the address of the setting "Acquisition
    /// Server\BoxRegistrationManagerAddress"; its notifications go to the given receiver.
    /// </summary>
    public class BoxRegistrationManagerClient : DuplexClientBase<IBoxRegistrationManager>
    {
        /// <summary>
        /// Reads the address from the 32-bit registry view. A missing value throws
        /// EndpointNotFoundException while the arguments are evaluated, before any channel exists,
        /// and a malformed one makes the Uri constructor throw.
        /// </summary>
        public BoxRegistrationManagerClient(IBoxRegistrationManagerNotify callback)
            : this(callback, new Uri(RegistryEntry.GetValue("Acquisition Server", "BoxRegistrationManagerAddress", RegistryView.Registry32)
                                     ?? throw new EndpointNotFoundException("No address is set for the box registration manager.")))
        {
        }

        /// <summary>
        /// Wraps the callback in an InstanceContext so the manager's notifications are dispatched
        /// to it, and lets BindingHelper choose the binding for the address.
        /// </summary>
        private BoxRegistrationManagerClient(IBoxRegistrationManagerNotify callback, Uri address)
            : base(new InstanceContext(callback), BindingHelper.GetBindingForAddress(address), new EndpointAddress(address))
        {
        }

        public BoxInformation[] GetAvailableSaturnBoxes() => this.Channel.GetAvailableSaturnBoxes();

        public BoxInformation[] GetRegisteredSaturnBoxes() => this.Channel.GetRegisteredSaturnBoxes();

        public void RegisterBox(BoxInformation boxInformation) => this.Channel.RegisterBox(boxInformation);
    }
}
