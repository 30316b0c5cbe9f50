/*
 * Dialog that creates one DeliveryBatch for the current project. The constructor creates the
 * entity with the ProjectId of the MainViewModel ancestor. Dates, comment, pre-order flag and
 * stage then write straight through to that entity. The quantity is manual or automatic; the
 * automatic value is the project's apartment count minus apartments already planned in its
 * batches, floored at zero. Create stores the chosen quantity, inserts and saves in a fresh
 * context, then closes with DialogResult true; Cancel only closes.
 */
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Microsoft.Win32;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Telerik.Windows.Controls;
using BriveMex.MainUI.Helpers;
using BriveMex.CommonLib.Helpers;

namespace BriveMex.MainUI.ViewModels
{
    public class CreateDeliveryBatchViewModel : EntityEditorViewModelBase<DeliveryBatch, DeliveryBatchManagerViewModel>
    {
        #region Properties.

        public DelegateCommand CreateCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        public int ApartmentQuantity
        {
            // HasAutoQty and HasManualQty share _hasAutoQty, so they are always opposites. Each
            // setter raises only its own name.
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

        public string AutoQtyText
        {
            get
            {
                // Translations fall back to the given Finnish defaults. With AutoQty 12 and the
                // fallbacks, the text is "Automaattinen, 12 kpl".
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

        public DateTime DateTimeFrom
        {
            get => Entity.DateTimeFrom;
            set
            {
                Entity.DateTimeFrom = value;
                OnPropertyChanged("DateTimeFrom");

                // Keeps From no later than To. Moving From past To drags To along; for example,
                // From day 10 with To day 5 makes To day 10. The To setter's own check then finds
                // nothing to change, so there is no loop.
                if (DateTimeFrom > DateTimeTo)
                    DateTimeTo = DateTimeFrom;
            }
        }

        public DateTime DateTimeTo
        {
            get => Entity.DateTimeTo;
            set
            {
                Entity.DateTimeTo = value;
                OnPropertyChanged("DateTimeTo");

                // Mirror of the From rule: moving To before From pulls From back to To.
                if (DateTimeTo < DateTimeFrom)
                    DateTimeFrom = DateTimeTo;
            }
        }

        public string Comment
        {
            get => Entity.Comment;
            set
            {
                Entity.Comment = value;
                OnPropertyChanged("Comment");
            }
        }

        public string[] OrderStages { get; }

        public bool IsPreOrder
        {
            get => Entity.IsPreOrder;
            set
            {
                // Turning pre-order off resets the stage to the last entry of OrderStages.
                if (!value)
                    SelectedOrderStage = OrderStages.Length - 1;

                Entity.IsPreOrder = value;
                OnPropertyChanged("IsPreOrder");
            }
        }

        public int SelectedOrderStage
        {
            // The index is cast directly to OrderStage, so position i in OrderStages is taken as
            // the stage whose value is i.
            get => (int)Entity.Stage;
            set
            {
                Entity.Stage = (OrderStage)value;
                OnPropertyChanged("SelectedOrderStage");
            }
        }
        #endregion

        #region Constructor.

        public CreateDeliveryBatchViewModel(DeliveryBatchManagerViewModel parent, CommonUiServices commonServices) : 
            base(parent, commonServices, new DeliveryBatch
            {
                ProjectId = parent.GetParentOfType<MainViewModel>().ProjectId
            })
        {
            // Subscribed before any property is set, so later AutoQty notifications recompute the
            // automatic quantity.
            this.PropertyChanged += CreateDeliveryBatchesViewModel_PropertyChanged;

            // Both dates are set to today; From goes first, and since To is equal, neither clamp
            // fires.
            DateTimeFrom = DateTime.Now.Date;
            DateTimeTo = DateTime.Now.Date;

            CreateCommand = new DelegateCommand(CreateCommand_Execute, CreateCommand_CanExecute);
            this.CancelCommand = new DelegateCommand(CancelCommand_Execute);

            Commands.AddRange(new List<DelegateCommand>() { CreateCommand, CancelCommand });

            AddPropertyChain("AutoQty", new[] { "AutoQtyText" });
            // Direct call computes the initial automatic quantity. The handler writes _autoQty,
            // not AutoQty, so it raises no notification and cannot re-enter itself.
            CreateDeliveryBatchesViewModel_PropertyChanged(null, new PropertyChangedEventArgs("AutoQty"));

            IsAutoInvalidateEnabled = true;

            OrderStages = BriveMex.CommonLib.Helpers.OrderStageExtensions.ToList().ToArray();
            // Defaults to the last stage, the same value that turning pre-order off restores.
            SelectedOrderStage = OrderStages.Length - 1;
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
                    // House ids are loaded into a list and then used in the apartment query's
                    // Contains. Example: 40 apartments with batches planning 25 and 10 gives 5; if
                    // 50 are planned, the result is 0.
                    var houses = context.GetQuery<House>().Where(x => x.ProjectId == projectId).Select(x => x.Id).ToList();
                    var planned = context.GetQuery<DeliveryBatch>().Where(x => x.ProjectId == projectId).Select(x => x.PlannedApartments).Sum();
                    var apts = context.GetQuery<Apartment>().Where(x => houses.Contains(x.HouseId)).Count();

                    _autoQty = Math.Max(0, apts - planned);
                }
            }
        }

        private void CreateCommand_Execute(object obj)
        {
            using (var context = _dataContextFactory.GetContext())
            {
                // PlannedApartments is set only here, from whichever quantity mode is active at
                // creation.
                Entity.PlannedApartments = ApartmentQuantity;
                context.Add(Entity);
                context.SaveChanges();
            }

            // DialogResult is set before Close so the opener can tell creation from cancel.
            DialogResult = true;
            Close();
        }

        private bool CreateCommand_CanExecute(object obj)
        {
            // Only the date order is checked; a zero or negative quantity is accepted.
            return DateTimeFrom <= DateTimeTo;
        }

        private void CancelCommand_Execute(object obj)
        {
            Close();
        }

        #endregion
    }
}
