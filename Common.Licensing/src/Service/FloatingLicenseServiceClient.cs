#pragma warning disable 1591

namespace Common.Licensing.Service {
    
    
    /// <summary>
    /// .NET's WCF reads no endpoint configuration: the configuration name picks the binding, which
    /// carries that name, and the address is given with it.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class FloatingLicenseServiceClient : System.ServiceModel.ClientBase<IFloatingLicenseService>, IFloatingLicenseService {
        
        public const string BasicHttpBindingName = "BasicHttpBinding_IFloatingLicenseService";
        
        public FloatingLicenseServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(GetBinding(endpointConfigurationName), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        }
        
        public FloatingLicenseServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public ServiceResponse GetOrRenewLicense(System.Guid licenseId) {
            return base.Channel.GetOrRenewLicense(licenseId);
        }
        
        public void ReleaseLicense(System.Guid licenseId) {
            base.Channel.ReleaseLicense(licenseId);
        }
        
        public int GetMaxDatabaseUsers() {
            return base.Channel.GetMaxDatabaseUsers();
        }
        
        public System.Guid[] GetEnabledFeatures() {
            return base.Channel.GetEnabledFeatures();
        }
        
        private static System.ServiceModel.Channels.Binding GetBinding(string endpointConfigurationName) {
            if (endpointConfigurationName == BasicHttpBindingName) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.Name = BasicHttpBindingName;
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = int.MaxValue;
                result.AllowCookies = true;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfigurationName));
        }
    }
}
