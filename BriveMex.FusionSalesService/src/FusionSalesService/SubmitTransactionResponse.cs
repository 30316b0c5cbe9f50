// The wrapped message of the sales service's SubmitTransaction operation, as the service reference generates it.
#pragma warning disable 1591

namespace BriveMex.FusionSalesService.FusionSalesService {
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitTransactionResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class SubmitTransactionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Guid SubmitTransactionResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public TransactionComErrors transactionComErrors;
        
        public SubmitTransactionResponse() {
        }
        
        public SubmitTransactionResponse(System.Guid SubmitTransactionResult, TransactionComErrors transactionComErrors) {
            this.SubmitTransactionResult = SubmitTransactionResult;
            this.transactionComErrors = transactionComErrors;
        }
    }
}

#pragma warning restore 1591
