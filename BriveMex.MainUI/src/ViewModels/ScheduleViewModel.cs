/*
 * Builds the rows of a delivery schedule: one row per apartment design in the project's active
 * contract-stage orders, plus the project's delivery batches for colouring. The house groups of
 * each row are padded with empty apartment cells so that every row has the same number of cells
 * per house group and the columns line up. Setting Items raises both a property change and
 * DataChanged, which carries the new row list to listeners. Batches without a colour get a
 * generated one, which is saved, and the batch list is then published with an empty batch placed
 * first.
 */
using Common.UITelerik.Interfaces;
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Common.UI.Helpers;
using Common.UITelerik;
using Common.UITelerik.Classes;
using Common.Utils.Misc;
using ZALRIRO.Common.Utils;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib.Helpers;
using BriveMex.CommonLib.Pricing;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace BriveMex.MainUI.ViewModels
{
    /// <summary>
    /// The entity type is EntityBase and the constructor passes 0, so this view model loads lists
    /// rather than a single record.
    /// </summary>
    public class ScheduleViewModel : EntityEditorViewModelBase<EntityBase, DeliveryMainViewModel>, IMainAreaViewModel
    {
        private List<DeliveryBatch> _deliveryBatches;
        private List<ScheduleRowViewModel> _items;

        public event EventHandler<EventArgs<List<ScheduleRowViewModel>>> DataChanged;

        public List<DeliveryBatch> DeliveryBatches
        {
            get => _deliveryBatches;
            set { _deliveryBatches = value; OnPropertyChanged(nameof(DeliveryBatches)); }
        }

        public IEnumerable<IViewModelBaseExtension> PropertyViewModels => null;
        public IEnumerable<RadRibbonTab> RibbonTabs => new List<RadRibbonTab>();

        public List<ScheduleRowViewModel> Items
        {
            get => _items;
            set
            {
                _items = value;
                OnPropertyChanged(nameof(Items));
                DataChanged?.Invoke(this, new EventArgs<List<ScheduleRowViewModel>>(value));
            }
        }

        public int ProjectId => ParentViewModel.ProjectId;

        public ScheduleViewModel(DeliveryMainViewModel parent, CommonUiServices commonServices) : base(parent, commonServices, 0)
        {
            SetParentAsBusy = true;
        }

        /// <summary>
        /// The apartment query filters on the MainViewModel ancestor's project id, while the batch
        /// query uses this class's ProjectId, which is read from the parent DeliveryMainViewModel.
        /// </summary>
        protected override Task<EntityBase> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            var projectId = GetParentOfType<MainViewModel>().ProjectId;
            var apartments = context.GetQuery<ApartmentDesign>()
                .Include(x => x.Design.Order)
                .Include(x => x.Apartment.House)
                .Where(x => x.Design.Order.ProjectId == projectId && x.Design.Order.Stage == OrderStage.Contract && x.Design.Order.IsActive)
                .ToList();
            var batches = context.GetQuery<DeliveryBatch>()
                .Where(x => x.ProjectId == ProjectId)
                .ToList();

            var items = new List<ScheduleRowViewModel>();

            // Designs are taken as distinct group keys, so each design object yields one row,
            // however many apartments it spans.
            foreach (var design in apartments.GroupBy(x => x.Design).Select(x => x.Key))
            {
                items.Add(new ScheduleRowViewModel(this, CommonServices, design));
            }

            // Maps each house group id to the largest cell count any row has for it. Entries start
            // at 1, so a group that appears only with empty lists still gets one padded cell per
            // row.
            var maxHouseGroups = new Dictionary<int, int>();

            foreach (var item in items)
            {
                foreach (var houseGroup in item.HouseGroups.Keys)
                {
                    if (!maxHouseGroups.ContainsKey(houseGroup))
                    {
                        maxHouseGroups.Add(houseGroup, 1);
                    }
                    var houseGroupCount = item.HouseGroups[houseGroup].Count;
                    if (houseGroupCount > maxHouseGroups[houseGroup])
                    {
                        maxHouseGroups[houseGroup] = houseGroupCount;
                    }
                }
            }

            // Example: row A has group 5 with 3 cells and group 7 with 2 cells, and row B has
            // group 5 with 1 cell. The maxima are {5: 3, 7: 2}, so B gets 2 empty cells in group 5
            // and a new group 7 holding 2 empty cells.
            foreach (var item in items)
            {
                foreach (var houseGroupId in maxHouseGroups.Keys)
                {
                    var maxCount = maxHouseGroups[houseGroupId];

                    if (!item.HouseGroups.ContainsKey(houseGroupId))
                    {
                        item.HouseGroups.Add(houseGroupId, new List<ApartmentCellViewModel>());
                    }

                    var list = item.HouseGroups[houseGroupId];
                    var difference = maxCount - list.Count;
                    if (difference > 0)
                    {
                        for (int i = 0; i < difference; i++)
                        {
                            list.Add(new ApartmentCellViewModel(item, CommonServices));
                        }
                    }
                }
            }

            // Assigned after the padding so that DataChanged listeners receive rows that are
            // already aligned.
            Items = items;

            var generator = new ColorGenerator();
            // Colours already stored on batches, plus opaque white, are excluded from generation.
            // Newly generated colours are not added to this list.
            var usedColors = batches.Where(x => !string.IsNullOrEmpty(x.Color)).Select(x => x.Color).ToList();
            usedColors.Add("#FFFFFFFF");

            foreach (var batch in batches)
            {
                if (string.IsNullOrEmpty(batch.Color))
                {
                    string color;
                    do
                    {
                        color = generator.NextColor();
                    }
                    while (usedColors.Contains(color));

                    batch.Color = color;
                }
            }

            // Persists the newly assigned colours on the batches that the context is tracking.
            context.SaveChanges();

            // The empty batch is inserted after SaveChanges and is never added to the context, so
            // it stays a list-only entry at index 0.
            batches.Insert(0, new DeliveryBatch { });
            DeliveryBatches = batches;

            return Task.FromResult(Entity);
        }
    }
}
