/*
 * Code-behind for a grid in which each row is a house, stair and floor group and every column
 * after the first three is one apartment; clicks assign the apartments' designs to the view
 * model's current DeliveryBatch or remove them from it. A left click on a group column assigns
 * every free design in that house, stair or row, while a left click on an apartment column adds or
 * removes that apartment's designs depending on its status. A right click builds a context menu of
 * single-design actions through GenerateRightClickList. Whenever the DataContext changes, the
 * apartment columns are rebuilt to match the widest row, and ApartmentColumnsOffset is what links
 * a column's display index to an apartment index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ZALRIRO.Common.Utils;
using Microsoft.Xaml.Behaviors;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.ViewModels;
using BriveMex.MainUI.Helpers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using BriveMex.MainUI.Attached;
using BriveMex.CommonLib.Helpers;
using Style = System.Windows.Style;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for DeliveryBatchApartmentsManagerView.xaml
    /// </summary>
    public partial class DeliveryBatchApartmentsManagerView
    {
        /// <summary>
        /// The first three columns are house, stair and floor, so the apartment at index i is shown
        /// at display index i + 3. For example, column 5 maps to apartment 2. UpdateGrid keeps
        /// every column below this offset.
        /// </summary>
        readonly int ApartmentColumnsOffset = 3;

        public DeliveryBatchApartmentsManagerView()
        {
            InitializeComponent();

            this.DataContextChanged += DeliveryBatchApartmentsManagerView_DataContextChanged;

            // The menu is built again for each right-clicked cell, so its entries always reflect
            // the current batch assignments.
            Interaction.GetBehaviors(MainGrid).Add(new DynamicContextMenuBehavior(x =>
            {
                return GenerateRightClickList(x);
            }));

            // Passing true for handledEventsToo makes ProcessLeftClick run even when the grid has
            // already marked the mouse-down event as handled.
            MainGrid.AddHandler(UIElement.MouseLeftButtonDownEvent, new RoutedEventHandler(ProcessLeftClick), true);
        }

        /// <summary>
        /// Works out the clicked row and column from either a plain cell or a merged cell. On an
        /// apartment column it offers one toggle per design that is free or in this batch. On a
        /// group column it offers one "add" entry per distinct design name among the group's free
        /// designs. If no row or column can be resolved, it returns an empty menu.
        /// </summary>
        public UserAction[] GenerateRightClickList(GridViewCellBase cell)
        {
            ProjectApartmentsRowViewModel? vm = null;
            UserAction[]? list = null;

            var dataContext = DataContext as DeliveryBatchApartmentsManagerViewModel;
            var batch = dataContext?.DeliveryBatch;
            int? columnIndex = null;

            // A plain cell can hold the row view model itself or merged-cell data; a merged cell
            // always holds merged-cell data.
            if (cell is GridViewCell)
            {
                var clickedCell = cell as GridViewCell;
                if (clickedCell!.Value is ProjectApartmentsRowViewModel)
                {
                    vm = clickedCell.Value as ProjectApartmentsRowViewModel;
                    columnIndex = clickedCell!.Column.DisplayIndex;
                }
                else if (clickedCell!.Value is MergedCellDataBind<ProjectApartmentsRowViewModel>)
                {
                    // A merged cell spans several columns, so its logical column comes from the
                    // bound ColumnIndex rather than from the grid column.
                    var mergedValue = clickedCell.Value as MergedCellDataBind<ProjectApartmentsRowViewModel>;
                    vm = mergedValue!.Parent;
                    columnIndex = mergedValue!.ColumnIndex;
                }
            }
            else if (cell is GridViewMergedCell)
            {
                var clickedCell = cell as GridViewMergedCell;
                var mergedValue = clickedCell!.Value as MergedCellDataBind<ProjectApartmentsRowViewModel>;
                vm = mergedValue!.Parent;
                columnIndex = mergedValue!.ColumnIndex;
            }

            if(vm is null ||  columnIndex is null)
                return [];

            // Any column below the offset gives a negative index and falls through to the group
            // branch.
            int apartmentIndex = columnIndex.Value - ApartmentColumnsOffset;
            if (apartmentIndex >= 0 && apartmentIndex < vm.ApartmentNames.Count)
            {
                var apartment = vm.Apartments[apartmentIndex];
                // Designs in other batches are left out, so the menu only ever adds free designs
                // or removes designs from this batch.
                var designs = apartment.Designs
                    .Where(design => !design.DeliveryBatchId.HasValue || design.DeliveryBatchId == batch.Id)
                    .ToList();

                // The array is sized before the status check; an apartment whose designs all
                // belong to other batches yields no menu at all.
                list = new UserAction[designs.Count];

                if (apartment.Status == ProjectApartmentViewModel.DesignCollectionStatus.FullyInOtherBatches)
                {
                    return [];
                }

                foreach (var (design, index) in designs.Select((item, index) => (item, index)))
                {
                    // Each command captures its own design, so choosing an entry toggles only that
                    // design and then refreshes the apartment.
                    Telerik.Windows.Controls.DelegateCommand cc = new(_ =>
                    {
                        AddSingleDesign(design, batch, apartment);
                    }, _ => true);

                    // The Delete icon marks designs that already have a batch, where choosing the
                    // entry will remove them.
                    list[index] = new UserAction(new StaticText($"{design.Design}")
                        , design.DeliveryBatch == null ? Icons.AddNew : Icons.Delete, cc);
                }
            }
            else
            {
                // Collects the apartments of every row in the clicked house, stair or floor,
                // skipping apartments whose designs are all in other batches.
                var apartments = dataContext!.Items
                    .Where(x => IsInClickedGroup(vm, columnIndex.Value, x))
                    .SelectMany(x => x.Apartments)
                    .Where(apartment => !(apartment.Status == ProjectApartmentViewModel.DesignCollectionStatus.FullyInOtherBatches))
                    .ToList();

                // Free designs are grouped by their text. For example, if three apartments each
                // have a free "A" and one has a free "B", the menu gets two entries, and choosing
                // "A" adds all three designs.
                var byGrouping = apartments                       
                    .SelectMany(x => x.Designs)
                    .Where(design => design.DeliveryBatch == null)
                    .GroupBy(design => design.Design.ToString())
                    .Select(grouping => grouping.ToList())
                    .ToList();

                list = new UserAction[byGrouping.Count];
                foreach (var item in byGrouping.Select((item, index) => (item, index)))
                {
                    var designs = item.item;
                    Telerik.Windows.Controls.DelegateCommand cc = new(_ =>
                    {
                        AddMultipleDesigns(designs, batch, apartments);
                    }, _ => true);

                    list[item.index] = new UserAction(new StaticText($"{designs.First().Design}") , Icons.AddNew, cc);
                }


            }

            return list ?? [];
        }

        /// <summary>
        /// Column 0 matches rows of the same house, column 1 rows of the same house and stair, and
        /// column 2 rows of the same house, stair and floor. Any other column matches nothing. The
        /// string casts make each comparison a string comparison.
        /// </summary>
        internal static bool IsInClickedGroup(ProjectApartmentsRowViewModel clickedObject, int column, ProjectApartmentsRowViewModel currentObject)
        {
            if (column == 0)
                return currentObject.HouseName == (string?)clickedObject.HouseName;

            if (column == 1)
                return clickedObject.HouseName == (string?)currentObject.HouseName && currentObject.Stair == (string?)clickedObject.Stair;

            return column == 2
                && clickedObject.HouseName == (string?)currentObject.HouseName
                && currentObject.Stair == (string?)clickedObject.Stair
                && currentObject.Floor == (string?)clickedObject.Floor;
        }

        /// <summary>
        /// Passes no parent, so AddSingleDesign skips its per-design refresh; every affected
        /// apartment is refreshed once at the end. Because AddSingleDesign toggles membership, a
        /// design already in the batch would be removed.
        /// </summary>
        private void AddMultipleDesigns(List<ApartmentDesign> designs, DeliveryBatch? batch, List<ProjectApartmentViewModel> vms)
        {
            foreach (ApartmentDesign design in designs)
            {
                AddSingleDesign(design, batch, null);
            }

            vms.ForEach(vm => vm.Refresh());
        }

        /// <summary>
        /// Toggles membership. The batch collection, the DeliveryBatch reference and
        /// DeliveryBatchId are always updated together, so all three stay consistent.
        /// </summary>
        private void AddSingleDesign(ApartmentDesign design, DeliveryBatch? batch,
            ProjectApartmentViewModel? parent = null)
        {
            if (batch.ApartmentDesigns.Contains(design))
            {
                batch.ApartmentDesigns.Remove(design);
                design.DeliveryBatch = null;
                design.DeliveryBatchId = null;
            }
            else
            {
                batch.ApartmentDesigns.Add(design);
                design.DeliveryBatch = batch;
                design.DeliveryBatchId = batch.Id;
            }


            parent?.Refresh();
        }

        /// <summary>
        /// Uses the first selected cell when there is one; otherwise it uses the current cell's
        /// column, or -1 if there is none. Without a selected item, it searches the rows by house
        /// name for column 0 or stair for column 1, comparing against the current cell's text; any
        /// other column gives null.
        /// </summary>
        private ProjectApartmentsRowViewModel? GetSelectedRow(RadGridView grid, out int column)
        {
            var reference = grid.SelectedCells.FirstOrDefault();

            var cc = grid.CurrentCell;

            var dataContext = DataContext as DeliveryBatchApartmentsManagerViewModel;
            var batch = dataContext!.DeliveryBatch;

            var currentColumnIndex = reference == null ? (cc?.Column.DisplayIndex ?? -1) : reference.Column.DisplayIndex  ;
            column = currentColumnIndex;
            return reference?.Item as ProjectApartmentsRowViewModel
                 ?? dataContext.Items.FirstOrDefault(x => 
                      currentColumnIndex == 0 ? x.HouseName == cc!.Value.ToString()
                          : currentColumnIndex == 1 && x.Stair == cc!.Value.ToString());

        }

        /// <summary>
        /// Group columns only ever add designs, because AssignDesignToBatch ignores designs that
        /// already have a batch. Apartment columns either add or remove designs depending on the
        /// apartment's status.
        /// </summary>
        private void ProcessLeftClick(object sender, RoutedEventArgs e)
        {
            var grid = sender as RadGridView;
            
            if (grid != null)
            {
                var dataContext = DataContext as DeliveryBatchApartmentsManagerViewModel;
                var batch = dataContext!.DeliveryBatch;
                var apartmentViewModel = GetSelectedRow(grid, out int column);
                
                if(apartmentViewModel is null) return;

                
                switch (column)
                {
                    case 0:
                        // Rows are matched by HouseId here, not by house name. The query is
                        // deferred, so it is enumerated twice: once to assign the designs and once
                        // to refresh the apartments.
                        var applyApartments = dataContext.Items.Where(vm2 => vm2.HouseId == apartmentViewModel.HouseId)
                                .SelectMany(vm => vm.Apartments)
                                .Where(apartment => !(apartment.Status == ProjectApartmentViewModel.DesignCollectionStatus.FullyInOtherBatches));
                        
                        applyApartments.SelectMany(apartment => apartment.Designs)
                                .ForEach(design => AssignDesignToBatch(design, batch));
                        applyApartments.ForEach(apartment => apartment.Refresh());
                        break;

                    case 1:
                        // Restricts the rows to the clicked stair within the same house.
                        var applyStairApartments = dataContext.Items.Where(vm2 => vm2.Stair == (string?)apartmentViewModel.Stair && vm2.HouseId == apartmentViewModel.HouseId)
                                .SelectMany(vm => vm.Apartments)
                                .Where(apartment => !(apartment.Status == ProjectApartmentViewModel.DesignCollectionStatus.FullyInOtherBatches));
                        
                        applyStairApartments.SelectMany(apartment => apartment.Designs)
                                .ForEach(design => AssignDesignToBatch(design, batch));
                        applyStairApartments.ForEach(apartment => apartment.Refresh());
                        break;

                    case 2:
                        apartmentViewModel.Apartments.Where(apartment => !(apartment.Status == ProjectApartmentViewModel.DesignCollectionStatus.FullyInOtherBatches))
                                .SelectMany(apartment => apartment.Designs)
                                .ForEach(design => AssignDesignToBatch(design, batch));
                        // Refreshes every apartment in the row, including those skipped because
                        // their designs are all in other batches.
                        apartmentViewModel.Apartments.ForEach(apartment => apartment.Refresh());
                        break;

                    default:
                        var apartmentIndex = column - ApartmentColumnsOffset;
                        if (apartmentIndex >= 0 && apartmentIndex < apartmentViewModel.ApartmentNames.Count)
                        {
                            var apartment = apartmentViewModel.Apartments[apartmentIndex];
                            // The status is read once, so every design in the apartment goes
                            // through the same branch even as assignments change during the loop.
                            var status = apartment.Status;
                            apartment.Designs.ForEach(design =>
                            {
                                switch (status)
                                {
                                    // Apartments that are not fully assigned get all of their free
                                    // designs added; designs already in other batches stay where
                                    // they are.
                                    case ProjectApartmentViewModel.DesignCollectionStatus.Unassigned:
                                    case ProjectApartmentViewModel.DesignCollectionStatus.PartiallyAssigned:
                                    case ProjectApartmentViewModel.DesignCollectionStatus.PartiallyInAnotherBatch:
                                        AssignDesignToBatch(design, batch);
                                        break;
                                    // A fully assigned apartment is cleared, but only designs in
                                    // this batch are removed. Other statuses, such as designs
                                    // fully in other batches, change nothing.
                                    case ProjectApartmentViewModel.DesignCollectionStatus.FullyInCurrentBatch:
                                    case ProjectApartmentViewModel.DesignCollectionStatus.FullyInCurrentAndOtherBatches:
                                        if (design.DeliveryBatchId == batch.Id)
                                        {
                                            batch.ApartmentDesigns.Remove(design);
                                            design.DeliveryBatch = null;
                                            design.DeliveryBatchId = null;
                                        }
                                        break;
                                }
                            });

                            apartment.Refresh();
                        }
                        break;
                }

                // Clearing the selection means the next click is resolved by GetSelectedRow from
                // the new cell rather than from the earlier selection.
                grid.SelectedCells.Clear();
            }
        }

        /// <summary>
        /// The column count is the largest apartment count of any row, or 0 if there are no rows.
        /// Rebuilding with 0 leaves only the three group columns.
        /// </summary>
        private void DeliveryBatchApartmentsManagerView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = this.DataContext as DeliveryBatchApartmentsManagerViewModel;


            if (vm != null && vm.Items != null)
            {
                var maxColumns = 0;
                if (vm.Items.Count > 0)
                    maxColumns = vm.Items.Max(o => o.ApartmentNames.Count());

                // Invoke runs the rebuild synchronously on the application's UI dispatcher.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateGrid(maxColumns);
                }));
            }
        }

        /// <summary>
        /// Removes the old apartment columns and adds maxColumns new ones. Each new column binds
        /// its text to ApartmentNames[i] and its background to Apartments[i].Status through
        /// CollectionFillConverter.
        /// </summary>
        private void UpdateGrid(int maxColumns)
        {
            // Removing from the end avoids shifting the indexes of columns still to be removed,
            // and the loop stops at the offset to keep the group columns.
            for (var i = MainGrid.Columns.Count - 1; i >= ApartmentColumnsOffset; i--)
            {
                MainGrid.Columns.RemoveAt(i);
            }

            for (var i = 0; i < maxColumns; ++i)
            {
                // For example, when i is 2 the path is ApartmentNames[2], and that column appears
                // at display index 5.
                var binding = new System.Windows.Data.Binding($"{nameof(ProjectApartmentsRowViewModel.ApartmentNames)}[{i}]");

                var gridFactory = new FrameworkElementFactory(typeof(Grid));
                gridFactory.SetValue(Grid.VerticalAlignmentProperty, VerticalAlignment.Stretch);
                gridFactory.SetValue(Grid.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
                gridFactory.SetValue(Grid.HeightProperty, 29.0);
                gridFactory.SetValue(Grid.MinHeightProperty, 29.0);


                var textFactory = new FrameworkElementFactory(typeof(TextBlock));
                gridFactory.AppendChild(textFactory);
                textFactory.SetBinding(TextBlock.TextProperty, binding);
                textFactory.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
                textFactory.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
                gridFactory.SetValue(TextBlock.HeightProperty, 29.0);
                gridFactory.SetValue(TextBlock.MinHeightProperty, 29.0);

                var textCellTemplate = new DataTemplate();
                textCellTemplate.VisualTree = gridFactory;

                // The status binding lets the cell background reflect how much of the apartment is
                // assigned.
                var statusBinding = new System.Windows.Data.Binding($"{nameof(ProjectApartmentsRowViewModel.Apartments)}[{i}].Status")
                {
                    Converter = new CollectionFillConverter(),
                };

                gridFactory.SetBinding(Panel.BackgroundProperty, statusBinding);

                // The template is sealed only after the background binding is set, because a
                // sealed template's factories can no longer be changed.
                textCellTemplate.Seal();

                // Apartment columns are fixed at 30 units wide and are read-only, so clicks select
                // cells instead of starting an edit.
                var col = new GridViewDataColumn()
                {
                    IsReadOnly = true,
                    IsResizable = false,
                    Width = new GridViewLength(30.0),
                    CellTemplate = textCellTemplate,
                    CellStyle = new Style()
                };
                col.CellStyle.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(1, 1, 1, 1)));

                MainGrid.Columns.Add(col);
            }
        }

        /// <summary>
        /// Only designs with no batch id are added. Designs in any batch, this one included, are
        /// left untouched, so calling this again on the same design changes nothing.
        /// </summary>
        internal static void AssignDesignToBatch(ApartmentDesign design, DeliveryBatch b)
        {

            if (design.DeliveryBatchId == null)
            {
                b.ApartmentDesigns.Add(design);
                design.DeliveryBatch = b;
                design.DeliveryBatchId = b.Id;
            }
        }
    }
}
