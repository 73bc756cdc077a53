/*
 * Supplies the extra type the serializer must accept for beam-control messages,
 * ScanObjectCollection, building a new list on each call and ignoring the provider argument.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl
{
    public static class BeamControlServiceKnownTypes
    {
        public static IEnumerable<Type> GetKnownTypes(ICustomAttributeProvider provider)
        {
            return new List<Type>
            {
                typeof(ScanObjectCollection)
            };
        }
    }
}
