using System;
using System.Collections.Generic;
using System.Reflection;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd;

/// <summary>
/// Known types provider for the FSD service contract.
/// </summary>
public static class FsdServiceKnownTypes
{
    /// <summary>
    /// Returns an empty list, so the contract registers no extra known types.
    /// </summary>
    public static IEnumerable<Type> GetKnownTypes(ICustomAttributeProvider provider)
    {
        return new List<Type>();
    }
}
