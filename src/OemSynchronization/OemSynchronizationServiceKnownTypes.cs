/*
 * Lists ScanObjectCollection as the only known type, so WCF can serialize it in OEM
 * synchronization contracts.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSynchronization
{
    public static class OemSynchronizationServiceKnownTypes
    {
        /// <summary>
        /// Ignores provider and returns a new list on each call.
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes(ICustomAttributeProvider provider)
        {
            return new List<Type>
            {
                typeof(ScanObjectCollection)
            };
        }
    }
}
