/*
 * Manages the flat grid of pricing groups that sits beside the parent's category tree. It adds,
 * edits and deletes PricingGroup rows. Whenever the grid's items change, it rebuilds the parent's
 * tree, which holds both category nodes and these pricing-group nodes. New groups get the tree's
 * change handler as their callback, so edits to their children also reach the tree.
 */
using Common.UI.Collections;
using Common.UITelerik.Classes;
using ZALRIRO.Common.Utils.Extensions;
using BriveMex.MainUI.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    public class PricingGroupGridViewModel : ObjectManagerViewModel<PricingGroupViewModel, PricingGroupSettingManagerViewModel>
    {
        public DelegateCommand AddPricingGroupCommand { get; private set; }
        public DelegateCommand EditPricingGroupCommand { get; private set; }
        public override DelegateCommand DeleteItemsCommand { get; }


        public PricingGroupGridViewModel(PricingGroupSettingManagerViewModel parent, CommonUiServices commonServices) : base(parent, commonServices, multipleSelections: true)
        {
            AddPricingGroupCommand = new DelegateCommand(AddPricingGroupCommand_Executed);
            EditPricingGroupCommand = new DelegateCommand(EditPricingGroupCommand_Executed, SingleItemSelected);
            DeleteItemsCommand = new DelegateCommand(DeletePricingGroup_Executed, ItemsSelected);

            var add = new UserAction(GetTranslation.Add, Icons.AddNew, AddPricingGroupCommand);
            var edit = new UserAction(GetTranslation.Edit, Icons.Edit, EditPricingGroupCommand);
            var delete = new UserAction(GetTranslation.Delete, Icons.Delete, DeleteItemsCommand);
            UserActionTab = new UserActionTab(GetTranslation.PricingGroups, new UserActionGroup[]
           {
                new UserActionGroup(GetTranslation.PricingGroups, new UserAction[]
            {
                    add,
                    edit,
                    delete,
            })
           });

            SetCommands(AddPricingGroupCommand, EditPricingGroupCommand, DeleteItemsCommand);
        }

        public override void OnItemsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // GetAllItems flattens each root and its descendants, and it also empties their child
            // collections. After this loop every tree node is detached, ready for
            // GenerateHierarchialList to regroup it.
            var items = new List<PricingGroupCategoryViewModel>();
            // Update all but PricingGroup items
            foreach (var item in ParentViewModel.Tree.Items)
            {
                items.AddRange(ParentViewModel.Tree.GetAllItems(item));
            }
            // Remove PricingGroup items, they will be added back in the next call
            items.RemoveAll(x => x is PricingGroupViewModel);
            // Add the new PricingGroup items
            items.AddRange(Items);
            // The hierarchy is rebuilt from the flattened list. The tree's roots are then replaced
            // by the result.
            var sortedList = ParentViewModel.GenerateHierarchialList(items);
            ParentViewModel.Tree.Items.Clear();
            foreach (var it in sortedList)
            {
                ParentViewModel.Tree.Items.Add(it);
            }
        }

        public bool SingleItemSelected(object parameter)
        {
            return SelectedItems.Count == 1;
        }
        public bool ItemsSelected(object parameter)
        {
            return SelectedItems.Count >= 1;
        }

        public void AddPricingGroupCommand_Executed(object parameter)
        {
            PricingGroup pg;
            using (var context = _dataContextFactory.GetContext())
            {
                pg = new PricingGroup();
                string name = GetTranslation.NewPricingGroup;
                // The name is made unique only against the names of the grid's pricing groups. New
                // groups also get a default gross profit of 23 percent and are marked as not
                // category-only.
                pg.Name = name.MakeUnique(Items.Select(x => x.Name).ToList());
                // Set some default values
                pg.GrossProfitPercent = new decimal(23);
                pg.IsCategoryOnly = false;
                context.Add(pg);
                // The group is saved before the view model is created, so the entity already has
                // its database Id when the tree places it.
                context.SaveChanges();
                var vm = new PricingGroupViewModel(this, CommonServices, pg, ParentViewModel.Tree.OnItemsCollectionChanged);
                Items.Add(vm);
            }
        }

        private async void EditPricingGroupCommand_Executed(object parameter)
        {
            await ((ViewModelBaseExtension)SelectedItem).Refresh();
            // The selected item is refreshed and awaited first, so the 1024 by 768 modal dialog
            // opens with current data.
            _dialogService.ShowModalDialog(SelectedItem, "", 1024, 768);
        }

        public void DeletePricingGroup_Executed(object parameter)
        {
            // With more than one row selected, the message uses a format string with the selection
            // count. Otherwise it uses a singular message. Both are looked up by key, with a
            // built-in default text.
            var confirmMessage = SelectedItems.Count > 1 ?
                string.Format(GetTranslation.GetDefault("Haluatko varmasti poistaa valitut {0} hinnoitteluryhmää?", "ConfirmDeletePricingGroupsFormat"), SelectedItems.Count) :
                (string)GetTranslation.GetDefault("Haluatko varmasti poistaa valitun hinnoitteluryhmän?", "ConfirmDeletePricingGroup");
            if (UIHelper.ConfirmDelete(_dialogService, confirmMessage))
            {
                using (var context = _dataContextFactory.GetContext())
                {
                    // The selection is copied once, so the database delete and the later removal
                    // from Items both work on the same set.
                    var selected = SelectedItems.ToArray();
                    foreach (var item in selected)
                    {
                        context.Attach(item.Entity);
                        context.Delete(item.Entity);
                    }
                    try
                    {
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        _dialogService.ShowErrorDialog(ex);
                        // If the save fails, the error is shown and the method returns before any
                        // row is removed from Items. In that case the grid keeps all the selected
                        // groups.
                        return;
                    }
                    foreach (var item in selected)
                    {
                        Items.Remove(item);
                    }
                }
            }
        }
    }
}
