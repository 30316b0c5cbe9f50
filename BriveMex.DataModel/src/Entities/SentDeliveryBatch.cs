/*
 * Tracks one sending of a delivery batch to a supplier: a transaction Guid, the last known
 * TransactionState with its text, and when that state was last checked.
 */
using Common.DataModel.Models;
using BriveMex.DataModel.Helpers;
using System;

namespace BriveMex.DataModel.Entities
{
	public class SentDeliveryBatch : EntityBase<SentDeliveryBatch>
	{
		public Guid FssGuid { get; set; }
		public TransactionState State { get; set; }
		public string StateText { get; set; }
		public DateTime LastChecked { get; set; }

		public virtual int DeliveryBatchId { get; set; }
		public virtual DeliveryBatch DeliveryBatch { get; set; }

		public virtual int SupplierId { get; set; }
		public virtual Supplier Supplier { get; set; }
	}
}
