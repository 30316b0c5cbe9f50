// The sales service's data contract TransactionCom, as the service reference generates it, with the members the client sets or reads.
#pragma warning disable 1591

namespace BriveMex.FusionSalesService.FusionSalesService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="TransactionCom", Namespace="http://schemas.datacontract.org/2004/07/FusionSalesService")]
    public partial class TransactionCom {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AdditionalPriceCom[] AdditionalPrices { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Comment { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.Dictionary<string, string> CustomFieldValues { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public CustomerCom Customer { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DealerCom Dealer { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime DeliveryDate { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime DeliveryDateEnd { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime DepositDate { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid Guid { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long Number { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime OfferExpirationDate { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ProjectCom Project { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RoomCom[] Rooms { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Title { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TransactionCom.TransactionType Type { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Username { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal VatPercentage { get; set; }

        [System.Runtime.Serialization.DataContractAttribute(Name="TransactionCom.TransactionType", Namespace="http://schemas.datacontract.org/2004/07/FusionSalesService")]
        public enum TransactionType : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            FinalOffer = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            TransferAgreement = 1,
        }
    }
}

#pragma warning restore 1591
