/*
 * Wraps one style collection for editing. The constructor clears the shared
 * StyleViewModel.CatalogueDictionary, takes the catalogue id from the collection's first style,
 * and adds one StyleViewModel for each style in the order the collection yields them.
 */
using Common.UI.Collections;
using Common.UITelerik.Interfaces;
using Common.Utils.Misc;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using System.Linq;

namespace BriveMex.MainUI.ViewModels
{
    public class EditStylesPropertiesViewModel : StyleCollectionViewModel
    {
        public int FusionCatalogueId { get; private set; }

        public EditStylesPropertiesViewModel(
            EditStylesViewModel parent,
            Helpers.CommonUiServices commonServices,
            Common.DataModel.Interfaces.IDataContext context,
            BriveMex.DataModel.Entities.StyleCollection currentStyleCollection)
            : base(parent, commonServices, context, currentStyleCollection)
        {
            SetParentAsBusy = true;
            // First() throws InvalidOperationException when the collection has no styles, so this
            // view model needs at least one style.
            FusionCatalogueId = currentStyleCollection.Styles.First().FusionCatalogueId;

            Items = new ObservableCollectionEx<StyleViewModel>();
            StyleViewModel.CatalogueDictionary.Clear();

            foreach (Style style in currentStyleCollection.Styles)
            {
                Items.Add(new StyleViewModel(this, commonServices, context, style, true, true));
            }
        }
    }
}
