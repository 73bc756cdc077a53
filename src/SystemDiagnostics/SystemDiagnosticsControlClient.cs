using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.ServiceModel;
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.SystemDiagnostics
{
    /// <summary>
    /// Application Specific client class for SystemDiagnostics Server.
    /// </summary>
    /// <remarks>
    /// 1. Application specific functions should be implemented in client implementation.
    /// 2. Just add implementation to the existing class.
    /// </remarks>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class SystemDiagnosticsControlClient :
        SaturnControlClientBase<ISystemDiagnosticsNotify, ISystemDiagnosticsControl>, ISystemDiagnosticsNotify
    {
        #region Construction and Initialization

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SystemDiagnosticsControlClient"/> class.
        /// Implementation uses default binding of NetTcpBinding.
        /// </summary>
        /// <param name="address">Remote address.</param>
        public SystemDiagnosticsControlClient(Uri address)
            : base(address)
        {
        }
        #endregion // Constructors

        #endregion // Construction and Initialization

        #region Methods

        #region Split Methods - use <ISplitMethodName> auto complete to get called methods
        #region ISystemDiagnosticsControl interface methods
        /// <summary>
        /// Gets captability which can be used for CreateTest method.
        /// </summary>
        /// <returns><see cref="TestDescriptor"/> Tag shows variation information.</returns>
        [ExcludeFromCodeCoverage]
        public TestDescriptor[] GetAvailableTests()
        {
            // Each method here forwards straight to Channel with no catching or retry, so
            // communication and fault exceptions reach the caller unchanged.
            return Channel.GetAvailableTests();
        }

        /// <summary>
        /// Creates the test corresponding to the given test descriptor,
        /// or, if compatible, starts the test if not yet running.
        /// </summary>
        /// <param name="testDescriptor">The test descriptor.</param>
        /// <returns>The test progress.</returns>
        [ExcludeFromCodeCoverage]
        public TestProgress CreateTest(TestDescriptor testDescriptor)
        {
            // The returned progress may belong to a compatible test that already exists, so its id
            // need not be new.
            return Channel.CreateTest(testDescriptor);
        }

        /// <summary>
        /// Set <see cref="ComponentManagement.ComponentState.Running"/> state for the designated test component.
        /// </summary>
        /// <param name="testId">The test id.</param>
        /// <returns>The test progress.</returns>
        [ExcludeFromCodeCoverage]
        public TestProgress StartTest(Guid testId)
        {
            return Channel.StartTest(testId);
        }

        /// <summary>
        /// Stops the test.
        /// </summary>
        /// <param name="testId">The test id.</param>
        /// <param name="forceStop">If set to <c>true</c> [force stop].</param>
        /// <returns>The test progress.</returns>
        [ExcludeFromCodeCoverage]
        public TestProgress StopTest(Guid testId, bool forceStop)
        {
            // forceStop is passed through unchanged; what a forced stop does is up to the service.
            return Channel.StopTest(testId, forceStop);
        }

        /// <summary>
        /// Stops the test and releases its associated resources.
        /// </summary>
        /// <param name="testId">The test id.</param>
        /// <returns>The test progress.</returns>
        [ExcludeFromCodeCoverage]
        public TestProgress EndTest(Guid testId)
        {
            return Channel.EndTest(testId);
        }

        /// <summary>
        /// Retrieves the <see cref="TestProgress"/> object of the test requested.
        /// </summary>
        /// <param name="testId">The test id.</param>
        /// <returns>The test progress.</returns>
        [ExcludeFromCodeCoverage]
        public TestProgress GetTestProgress(Guid testId)
        {
            return Channel.GetTestProgress(testId);
        }

        /// <summary>
        /// Retrieves the <see cref="TestProgress"/> object of the test requested.
        /// </summary>
        /// <param name="testId">The test identifier.</param>
        /// <returns>The test progress.</returns>
        [ExcludeFromCodeCoverage]
        public TestProgress GetTestProgress(string testId)
        {
            // The string id is passed on unparsed, and the service decides how to read it. The
            // Guid overload sends a typed id.
            return Channel.GetTestProgress(testId);
        }

        /// <summary>
        /// Gets the available settings.
        /// </summary>
        /// <param name="testId">The test id.</param>
        /// <returns>The available settings.</returns>
        [ExcludeFromCodeCoverage]
        public PropertyObjectInfo[] GetAvailableSettings(Guid testId)
        {
            return Channel.GetAvailableSettings(testId);
        }

        /// <summary>
        /// Gets the setting.
        /// </summary>
        /// <param name="testId">The test id.</param>
        /// <param name="id">The id.</param>
        /// <returns>The setting.</returns>
        [ExcludeFromCodeCoverage]
        public PropertyObject GetSetting(Guid testId, string id)
        {
            return Channel.GetSetting(testId, id);
        }

        /// <summary>
        /// Gets all settings.
        /// </summary>
        /// <param name="testId">The test id.</param>
        /// <returns>The settings.</returns>
        [ExcludeFromCodeCoverage]
        public PropertyObject[] GetAllSettings(Guid testId)
        {
            return Channel.GetAllSettings(testId);
        }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <param name="testId">The test id.</param>
        /// <param name="ids">The ids.</param>
        /// <returns>The settings.</returns>
        [ExcludeFromCodeCoverage]
        public PropertyObject[] GetSettings(Guid testId, string[] ids)
        {
            // ids are forwarded as given; the order and count of returned settings are decided by
            // the service.
            return Channel.GetSettings(testId, ids);
        }

        /// <summary>
        /// Sets the setting.
        /// </summary>
        /// <param name="testId">The test id.</param>
        /// <param name="id">The id.</param>
        /// <param name="value">The value.</param>
        [ExcludeFromCodeCoverage]
        public void SetSetting(Guid testId, string id, object value)
        {
            // value travels as object, so its runtime type must be one the contract's serializer
            // knows, or the call fails while serializing.
            Channel.SetSetting(testId, id, value);
        }

        /// <summary>
        /// Gets the available results.
        /// </summary>
        /// <param name="testId">The test id.</param>
        /// <returns>The details for available results.</returns>
        [ExcludeFromCodeCoverage]
        public PropertyObjectInfo[] GetAvailableResults(Guid testId)
        {
            return Channel.GetAvailableResults(testId);
        }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <param name="testId">The test id.</param>
        /// <param name="id">The id.</param>
        /// <returns>The result.</returns>
        [ExcludeFromCodeCoverage]
        public PropertyObject GetResult(Guid testId, string id)
        {
            return Channel.GetResult(testId, id);
        }

        /// <summary>
        /// Gets all results.
        /// </summary>
        /// <param name="testId">The test id.</param>
        /// <returns>The results.</returns>
        [ExcludeFromCodeCoverage]
        public PropertyObject[] GetAllResults(Guid testId)
        {
            return Channel.GetAllResults(testId);
        }

        /// <summary>
        /// Gets the results.
        /// </summary>
        /// <param name="testId">The test id.</param>
        /// <param name="ids">The ids.</param>
        /// <returns>The results.</returns>
        [ExcludeFromCodeCoverage]
        public PropertyObject[] GetResults(Guid testId, string[] ids)
        {
            // As with GetSettings, the service decides the order and count of returned results.
            return Channel.GetResults(testId, ids);
        }

        /// <summary>
        /// Gets the component access tokens.
        /// </summary>
        /// <returns>Component access tokens.</returns>
        [ExcludeFromCodeCoverage]
        public AccessTokenInfo[] GetComponentAccessTokens()
        {
            return Channel.GetComponentAccessTokens();
        }

        /// <summary>
        /// Sets the echo.
        /// </summary>
        /// <param name="data">The data.</param>
        [ExcludeFromCodeCoverage]
        public void SetEcho(object data)
        {
            // The same serializer rule applies to data. GetEcho returns whatever the service sends
            // back.
            Channel.SetEcho(data);
        }

        /// <summary>
        /// Gets the echo.
        /// </summary>
        /// <returns>What was put into the echo.</returns>
        [ExcludeFromCodeCoverage]
        public object GetEcho()
        {
            return Channel.GetEcho();
        }

        /// <summary>
        /// Simulates an exception.
        /// </summary>
        /// <param name="exceptionType">Type of the exception.</param>
        [ExcludeFromCodeCoverage]
        public void ThrowException(string exceptionType)
        {
            // The service raises the requested exception. On this side it arrives as a fault
            // exception, not as the named type.
            Channel.ThrowException(exceptionType);
        }

        #endregion
        #endregion

        #endregion

        #region LogAccessor


        /// <summary>
        /// One logger for this class, named after SystemDiagnosticsControlClient.
        /// </summary>
        private static readonly ILog LogInstance = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Supplies the base class's Log with this class's logger.
        /// </summary>
        protected override ILog Log
        {
            get { return LogInstance; }
        }


        #endregion
    }
}
