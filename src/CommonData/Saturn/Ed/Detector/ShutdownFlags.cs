using System;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector
{
    /// <summary>
    /// Why a detector shut its cooling down.
    /// </summary>
    [Flags]
    public enum ShutdownFlags
    {
        None = 0,
        FailedToCool = 1,
    }
}
