/*
 * Wraps one PricingColumn entity for editing. It exposes the column type as a read-only label and
 * the entity's Text as an editable value, and registers Text for the base class's auto-save.
 */
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using Common.UITelerik.Classes;
using BriveMex.CommonLib.Helpers;

namespace BriveMex.MainUI.ViewModels
{
    public class PricingColumnViewModel : EntityEditorViewModelBase<PricingColumn, PricingColumnManagerViewModel>
    {
        private string _typeText;
        public string TypeText
        {
            get { return _typeText; }
            private set
            {
                _typeText = value;
                OnPropertyChanged(nameof(TypeText));
            }
        }

        public override string Text
        {
            get { return Entity.Text; }
            set
            {
                Entity.Text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public PricingColumnViewModel(PricingColumnManagerViewModel parent, CommonUiServices commonServices, PricingColumn pricingColumn) : base(parent, commonServices, pricingColumn)
        {
            // TypeText is computed once here from the entity's Type and has a private setter, so
            // later changes to Type are not reflected in it.
            TypeText = PricingColumnTypeExtensions.AsString(pricingColumn.Type);
            AutoSaveProperties.Add(nameof(Text));
            IsAutoSaveEnabled = true;
        }
    }
}
