// The sales service's data contract DealerCom, as the service reference generates it, with the members the client sets or reads.
#pragma warning disable 1591

namespace BriveMex.FusionSalesService.FusionSalesService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DealerCom", Namespace="http://schemas.datacontract.org/2004/07/FusionSalesService")]
    public partial class DealerCom {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AddressCom Address { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Email { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Fax { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Number { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Phone { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SellerName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UserCom User { get; set; }
    }
}

#pragma warning restore 1591
