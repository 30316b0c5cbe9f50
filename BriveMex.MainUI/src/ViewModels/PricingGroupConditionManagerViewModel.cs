/*
 * Lists pricing group conditions in Priority order and lets the user add, delete, clone, edit and
 * drag-reorder them, saving each confirmed change right away. OnRefresh rebuilds Items from a new
 * query and hooks Conditions_CollectionChanged to the new collection. That handler keeps Text
 * current, and after DropCommand has recorded the item count it renumbers every priority from list
 * position. Delete, Clone and Edit act on SelectedItem and are enabled only while one is set. Each
 * command opens its own data context and disposes it when the method returns.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Text;
using System.Collections.Specialized;
using Microsoft.Extensions.Logging;
using Telerik.Windows.Controls;
using BriveMex.DataModel;
using BriveMex.DataModel.Interfaces;
using Common.DataModel.Interfaces;
using BriveMex.MainUI.Interfaces;
using BriveMex.DataModel.Entities;
using BriveMex.CommonLib.Helpers;
using BriveMex.MainUI.Helpers;
using Tomers.WPF.Localization;
using Common.UI.Collections;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using Common.Utils.Misc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Logging.Debug;

namespace BriveMex.MainUI.ViewModels
{
    public class PricingGroupConditionManagerViewModel : ObjectManagerViewModel<PricingGroupConditionViewModel, SettingsManagerViewModel>, ISettingsView, ICloneable<IViewModelBaseExtension>
    {
        public DelegateCommand AddCommand { get; private set; }
        public override DelegateCommand DeleteItemsCommand { get; }
        public DelegateCommand CloneCommand { get; private set; }
        public DelegateCommand EditCommand { get; private set; }
        public DelegateCommand DropCommand { get; private set; }
        /// <summary>
        /// DropCommand sets these two fields, and they are used up by the next collection change
        /// whose count matches, which triggers the renumbering.
        /// </summary>
        private bool _dropCommandOnGoing;
        private int _latestCount;
        public FusionCatalogueVersion FusionCatalogue { get; set; }
        public string Name
        {
            get => FusionCatalogue?.Name;
            set
            {
                FusionCatalogue.Name = value;
                OnPropertyChanged("Name");
            }
        }
        public override string Text
        {
            get
            {
                // With a catalogue set, Text is the catalogue name followed by the item count,
                // such as "Main (3)", or just the name when the list is empty; without a catalogue
                // it is a translated fixed title.
                if (FusionCatalogue != null)
                {
                    var text = new StringBuilder(Name);
                    if (Items.Count > 0)
                    {
                        text.AppendFormat(" ({0})", Items.Count);
                    }

                    return text.ToString();
                }
                return LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.PricingGroupConditions", "Text", "Hinnoitteluryhmien ehdot");
            }
        }
        public System.Windows.FontWeight TextFontWeight
        {
            get
            {
                // Bold marks a list that holds at least one condition.
                if (Items.Count == 0)
                    return System.Windows.FontWeights.Normal;
                return System.Windows.FontWeights.Bold;
            }
        }
        public string Group { get; } = GetTranslation.Pricing;
        public Uri Image { get; } = Icons.PriceDataSmall;

        public PricingGroupConditionManagerViewModel(SettingsManagerViewModel parent, CommonUiServices commonServices) : base(parent, commonServices, true)
        {
            AddCommand = new DelegateCommand(AddCommand_Executed);
            DeleteItemsCommand = new DelegateCommand(DeleteCommand_Executed, ConditionSelected);
            CloneCommand = new DelegateCommand(CloneCommand_Executed, ConditionSelected);
            EditCommand = new DelegateCommand(EditCommand_Executed, ConditionSelected);
            DropCommand = new DelegateCommand(DropCommand_Executed);

            var addCommand = new UserAction(GetTranslation.Add, Icons.AddNew, AddCommand);
            var deleteCommand = new UserAction(GetTranslation.Delete, Icons.Delete, DeleteItemsCommand);
            var cloneCommand = new UserAction(GetTranslation.Clone, Icons.Clone, CloneCommand);
            var editCommand = new UserAction(GetTranslation.Edit, Icons.Edit, EditCommand);
            UserActionTab = new UserActionTab(GetTranslation.PricingGroupConditions, new UserActionGroup[] {
                new UserActionGroup(GetTranslation.PricingGroupConditions, new UserAction[] { addCommand, deleteCommand, cloneCommand, editCommand })
            });
            SetCommands(new DelegateCommand[] { AddCommand, DeleteItemsCommand, CloneCommand, EditCommand, DropCommand });
            // These chains tie the derived display properties to Items, so a change of Items also
            // updates Text and then TextFontWeight.
            AddPropertyChain("Items", "Text");
            AddPropertyChain("Text", "TextFontWeight");
            IsAutoInvalidateEnabled = true;
            InvalidateParent = true;
        }

        protected override System.Threading.Tasks.Task OnRefresh(bool minorRefresh)
        {
            using IDataContext context = _dataContextFactory.GetContext();
            // UniqueCatalogue is loaded eagerly because the context is disposed when this method
            // returns.
            List<PricingGroupCondition> conditionsFromQuery = context.GetQuery<PricingGroupCondition>()
                .Include(x => x.UniqueCatalogue)
                .OrderBy(x => x.Priority).ToList();
            var items = new List<PricingGroupConditionViewModel>();
            foreach (var condition in conditionsFromQuery)
            {
                items.Add(new PricingGroupConditionViewModel(this, CommonServices, context, condition));
            }
            // Each refresh replaces the collection with a new one, so the handler has to be
            // attached to every new instance.
            Items = new ObservableCollectionEx<PricingGroupConditionViewModel>(items);
            Items.CollectionChanged += Conditions_CollectionChanged;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// Points every listed condition at the supplied context, replacing the one it was built
        /// with.
        /// </summary>
        public void OpenDialog(IDataContext context)
        {
            foreach (var Condition in Items)
            {
                Condition.Context = context;
            }
        }
        protected bool ConditionSelected(object parameter)
        {
            return SelectedItem != null;
        }
        protected void AddCommand_Executed(object parameter)
        {
            using IDataContext context = _dataContextFactory.GetContext();
            PricingGroupConditionViewModel condition = new PricingGroupConditionViewModel(this, CommonServices, context);
            string title = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.NewCondition", "Text", "Uusi ehto");
            var result = _dialogService.ShowModalDialog(condition, title);
            if (result.HasValue && result.Value)
            {
                //set the number for the key to reduce user errors
                int maxValue = 0;
                // The new priority is the highest existing priority plus 1, or 1 when no condition
                // exists; priorities 1, 2 and 5 give 6. The Any check keeps Max from running on an
                // empty set, where it would throw.
                if (context.GetQuery<PricingGroupCondition>().Any())
                {
                    maxValue = context.GetQuery<PricingGroupCondition>().Select(x => x.Priority).Max();
                }
                condition.Entity.Priority = maxValue + 1;
                context.Add(condition.Entity);
                context.SaveChanges();
                Items.Add(condition);
            }
        }

        protected void DeleteCommand_Executed(object parameter)
        {
            string question = GetTranslation.GetDefault("Haluatko varmasti poistaa hinnoitteluryhmän ehdon?", "ConfirmDeletePricingGroupCondition");
            if (UIHelper.ConfirmDelete(_dialogService, question))
            {
                using IDataContext context = _dataContextFactory.GetContext();
                PricingGroupCondition condition = SelectedItem.Entity;
                // The entity comes from an earlier context, so it is attached to this one before
                // being marked for deletion.
                context.Attach(condition);
                context.Delete(condition);
                try
                {
                    context.SaveChanges();
                }
                catch (Exception ex)
                {
                    // After a failed save the item stays in the list, so Items keeps matching the
                    // database.
                    _dialogService.ShowErrorDialog(ex);
                    return;
                }
                Items.Remove(SelectedItem);
            }
        }
        protected void CloneCommand_Executed(object parameter)
        {
            using IDataContext context = _dataContextFactory.GetContext();
            // Reloads the selected condition and its UniqueCatalogue in this context. That same
            // object is passed to CloneEntity and then wrapped in the new view model before
            // SaveChanges.
            PricingGroupCondition cond = context.GetQuery<PricingGroupCondition>()
                .Include(x => x.UniqueCatalogue)
                .FirstOrDefault(x => x.Id == SelectedItem.Id);
            if (cond != null)
            {
                context.CloneEntity(cond);
                var condition = new PricingGroupConditionViewModel(this, CommonServices, context, cond);
                context.SaveChanges();
                Items.Add(condition);
            }
        }
        protected async void EditCommand_Executed(object parameter)
        {
            using IDataContext context = _dataContextFactory.GetContext();
            // Binds the selected view model and its entity to a fresh context before refreshing
            // it, so dialog edits are tracked there. They are saved only when the dialog returns
            // true; otherwise the context is disposed without saving.
            SelectedItem.Context = context;
            context.Attach(SelectedItem.Entity);
            await SelectedItem.Refresh(true, false, null, false, true);
            var result = _dialogService.ShowModalDialog(SelectedItem, "");
            if (result.HasValue && result.Value)
            {
                context.SaveChanges();
            }
        }
        protected void DropCommand_Executed(object parameter)
        {
            // Only records state here; the renumbering happens in Conditions_CollectionChanged
            // once the collection is back at this count.
            _dropCommandOnGoing = true;
            _latestCount = Items.Count;
        }
        private void Conditions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Text");
            // A reorder can arrive as separate remove and insert events. Events where the count
            // differs from the recorded one, such as the removal, are skipped, and the first event
            // with a matching count ends the drop.
            if (_dropCommandOnGoing && _latestCount == Items.Count)
            {
                _dropCommandOnGoing = false;
                using IDataContext context = _dataContextFactory.GetContext();
                // Priorities are rewritten as 1..n from list position: dragging the third of three
                // conditions to the top gives it 1 and moves the others to 2 and 3. All updates go
                // out in one SaveChanges.
                for (var i = 0; i < Items.Count; i++)
                {
                    PricingGroupCondition entity = Items[i].Entity;
                    entity.Priority = i + 1;
                    context.AddOrUpdate(entity);
                }
                context.SaveChanges();
            }
        }
    }
}
