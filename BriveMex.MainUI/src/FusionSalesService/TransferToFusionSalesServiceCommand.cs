/*
 * Ribbon command that sends the selected delivery batches to the external sales service, labelled
 * as a FuturaPlan transfer when the stored service-type setting says so. ButtonCondition enables
 * the button. ButtonAction runs ServiceCalls.TransferToFusionSalesService on a worker task while a
 * modal progress dialog is shown, then applies the returned state and refresh timer to each
 * matching batch view model. IsPreOrder, set by a subclass, decides whether batches are sent as
 * pre-orders.
 */
using Common.DataModel.Interfaces;
using Common.UITelerik.Dialogs;
using Common.Utils.Misc;
using Tomers.WPF.Localization;

using System;
using System.Linq;
using System.Threading.Tasks;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;
using BriveMex.FusionSalesService;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.ViewModels;

namespace BriveMex.MainUI.FusionSalesService
{
	public class TransferToFusionSalesServiceCommand : RibbonCommandBase<DeliveryBatchViewModel>
	{
		public const string FuturaPlanType = "FuturaPlan";

		public const string SettingKeyFusionSalesServiceType = "FusionSalesServiceType";

		private readonly string _fusionSalesServiceType;
		protected readonly DeliveryBatchManagerViewModel _deliveryBatchManagerViewModel;

		public bool IsPreOrder { get; protected set; }

		public override bool CreateTab => false;

		public override Uri Icon => IsFuturaPlan ? Icons.FuturaPlan : Icons.ToProduction;

		public override string RibbonTab => LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.DeliveryBatches", "Header", "Toimituserät");

		public override string RibbonGroup => LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.Production", "Header", "Tuotanto");

		public override TranslationObject Text => new SentenceTranslation(GetTranslation.Transfer, IsFuturaPlan ? GetTranslation.ToFuturaPlan : GetTranslation.ToFusionSalesService);

		public bool IsFuturaPlan => _fusionSalesServiceType == FuturaPlanType;

		public override int Order { get; } = 3;

		public TransferToFusionSalesServiceCommand(IDataContext context, DeliveryBatchManagerViewModel vm)
		{
			// Reads the FusionSalesServiceType setting once, creating it with an empty value if it
			// is absent. Only the exact text FuturaPlan switches the icon and text.
			_fusionSalesServiceType = Settings.GetExistingOrNew<string>(context, SettingKeyFusionSalesServiceType, "", SettingType.FreeForm);
			_deliveryBatchManagerViewModel = vm;
		}
		public override bool ButtonCondition(DeliveryBatchViewModel obj)
		{
			if (_deliveryBatchManagerViewModel.DeliveryBatchesSelected(null))
			{
				// Enabled only if every selected batch is undelivered, has at least one apartment
				// and is not a pre-order.
				return _deliveryBatchManagerViewModel.SelectedItems.All(x => !x.IsDelivered && x.Apartments.Any() && !x.IsPreOrder);
			}

			return false;
		}

		public override void ButtonAction(DeliveryBatchViewModel obj)
		{
			var commonServices = _deliveryBatchManagerViewModel.CommonServices;
			var user = commonServices.LoginService.LoggedInUser;
			var dataContextFactory = commonServices.DataContextFactory;

			// The progress total is the number of selected batches, starting from 0.
			var progress = new ProgressData(_deliveryBatchManagerViewModel.SelectedItemsCount, 0, GetTranslation.ReadingBriveMexData);
			var progressDialog = new ProgressDialogViewModel(false, progress);

			Task.Run(
				() =>
				{
					try
					{
						var res = ServiceCalls.TransferToFusionSalesService(
							dataContextFactory,
							commonServices.DialogService,
							progress,
							user,
							_deliveryBatchManagerViewModel.ProjectId,
							_deliveryBatchManagerViewModel.SelectedItems.Select(x => x.Id),
							IsPreOrder);

						// Results are keyed by batch id. Item2 becomes the view model's state and
						// Item1 is passed to SetRefreshTimer.
						foreach (var deliveryBatchId in res.Keys)
						{
							var deliveryBatch = res[deliveryBatchId];

							var batchViewModel = _deliveryBatchManagerViewModel.Items.FirstOrDefault(x => x.Id == deliveryBatchId);
							batchViewModel.State = deliveryBatch.Item2;
							batchViewModel.SetRefreshTimer(deliveryBatch.Item1);
						}
					}
					catch (Exception ex)
					{
						// Any failure in the transfer or the update loop ends up here as a message
						// dialog, raised from the worker thread.
						commonServices.DialogService.ShowErrorDialog(ex.Message);
					}
					finally
					{
						// Finish is marshalled to the main dispatcher in finally, so the progress
						// dialog is ended on the UI thread after both success and error.
						_deliveryBatchManagerViewModel.MainDispatcher.Invoke(() => { progressDialog.Finish(); });
					}
				});

			// The dialog is opened after the task has started, and the task ends it through
			// Finish.
			commonServices.DialogService.ShowModalDialog(progressDialog, Text, 300, 130);
		}
	}
}
