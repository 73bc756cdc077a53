namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag
{
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

   /// <summary>
   /// The interface to a child bag on a client
   /// </summary>
   public interface IChildBag
   {
      /// <summary>
      /// Gets the root path of the child bag on the server, for example a module node
      /// </summary>
      PropertyPath RootPath { get; }
   }
}
