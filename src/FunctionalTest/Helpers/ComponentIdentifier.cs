/*
 * Value identifying a component by type, category and location, where a location of -1 means none.
 * String constructors parse the enum names case-insensitively and the location as an
 * invariant-culture integer. Equality, hashing and ToString all use the same three fields.
 */
using System;
using System.Globalization;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.FunctionalTest.Helpers
{
    using CommonData.Saturn.ComponentManagement;

    public struct ComponentIdentifier : IEquatable<ComponentIdentifier>
    {
        /// <summary>
        /// Uses location -1, so ToString leaves out the location part.
        /// </summary>
        public ComponentIdentifier(ComponentType componentType, ComponentCategory componentCategory) : this(componentType, -1, componentCategory)
        {
        }

        public ComponentIdentifier(ComponentType componentType, Int32 location, ComponentCategory componentCategory)
        {
            ComponentType = componentType;
            Location = location;
            ComponentCategory = componentCategory;
        }

        public ComponentIdentifier(String componentType, String componentCategory) : this(componentType, "-1", componentCategory)
        {
        }

        /// <summary>
        /// Enum.Parse throws on an unknown name and also accepts numeric strings. Convert.ToInt32
        /// throws on a non-numeric location.
        /// </summary>
        public ComponentIdentifier(String componentType, String location, String componentCategory) : this((ComponentType)Enum.Parse(typeof(ComponentType), componentType, true), Convert.ToInt32(location, CultureInfo.InvariantCulture), (ComponentCategory)Enum.Parse(typeof(ComponentCategory), componentCategory, true))
        {
        }

        public ComponentCategory ComponentCategory { get; }

        public ComponentType ComponentType { get; }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, null)) return false;

            if (this.GetType() != obj.GetType()) return false;

            return Equals((ComponentIdentifier)obj);
        }

        public override int GetHashCode()
        {
            // Each hash is a XOR of the three field hashes. Identifiers that are equal therefore
            // hash equally, because Equals compares the same fields.
            return ComponentCategory.GetHashCode() ^ Location.GetHashCode() ^ ComponentType.GetHashCode();
        }

        public Int32 Location { get; }

        public static bool operator ==(ComponentIdentifier a, ComponentIdentifier b)
        {
            if (ReferenceEquals(a, null) && ReferenceEquals(b, null)) return true;

            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;

            return a.Equals(b);
        }

        public static bool operator !=(ComponentIdentifier a, ComponentIdentifier b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            // Example: location 3 gives "Type_3.Category", while -1 gives "Type.Category", with
            // the enum names in place of Type and Category.
            if (Location == -1)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", ComponentType.ToString(), ComponentCategory.ToString());
            }
            return string.Format(CultureInfo.InvariantCulture, "{0}_{1}.{2}", ComponentType.ToString(), Location.ToString(CultureInfo.InvariantCulture), ComponentCategory.ToString());
        }

        public bool Equals(ComponentIdentifier other)
        {
            if (object.ReferenceEquals(other, null)) return false;

            // Two identifiers are equal only when category, location and type all match.
            return ComponentCategory == other.ComponentCategory && Location == other.Location && ComponentType == other.ComponentType;
        }
    }
}
