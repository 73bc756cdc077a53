using System;

namespace NORVOLOR.Mustang.Common
{
    /// <summary>
    /// Event data that carries a single value.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            this.Value = value;
        }

        public T Value { get; }
    }
}
