// The sales service's data contract RoomCom, as the service reference generates it, with the members the client sets or reads.
#pragma warning disable 1591

namespace BriveMex.FusionSalesService.FusionSalesService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RoomCom", Namespace="http://schemas.datacontract.org/2004/07/FusionSalesService")]
    public partial class RoomCom {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Apartment { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Comment { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double CustomerPrice { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DltTypeCom[] DltTypeDefaults { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Floor { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public GeneralTextCom[] GeneralTexts { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string House { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsMain { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ProductionOrder { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public short Quantity { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double SellerProfit { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Stair { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UnitCom[] Units { get; set; }
    }
}

#pragma warning restore 1591
