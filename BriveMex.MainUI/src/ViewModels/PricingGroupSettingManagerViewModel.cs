/*
 * Loads every pricing group and shows it two ways: a grid of the groups that are not
 * category-only, and a tree where groups and category-only entries sit under their parent by
 * ParentId. Grid and Tree share the same group view model instances. View models are created, and
 * tree items added, through the application dispatcher, so that work happens on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using Common.Utils.Misc;
using Common.DataModel.Interfaces;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Interfaces;
using BriveMex.DataModel;
using BriveMex.CommonLib.Helpers;
using BriveMex.MainUI.Interfaces;
using BriveMex.MainUI.Helpers;
using Common.UI.Collections;
using Microsoft.EntityFrameworkCore;

namespace BriveMex.MainUI.ViewModels
{
    public class PricingGroupSettingManagerViewModel : CustomViewModelBaseExtension<SettingsManagerViewModel>, ISettingsView, ICloneable<IViewModelBaseExtension>
    {
        public PricingGroupGridViewModel Grid { get; }
        public PricingGroupTreeViewModel Tree { get; }
        public string Group { get; } = GetTranslation.Pricing;
        public Uri Image { get; } = Icons.PriceSmall;

        public PricingGroupSettingManagerViewModel(SettingsManagerViewModel parent, CommonUiServices commonServices) : base(parent, commonServices)
        {
            Grid = new PricingGroupGridViewModel(this, commonServices);
            Tree = new PricingGroupTreeViewModel(this, commonServices);
            _text = GetTranslation.PricingGroups;
            IsAutoInvalidateEnabled = true;
        }
        /// <summary>
        /// Refresh
        /// </summary>
        protected override System.Threading.Tasks.Task OnRefresh(bool minorRefresh)
        {
            using IDataContext context = _dataContextFactory.GetContext();
            List<PricingGroup> pricingGroups = context.GetQuery<PricingGroup>().Include(x => x.Script).ToList();
            // Replaces the tree collection with an empty one first; it is filled only after the
            // whole hierarchy is built.
            Tree.Items = new ObservableCollectionEx<PricingGroupCategoryViewModel>();
            List<PricingGroupViewModel> groupViewModels = new List<PricingGroupViewModel>();
            foreach (PricingGroup pg in pricingGroups.Where(x=>!x.IsCategoryOnly))
            {
                PricingGroupViewModel groupViewModel = Application.Current.Dispatcher.Invoke(() =>
                {
                    return new PricingGroupViewModel(this, CommonServices, pg, Tree.OnItemsCollectionChanged);
                });
                groupViewModels.Add(groupViewModel);
            };
            Grid.Items = new ObservableCollectionEx<PricingGroupViewModel>(groupViewModels);
            List<PricingGroupCategoryViewModel> categoryViewModels = new List<PricingGroupCategoryViewModel>();

            foreach (PricingGroup cat in pricingGroups.Where(x => x.IsCategoryOnly))
            {
                PricingGroupCategoryViewModel categoryViewModel = Application.Current.Dispatcher.Invoke(() =>
                {
                    return new PricingGroupCategoryViewModel(this, CommonServices, cat, Tree.OnItemsCollectionChanged);
                });
                categoryViewModels.Add(categoryViewModel);
            };
            List<PricingGroupCategoryViewModel> cats = new List<PricingGroupCategoryViewModel>();
            // Group view models go into the same list as the categories, so a group can also be a
            // parent and appears in the tree.
            cats.AddRange(groupViewModels);
            cats.AddRange(categoryViewModels);
            List<PricingGroupCategoryViewModel> items = GenerateHierarchialList(cats);
            Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (PricingGroupCategoryViewModel item in items)
                {
                    Tree.Items.Add(item);
                }
            });
            return System.Threading.Tasks.Task.CompletedTask;
        }
        public List<PricingGroupCategoryViewModel> GenerateHierarchialList(List<PricingGroupCategoryViewModel> items)
        {
            // Attaches each entry that has a ParentId to the entry with that Id, then re-sorts the
            // parent's children by Entity.Order. Parents are looked up in the whole flat list, so
            // nesting of any depth works whatever the input order.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                PricingGroupCategoryViewModel item = items[i];
                if (item.ParentId.HasValue)
                {
                    PricingGroupCategoryViewModel parent = items.FirstOrDefault(x => x.Id == item.ParentId);
                    // An entry whose parent Id is not found is attached nowhere, and because it
                    // still has a ParentId the returned roots leave it out too.
                    if (parent != null)
                    {
                        parent.Items.Add(item);
                        var list = parent.Items.OrderBy(x => x.Entity.Order).ToList();
                        parent.Items.Clear();
                        foreach (var j in list)
                        {
                            parent.Items.Add(j);

                        }
                    }
                }
            }
            // For example, A (Id 1, Order 2, no parent), B (Id 2, parent 1) and C (Id 3, Order 1,
            // no parent) return [C, A], with B under A.
            return items.Where(x => (x.ParentId == null)).OrderBy(x => x.Entity.Order).ToList();
        }
    }
}
