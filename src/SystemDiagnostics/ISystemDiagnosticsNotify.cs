namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.SystemDiagnostics
{
   using System.ServiceModel;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;

   /// <summary>
   /// Callback contract of the system diagnostics server: the base notices and property bag events.
   /// </summary>
   [ServiceContract(Namespace = "http://vendor.example/acquisition/saturn/systemdiagnostics")]
   public interface ISystemDiagnosticsNotify : ISaturnServerNotify, IPropertyBagCallbackContractWCF
   {
   }
}
