/*
 * Manages the tree of pricing-group categories and lets the user reorder it by drag and drop.
 * DropCommand only records the current node count. The actual save happens in
 * OnItemsCollectionChanged, which every node calls when its children change. Once the count
 * matches the recorded count again, the whole tree is renumbered depth-first and saved with each
 * node's parent. Adding, editing and deleting apply only to category nodes, not to
 * PricingGroupViewModel nodes.
 */
using Common.DataModel.Models;
using Common.UI.Collections;
using Common.UITelerik.Classes;
using ZALRIRO.Common.Utils.Extensions;
using BriveMex.MainUI.Helpers;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    public class PricingGroupTreeViewModel : ObjectManagerViewModel<PricingGroupCategoryViewModel, PricingGroupSettingManagerViewModel>
    {
        public DelegateCommand AddGroupCommand { get; private set; }
        public DelegateCommand EditGroupCommand { get; private set; }
        public override DelegateCommand DeleteItemsCommand { get; }
        public DelegateCommand DropCommand { get; private set; }
        /// <summary>
        /// These fields carry state from DropCommand_Executed to OnItemsCollectionChanged. The
        /// first marks that a drop is pending. The second holds the node count at the start of the
        /// drop.
        /// </summary>
        private bool _dropCommandOnGoing = false;
        private int _latestCount = 0;

        public PricingGroupTreeViewModel(PricingGroupSettingManagerViewModel parent, CommonUiServices commonServices) : base(parent, commonServices, multipleSelections: false)
        {
            AddGroupCommand = new DelegateCommand(AddGroupCommand_Executed);
            EditGroupCommand = new DelegateCommand(EditGroupCommand_Executed, CategorySelected);
            DeleteItemsCommand = new DelegateCommand(DeleteGroup_Executed, CategorySelected);
            DropCommand = new DelegateCommand(DropCommand_Executed);

            var addToGroup = new UserAction(GetTranslation.AddMainGroup, Icons.AddNew, AddGroupCommand);
            var editGroup = new UserAction(GetTranslation.EditMainGroup, Icons.Edit, EditGroupCommand);
            var deleteGroup = new UserAction(GetTranslation.DeleteMainGroup, Icons.Delete, DeleteItemsCommand);
            UserActionTab = new UserActionTab(GetTranslation.PricingGroupOrdering, new UserActionGroup[]
           {
                new UserActionGroup(GetTranslation.PricingGroupOrdering, new UserAction[]
            {
                    addToGroup,
                    editGroup,
                    deleteGroup,
            })
           });

            SetCommands(AddGroupCommand, EditGroupCommand, DeleteItemsCommand);
        }

        public List<PricingGroupCategoryViewModel> GetAllItems(PricingGroupCategoryViewModel item)
        {
            var ret = new List<PricingGroupCategoryViewModel>();
            ret.Add(item);
            foreach(var citem in item.Items)
            {
                ret.AddRange(GetAllItems(citem));
            }
            // The child collection is replaced only after its descendants have been collected. A
            // new collection also raises PropertyChanged(Items) and so calls the node's change
            // callback. For example, A{B,C} returns [A, B, C] and leaves A, B and C childless.
            item.Items = new ObservableCollectionEx<PricingGroupCategoryViewModel>();
            return ret;
        }

        private int GetTotalCount(ICollection<PricingGroupCategoryViewModel> items)
        {
            var count = 0;
            foreach(var item in items)
            {
                // Each node counts as one plus its descendants. For roots A{B,C} and D, the total
                // is 3 + 1 = 4.
                count += GetTotalCount(item);
            }
            return count;
        }

        private int GetTotalCount(PricingGroupCategoryViewModel item)
        {
            var count = 1;
            foreach(var individualItem in item.Items)
            {
                count += GetTotalCount(individualItem);
            }
            return count;
        }

        private void SetOrderAndParent(PricingGroupCategoryViewModel parent, PricingGroupCategoryViewModel vm, Common.DataModel.Interfaces.IDataContext context, ref int order)
        {
            var entity = vm.Entity;
            context.Attach(entity);

            // Order is numbered depth-first, parent before children, and the counter is shared
            // across the whole tree. Roots get ParentId null. For roots A{B,C} and D: A=1, B=2,
            // C=3, D=4, and B and C get A's Id as their parent.
            entity.Order = order++;
            entity.ParentId = parent?.Id;

            foreach (var item in vm.Items)
            {
                SetOrderAndParent(vm, item, context, ref order);
            }
        }

        private void RemoveTreeViewItem(ICollection<PricingGroupCategoryViewModel> items, PricingGroupCategoryViewModel removedItem)
        {
            // The item is removed at every depth, because its position in the tree is not known.
            items.Remove(removedItem);
            foreach (var item in items)
            {
                RemoveTreeViewItem(item.Items, removedItem);
            }
        }

        public override void OnItemsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The save runs only once the total count is back to the value recorded at the drop. A
            // move that causes a removal and then an addition saves only after the addition. The
            // flag is cleared first, so one drop saves once.
            if (_dropCommandOnGoing && _latestCount == GetTotalCount(Items))
            {
                _dropCommandOnGoing = false;
                using (var context = _dataContextFactory.GetContext())
                {
                    var order = 1;
                    foreach (var vm in Items)
                    {
                        SetOrderAndParent(parent: null, vm, context, ref order);
                    }
                    context.SaveChanges();
                }
            }
        }

        public bool CategorySelected(object parameters)
        {
            // Returns true only for a selected node that is not a PricingGroupViewModel, so edit
            // and delete apply just to categories.
            return SelectedItem != null && !(SelectedItem is PricingGroupViewModel);
        }

        public void AddGroupCommand_Executed(object parameter)
        {
            PricingGroup pg;
            using (var context = _dataContextFactory.GetContext())
            {
                pg = new PricingGroup();
                string name = GetTranslation.NewMainGroup;
                pg.Name = name.MakeUnique(ParentViewModel.Grid.Items.Select(x => x.Name).ToList());
                pg.IsCategoryOnly = true;
                var items = Items;
                // With a node selected that allows drops, the new group becomes its child.
                // Otherwise it is added as a root with no ParentId.
                if (SelectedItem != null && SelectedItem.AllowDrop)
                {
                    pg.ParentId = SelectedItem.Id;
                    items = SelectedItem.Items;
                }
                context.Add(pg);
                context.SaveChanges();
                // The new node gets this tree's OnItemsCollectionChanged as its children callback,
                // so drops into it are seen by the save logic.
                var vm = new PricingGroupCategoryViewModel(this, CommonServices, pg, OnItemsCollectionChanged);
                items.Add(vm);
            }
        }

        private void EditGroupCommand_Executed(object parameter)
        {
            _dialogService.ShowModalDialog(SelectedItem, "", 220, 260);
        }

        public void DeleteGroup_Executed(object parameter)
        {
            var confirmMessage = GetTranslation.GetDefault("Haluatko varmasti poistaa valitun pääryhmän?", "ConfirmDeleteMainGroup");
            if (UIHelper.ConfirmDelete(_dialogService, confirmMessage))
            {
                PricingGroupCategoryViewModel selectedItemParent;
                using (var context = _dataContextFactory.GetContext())
                {
                    var pg = context.GetQuery<PricingGroup>().FirstOrDefault(x => x.Id == SelectedItem.Id);
                    if (pg != null)
                    {
                        var allPG = context.GetQuery<PricingGroup>().Where(x => x.ParentId == pg.Id).ToList();

                        context.Delete(pg);
                        context.SaveChanges();
                    }
                }

                selectedItemParent = SelectedItem;

                // Only the selected node is removed from the database. In the tree, its children
                // are moved up to the root level, so they stay visible after the deletion.
                RemoveTreeViewItem(Items, selectedItemParent);

                if (selectedItemParent.Items.Count > 0)
                {
                    foreach (var item in selectedItemParent.Items)
                    {
                        Items.Add(item);
                    }
                }
            }
        }

        protected void DropCommand_Executed(object parameter)
        {
            _dropCommandOnGoing = true;
            // Only records the state here. The reordering is saved later, by
            // OnItemsCollectionChanged.
            _latestCount = GetTotalCount(Items);
        }
    }
}
