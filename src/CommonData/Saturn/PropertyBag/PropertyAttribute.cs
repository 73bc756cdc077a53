using System;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    /// <summary>
    /// Describes the property that a property id names: its display text and the type of its value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class PropertyAttribute : Attribute
    {
        public string DisplayString { get; set; }

        public Type ValueType { get; set; }
    }
}
