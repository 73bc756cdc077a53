/*
 * Carries one OemSynchronizationStates value, fixed by the constructor and exposed through a
 * getter-only property, so instances cannot change after creation.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSynchronization
{
    public class OemSynchronizationStateChangeEventArgs
    {
        public OemSynchronizationStateChangeEventArgs(OemSynchronizationStates oemSynchronizationState)
        {
            OemSynchronizationState = oemSynchronizationState;
        }

        public OemSynchronizationStates OemSynchronizationState { get; }
    }
}
