// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.Collections.Generic;
using NORVOLOR.Mustang.Acquisition.StandIn.Core;

namespace NORVOLOR.Mustang.Acquisition.StandIn.SystemDiagnostics
{
    /// <summary>
    /// A diagnostic test that the node offers: the component it needs, its settings and results,
    /// and its steps, each computed from the settings that the run started with.
    /// </summary>
    public sealed class DiagnosticTestDefinition
    {
        public DiagnosticTestDefinition(string name, string component, Action<PropertyStore> declareSettings, Action<PropertyStore> declareResults, Func<IReadOnlyDictionary<string, object>, int> steps, Action<int, IReadOnlyDictionary<string, object>, PropertyStore> step)
        {
            this.Name = name;
            this.Component = component;
            this.DeclareSettings = declareSettings;
            this.DeclareResults = declareResults;
            this.Steps = steps;
            this.Step = step;
        }

        public string Name { get; }

        /// <summary>
        /// The component whose access a running test holds.
        /// </summary>
        public string Component { get; }

        public Action<PropertyStore> DeclareSettings { get; }

        /// <summary>
        /// Declares the results with their values before the first step.
        /// </summary>
        public Action<PropertyStore> DeclareResults { get; }

        /// <summary>
        /// The number of steps for the settings.
        /// </summary>
        public Func<IReadOnlyDictionary<string, object>, int> Steps { get; }

        /// <summary>
        /// Carries out step i with the settings and writes the results so far.
        /// </summary>
        public Action<int, IReadOnlyDictionary<string, object>, PropertyStore> Step { get; }
    }
}
