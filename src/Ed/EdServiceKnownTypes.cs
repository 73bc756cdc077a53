/*
 * Adds no extra types: GetKnownTypes ignores provider and returns a new, empty list on each call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed
{
    public static class EdServiceKnownTypes
    {
        public static IEnumerable<Type> GetKnownTypes(ICustomAttributeProvider provider)
        {
            return new List<Type>();
        }
    }
}
