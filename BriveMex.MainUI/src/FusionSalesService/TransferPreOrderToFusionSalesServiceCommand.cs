/*
 * Pre-order variant of the sales-service transfer command. It sets IsPreOrder in the constructor,
 * so the inherited ButtonAction sends the selected batches as pre-orders, and it enables the
 * button only for pre-order batches.
 */
using BriveMex.CommonLib.Helpers;

using BriveMex.MainUI.ViewModels;

using System.Linq;

using Common.DataModel.Interfaces;

using BriveMex.FusionSalesService;

namespace BriveMex.MainUI.FusionSalesService
{
	public class TransferPreOrderToFusionSalesServiceCommand : TransferToFusionSalesServiceCommand
	{
		public override TranslationObject Text => new SentenceTranslation(GetTranslation.TransferPreOrder, IsFuturaPlan ? GetTranslation.ToFuturaPlan : GetTranslation.ToFusionSalesService);

		public override int Order { get; } = 2;

		public TransferPreOrderToFusionSalesServiceCommand(IDataContext context, DeliveryBatchManagerViewModel vm) : base(context, vm)
		{
			IsPreOrder = true;
		}

		public override bool ButtonCondition(DeliveryBatchViewModel obj)
		{
			if (_deliveryBatchManagerViewModel.DeliveryBatchesSelected(null))
			{
				// Same test as the base command, except every selected batch must be a pre-order
				// instead of must not be one.
				return _deliveryBatchManagerViewModel.SelectedItems.All(x => !x.IsDelivered && x.Apartments.Any() && x.IsPreOrder);
			}

			return false;
		}
	}
}
