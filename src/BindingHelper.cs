/*
 * Builds WCF bindings for service addresses and supports only the net.tcp scheme, throwing for any
 * other. Both overloads create an NetTcpBinding with SecurityMode.None whose message and array
 * quotas match a package size. They then pass it to SetTimeout, which overrides the send timeout
 * when a registry value parses as a TimeSpan.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using log4net;
using Microsoft.Win32;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn
{
    public static class BindingHelper
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static Binding GetBindingForAddress(Uri address)
        {
            // 10485760 bytes is 10 × 1024 × 1024, so messages and arrays of up to 10 MiB are
            // accepted.
            var maxPackageSize = 10485760;

            Binding binding;

            if (address.Scheme == Uri.UriSchemeNetTcp)
            {
                NetTcpBinding netTcpBinding = new NetTcpBinding(SecurityMode.None)
                {
                    MaxReceivedMessageSize = maxPackageSize,
                    ReaderQuotas =
                    {
                        MaxArrayLength = maxPackageSize
                    }
                };
                SetTimeout(address, netTcpBinding);
                binding = netTcpBinding;
            }
            else
            {
                throw new NotSupportedException($"Scheme not supported: {address.Scheme}.");
            }

            return binding;
        }
 
        /// <summary>
        /// Same as the first overload, but the caller supplies the quota and the binding also gets
        /// a MaxBufferPoolSize.
        /// </summary>
        public static Binding GetBindingForAddress(Uri address, int maxPackageSize, int maxBufferPoolSize)
        {
            Binding binding;

            if (address.Scheme == Uri.UriSchemeNetTcp)
            {
                NetTcpBinding netTcpBinding = new NetTcpBinding(SecurityMode.None)
                {
                    MaxReceivedMessageSize = maxPackageSize,
                    ReaderQuotas =
                    {
                        MaxArrayLength = maxPackageSize
                    },
                    MaxBufferPoolSize = maxBufferPoolSize
                };
                SetTimeout(address, netTcpBinding);
                binding = netTcpBinding;
            }
            else
            {
                throw new NotSupportedException($"Scheme not supported: {address.Scheme}.");
            }

            return binding;
        }

        private static void SetTimeout(Uri address, NetTcpBinding binding)
        {
            // The value is read each time a binding is built, so a changed registry value applies
            // to the next binding created.
            string rawValue =
                RegistryEntry.GetValue("Acquisition Server", "SendTimeout", RegistryView.Registry32);
            // If the value does not parse as a TimeSpan, the binding keeps its default send
            // timeout; for example "00:02:00" gives two minutes.
            if (TimeSpan.TryParse(rawValue, out TimeSpan timeout))
            {
                binding.SendTimeout = timeout;
                Log.InfoFormat(CultureInfo.InvariantCulture,
                    "TCP timeout set to {0} for {1}", timeout, address.AbsoluteUri);
            }
        }
    }
}
