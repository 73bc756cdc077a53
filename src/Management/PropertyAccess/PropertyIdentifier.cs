namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.PropertyAccess
{
    /// <summary>
    /// A property that a device publishes: its name, its category, whether its value changes and
    /// so is read again on every query, and the preset that sets it, if any.
    /// </summary>
    public class PropertyIdentifier
    {
        public PropertyIdentifier(PropertyCategory category, bool isPropertyDynamic, string propertyName, string associatedPresetName)
        {
            this.Category = category;
            this.IsPropertyDynamic = isPropertyDynamic;
            this.PropertyName = propertyName;
            this.AssociatedPresetName = associatedPresetName;
        }

        public PropertyCategory Category { get; }

        public bool IsPropertyDynamic { get; }

        public string PropertyName { get; }

        public string AssociatedPresetName { get; }
    }
}
