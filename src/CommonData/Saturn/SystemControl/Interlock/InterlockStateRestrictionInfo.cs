/*
 * Pairs an interlock state with the text of what that state restricts, as one serializable data
 * contract entry.
 */
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock
{
    /// <summary>
    /// What an interlock state restricts.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/systemcontrol/interlock")]
    public class InterlockStateRestrictionInfo
    {
        /// <summary>
        /// Stores both values as given; a null or empty restriction is not checked.
        /// </summary>
        public InterlockStateRestrictionInfo(InterlockState state, string restriction)
        {
            this.State = state;
            this.Restriction = restriction;
        }

        [DataMember]
        public InterlockState State { get; private set; }

        [DataMember]
        public string Restriction { get; private set; }
    }
}
