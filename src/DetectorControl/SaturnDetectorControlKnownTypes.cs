/*
 * Returns an empty list for any provider, so no extra known types are supplied.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DetectorControl
{
    public static class SaturnDetectorControlKnownTypes
    {
        public static IEnumerable<Type> GetKnownTypes(ICustomAttributeProvider provider)
        {
            return new List<Type>();
        }
    }
}
