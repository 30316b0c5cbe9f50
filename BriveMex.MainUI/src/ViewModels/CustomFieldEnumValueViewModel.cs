using Common.UITelerik.Interfaces;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;

namespace BriveMex.MainUI.ViewModels
{
    /// <summary>
    /// One option of an option-type custom field, edited in the custom field dialog. The edits go
    /// to the entity, which the dialog saves as a whole; the entity's Id is negative until saved.
    /// </summary>
    public class CustomFieldEnumValueViewModel : EntityEditorViewModelBase<CustomFieldEnumValue>
    {
        public CustomFieldEnumValueViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices, CustomFieldEnumValue entity)
            : base(parent, commonServices, entity)
        {
        }

        public override string Text
        {
            get => Entity.Text;
            set
            {
                Entity.Text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public string Value
        {
            get => Entity.Value;
            set
            {
                Entity.Value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public string LocalizationUid
        {
            get => Entity.LocalizationUid;
            set
            {
                Entity.LocalizationUid = value;
                OnPropertyChanged(nameof(LocalizationUid));
            }
        }

        public int Order => Entity.Order;

        public override string ToString() => Entity.ToString();
    }
}
