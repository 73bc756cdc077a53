namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag
{
   using System.ServiceModel;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;

   /// <summary>
   /// Contract of a server node that offers only its property bag.
   /// </summary>
   [ServiceContract(Namespace = "http://analysis.example/acquisition/saturn/propertybag",
                    CallbackContract = typeof(IPropertyBagNotify),
                    SessionMode = SessionMode.Required)]
   public interface IPropertyBagControl : ISaturnServerControl, IPropertyBagContractWCF
   {
   }
}
