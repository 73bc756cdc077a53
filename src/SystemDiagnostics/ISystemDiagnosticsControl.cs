namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.SystemDiagnostics
{
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.Monitoring;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests;
   using System;
   using System.Collections.ObjectModel;
   using System.ServiceModel;

   /// <summary>
   /// The interface to the control node of the SystemDiagnostic module on the server.
   /// </summary>
   [ServiceContract(Namespace = "http://vendor.example/acquisition/saturn/systemdiagnostics", SessionMode = SessionMode.Required,
                    Name = "ISystemDiagnosticsControl",
                    CallbackContract = typeof(ISystemDiagnosticsNotify))]
   [ServiceKnownType(typeof(CasTestType))]
   [ServiceKnownType(typeof(Collection<AdcMeasurement>))]
   [ServiceKnownType(typeof(Collection<BeamControlBlankingOutputTestResult>))]
   [ServiceKnownType(typeof(Collection<BeamControlCrtBlankLengthSelectionTestResult>))]
   [ServiceKnownType(typeof(Collection<BeamControlDiagnosticRelayTestMeasurement>))]
   [ServiceKnownType(typeof(Collection<BeamControlExternalRelayData>))]
   [ServiceKnownType(typeof(Collection<BeamControlGainTestMeasurement>))]
   [ServiceKnownType(typeof(Collection<BeamControlMainsSyncTestResult>))]
   [ServiceKnownType(typeof(Collection<BeamControlOffsetTestMeasurement>))]
   [ServiceKnownType(typeof(Collection<BeamControlOutputRangeTestMeasurement>))]
   [ServiceKnownType(typeof(Collection<bool>))]
   [ServiceKnownType(typeof(Collection<CasPowerTestResult>))]
   [ServiceKnownType(typeof(Collection<CasLoopbackTestResult>))]
   [ServiceKnownType(typeof(Collection<EdAdcConnectivityMeasurement>))]
   [ServiceKnownType(typeof(Collection<EdAdcLvdsMeasurement>))]
   [ServiceKnownType(typeof(Collection<EdChannelConnector>))]
   [ServiceKnownType(typeof(Collection<EdChannelDiagnosticData>))]
   [ServiceKnownType(typeof(Collection<EdDetectorAttentionTestResult>))]
   [ServiceKnownType(typeof(Collection<EdDetectorCommsTestResult>))]
   [ServiceKnownType(typeof(Collection<EdDetectorPowerMeasurement>))]
   [ServiceKnownType(typeof(Collection<EdDetectorRestoreLineLoadTestMeasurement>))]
   [ServiceKnownType(typeof(Collection<EdDetectorRestoreLineSenseTestResult>))]
   [ServiceKnownType(typeof(Collection<EdSignalPathMeasurement>))]
   [ServiceKnownType(typeof(Collection<ExpansionPortOutputMeasurement>))]
   [ServiceKnownType(typeof(Collection<ExpansionPortInputsTestResult>))]
   [ServiceKnownType(typeof(Collection<ParallelCasLoopbackTestResult>))]
   [ServiceKnownType(typeof(EdDetectorPowerLoad))]
   [ServiceKnownType(typeof(EdDetectorRestoreLoad))]
   [ServiceKnownType(typeof(EdStrobeMeasurement))]
   [ServiceKnownType(typeof(ComponentInstanceData))]
   [ServiceKnownType(typeof(CommonData.Saturn.Ed.EdEnergyRange))]
   [ServiceKnownType(typeof(ExpansionPortOutputLoad))]
   [ServiceKnownType(typeof(FrameworkComponentDescriptor))]
   [ServiceKnownType(typeof(FunctionalModuleDescriptor))]
   [ServiceKnownType(typeof(Collection<IComponentDescriptor>))]
   [ServiceKnownType(typeof(Collection<ImagingAttenuationTestMeasurement>))]
   [ServiceKnownType(typeof(Collection<ImagingTestMeasurementBase>))]
   [ServiceKnownType(typeof(MonitoredItemInfo))]
   [ServiceKnownType(typeof(Collection<uint>))]
   [ServiceKnownType(typeof(Collection<VersionData>))]
   [ServiceKnownType(typeof(Collection<string>))]
   [ServiceKnownType(typeof(SystemInformationData))]
   public interface ISystemDiagnosticsControl : ISaturnServerControl, IPropertyBagContractWCF
   {
      /// <summary>
      /// Get the list of available diagnostic tests.
      /// </summary>
      /// <returns>The list of available tests</returns>
      [OperationContract]
      TestDescriptor[] GetAvailableTests();

      /// <summary>
      /// Create a System Diagnostic test
      /// </summary>
      /// <param name="testDescriptor">The test to create</param>
      /// <returns>The progress of the test createdion process</returns>
      [OperationContract]
      TestProgress CreateTest(TestDescriptor testDescriptor);

      /// <summary>
      /// Start the specified System Diagnostic test
      /// </summary>
      /// <param name="testId">The Id of the test to start</param>
      /// <returns>The initial progress of the test</returns>
      [OperationContract]
      TestProgress StartTest(Guid testId);

      /// <summary>
      /// Stop a running test.
      /// </summary>
      /// <param name="testId">The Id of the test to stop</param>
      /// <param name="forceStop">set to true to force the test to stop</param>
      /// <returns>The progress of the test stopping process.</returns>
      [OperationContract]
      TestProgress StopTest(Guid testId, bool forceStop);

      /// <summary>
      /// Finish executing a System Diagnostic test.
      /// </summary>
      /// <param name="testId">The Id of the test to force into the Ended state.</param>
      [OperationContract]
      TestProgress EndTest(Guid testId);

      /// <summary>
      /// Get the test progress for the specified test using its guid
      /// </summary>
      /// <param name="testId">The Id of the test to get the progress for</param>
      /// <returns>The progress of the test as determined by calling the ITest state method on the test</returns>
      [OperationContract]
      TestProgress GetTestProgress(Guid testId);

      /// <summary>
      /// Get the test progress for the specified test using its guid in string form.
      /// </summary>
      /// <param name="testId">The Id of the test to get the progress for</param>
      /// <returns>The progress of the test as determined by calling the ITest state method on the test</returns>
      /// <remarks>Note that the name of the method is set to something explicit otherwise when the proxy is built
      /// the method will collide with the GetTestProgress method overload taking a Guid. This is due to a difference in the 
      /// way the string is handled between the server and client codebases. This method is provided for C#/VB access to string
      /// format guids. It should not be used, nor is it used, in the 32 bit client code.</remarks>
      [OperationContract(Name = "GetTestProgressString")]
      TestProgress GetTestProgress(string testId);

      /// <summary>
      /// Get the available settings on the system diagnostic test
      /// </summary>
      /// <param name="testId">The test to get the settings from</param>
      /// <returns>The available settings. These are a collection of name/esu pairs where the ESA is the path to the specic setting.</returns>
      [OperationContract]
      PropertyObjectInfo[] GetAvailableSettings(Guid testId);

      /// <summary>
      /// Get a test setting in the form of an ESU
      /// </summary>
      /// <param name="testId">Test to get the setting from</param>
      /// <param name="id">The ID of the setting to get</param>
      /// <returns>The ESU of the setting on the server</returns>
      [OperationContract]
      PropertyObject GetSetting(Guid testId, string id);

      /// <summary>
      /// Get the settings on the specified test
      /// </summary>
      /// <param name="testId">The test to get the settings from</param>
      /// <returns>The collection of ESUs representing the property settings in the test bag</returns>
      [OperationContract]
      PropertyObject[] GetAllSettings(Guid testId);

      /// <summary>
      /// Get the specified settings from the test
      /// </summary>
      /// <param name="testId">The test to get the settings from</param>
      /// <param name="ids">The settings ids required</param>
      [OperationContract]
      PropertyObject[] GetSettings(Guid testId, string[] ids);

      /// <summary>
      /// Sets a test setting that exists in the test bag
      /// The value passed in is assumed to be the same type as that which the property bag already holds.
      /// </summary>
      /// <param name="testId">The test to set the setting on</param>
      /// <param name="id">The id of the setting to set</param>
      /// <param name="value">The value to set the setting to</param>
      [OperationContract]
      void SetSetting(Guid testId, string id, object value);

      /// <summary>
      /// Get the available test results
      /// </summary>
      /// <param name="testId">The test to get the results from</param>
      /// <returns>The available test results, being a pair of a results name and its ESA</returns>
      [OperationContract]
      PropertyObjectInfo[] GetAvailableResults(Guid testId);

      /// <summary>
      /// Get the specified test result as a data bag esu.
      /// </summary>
      /// <param name="testId">The test ID to get the result from</param>
      /// <param name="id">The ID of the result to get</param>
      /// <returns>The ESU of the result requested</returns>
      [OperationContract]
      PropertyObject GetResult(Guid testId, string id);

      /// <summary>
      /// Get all the results from the test.
      /// </summary>
      /// <param name="testId">The ID of the test to get the results from.</param>
      /// <returns>A collection of ESUs representing the result bag element of the test</returns>
      [OperationContract]
      PropertyObject[] GetAllResults(Guid testId);

      /// <summary>
      /// Get the specified results from the test result bag.
      /// </summary>
      /// <param name="testId">The test to get the results from</param>
      /// <param name="ids">The identifiers of the test results required</param>
      /// <returns>The test results ESus of the requested IDs</returns>
      [OperationContract]
      PropertyObject[] GetResults(Guid testId, string[] ids);

      /// <summary>
      /// Gets the access states of all registered framework, module and controller components.
      /// </summary>
      /// <returns>The collection of all access states</returns>
      [OperationContract]
      AccessTokenInfo[] GetComponentAccessTokens();

      /// <summary>
      /// Set the value of the $Echo property in the client, deliberately of type object and of an unknown serialisable sub type
      /// for the purposes of testing, dummy action.
      /// </summary>
      /// <param name="data">The echo data</param>
      [OperationContract]
      void SetEcho(object data);

      /// <summary>
      /// Get the value of the $Echo property in the client, deliberately of type object and of an unknown serialisable sub type,
      /// for the purpose of testing, dummy action.
      /// </summary>
      /// <returns>The echo data</returns>
      [OperationContract]
      object GetEcho();

      /// <summary>
      /// Throw an exception from the server, for testing diagnostics.
      /// </summary>
      /// <param name="exceptionType">The type of exception to throw</param>
      [OperationContract]
      void ThrowException(string exceptionType);
   }
}
