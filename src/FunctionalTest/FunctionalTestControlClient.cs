/*
 * Client for the functional-test service, which also serves as the target for its own notification
 * and property-bag callbacks. ReloadFromServer uses the inherited Channel and PropertyBag: it asks
 * the service to reload, then refreshes the local bag.
 */
namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.FunctionalTest
{
    using System;
    using System.Reflection;
    using System.ServiceModel;
    using CommonData.Saturn.PropertyBag.Protocol.WCF;

    /// <summary>
    /// Callbacks are not posted to a synchronization context and may run concurrently, so callback
    /// handlers must cope with parallel calls.
    /// </summary>
    [CallbackBehaviorAttribute(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class FunctionalTestControlClient : Common.SaturnControlClientBase<IFunctionalTestNotify, IFunctionalTestControl>, IFunctionalTestNotify, IPropertyBagCallbackContractWCF
    {

        private static readonly log4net.ILog LogInstance = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public FunctionalTestControlClient(Uri address) : base(address)
        {
        }

        public void ReloadFromServer()
        {
            // The server reload comes first. The local refresh is skipped when PropertyBag is null
            // or is not a PropertyBagWCFClient.
            Channel.ReloadFromServer();

            (PropertyBag as PropertyBagWCFClient)?.ReloadFromServer();
        }

        protected override log4net.ILog Log
        {
            get
            {
                return LogInstance;
            }
        }
    }
}
