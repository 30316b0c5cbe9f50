// The sales service's data contract DltNotificationCom, as the service reference generates it, with the members the client sets or reads.
#pragma warning disable 1591

namespace BriveMex.FusionSalesService.FusionSalesService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DltNotificationCom", Namespace="http://schemas.datacontract.org/2004/07/FusionSalesService")]
    public partial class DltNotificationCom {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Notification { get; set; }
    }
}

#pragma warning restore 1591
