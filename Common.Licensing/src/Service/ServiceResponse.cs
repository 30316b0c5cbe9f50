#pragma warning disable 1591

namespace Common.Licensing.Service {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServiceResponse", Namespace="http://schemas.datacontract.org/2004/07/FloatingLicenseService")]
    public enum ServiceResponse : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Ok = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LicenseNotInstalled = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MaxUsersReached = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AuthServerError = 3,
    }
}
