/*
 * A named property with units whose text value is computed on every read by a delegate given this
 * instance. Its identity is FullPath alone: Equals, ==, != and GetHashCode compare nothing else.
 * OnPropertyChanged tells NotificationBase listeners that Value changed, so bound views call the
 * delegate again.
 */
using System;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common
{
    public sealed class SaturnPropertyAsString : NotificationBase, IEquatable<SaturnPropertyAsString>
    {
        private readonly Func<SaturnPropertyAsString, string> getValueDelegate;

        internal SaturnPropertyAsString(string displayName, string fullPath, string units, Func<SaturnPropertyAsString, string> getValueDelegate)
        {
            DisplayName = displayName;
            FullPath = fullPath;
            Units = units;

            this.getValueDelegate = getValueDelegate;
        }

        public string DisplayName { get; }

        public override bool Equals(object obj)
        {
            return Equals(obj as SaturnPropertyAsString);
        }

        public string FullPath { get; }

        /// <summary>
        /// An FNV-style mix of FullPath, the only field that equality compares.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // 2166136261 exceeds int, so it is reinterpreted as a negative int; the unchecked
                // block lets the multiply wrap.
                const int offsetBasis32 = unchecked((int)2166136261);
                const int fnvPrime32 = 16777619;

                int hash = offsetBasis32;

                // One mixing round over FullPath's hash, with a null path mixing in 0, so equal
                // paths, including two nulls, always hash alike.
                hash = (fnvPrime32 * hash) ^ (FullPath?.GetHashCode() ?? 0);

                return hash;
            }
        }

        internal void OnPropertyChanged()
        {
            this.RaisePropertyChanged(nameof(Value));
        }

        public string Units { get; }

        public string Value
        {
            get { return this.getValueDelegate(this); }
        }

        public static bool operator ==(SaturnPropertyAsString a, SaturnPropertyAsString b)
        {
            // ReSharper disable twice SA1119
            // ReSharper disable twice RedundantArgumentDefaultValue
            if (ReferenceEquals(a, b))
                return true;

            // Casting to object keeps the null test from calling this operator again.
            if ((object)a == null || (object)b == null)
                return false;

            return a.Equals(b);
        }

        public static bool operator !=(SaturnPropertyAsString a, SaturnPropertyAsString b)
        {
            return !(a == b);
        }

        public bool Equals(SaturnPropertyAsString other)
        {
            if ((object)other == null)
            {
                return false;
            }

            // Ordinal string comparison: display name and units are ignored, so two properties
            // with the same path but different units are equal.
            return this.FullPath == other.FullPath;
        }
    }
}
