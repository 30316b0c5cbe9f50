/*
 * Submits delivery batches to supplier sales services over a WCF client and reads back their
 * transaction states. It reduces each batch's per-supplier states to one display text and a time
 * after which to check again. TransferToFusionSalesService validates and submits every selected
 * batch to each supplier that CommonMethods.GetSupplierGroups returns. GetState re-reads the
 * states for one batch and reuses stored ones until their waiting time has passed. Both paths go
 * through GetStateCall, which stores the state, its text, the transaction Guid and the check time
 * on the SentDeliveryBatch row for that batch and supplier. Across suppliers, the state with the
 * highest index in _statePriorities wins, and the shortest waiting time from
 * GetWaitingTimeForState is returned.
 */
using Common.DataModel.Interfaces;
using Common.UITelerik.Interfaces;
using Common.Utils;
using Common.Utils.Misc;
using ZALRIRO.Common.Utils;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GetTranslation = BriveMex.CommonLib.Helpers.GetTranslation;

namespace BriveMex.FusionSalesService
{
    /// <summary>
    /// Keeps no instance state: every field below is static readonly or const, and everything else
    /// is read through the data context that is passed in.
    /// </summary>
    public static class ServiceCalls
    {
        /// <summary>
        /// A server version is accepted when it lies between these bounds inclusive, compared
        /// component by component. For example, 4.10 passes because its minor 10 is at most 999999,
        /// while 5.0 fails on the major.
        /// </summary>
        public static readonly System.Version MinServiceVersion = new System.Version("4.0");
        public static readonly System.Version MaxServiceVersion = new System.Version("4.999999");
        /// <summary>
        /// GetState never queries the server again for a batch stored in these states; it shows the
        /// stored value instead.
        /// </summary>
        static readonly BriveMex.DataModel.Helpers.TransactionState[] _noRefreshStates = new BriveMex.DataModel.Helpers.TransactionState[] { TransactionState.Error, TransactionState.Unknown };
        /// <summary>
        /// The order decides which supplier state stands for a whole batch, and a larger index
        /// wins. For example, one supplier Processed (index 1) and another Queued (index 4) gives
        /// Queued. A state absent from this list gets index -1 from IndexOf and never wins.
        /// </summary>
        public static readonly List<BriveMex.DataModel.Helpers.TransactionState> _statePriorities = new List<BriveMex.DataModel.Helpers.TransactionState>()
        {
            TransactionState.Unknown,
            TransactionState.Processed,
            TransactionState.CalculationError,
            TransactionState.Error,
            TransactionState.Queued,
            TransactionState.Processing,
        };

        /// <summary>
        /// GetStateText uses these translated labels for every state except Processed and
        /// CalculationError, which build their text in their own way.
        /// </summary>
        public static readonly Dictionary<BriveMex.DataModel.Helpers.TransactionState, SingleTranslation> _stateTranslations = new Dictionary<BriveMex.DataModel.Helpers.TransactionState, SingleTranslation>
        {
            { BriveMex.DataModel.Helpers.TransactionState.Unknown, CommonLib.Helpers.GetTranslation.Unknown },
            { BriveMex.DataModel.Helpers.TransactionState.Processed, CommonLib.Helpers.GetTranslation.Sent },
            { BriveMex.DataModel.Helpers.TransactionState.CalculationError, CommonLib.Helpers.GetTranslation.CalculationError },
            { BriveMex.DataModel.Helpers.TransactionState.Error, CommonLib.Helpers.GetTranslation.HandlingError },
            { BriveMex.DataModel.Helpers.TransactionState.Queued, CommonLib.Helpers.GetTranslation.Queued },
            { BriveMex.DataModel.Helpers.TransactionState.Processing, CommonLib.Helpers.GetTranslation.Processing },
        };

        /// <summary>
        /// This setting key turns the server query in GetStateCall on or off. The same string is
        /// also passed to Services.TryGet when GetState fetches the dialog service.
        /// </summary>
        const string GET_STATE_SETTING = "GetState";
        /// <summary>
        /// These are the keys of the short and long refresh intervals, in seconds, that
        /// GetWaitingTimeForState reads.
        /// </summary>
        const string SHORT_REFRESH_TIME_SETTING = "ShortRefreshTime";
        const string LONG_REFRESH_TIME_SETTING = "LongRefreshTime";

