namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag
{
   using Microsoft.Practices.EnterpriseLibrary.Validation;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
   using System;

   /// <summary>
   /// The interface to a bag of capabilities
   /// </summary>
   /// <typeparam name="T">A capability enumeration type derived from System.Enum</typeparam>
   public interface ICapabilityBag<T> : IDisposable
      where T: struct
   {
      /// <summary>
      /// Check the capability list in the server
      /// </summary>
      /// <typeparam name="TE">The type of the value being checked</typeparam>
      /// <param name="item">The item to get the capability for</param>
      /// <param name="value">The value to check against the capability</param>
      /// <returns>A ValidationResults object describing the results of the check</returns>
      ValidationResults CheckCapabilityList<TE>(Enum item, TE value);

      /// <summary>
      /// Fetch a capability from the server.
      /// </summary>
      /// <param name="capabilitiesOfInterest">The type containing the list of capability properties to retrieve</param>
      void FetchCapabilities(params T[] capabilitiesOfInterest);

      /// <summary>
      /// Fetch the capabilities fromt he server.
      /// </summary>
      /// <param name="rootPath">The root path of the property tree to fetch the capabilities from, for example a module node</param>
      /// <param name="capabilitiesOfInterest">The type containing the list of capability properties to retrieve</param>
      void FetchCapabilities(PropertyPath rootPath, params T[] capabilitiesOfInterest);

      /// <summary>
      /// Get the capability for a property
      /// </summary>
      /// <param name="item">The item to get the capability of</param>
      ICapability GetCapability(Enum item);

      /// <summary>
      /// Gets the server property bag
      /// </summary>
      IPropertyBag Server { get; }
   }
   
}
