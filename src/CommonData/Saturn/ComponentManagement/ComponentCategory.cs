namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    /// <summary>
    /// The role of a component on the server; the name is read from text, ignoring case.
    /// </summary>
    public enum ComponentCategory
    {
        Controller,
        Module,
    }
}
