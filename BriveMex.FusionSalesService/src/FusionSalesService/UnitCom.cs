// The sales service's data contract UnitCom, as the service reference generates it, with the members the client sets or reads.
#pragma warning disable 1591

namespace BriveMex.FusionSalesService.FusionSalesService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UnitCom", Namespace="http://schemas.datacontract.org/2004/07/FusionSalesService")]
    public partial class UnitCom {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Amount { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AnnotationNumber { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double CargoUnits { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CatalogueId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CatalogueName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CatalogueVersion { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Code { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public CoordinatesCom Coordinates { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double CustomerPrice { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DimensionsCom Dimensions { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DltTypeCom DltType { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DltTypeCom[] DltTypeDefaults { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double FactoryPrice { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FusionIndexPath { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double FusionPrice { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HandednessStr { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double InstallationUnits { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsRemoved { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int NodeUsageValue { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UnitCom[] SubUnits { get; set; }
    }
}

#pragma warning restore 1591
