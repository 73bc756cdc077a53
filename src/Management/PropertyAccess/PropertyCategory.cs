namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.PropertyAccess
{
    /// <summary>
    /// The group under which a published device property is shown.
    /// </summary>
    public enum PropertyCategory
    {
        Static,
        Dynamic,
        Health,
        System,
        Runtime,
        Temperature,
        Peltier,
        PeltierA,
        StatusA,
        SlideStatus,
    }
}
