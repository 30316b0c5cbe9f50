// The wrapped message of the sales service's GetTransactionState operation, as the service reference generates it.
#pragma warning disable 1591

namespace BriveMex.FusionSalesService.FusionSalesService {
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetTransactionState", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetTransactionStateRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Guid transactionGuid;
        
        public GetTransactionStateRequest() {
        }
        
        public GetTransactionStateRequest(System.Guid transactionGuid) {
            this.transactionGuid = transactionGuid;
        }
    }
}

#pragma warning restore 1591
