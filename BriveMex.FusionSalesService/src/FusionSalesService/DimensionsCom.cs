// The sales service's data contract DimensionsCom, as the service reference generates it, with the members the client sets or reads.
#pragma warning disable 1591

namespace BriveMex.FusionSalesService.FusionSalesService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DimensionsCom", Namespace="http://schemas.datacontract.org/2004/07/FusionSalesService")]
    public partial class DimensionsCom {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsFixed { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double X { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double Y { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double Z { get; set; }
    }
}

#pragma warning restore 1591