        /// <summary>
        /// Returns the display text of the worst supplier state for one delivery batch and the
        /// shortest waiting time over its suppliers. Suppliers without a SentDeliveryBatch row are
        /// skipped, so a batch with no such rows gives a null text and TimeSpan.MaxValue.
        /// </summary>
        public static (string newState, TimeSpan newWaitingTime) GetState(int deliveryBatchId, IDataContext context)
        {
            // Loads the designs down to the catalogue suppliers together with the sent rows, so
            // the supplier grouping and the per-supplier lookup below both work on this one loaded
            // batch.
            DeliveryBatch zalriro = context.GetQuery<DeliveryBatch>()
                .Include(x => x.ApartmentDesigns)
                    .ThenInclude(x => x.Design)
                        .ThenInclude(x => x.Units)
                            .ThenInclude(x => x.UnitType)
                                .ThenInclude(x => x.FusionCatalogue)
                                    .ThenInclude(x => x.Supplier)
                .Include(x => x.SentDeliveryBatches)
                    .ThenInclude(x => x.Supplier)
                .FirstOrDefault(x => x.Id == deliveryBatchId);

            // MaxValue lets any finite waiting time replace it. The priority index starts at 0 and
            // the test below is strict, so Unknown (index 0) is never picked here, and suppliers
            // that are all Unknown yield a null text.
            TimeSpan newWaitingTime = TimeSpan.MaxValue;
            TransactionState? worstState = null;
            string worstStateText = "";
            int worstStatePriorityIndex = 0;
            foreach (KeyValuePair<Supplier, IEnumerable<FusionCatalogueVersion>> supplierGroup in CommonMethods.GetSupplierGroups(context, zalriro, true, Services.TryGet<IDialogService>(GET_STATE_SETTING)))
            {
                Supplier supplier = supplierGroup.Key;
                SentDeliveryBatch sentDeliveryBatch = zalriro.SentDeliveryBatches.FirstOrDefault(x => x.SupplierId == supplier.Id);
                if (sentDeliveryBatch == null)
                    continue;

                Guid fssGuid = sentDeliveryBatch.FssGuid;
                // The waiting time comes from the stored state, before any refresh below. A stored
                // Processing row therefore lowers the result to the short interval even when the
                // server now reports Processed.
                TimeSpan waitingTimeForState = GetWaitingTimeForState(context, sentDeliveryBatch.State);
                if (waitingTimeForState < newWaitingTime)
                    newWaitingTime = waitingTimeForState;
                TransactionState state;
                string stateText;
                // A stored state is reused when it is in a no-refresh state or was checked within
                // its waiting time. A TimeSpan.MaxValue wait always counts as within, so
                // Error and Unknown are never queried again here.
                if (_noRefreshStates.Contains(sentDeliveryBatch.State) || DateTime.Now - sentDeliveryBatch.LastChecked <= waitingTimeForState)
                {
                    state = sentDeliveryBatch.State;
                    stateText = sentDeliveryBatch.StateText;
                }
                else
                {
                    (state, stateText) = GetStateCall(supplier.Url, fssGuid, context, zalriro.Id, supplier.Id);
                }
                int priorityIndex = _statePriorities.ToList().IndexOf(state);
                // On equal priority the first supplier's state and text are kept.
                if (priorityIndex > worstStatePriorityIndex)
                {
                    worstState = state;
                    worstStateText = stateText;
                    worstStatePriorityIndex = priorityIndex;
                }
            }

            return (GetStateText(worstState, worstStateText), newWaitingTime);
        }

        /// <summary>
        /// Processed shows the server's own text, CalculationError shows the server text followed by the
        /// translated label, and every other state shows only its translation. A null state gives
        /// null.
        /// </summary>
        static string GetStateText(TransactionState? state, string stateText)
        {
            if (state == null)
                return null;

            if (state == TransactionState.Processed)
                return stateText;
            if (state == TransactionState.CalculationError)
                return $"{stateText} ({GetTranslation.CalculationError})";
            else
                return _stateTranslations[state.Value];
        }

