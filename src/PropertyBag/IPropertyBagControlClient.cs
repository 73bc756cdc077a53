namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag
{
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
   using System;

   /// <summary>
   /// The interface to a client of a property bag provided server
   /// </summary>
   public interface IPropertyBagControlClient : IDisposable
   {
      /// <summary>
      /// The event raise to indicate that the client is no longer connected to the server
      /// </summary>
      event EventHandler Disconnected;

      /// <summary>
      /// Gets the client side propertybag for the server
      /// </summary>
      IPropertyBag PropertyBag { get; }
   }
}
