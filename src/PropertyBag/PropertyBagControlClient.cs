using System;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag
{
    /// <summary>
    /// Application Specific client class for PropertyBag Server.
    /// </summary>
    /// <remarks>
    /// 1. Application specific functions should be implemented in client implementation.
    /// 2. Just add implementation to the existing class.
    /// </remarks>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class PropertyBagControlClient :
        SaturnControlClientBase<IPropertyBagNotify, IPropertyBagControl>, IPropertyBagNotify
    {
        #region Construction and Initialization

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyBagControlClient"/> class.
        /// Implementation uses default binding of NetTcpBinding.
        /// </summary>
        /// <param name="address">Remote address.</param>
        public PropertyBagControlClient (Uri address):
            base(address)
        {
        }
        #endregion // Constructors

        #endregion // Construction and Initialization

        #region LogAccessor

        /// <summary>
        /// One logger for this class, created once and shared by all instances.
        /// </summary>
        private static readonly ILog LocalLog = LogManager.GetLogger(typeof(PropertyBagControlClient));
        
        /// <summary>
        /// Supplies the base class's Log with this type's logger, so entries written through it are
        /// tagged PropertyBagControlClient and not the generic base name.
        /// </summary>
        protected override ILog Log { get { return LocalLog; } }

        #endregion
    }
}
