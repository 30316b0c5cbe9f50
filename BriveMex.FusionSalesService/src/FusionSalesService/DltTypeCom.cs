// The sales service's data contract DltTypeCom, as the service reference generates it, with the members the client sets or reads.
#pragma warning disable 1591

namespace BriveMex.FusionSalesService.FusionSalesService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DltTypeCom", Namespace="http://schemas.datacontract.org/2004/07/FusionSalesService")]
    public partial class DltTypeCom {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ColorCom[] Colors { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DltEntryId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DltEntryName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int FusionCatalogueId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FusionCatalogueName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FusionCatalogueVersion { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id { get; set; }
    }
}

#pragma warning restore 1591
