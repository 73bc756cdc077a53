namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.PropertyAccess
{
    /// <summary>
    /// One reading of a device property, with what is needed to show it: its display name, unit
    /// and format. An error value stands for a reading that failed.
    /// </summary>
    public class PropertyValue
    {
        public PropertyValue(string propertyId, string name, object value, string unit = null, string formatString = null)
        {
            this.PropertyId = propertyId;
            this.Name = name;
            this.Value = value;
            this.Unit = unit;
            this.FormatString = formatString;
        }

        public string PropertyId { get; }

        public string Name { get; }

        public object Value { get; }

        public string Unit { get; }

        public string FormatString { get; set; }

        /// <summary>
        /// Whether the value is not to be checked against its limits.
        /// </summary>
        public bool IgnoreValidation { get; set; }

        /// <summary>
        /// Whether the reading failed; the value is then null.
        /// </summary>
        public bool IsError { get; private set; }

        public static PropertyValue PropertyValueError(string propertyId, string name)
        {
            return new PropertyValue(propertyId, name, null) { IsError = true };
        }
    }
}
