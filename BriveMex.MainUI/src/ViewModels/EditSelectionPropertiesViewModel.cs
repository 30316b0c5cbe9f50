using Common.DataModel.Interfaces;
using Common.UI.Collections;
using Common.UITelerik.Interfaces;
using Common.Utils.Misc;
using BriveMex.CommonLib;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    public class EditSelectionPropertiesViewModel : StyleCollectionViewModel
    {
        private EditSelectionsViewModel _parent;

        public DelegateCommand AddStyleCommand { get; }
        /// <summary>
        /// Replaces the base class's null command with one created in the constructor.
        /// </summary>
        public override DelegateCommand DeleteItemsCommand { get; }
        public DelegateCommand CloneStyleCommand { get; }

        public EditSelectionPropertiesViewModel(
            EditSelectionsViewModel parent,
            CommonUiServices commonServices,
            IDataContext context,
            StyleCollection selection
            ) : base(parent, commonServices, context, selection)
        {
            _parent = parent;
            SetParentAsBusy = true;

            Items = new ObservableCollectionEx<StyleViewModel>();
            // Cleared before the StyleViewModels below are built, as in
            // EditStylesPropertiesViewModel.
            StyleViewModel.CatalogueDictionary.Clear();

            foreach (Style style in selection.Styles)
            {
                Items.Add(new StyleViewModel(this, commonServices, context, style, false, null));
            }

            AddStyleCommand = new DelegateCommand(AddStyleCommand_Execute, AddStyleCommand_CanExecute);
            DeleteItemsCommand = new DelegateCommand(DeleteStyleCommand_Execute, StyleSelected);
            CloneStyleCommand = new DelegateCommand(CloneStyleCommand_Execute, StyleSelected);

            var newCommand = new UserAction(
                GetTranslation.New,
                Icons.AddNew,
                AddStyleCommand);
            var deleteCommand = new UserAction(
                GetTranslation.Remove,
                Icons.Delete,
                DeleteItemsCommand);
            var cloneCommand = new UserAction(
                GetTranslation.Clone,
                Icons.Clone,
                CloneStyleCommand);

            UserActionTab = new UserActionTab(
                GetTranslation.Selections,
                new UserActionGroup(
                    GetTranslation.Styles,
                    newCommand,
                    deleteCommand,
                    cloneCommand
                    ));

            SetCommands(AddStyleCommand, DeleteItemsCommand, CloneStyleCommand);
            IsAutoInvalidateEnabled = true;
        }

        /// <summary>
        /// Delete and clone need both modify permission and a selected style.
        /// </summary>
        private bool StyleSelected(object obj) => _parent.EnableModify && SelectedItem != null;

        /// <summary>
        /// The this != null check is always true, so only EnableModify decides.
        /// </summary>
        private bool AddStyleCommand_CanExecute(object obj) => _parent.EnableModify && this != null;

        private void AddStyleCommand_Execute(object obj)
        {
            var newVM = new NewStyleViewModel(_parent, CommonServices, Entity);
            newVM.Catalogues = _parent.AllCatalogues;
            // This is null when there are no catalogues.
            newVM.Catalogue = newVM.Catalogues.FirstOrDefault(); // Always default to the first value in the list
            var result = _dialogService.ShowModalDialog(newVM, string.Empty, 400, 400);
            // A cancelled dialog adds nothing to Items or to Entity.Styles.
            if (result == true)
            {
                Items.Add(new StyleViewModel(this, CommonServices, _context, newVM.Entity, false, null));
                Entity.Styles.Add(newVM.Entity);
                this.InvalidateCommands();
            }
        }

        private void DeleteStyleCommand_Execute(object obj)
        {
            DeleteStyle(SelectedItem);
        }

        public void DeleteStyle(StyleViewModel styleVm)
        {
            // If the SS Vals are part of the parent product, don't delete, just remove from StyleCollection
            if (styleVm.Entity.SelectedSelectionValues.GetType().IsArray ||
                styleVm.Entity.SelectedSelectionValues.GetType() == typeof(List<SelectedSelectionValue>))
            {
                styleVm.Entity.SelectedSelectionValues = null;
                _context.Detach(styleVm.Entity);
            }
            else
            {
                // Any other collection type means the style is deleted through the context.
                _context.Delete(styleVm.Entity);
            }

            Items.Remove(styleVm);
            this.InvalidateCommands();
        }

        private void CloneStyleCommand_Execute(object obj)
        {
            IsBusy = true;

            // SelectedItem is read on the worker thread when the task runs. The continuation
            // clears IsBusy whether the clone succeeds or throws, and shows the error if it throws.
            Task.Run(() =>
                {
                    CloneStyleViewModel(SelectedItem);
                })
                .ContinueWith(x =>
                {
                    IsBusy = false;
                    if (x.IsFaulted)
                        _dialogService.ShowErrorDialog(x.Exception.GetBaseException());
                });
        }

        /// <summary>
        /// Copies only the style and its SelectedSelectionValues and colour entries. References to
        /// shared entities (catalogue, collection, values, colours, colour links) are swapped for
        /// their Ids before the deep clone. They are then restored on the source style, and the
        /// copy points at the same instances.
        /// </summary>
        private void CloneStyleViewModel(StyleViewModel viewModel)
        {
            var newStyle = viewModel.Entity;
            // Keyed by Id; the first instance seen for an Id is kept and reused for both styles.
            var oldIdToNewSelectionValue = new Dictionary<int, SelectionValue>();
            var oldIdToNewColor = new Dictionary<int, Color>();
            var oldIdToNewColorLink = new Dictionary<int, ColorLink>();

            StyleCollection styleCollCloneSource = newStyle.StyleCollection;
            FusionCatalogueVersion catalogueCloneSource = newStyle.FusionCatalogue;

            // If catalogue data is not loaded, do it now, before any reference is cut, so a failed
            // load leaves the source style whole
            if (newStyle.FusionCatalogue.FusionSelectionTypes == null)
            {
                newStyle.FusionCatalogue.LoadCatalogueData(_context, null, null);
            }

            Style newStyleClone;
            try
            {
                newStyle.StyleCollection = null;
                newStyle.FusionCatalogue = null;

                foreach (SelectedSelectionValue selectedValue in newStyle.SelectedSelectionValues)
                {
                    _parent.LoadSelectedValue(selectedValue);

                    // Create a list of that won't be cloned (because we want to reference existing entities here)
                    if (!oldIdToNewSelectionValue.ContainsKey(selectedValue.Value.Id)) oldIdToNewSelectionValue.Add(selectedValue.Value.Id, selectedValue.Value);
                    // The Id is kept so the value can be looked up again after cloning.
                    selectedValue.ValueId = selectedValue.Value.Id;
                    selectedValue.Value = null;

                    foreach (SelectedSelectionValueColor selectedColor in selectedValue.SelectedColors)
                    {
                        if (!oldIdToNewColor.ContainsKey(selectedColor.Color.Id)) oldIdToNewColor.Add(selectedColor.Color.Id, selectedColor.Color);
                        selectedColor.ColorId = selectedColor.Color.Id;
                        selectedColor.Color = null;

                        if (!oldIdToNewColorLink.ContainsKey(selectedColor.ColorLink.Id)) oldIdToNewColorLink.Add(selectedColor.ColorLink.Id, selectedColor.ColorLink);
                        selectedColor.ColorLinkId = selectedColor.ColorLink.Id;
                        selectedColor.ColorLink = null;
                    }
                }

                // Clone the style now (deep)
                newStyleClone = newStyle.DeepCloneObject<Style>(true);
            }
            finally
            {
                // Restore existing data, also when cutting or cloning failed part way: only what was
                // cut is put back
                newStyle.FusionCatalogue = catalogueCloneSource;
                newStyle.StyleCollection = styleCollCloneSource;

                // the foreach statement below will reattach these when this is updated to reference the existing data again
                foreach (SelectedSelectionValue selectedValue in newStyle.SelectedSelectionValues)
                {
                    // Every cut Id was added to the dictionaries above, so a cut reference finds its match.
                    selectedValue.Value ??= oldIdToNewSelectionValue.GetValueOrDefault(selectedValue.ValueId);
                    selectedValue.Style = newStyle;

                    foreach (SelectedSelectionValueColor selectedColor in selectedValue.SelectedColors)
                    {
                        selectedColor.Color ??= oldIdToNewColor.GetValueOrDefault(selectedColor.ColorId);
                        selectedColor.ColorLink ??= oldIdToNewColorLink.GetValueOrDefault(selectedColor.ColorLinkId);
                    }
                }
            }

            // Update the new entities
            newStyleClone.Id = 0; // Tell DB to generate an Id
            newStyleClone.FusionCatalogue = catalogueCloneSource;
            newStyleClone.StyleCollection = styleCollCloneSource;
            foreach (SelectedSelectionValue selectedValue in newStyleClone.SelectedSelectionValues)
            {
                // Child Ids are zeroed too, so they are inserted as new rows along with the style.
                selectedValue.Id = 0;
                selectedValue.Value = oldIdToNewSelectionValue[selectedValue.ValueId];
                // The cloned colour collection is replaced with a new List holding the same items.
                selectedValue.SelectedColors = new List<SelectedSelectionValueColor>(selectedValue.SelectedColors);
                selectedValue.Style = newStyleClone;

                foreach (SelectedSelectionValueColor selectedColor in selectedValue.SelectedColors)
                {
                    selectedColor.Id = 0;
                    selectedColor.Color = oldIdToNewColor[selectedColor.ColorId];
                    selectedColor.ColorLink = oldIdToNewColorLink[selectedColor.ColorLinkId];
                }
            }
            
            // One above the highest existing Order: orders 1, 2 and 5 give 6. A style is selected,
            // so Items is not empty.
            newStyleClone.Order = Items.Max(x => x.Entity.Order) + 1;

            // Add the new clone style to the list of styles. Don't use Collection.Add because we need to reassign the
            // collection in order to have Telerik event fire and the grid update
            var oldStyleCollection = Entity.Styles;
            var newCollectionItem = new Style[] { newStyleClone };
            Entity.Styles = oldStyleCollection.Concat(newCollectionItem).ToList();

            // Uses the source view model's parent.
            var newViewModel = new StyleViewModel(viewModel.ParentViewModel, CommonServices, _context, newStyleClone, false, null);
            // Items is bound to the UI, so Add runs on the dispatcher thread. BeginInvoke does not
            // wait, so IsBusy may clear before the row appears.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(() => Items.Add(newViewModel)));
        }
    }
}
