// The wrapped message of the sales service's GetTransactionState operation, as the service reference generates it.
#pragma warning disable 1591

namespace BriveMex.FusionSalesService.FusionSalesService {
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetTransactionStateResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetTransactionStateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public TransactionComState GetTransactionStateResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string stateText;
        
        public GetTransactionStateResponse() {
        }
        
        public GetTransactionStateResponse(TransactionComState GetTransactionStateResult, string stateText) {
            this.GetTransactionStateResult = GetTransactionStateResult;
            this.stateText = stateText;
        }
    }
}

#pragma warning restore 1591
