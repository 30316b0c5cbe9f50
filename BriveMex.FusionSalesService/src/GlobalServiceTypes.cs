using System.Collections.Generic;
using Common.DataModel.Interfaces;
using BriveMex.DataModel.Entities;

namespace BriveMex.FusionSalesService
{
    /// <summary>
    /// Callbacks a customer-specific extension may register in Services to change what is sent to
    /// the sales service; without one, the program's own rule applies.
    /// </summary>
    public static class GlobalServiceTypes
    {
        /// <summary>
        /// The transaction number of a delivery batch (by default the project number followed by
        /// the batch id).
        /// </summary>
        public delegate long GetTransactionNumberCallback(DeliveryBatch deliveryBatch, IDataContext context);

        /// <summary>
        /// The project number sent with a transaction (by default the project's own number).
        /// </summary>
        public delegate int GetProjectNumberCallback(Project project, IDataContext context);

        /// <summary>
        /// The installation images of a design; when one is registered, Fusion is asked to hand
        /// them over as a room is closed.
        /// </summary>
        public delegate IEnumerable<FileData> GetInstallationImages(Design design, IDataContext context);
    }
}
