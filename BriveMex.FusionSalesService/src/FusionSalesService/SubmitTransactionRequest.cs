// The wrapped message of the sales service's SubmitTransaction operation, as the service reference generates it.
#pragma warning disable 1591

namespace BriveMex.FusionSalesService.FusionSalesService {
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitTransaction", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class SubmitTransactionRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public TransactionCom transactionCom;
        
        public SubmitTransactionRequest() {
        }
        
        public SubmitTransactionRequest(TransactionCom transactionCom) {
            this.transactionCom = transactionCom;
        }
    }
}

#pragma warning restore 1591
