// The client of the sales service, as the service reference generates it. .NET's WCF reads no
// endpoint configuration from app.config, so the endpoint configuration named by the caller is built
// here in code: SOAP 1.2 with WS-Addressing 1.0 over HTTP (WSHttpBinding without message security,
// which .NET's WCF does not offer).
#pragma warning disable 1591

namespace BriveMex.FusionSalesService.FusionSalesService {
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class FusionSalesServiceClient : System.ServiceModel.ClientBase<IFusionSalesService>, IFusionSalesService {
        
        public const string WSHttpBinding_IFusionSalesService = "WSHttpBinding_IFusionSalesService";
        
        public FusionSalesServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(GetBindingForEndpoint(endpointConfigurationName), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        }
        
        public FusionSalesServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(GetBindingForEndpoint(endpointConfigurationName), remoteAddress) {
        }
        
        public FusionSalesServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// The binding of the named endpoint configuration; the binding carries that name.
        /// </summary>
        public static System.ServiceModel.Channels.Binding GetBindingForEndpoint(string endpointConfigurationName) {
            if ((endpointConfigurationName == WSHttpBinding_IFusionSalesService)) {
                System.ServiceModel.WSHttpBinding result = new System.ServiceModel.WSHttpBinding(System.ServiceModel.SecurityMode.None);
                result.Name = WSHttpBinding_IFusionSalesService;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfigurationName));
        }
        
        public string GetServiceVersion() {
            return base.Channel.GetServiceVersion();
        }
        
        public System.Threading.Tasks.Task<string> GetServiceVersionAsync() {
            return base.Channel.GetServiceVersionAsync();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SubmitTransactionResponse IFusionSalesService.SubmitTransaction(SubmitTransactionRequest request) {
            return base.Channel.SubmitTransaction(request);
        }
        
        public System.Guid SubmitTransaction(TransactionCom transactionCom, out TransactionComErrors transactionComErrors) {
            SubmitTransactionRequest inValue = new SubmitTransactionRequest(transactionCom);
            SubmitTransactionResponse retVal = ((IFusionSalesService)(this)).SubmitTransaction(inValue);
            transactionComErrors = retVal.transactionComErrors;
            return retVal.SubmitTransactionResult;
        }
        
        public System.Threading.Tasks.Task<SubmitTransactionResponse> SubmitTransactionAsync(SubmitTransactionRequest request) {
            return base.Channel.SubmitTransactionAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetTransactionStateResponse IFusionSalesService.GetTransactionState(GetTransactionStateRequest request) {
            return base.Channel.GetTransactionState(request);
        }
        
        public TransactionComState GetTransactionState(System.Guid transactionGuid, out string stateText) {
            GetTransactionStateRequest inValue = new GetTransactionStateRequest(transactionGuid);
            GetTransactionStateResponse retVal = ((IFusionSalesService)(this)).GetTransactionState(inValue);
            stateText = retVal.stateText;
            return retVal.GetTransactionStateResult;
        }
        
        public System.Threading.Tasks.Task<GetTransactionStateResponse> GetTransactionStateAsync(GetTransactionStateRequest request) {
            return base.Channel.GetTransactionStateAsync(request);
        }
        
        public UploadFileResponse SendTransactionAttachment(UploadFileRequest request) {
            return base.Channel.SendTransactionAttachment(request);
        }
        
        public System.Threading.Tasks.Task<UploadFileResponse> SendTransactionAttachmentAsync(UploadFileRequest request) {
            return base.Channel.SendTransactionAttachmentAsync(request);
        }
        
        public DltNotificationCom[] GetDltNotifications() {
            return base.Channel.GetDltNotifications();
        }
        
        public System.Threading.Tasks.Task<DltNotificationCom[]> GetDltNotificationsAsync() {
            return base.Channel.GetDltNotificationsAsync();
        }
        
        public DltErrorNotificationCom[] ValidateCatalogs(TransactionCom transactionCom) {
            return base.Channel.ValidateCatalogs(transactionCom);
        }
        
        public System.Threading.Tasks.Task<DltErrorNotificationCom[]> ValidateCatalogsAsync(TransactionCom transactionCom) {
            return base.Channel.ValidateCatalogsAsync(transactionCom);
        }
        
        public string GetSendingTerms() {
            return base.Channel.GetSendingTerms();
        }
        
        public System.Threading.Tasks.Task<string> GetSendingTermsAsync() {
            return base.Channel.GetSendingTermsAsync();
        }
    }
}

#pragma warning restore 1591
