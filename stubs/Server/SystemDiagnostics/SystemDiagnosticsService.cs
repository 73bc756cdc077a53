// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.Linq;
using System.ServiceModel;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.SystemDiagnostics;
using NORVOLOR.Mustang.Acquisition.StandIn.Core;

namespace NORVOLOR.Mustang.Acquisition.StandIn.SystemDiagnostics
{
    /// <summary>
    /// A session of the system diagnostics node. An unknown test, setting or result gives null;
    /// a refused setting and ThrowException answer with a fault, which Mono's client receives as
    /// FaultException&lt;ExceptionDetail&gt; carrying the exception's type and message.
    /// </summary>
    public sealed class SystemDiagnosticsService : PropertyBagService<SystemDiagnosticsNode>, ISystemDiagnosticsControl
    {
        private object echo;

        public TestDescriptor[] GetAvailableTests() => this.Node.Definitions.Select(d => new TestDescriptor(d.Name)).ToArray();

        public TestProgress CreateTest(TestDescriptor testDescriptor) => this.Node.Create(testDescriptor?.Name)?.Progress;

        public TestProgress StartTest(Guid testId)
        {
            var test = this.Node.Find(testId);
            if (test != null)
            {
                this.Node.Start(test);
            }

            return test?.Progress;
        }

        public TestProgress StopTest(Guid testId, bool forceStop)
        {
            var test = this.Node.Find(testId);
            test?.Stop();
            return test?.Progress;
        }

        public TestProgress EndTest(Guid testId)
        {
            var test = this.Node.Find(testId);
            if (test != null)
            {
                this.Node.End(test);
            }

            return test?.Progress;
        }

        public TestProgress GetTestProgress(Guid testId) => this.Node.Find(testId)?.Progress;

        public TestProgress GetTestProgress(string testId) => Guid.TryParse(testId, out var id) ? this.GetTestProgress(id) : null;

        public PropertyObjectInfo[] GetAvailableSettings(Guid testId) => this.Node.Find(testId)?.Settings.Information;

        public PropertyObject GetSetting(Guid testId, string id) => Read(this.Node.Find(testId)?.Settings, id);

        public PropertyObject[] GetAllSettings(Guid testId) => this.GetSettings(testId, this.GetAvailableSettings(testId)?.Select(i => i.FullPath.ToString()).ToArray());

        public PropertyObject[] GetSettings(Guid testId, string[] ids) => ids?.Select(id => this.GetSetting(testId, id)).ToArray();

        public void SetSetting(Guid testId, string id, object value)
        {
            var results = this.Node.Find(testId)?.Settings.Write(id, value);
            if (results == null)
            {
                throw new FaultException($"Test {testId} has no setting {id}.");
            }

            if (!results.IsValid)
            {
                throw new FaultException(results.First().Message);
            }
        }

        public PropertyObjectInfo[] GetAvailableResults(Guid testId) => this.Node.Find(testId)?.Results.Information;

        public PropertyObject GetResult(Guid testId, string id) => Read(this.Node.Find(testId)?.Results, id);

        public PropertyObject[] GetAllResults(Guid testId) => this.GetResults(testId, this.GetAvailableResults(testId)?.Select(i => i.FullPath.ToString()).ToArray());

        public PropertyObject[] GetResults(Guid testId, string[] ids) => ids?.Select(id => this.GetResult(testId, id)).ToArray();

        public AccessTokenInfo[] GetComponentAccessTokens() => this.Node.AccessTokens();

        public void SetEcho(object data)
        {
            this.echo = data;
        }

        public object GetEcho() => this.echo;

        /// <summary>
        /// Throws an exception of the named type, such as "System.InvalidOperationException".
        /// </summary>
        public void ThrowException(string exceptionType)
        {
            var type = Type.GetType(exceptionType ?? string.Empty, false);
            if (type == null || !typeof(Exception).IsAssignableFrom(type))
            {
                throw new ArgumentException($"{exceptionType} is not an exception type.", nameof(exceptionType));
            }

            throw (Exception)Activator.CreateInstance(type, $"Thrown on request: {exceptionType}.");
        }

        private static PropertyObject Read(PropertyStore store, string id)
        {
            return store != null && store.TryGet(id, out var value) ? new PropertyObject { FullPath = id, Value = value } : null;
        }
    }
}
