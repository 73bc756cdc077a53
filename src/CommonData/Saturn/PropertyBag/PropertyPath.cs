using System;
using System.Linq;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    /// <summary>
    /// The path of an object in a property bag: names joined by '/', with no leading or trailing
    /// '/', such as "Segment_0/PresetTime_s". Paths are equal when their text is equal.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/propertybag")]
    public sealed class PropertyPath : IEquatable<PropertyPath>
    {
        private const char Separator = '/';

        [DataMember(Name = "Path")]
        private string path;

        public PropertyPath(string path)
        {
            // Empty segments, such as those a doubled or leading '/' leaves, are dropped.
            this.path = string.Join(Separator.ToString(), (path ?? string.Empty).Split(Separator).Where(s => s.Length > 0));
        }

        public PropertyPath(PropertyPath root, PropertyPath child)
            : this(Join(root?.path, child?.path))
        {
        }

        /// <summary>
        /// The first name of the path.
        /// </summary>
        public string RootPath
        {
            get
            {
                var index = this.path.IndexOf(Separator);
                return index < 0 ? this.path : this.path.Substring(0, index);
            }
        }

        /// <summary>
        /// Everything after the first name; empty when there is nothing after it.
        /// </summary>
        public string ChildPath
        {
            get
            {
                var index = this.path.IndexOf(Separator);
                return index < 0 ? string.Empty : this.path.Substring(index + 1);
            }
        }

        public bool HasChild => this.path.IndexOf(Separator) >= 0;

        /// <summary>
        /// The path of an id: a path stays as it is, anything else, such as an enum, becomes its
        /// name.
        /// </summary>
        public static PropertyPath Create<T>(T id)
        {
            if (id == null)
            {
                return null;
            }

            return id as PropertyPath ?? new PropertyPath(id.ToString());
        }

        /// <summary>
        /// The path of an id below a root path.
        /// </summary>
        public static PropertyPath Create<T>(PropertyPath root, T id)
        {
            return Combine(root, Create(id));
        }

        public static PropertyPath Combine(PropertyPath root, PropertyPath child)
        {
            return new PropertyPath(root, child);
        }

        public PropertyPath Combine<T>(T id)
        {
            return Combine(this, Create(id));
        }

        public static implicit operator PropertyPath(string path)
        {
            return path == null ? null : new PropertyPath(path);
        }

        public static implicit operator string(PropertyPath path)
        {
            return path?.path;
        }

        public static bool operator ==(PropertyPath left, PropertyPath right)
        {
            return ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        }

        public static bool operator !=(PropertyPath left, PropertyPath right)
        {
            return !(left == right);
        }

        public bool Equals(PropertyPath other)
        {
            return !ReferenceEquals(other, null) && string.Equals(this.path, other.path, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as PropertyPath);
        }

        public override int GetHashCode()
        {
            return StringComparer.Ordinal.GetHashCode(this.path);
        }

        public override string ToString()
        {
            return this.path;
        }

        private static string Join(string root, string child)
        {
            return string.IsNullOrEmpty(root) ? child : string.IsNullOrEmpty(child) ? root : root + Separator + child;
        }
    }
}
