/*
 * Reports how far one created diagnostic test has got, by its id, with its component state and
 * completion, as an immutable data contract.
 */
using System;
using System.Runtime.Serialization;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests
{
    /// <summary>
    /// Where a created diagnostic test stands.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/tests")]
    public class TestProgress
    {
        /// <summary>
        /// Keeps the arguments as given; percentComplete is not clamped or checked against any
        /// range.
        /// </summary>
        public TestProgress(Guid testId, ComponentState state, double percentComplete)
        {
            this.TestId = testId;
            this.State = state;
            this.PercentComplete = percentComplete;
        }

        [DataMember]
        public Guid TestId { get; private set; }

        [DataMember]
        public ComponentState State { get; private set; }

        [DataMember]
        public double PercentComplete { get; private set; }
    }
}
