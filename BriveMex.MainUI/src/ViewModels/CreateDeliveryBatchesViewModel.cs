/*
 * Dialog that generates a series of DeliveryBatch rows for the project rather than editing one
 * entity. The base receives 0, and every input lives in this class's own fields. The quantity mode
 * and the automatic quantity work as in the single-batch dialog. Create splits the quantity into
 * batches of at most ApartmentsPerBatch apartments. Each batch starts BatchWeekDuration weeks
 * after the previous one, and all are saved with one SaveChanges before the dialog closes with
 * DialogResult true.
 */
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Microsoft.Win32;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Telerik.Windows.Controls;
using BriveMex.MainUI.Helpers;

namespace BriveMex.MainUI.ViewModels
{
    public class CreateDeliveryBatchesViewModel : EntityEditorViewModelBase<EntityBase, DeliveryBatchManagerViewModel>
    {
        #region Properties.

        public DelegateCommand CreateCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        public string[] OrderStages { get; }

        /// <summary>
        /// Chooses the automatic or manual count through the shared _hasAutoQty flag; this is the
        /// total split across batches.
        /// </summary>
        public int ApartmentQuantity
        {
            get => HasAutoQty ? AutoQty : ManualQty;
        }

        private bool _hasAutoQty;
        public bool HasAutoQty
        {
            get => _hasAutoQty;
            set
            {
                _hasAutoQty = value;
                OnPropertyChanged("HasAutoQty");
            }
        }

        private int _autoQty;
        public int AutoQty
        {
            get => _autoQty;
            set
            {
                _autoQty = value;
                OnPropertyChanged("AutoQty");
            }
        }

        /// <summary>
        /// Reads like "Automaattinen, 12 kpl" with the fallback texts and AutoQty 12.
        /// </summary>
        public string AutoQtyText
        {
            get
            {
                var quantity = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.Automatic", "Text", "Automaattinen");
                var text = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.QtyAbbr", "Text", "kpl");
                var builder = new System.Text.StringBuilder(quantity);
                builder.Append(", ");
                builder.Append(AutoQty);
                builder.Append(' ');
                builder.Append(text);
                return builder.ToString();
            }
        }

        public bool HasManualQty
        {
            get => !_hasAutoQty;
            set
            {
                _hasAutoQty = !value;
                OnPropertyChanged("HasManualQty");
            }
        }

        private int _manualQty;
        public int ManualQty
        {
            get => _manualQty;
            set
            {
                _manualQty = value;
                OnPropertyChanged("ManualQty");
            }
        }

        /// <summary>
        /// Start and end date of the first batch; the constructor sets it to today.
        /// </summary>
        private DateTime _startDate;
        public DateTime StartDate
        {
            get => this._startDate;
            set
            {
                _startDate = value;
                OnPropertyChanged("StartDate");
            }
        }

        private int _apartmentsPerBatch;
        public int ApartmentsPerBatch
        {
            get => _apartmentsPerBatch;
            set
            {
                _apartmentsPerBatch = value;
                OnPropertyChanged("ApartmentsPerBatch");
            }
        }

        /// <summary>
        /// Spacing between batch start dates in weeks; it is multiplied by 7 when batches are
        /// created.
        /// </summary>
        private int _batchWeekDuration;
        public int BatchWeekDuration
        {
            get => _batchWeekDuration;
            set
            {
                _batchWeekDuration = value;
                OnPropertyChanged("BatchWeekDuration");
            }
        }

        /// <summary>
        /// Read from the direct parent, while the automatic quantity uses the MainViewModel
        /// ancestor's ProjectId.
        /// </summary>
        public int ProjectId
        {
            get => this.ParentViewModel.ProjectId;
        }

        private bool _isPreOrder;
        public bool IsPreOrder
        {
            get => _isPreOrder;
            set
            {
                // Turning pre-order off resets the stage to the last entry of OrderStages,
                // matching the constructor default.
                if (!value)
                    SelectedOrderStage = OrderStages.Length - 1;
                
                _isPreOrder = value;
                OnPropertyChanged("IsPreOrder");
            }
        }

