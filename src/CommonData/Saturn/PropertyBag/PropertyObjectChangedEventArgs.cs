using System;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    /// <summary>
    /// Tells that an object of a property bag changed; State is its new value, with its own type.
    /// </summary>
    public class PropertyObjectChangedEventArgs : EventArgs
    {
        public PropertyObjectChangedEventArgs(PropertyPath fullPath, object state)
        {
            this.FullPath = fullPath;
            this.State = state;
        }

        public PropertyPath FullPath { get; }

        public object State { get; }
    }
}
