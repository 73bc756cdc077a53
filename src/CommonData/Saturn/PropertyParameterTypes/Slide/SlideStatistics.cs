using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Slide
{
    /// <summary>
    /// How often a detector slide has moved in and out.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/propertyparametertypes/slide")]
    public class SlideStatistics
    {
        /// <summary>
        /// Both counts are stored as passed. The private setters are only for the
        /// DataContractSerializer.
        /// </summary>
        public SlideStatistics(int inOperations, int outOperations)
        {
            this.InOperations = inOperations;
            this.OutOperations = outOperations;
        }

        [DataMember]
        public int InOperations { get; private set; }

        [DataMember]
        public int OutOperations { get; private set; }
    }
}
