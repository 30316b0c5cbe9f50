// The sales service's data contract CustomerCom, as the service reference generates it, with the members the client sets or reads.
#pragma warning disable 1591

namespace BriveMex.FusionSalesService.FusionSalesService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CustomerCom", Namespace="http://schemas.datacontract.org/2004/07/FusionSalesService")]
    public partial class CustomerCom {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AddressCom BillingAddress { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BusinessId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CompanyName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AddressCom DeliveryAddress { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Email { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Fax { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FirstName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FirstName2 { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AddressCom HomeAddress { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsPrivate { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LastName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LastName2 { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Number { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Phone { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PhoneMobile { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PhoneWork { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Reference { get; set; }
    }
}

#pragma warning restore 1591
