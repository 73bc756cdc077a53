/*
 * Returns a new, empty known-types list on each call and ignores the provider it is given.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging
{
    public static class ImagingServiceKnownTypes
    {
        public static IEnumerable<Type> GetKnownTypes(ICustomAttributeProvider provider)
        {
            return new List<Type>();
        }
    }
}
