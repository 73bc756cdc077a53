/*
 * Lists the extra types the serializer must know for the simulator service. It returns a new list
 * holding only ScanObjectCollection and ignores the provider passed in.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSimulator
{
    public static class OemSimulatorServiceKnownTypes
    {
        #region Methods

        public static IEnumerable<Type> GetKnownTypes(ICustomAttributeProvider provider)
        {
            return new List<Type>
            {
                typeof(ScanObjectCollection)
            };
        }

        #endregion Methods
    }
}