        private OrderStage _stage;
        public int SelectedOrderStage
        {
            // The stage is stored as OrderStage and exposed as its integer value, used as the
            // index into OrderStages.
            get => (int)this._stage;
            set
            {
                _stage = (OrderStage)value;
                OnPropertyChanged("SelectedOrderStage");
            }
        }

        #endregion

        #region Contructor.

        public CreateDeliveryBatchesViewModel(DeliveryBatchManagerViewModel parent, CommonUiServices commonServices) : base(parent, commonServices, 0)
        {
            this.PropertyChanged += CreateDeliveryBatchesViewModel_PropertyChanged;

            StartDate = DateTime.Now.Date;

            OrderStages = OrderStageExtensions.ToList().ToArray();
            SelectedOrderStage = OrderStages.Length - 1;

            CreateCommand = new DelegateCommand(CreateCommand_Execute, CreateCommand_CanExecute);
            this.CancelCommand = new DelegateCommand(CancelCommand_Execute);

            IsAutoInvalidateEnabled = true;
            Commands.AddRange(new List<DelegateCommand>() { CreateCommand, CancelCommand });

            AddPropertyChain("AutoQty", new[] { "AutoQtyText" });
            // Computes the initial automatic quantity by writing the field directly, so no
            // notification is raised.
            CreateDeliveryBatchesViewModel_PropertyChanged(null, new PropertyChangedEventArgs("AutoQty"));
        }

        #endregion

        #region Private methods.

        private void CreateDeliveryBatchesViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AutoQty")
            {
                using (var context = _dataContextFactory.GetContext())
                {
                    var projectId = GetParentOfType<MainViewModel>().ProjectId;
                    var houses = context.GetQuery<House>().Where(x => x.ProjectId == projectId).Select(x => x.Id).ToList();
                    // Planned counts are summed in memory after loading, so a project with no
                    // batches gives 0. Example: 30 apartments with 12 planned gives 18.
                    var planned = context.GetQuery<DeliveryBatch>().Where(x => x.ProjectId == projectId).Select(x => x.PlannedApartments).ToList().Sum();
                    var apts = context.GetQuery<Apartment>().Where(x => houses.Contains(x.HouseId)).Count();

                    _autoQty = Math.Max(0, apts - planned);
                }
            }
        }

        private bool CreateCommand_CanExecute(object obj)
        {
            // All three must be positive. ApartmentsPerBatch above zero also guarantees each loop
            // pass takes at least one apartment, so creation ends.
            return ApartmentQuantity > 0 && BatchWeekDuration > 0 && ApartmentsPerBatch > 0;
        }

        private void CreateCommand_Execute(object obj)
        {
            var qty = ApartmentQuantity;
            // Days between consecutive batch starts; for example, 2 weeks gives 14.
            var days = 7 * BatchWeekDuration;
            using (var context = _dataContextFactory.GetContext())
            {
                var dt = StartDate;
                while (qty > 0)
                {
                    // Each batch starts and ends on dt and takes the smaller of the remainder and
                    // the batch size. Example: 25 apartments, 10 per batch, 2 weeks gives batches
                    // of 10, 10 and 5 on days 0, 14 and 28.
                    var batch = new DeliveryBatch(dt, dt, ProjectId, Math.Min(qty, ApartmentsPerBatch))
                    {
                        Stage = (OrderStage)SelectedOrderStage,
                        IsPreOrder = IsPreOrder
                    };
                    context.Add(batch);
                    qty -= batch.PlannedApartments;

                    // add given number of days to start date to move to next batch start.
                    dt = dt.AddDays(days);
                }
                // All generated batches are inserted in one save, after the loop.
                context.SaveChanges();
            }

            // DialogResult is set before Close so the opener can tell creation from cancel.
            DialogResult = true;
            Close();
        }

        private void CancelCommand_Execute(object obj)
        {
            Close();
        }

        #endregion
    }
}
