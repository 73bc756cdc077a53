namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    /// <summary>
    /// The kind of a hardware component; the name is read from text, ignoring case.
    /// </summary>
    public enum ComponentType
    {
        BeamControl,
        Ed,
        ExpansionPort,
    }
}
