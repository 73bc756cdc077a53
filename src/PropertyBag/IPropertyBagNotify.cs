namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag
{
   using System.ServiceModel;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;

   /// <summary>
   /// Callback contract of a plain property bag server.
   /// </summary>
   [ServiceContract(Namespace = "http://analysis.example/acquisition/saturn/propertybag")]
   public interface IPropertyBagNotify : ISaturnServerNotify, IPropertyBagCallbackContractWCF
   {
   }
}
