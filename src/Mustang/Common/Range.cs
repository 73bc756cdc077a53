namespace NORVOLOR.Mustang.Common
{
    /// <summary>
    /// A closed interval from Min to Max.
    /// </summary>
    public class Range<T>
    {
        public Range(T min, T max)
        {
            this.Min = min;
            this.Max = max;
        }

        public T Min { get; }

        public T Max { get; }
    }
}
