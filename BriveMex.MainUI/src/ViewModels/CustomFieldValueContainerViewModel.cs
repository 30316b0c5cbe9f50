using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Common.DataModel.Interfaces;
using Common.UI.Collections;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;

namespace BriveMex.MainUI.ViewModels
{
    /// <summary>
    /// The custom fields of one record (project, order, customer, design, delivery batch): one
    /// CustomFieldValueViewModel per field of the container, in the fields' order. A valid change
    /// of a value is written to the container and, for a saved record, stored at once; a new
    /// record's values are stored by AddCustomFieldsForNewEntity once it has its id.
    /// </summary>
    public class CustomFieldValueContainerViewModel : CustomViewModelBaseExtension
    {
        private readonly CustomFieldContainer _container;

        public ObservableCollectionEx<CustomFieldValueViewModel> CustomFields { get; }

        /// <summary>
        /// The field of the given key; grid columns bind to it by path (see GetCustomColumns).
        /// </summary>
        public new CustomFieldValueViewModel this[string key] => CustomFields.FirstOrDefault(x => x.Key == key);

        public CustomFieldValueContainerViewModel(ICustomViewModelBaseExtension parent, CommonUiServices commonServices, CustomFieldContainer container)
            : base(parent, commonServices)
        {
            _container = container;
            CustomFields = new ObservableCollectionEx<CustomFieldValueViewModel>();
            foreach (CustomField customField in container.TypeDictionary.Values.OrderBy(x => x.Order))
            {
                var valueViewModel = new CustomFieldValueViewModel(this, commonServices, customField, container);
                valueViewModel.PropertyChanged += Value_PropertyChanged;
                CustomFields.Add(valueViewModel);
            }
        }

        private void Value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(CustomFieldValueViewModel.Value))
                return;

            var valueViewModel = (CustomFieldValueViewModel)sender;
            // An invalid value stays in the editor only; the stored one is kept.
            if (!valueViewModel.IsValid)
                return;

            _container.SetValue(valueViewModel.ValueAsString, valueViewModel.Key);
            if (_container.EntityId > 0)
            {
                using (IDataContext context = _dataContextFactory.GetContext())
                {
                    _container.SaveChanges(context);
                }
            }
        }

        /// <summary>
        /// Stores the values entered for a record created after this container was built (the
        /// container then knows no record): under the id of the parent editor's entity.
        /// </summary>
        public void AddCustomFieldsForNewEntity()
        {
            int entityId = ((IEntityEditorViewModelBase)Parent).Id;
            using (IDataContext context = _dataContextFactory.GetContext())
            {
                foreach (var valueViewModel in CustomFields.Where(x => x.IsValid && x.ValueAsString != null))
                {
                    var customField = _container.TypeDictionary[valueViewModel.Key];
                    context.Add(new CustomFieldValue(customField.Id, entityId, valueViewModel.ValueAsString));
                }
                context.SaveChanges();
            }
        }

        /// <summary>
        /// The grid columns of the fields shown in grids, for rows that carry a CustomFieldContainer
        /// property of this type.
        /// </summary>
        public static List<RadGridViewCustomColumn> GetCustomColumns(CustomFieldContainer container)
        {
            if (container == null)
                return new List<RadGridViewCustomColumn>();

            return container.TypeDictionary.Values
                .Where(x => x.ShowInGrids)
                .OrderBy(x => x.Order)
                .Select(x => new RadGridViewCustomColumn
                {
                    Header = x.ToString(),
                    ValuePath = $"{nameof(ProjectEditorViewModel.CustomFieldContainer)}[{x.Key}].{nameof(CustomFieldValueViewModel.ValueForGrid)}",
                })
                .ToList();
        }
    }
}
