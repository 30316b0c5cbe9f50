#pragma warning disable 1591

namespace BriveMex.FusionSalesService.FusionSalesService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="FusionSalesService.IFusionSalesService")]
    public interface IFusionSalesService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFusionSalesService/GetServiceVersion", ReplyAction="http://tempuri.org/IFusionSalesService/GetServiceVersionResponse")]
        string GetServiceVersion();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFusionSalesService/GetServiceVersion", ReplyAction="http://tempuri.org/IFusionSalesService/GetServiceVersionResponse")]
        System.Threading.Tasks.Task<string> GetServiceVersionAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFusionSalesService/SubmitTransaction", ReplyAction="http://tempuri.org/IFusionSalesService/SubmitTransactionResponse")]
        SubmitTransactionResponse SubmitTransaction(SubmitTransactionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFusionSalesService/SubmitTransaction", ReplyAction="http://tempuri.org/IFusionSalesService/SubmitTransactionResponse")]
        System.Threading.Tasks.Task<SubmitTransactionResponse> SubmitTransactionAsync(SubmitTransactionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFusionSalesService/GetTransactionState", ReplyAction="http://tempuri.org/IFusionSalesService/GetTransactionStateResponse")]
        GetTransactionStateResponse GetTransactionState(GetTransactionStateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFusionSalesService/GetTransactionState", ReplyAction="http://tempuri.org/IFusionSalesService/GetTransactionStateResponse")]
        System.Threading.Tasks.Task<GetTransactionStateResponse> GetTransactionStateAsync(GetTransactionStateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFusionSalesService/SendTransactionAttachment", ReplyAction="http://tempuri.org/IFusionSalesService/SendTransactionAttachmentResponse")]
        UploadFileResponse SendTransactionAttachment(UploadFileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFusionSalesService/SendTransactionAttachment", ReplyAction="http://tempuri.org/IFusionSalesService/SendTransactionAttachmentResponse")]
        System.Threading.Tasks.Task<UploadFileResponse> SendTransactionAttachmentAsync(UploadFileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFusionSalesService/GetDltNotifications", ReplyAction="http://tempuri.org/IFusionSalesService/GetDltNotificationsResponse")]
        DltNotificationCom[] GetDltNotifications();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFusionSalesService/GetDltNotifications", ReplyAction="http://tempuri.org/IFusionSalesService/GetDltNotificationsResponse")]
        System.Threading.Tasks.Task<DltNotificationCom[]> GetDltNotificationsAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFusionSalesService/ValidateCatalogs", ReplyAction="http://tempuri.org/IFusionSalesService/ValidateCatalogsResponse")]
        DltErrorNotificationCom[] ValidateCatalogs(TransactionCom transactionCom);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFusionSalesService/ValidateCatalogs", ReplyAction="http://tempuri.org/IFusionSalesService/ValidateCatalogsResponse")]
        System.Threading.Tasks.Task<DltErrorNotificationCom[]> ValidateCatalogsAsync(TransactionCom transactionCom);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFusionSalesService/GetSendingTerms", ReplyAction="http://tempuri.org/IFusionSalesService/GetSendingTermsResponse")]
        string GetSendingTerms();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFusionSalesService/GetSendingTerms", ReplyAction="http://tempuri.org/IFusionSalesService/GetSendingTermsResponse")]
        System.Threading.Tasks.Task<string> GetSendingTermsAsync();
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="TransactionComErrors", Namespace="http://schemas.datacontract.org/2004/07/FusionSalesService")]
    public enum TransactionComErrors : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AllOk = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TransactionAlreadyExists = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidUser = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RoomQuantityNotSupported = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OlderCatalogInUse = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CatalogueIsNull = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 99,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="TransactionComState", Namespace="http://schemas.datacontract.org/2004/07/FusionSalesService")]
    public enum TransactionComState : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Queued = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Processing = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Processed = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CalculationError = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 5,
    }
}

#pragma warning restore 1591
