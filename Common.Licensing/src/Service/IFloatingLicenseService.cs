#pragma warning disable 1591

namespace Common.Licensing.Service {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Service.IFloatingLicenseService")]
    public interface IFloatingLicenseService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFloatingLicenseService/GetOrRenewLicense", ReplyAction="http://tempuri.org/IFloatingLicenseService/GetOrRenewLicenseResponse")]
        ServiceResponse GetOrRenewLicense(System.Guid licenseId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFloatingLicenseService/ReleaseLicense", ReplyAction="http://tempuri.org/IFloatingLicenseService/ReleaseLicenseResponse")]
        void ReleaseLicense(System.Guid licenseId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFloatingLicenseService/GetMaxDatabaseUsers", ReplyAction="http://tempuri.org/IFloatingLicenseService/GetMaxDatabaseUsersResponse")]
        int GetMaxDatabaseUsers();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFloatingLicenseService/GetEnabledFeatures", ReplyAction="http://tempuri.org/IFloatingLicenseService/GetEnabledFeaturesResponse")]
        System.Guid[] GetEnabledFeatures();
    }
}