        private static TimeSpan GetWaitingTimeForState(IDataContext context, TransactionState state)
        {
            // Both settings are in seconds and are created with defaults if missing. With the
            // defaults, Processing is rechecked after 60 s, and Processed, Queued and CalculationError
            // after 600 s. Any other state gets TimeSpan.MaxValue, so it never lowers the batch's
            // refresh time.
            int shortRefreshTimeSeconds = Settings.GetExistingOrNew<int>(context, SHORT_REFRESH_TIME_SETTING, 60, BriveMex.DataModel.Models.SettingType.Normal);
            int longRefreshTimeSeconds = Settings.GetExistingOrNew<int>(context, LONG_REFRESH_TIME_SETTING, 600, BriveMex.DataModel.Models.SettingType.Normal);
            TimeSpan waitingTimeForState = TimeSpan.MaxValue;
            switch (state)
            {
                case TransactionState.CalculationError:
                case TransactionState.Processed:
                case TransactionState.Queued:
                    waitingTimeForState = TimeSpan.FromSeconds(longRefreshTimeSeconds);
                    break;
                case TransactionState.Processing:
                    waitingTimeForState = TimeSpan.FromSeconds(shortRefreshTimeSeconds);
                    break;
            }

            return waitingTimeForState;
        }

        /// <summary>
        /// Refreshes one supplier's state for a delivery batch, stores it and returns it, creating
        /// the SentDeliveryBatch row when none exists. When the GetState setting is false, which is
        /// its default, no request is made and the row is saved as Unknown with null text and the
        /// current check time.
        /// </summary>
        private static (TransactionState state, string stateText) GetStateCall(string url, Guid fssGuid, IDataContext context, int deliveryBatchId, int supplierId)
        {
            // This stays the result whenever the server is not queried.
            FusionSalesService.TransactionComState serverState = FusionSalesService.TransactionComState.Unknown;
            string stateText = null;
            // The row is looked up again by ids rather than taken from the caller. A new row is
            // only added to the context here and is written by the SaveChanges call at the end.
            SentDeliveryBatch sentDeliveryBatch = context.GetQuery<SentDeliveryBatch>().FirstOrDefault(x => x.DeliveryBatchId == deliveryBatchId && x.SupplierId == supplierId);
            if (sentDeliveryBatch == null)
            {
                sentDeliveryBatch = new SentDeliveryBatch
                {
                    DeliveryBatchId = deliveryBatchId,
                    SupplierId = supplierId,
                };
                context.Add(sentDeliveryBatch);
            }
            // An empty Guid from the caller is replaced by the Guid stored on the row.
            if (sentDeliveryBatch != null && fssGuid == Guid.Empty)
                fssGuid = sentDeliveryBatch.FssGuid;

            bool getState = Settings.GetExistingOrNew(context, GET_STATE_SETTING, false);
            if (getState)
            {
                // The first argument names the endpoint configuration, and the address is the
                // supplier's Url.
                FusionSalesService.FusionSalesServiceClient client = new FusionSalesService.FusionSalesServiceClient("WSHttpBinding_IFusionSalesService", url);
                try
                {
                    serverState = client.GetTransactionState(fssGuid, out stateText);
                    client.Close();
                }
                catch
                {
                    // A failed call leaves the channel faulted, and Close would throw on it.
                    client.Abort();
                    throw;
                }
            }

            // The cast maps by numeric value, so it depends on the service's state enum and
            // TransactionState sharing the same values.
            TransactionState state = (TransactionState)serverState;
            sentDeliveryBatch.FssGuid = fssGuid;
            sentDeliveryBatch.State = state;
            sentDeliveryBatch.StateText = stateText;
            // GetState compares this stamp with DateTime.Now to decide whether the stored state is
            // still fresh, so both use local time.
            sentDeliveryBatch.LastChecked = DateTime.Now;
            context.SaveChanges();
            return (state, stateText);
        }

        /// <summary>
        /// Submits each selected batch to each of its suppliers and returns, per batch id, the
        /// shortest refresh time and the text of the worst state. A batch whose designs span
        /// several customers gets an error dialog and no entry. A version outside the bounds throws
        /// and ends the whole run, and a duplicate id in selectedDeliveryBatchIds makes
        /// Dictionary.Add throw.
        /// </summary>
        public static Dictionary<int, (TimeSpan newRefreshTime, string newState)> TransferToFusionSalesService(IDataContextFactory dataContextFactory, IDialogService dialogService, ProgressData progress, User user, int projectId, IEnumerable<int> selectedDeliveryBatchIds, bool isPreOrder)
        {
            Dictionary<int, (TimeSpan newRefreshTime, string newState)> refreshData = new Dictionary<int, (TimeSpan newRefreshTime, string newState)>();

            // One context and one project lookup serve every batch in the loop, and the context is
            // disposed after the return.
            using (IDataContext dx = dataContextFactory.GetContext())
            {
                Project project = dx.GetQuery<Project>().FirstOrDefault(x => x.Id == projectId);
                foreach ((int deliveryBatchId, ProgressData progressSubOrder) in progress.LoopCollectionWithNewSubProgresses(selectedDeliveryBatchIds, 1))
                {
                    // First throws when the id does not exist. The includes load the apartment,
                    // customer, unit, style selection and child data that is passed on to
                    // Converter.ToTransactionCom.
                    DeliveryBatch zalriro = dx.GetQuery<DeliveryBatch>()
                        .Include(x => x.SentDeliveryBatches)
                        .Include(x => x.ApartmentDesigns)
                            .ThenInclude(x => x.Apartment)
                                .ThenInclude(x => x.House)
                        .Include(x => x.ApartmentDesigns)
                            .ThenInclude(x => x.Design)
                                .ThenInclude(x => x.Order)
                                    .ThenInclude(x => x.Customer)
                        .Include(x => x.ApartmentDesigns)
                            .ThenInclude(x => x.Design)
                                .ThenInclude(x => x.Units)
                                    .ThenInclude(x => x.UnitType)
                                        .ThenInclude(x => x.FusionCatalogue)
                                            .ThenInclude(x => x.Supplier)
                        .Include(x => x.ApartmentDesigns)
                            .ThenInclude(x => x.Design)
                                .ThenInclude(x => x.Units)
                                    .ThenInclude(x => x.Style)
                                        .ThenInclude(x => x.SelectedSelectionValues)
                                            .ThenInclude(x => x.SelectedColors)
                                                .ThenInclude(x => x.Color)
                        .Include(x => x.ApartmentDesigns)
                            .ThenInclude(x => x.Design)
                                .ThenInclude(x => x.Units)
                                    .ThenInclude(x => x.Style)
                                        .ThenInclude(x => x.SelectedSelectionValues)
                                            .ThenInclude(x => x.Value)
                                                .ThenInclude(x => x.SelectionType)
                        .Include(x => x.ApartmentDesigns)
                            .ThenInclude(x => x.Design)
                                .ThenInclude(x => x.Units)
                                    .ThenInclude(x => x.Children)
                        .First(x => x.Id == deliveryBatchId);
                    var result = zalriro.ApartmentDesigns
                        .GroupBy(x => x.Design.Order.CustomerId); // Hvis customerId er forskellig på de forskellige designer, er det sandsynligvis indtastet forkert, og de skal fikses, inden der kan sendes videre

                    if (result.Count() > 1)
                    {
                        dialogService.ShowErrorDialog(CommonLib.Helpers.GetTranslation.FusionSalesServiceNoSupportForMultipleCustomers);
                        continue;
                    }
                    // When the batch has no apartment designs there is no group, and First throws
                    // InvalidOperationException.
                    var customerDesigns = result.First();
                    progressSubOrder.AddProgress(1);

                    // These values are reset for each batch, so each batch's time and state come
                    // only from its own suppliers.
                    TimeSpan newRefreshTime = TimeSpan.MaxValue;
                    TransactionState? worstState = null;
                    string worstStateText = "";
                    int worstStatePriorityIndex = 0;
                    foreach (KeyValuePair<Supplier, IEnumerable<FusionCatalogueVersion>> supplierGroup in CommonMethods.GetSupplierGroups(dx, zalriro, false, dialogService))
                    {
                        Supplier supplier = supplierGroup.Key;
                        // Each supplier receives only the distinct catalogue ids from its own
                        // group.
                        int[] catalogIds = supplierGroup.Value.Select(x => x.UniqueCatalogueId).Distinct().ToArray();
                        BriveMex.FusionSalesService.FusionSalesService.FusionSalesServiceClient client = new BriveMex.FusionSalesService.FusionSalesService.FusionSalesServiceClient("WSHttpBinding_IFusionSalesService", supplier.Url);
                        // The string from GetServiceVersion must parse as a System.Version, which
                        // is then checked against MinServiceVersion and MaxServiceVersion.
                        Version version = new Version(client.GetServiceVersion());
                        if (version > MaxServiceVersion || version < MinServiceVersion)
                        {
                            throw new IncompatibleSalesServiceException(string.Format(GetTranslation.FusionSalesServiceInvalidVersionFormat, MinServiceVersion, MaxServiceVersion, version), MinServiceVersion, MaxServiceVersion, version);
                        }

                        // Every design in the group has the same customer, so the first design's
                        // customer stands for all of them.
                        FusionSalesService.TransactionCom transactionCom = Converter.ToTransactionCom(zalriro, project, customerDesigns.ToList(), customerDesigns.First().Design.Order.Customer, user, catalogIds, supplier, isPreOrder, dx);
                        FusionSalesService.DltErrorNotificationCom[] dltNotifications = client.ValidateCatalogs(transactionCom);
                        // Any validation notice blocks submission to this supplier only. Other
                        // suppliers are still processed, and this one adds no state or refresh
                        // time.
                        if (dltNotifications.Count() > 0)
                        {
                            StringBuilder sbMessage = new StringBuilder();
                            foreach (FusionSalesService.DltErrorNotificationCom dltNotification in dltNotifications)
                            {
                                // Only these two error kinds add a line to the message. Other
                                // kinds still block submission but add nothing to the dialog text.
                                if (dltNotification.transactionComError == FusionSalesService.TransactionComErrors.CatalogueIsNull)
                                {
                                    sbMessage.AppendLine(string.Format(GetTranslation.CatalogueIsNull, dltNotification.DltNotification.Notification));
                                }
                                if (dltNotification.transactionComError == FusionSalesService.TransactionComErrors.OlderCatalogInUse)
                                {
                                    sbMessage.AppendLine(string.Format(GetTranslation.OlderCatalogInDesign, dltNotification.DltNotification.Notification));
                                }
                            }
                            dialogService.ShowErrorDialog(sbMessage.ToString());
                        }
                        else
                        {
                            var newGuid = client.SubmitTransaction(transactionCom, out FusionSalesService.TransactionComErrors serverComErrorString);

                            // InvalidUser skips the state fetch, so this supplier adds nothing to
                            // the batch's result.
                            if (serverComErrorString == FusionSalesService.TransactionComErrors.InvalidUser)
                            {
                                dialogService.ShowErrorDialog(GetTranslation.InvalidFuturaPlanUser);
                            }
                            else
                            {
                                // An existing transaction is reported, but its state is still
                                // fetched and stored under the returned Guid. GetStateCall falls
                                // back to the stored Guid when the returned one is empty.
                                if (serverComErrorString == FusionSalesService.TransactionComErrors.TransactionAlreadyExists)
                                {
                                    dialogService.ShowErrorDialog(GetTranslation.TransactionAlreadyExistsInFuturaPlan);
                                }

                                (TransactionState state, string stateText) = GetStateCall(supplier.Url, newGuid, dx, deliveryBatchId, supplier.Id);
                                int priorityIndex = _statePriorities.ToList().IndexOf(state);
                                // Unlike GetState, this test uses >=, so Unknown at index 0 can be
                                // picked here, and on a tie the later supplier's state and text
                                // win.
                                if (priorityIndex >= worstStatePriorityIndex)
                                {
                                    worstState = state;
                                    worstStateText = stateText;
                                    worstStatePriorityIndex = priorityIndex;
                                }

                                TimeSpan waitingTimeForState = GetWaitingTimeForState(dx, state);
                                if (waitingTimeForState < newRefreshTime)
                                    newRefreshTime = waitingTimeForState;
                            }
                        }
                    }
                    progressSubOrder.AddProgress(4, GetTranslation.TransferingDeliveryBatch);

                    // If no supplier reached the state fetch, worstState stays null, so the entry
                    // holds a null text and TimeSpan.MaxValue.
                    string newState = GetStateText(worstState, worstStateText);
                    refreshData.Add(deliveryBatchId, (newRefreshTime, newState));
                }
                return refreshData;
            }
        }
    }
}
