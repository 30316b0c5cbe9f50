/*
 * Drives the dialog that creates or edits a custom field definition together with its list of
 * options. Items holds option view models, and new options carry temporary negative ids until OK
 * writes them. A CustomFieldValueViewModel for the default value is rebuilt whenever the value
 * type, the option list or any option changes, and its Value changes are copied back into
 * DefaultValue as text. OkCommand_Executed saves the field first, then deletes removed options,
 * updates existing ones, inserts new ones and remaps a default that pointed at a new option. A
 * small counter shared by DropCommand_Executed and the collection-change handler lets a
 * drag-and-drop reorder renumber Order instead of rebuilding the default editor.
 */
using System.Collections.Generic;
using System.Linq;
using Common.UI.Collections;
using Common.UITelerik.Interfaces;
using BriveMex.DataModel.Entities;
using Telerik.Windows.Controls;
using Common.DataModel.Interfaces;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Helpers;
using BriveMex.MainUI.Helpers;

namespace BriveMex.MainUI.ViewModels
{
	public class CustomFieldViewModel : EntityObjectManagerViewModel<CustomFieldEnumValueViewModel,CustomField, IViewModelBaseExtension>
	{
		private string _title;
		private string _okButtonText;
		/// <summary>
		/// 0 when idle, 1 right after DropCommand, 2 after the first collection change that follows
		/// it; see CustomFieldEnumValues_CollectionChanged.
		/// </summary>
		private int _dropCommandState = 0;
		private CustomFieldValueViewModel _defaultValueViewModel;

		/// <summary>
		/// Holds the options as loaded from the database; OK compares it with Items to find options
		/// removed since loading.
		/// </summary>
		public List<CustomFieldEnumValueViewModel> AllCustomFieldEnumValues { get; private set; } //only used to manipulate ids of deleted items.

		#region Commands

		public DelegateCommand OkCommand { get; private set; }

		public DelegateCommand CancelCommand { get; private set; }

		public DelegateCommand AddCommand { get; private set; }

		public override DelegateCommand DeleteItemsCommand { get; }

		public DelegateCommand DropCommand { get; private set; }


		#endregion

		#region Properties
		
		public Dictionary<string, string> TableTypes { get; }
		
		public Dictionary<string, string> ValueTypes { get; }

		public string Title { get => _title; set { _title = value; OnPropertyChanged(nameof(Title)); } }

		public string Key
        {
            get => Entity?.Key;
            set         
            {
	            Entity.Key = value;
                OnPropertyChanged(nameof(Key));
            }
        }

        public override string Text
        {
            get => Entity?.Text;
            set
            {
                Entity.Text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public string TableTypeText
        {
            get => Entity?.TableTypeText;
            set
            {
                Entity.TableTypeText = value;
                OnPropertyChanged(nameof(TableTypeText));
            }
        }

        public string ValueTypeText
        {
            get => Entity?.ValueTypeText;
            set
            {
                Entity.ValueTypeText = value;
                OnPropertyChanged(nameof(ValueTypeText));
                // The editor control depends on the value type, so the default-value editor is
                // rebuilt on every change.
                CreateDefaultViewModel();
            }
        }

        public bool ShowInGrids
        {
            get => Entity?.ShowInGrids == true;
            set
            {
	            Entity.ShowInGrids = value;
                OnPropertyChanged(nameof(ShowInGrids));
            }
        }

        public string DefaultValue
        {
            get => Entity?.DefaultValue;
            set
            {
	            Entity.DefaultValue = value;
                OnPropertyChanged(nameof(DefaultValue));
            }
        }

        public CustomFieldValueViewModel DefaultValueViewModel { get => _defaultValueViewModel; set { _defaultValueViewModel = value; OnPropertyChanged(nameof(DefaultValueViewModel)); } }

        /// <summary>
        /// The Dictionary indexer throws if TableTypeText is not one of the TableTypes keys.
        /// </summary>
        public string TableType => TableTypeText == null ? null : TableTypes[TableTypeText];
		
        public string ValueType => ValueTypeText == null ? null : ValueTypes[ValueTypeText];
		
        public string OkButtonText { get => _okButtonText; set { _okButtonText = value; OnPropertyChanged(nameof(OkButtonText)); } }

        public bool EnumsVisible => ValueTypeText == typeof(System.Enum).FullName;

        #endregion

        public CustomFieldViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices, int customFieldId) : base(parent, commonServices ,customFieldId, true)
		{
			if (Id > 0)
			{
				SetTextsForModifyPopup();
			}
			else
			{
				SetTextsForCreatePopup();
				// A new field starts with an empty key, which keeps OkCommand_CanExecute false
				// until one is typed.
				Entity = new CustomField{Key = string.Empty};
				
			}
			AddPropertyChain(nameof(ValueTypeText), nameof(EnumsVisible));
			TableTypes = new Dictionary<string, string>
			{
				{typeof(Project).Name, GetTranslation.Project},
				{typeof(Order).Name, GetTranslation.OfferOrOrder},
				{typeof(Customer).Name, GetTranslation.Customer},
				{typeof(Design).Name, GetTranslation.Design},
				{typeof(DeliveryBatch).Name, GetTranslation.DeliveryBatch}
			};

			ValueTypes = new Dictionary<string, string>
			{
				{typeof(int).FullName, GetTranslation.Integer},
				{typeof(double).FullName, GetTranslation.Float},
				{typeof(string).FullName, GetTranslation.Text},
				{typeof(System.Enum).FullName, GetTranslation.Options},
				{typeof(bool).FullName, GetTranslation.Boolean}
			};

			AllCustomFieldEnumValues = new List<CustomFieldEnumValueViewModel>();
			Items = new ObservableCollectionEx<CustomFieldEnumValueViewModel>();
			
			OkCommand = new DelegateCommand(OkCommand_Executed, OkCommand_CanExecute);
			CancelCommand = new DelegateCommand(CancelCommand_Executed);
			AddCommand = new DelegateCommand(AddCommand_Executed);
			DeleteItemsCommand = new DelegateCommand(DeleteCommand_Executed, CustomFieldEnumValueSelected);
			DropCommand = new DelegateCommand(DropCommand_Executed);

			UserAction add = new UserAction(GetTranslation.Add, Icons.AddNew, AddCommand);
			UserAction delete = new UserAction(GetTranslation.Delete, Icons.Delete, DeleteItemsCommand);
			UserActionTab = new UserActionTab(GetTranslation.Options, new UserActionGroup(GetTranslation.Options, add, delete));

			SetCommands(OkCommand, CancelCommand, AddCommand, DeleteItemsCommand, DropCommand);
			IsAutoInvalidateEnabled = true;
		}

		/// <summary>
		/// Hooks every current option so edits to an option rebuild the default-value editor, and
		/// hands the change on at once: a handler subscribed here would miss the first change after
		/// Items is replaced, such as the removal of a drop.
		/// </summary>
		public override void OnItemsCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			foreach (var enumValue in Items)
			{
				enumValue.PropertyChanged -= EnumValue_PropertyChanged;
				enumValue.PropertyChanged += EnumValue_PropertyChanged;
			}

			CustomFieldEnumValues_CollectionChanged(Items, e);
		}

		private void CreateDefaultViewModel()
		{
			using (var context = _dataContextFactory.GetContext(false))
			{
				var enumValues = new ObservableCollectionEx<CustomFieldEnumValue>();
				foreach (var enumValue in Items)
				{
					enumValues.Add(enumValue.Entity);
				}
				// The container sees a snapshot of the current option entities. The stored
				// DefaultValue is passed as the initial value so the editor opens on it.
				var container = new DataModel.Helpers.CustomFieldContainer(Entity, enumValues);
				DefaultValueViewModel = new CustomFieldValueViewModel(this, CommonServices, Entity, container, Entity.DefaultValue, enumValues);
				DefaultValueViewModel.PropertyChanged += DefaultValueViewModelValueChanged;
			}
		}

		private void DefaultValueViewModelValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(DefaultValueViewModel.Value))
			{
				var defaultValueViewModel = sender as CustomFieldValueViewModel;
				if (defaultValueViewModel != null)
				{
					using (_dataContextFactory.GetContext(false))
					{
						// Option defaults end up stored as the option's id in text, through
						// ValueAsString.
						DefaultValue = defaultValueViewModel.ValueAsString;
					}
				}
			}
		}

		public override string ToString()
		{
			return Key;
		}

        protected override System.Threading.Tasks.Task<CustomField> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
	        if (Id > 0)
	        {
		        // First throws if the field no longer exists.
		        Entity = context.GetQuery<CustomField>().First(x => x.Id == Id);
		        _text = Entity.ToString();
		        if (Entity.ValueTypeText == typeof(System.Enum).FullName)
		        {
			        // Options are loaded only for option-type fields, ordered by Order. The same
			        // list becomes AllCustomFieldEnumValues so OK can later tell which ones were
			        // removed.
			        var entityEnums = context.GetQuery<CustomFieldEnumValue>().Where(x => x.CustomFieldId == Id).OrderBy(x => x.Order).ToList();
			        var enums = new List<CustomFieldEnumValueViewModel>();
			        foreach (var entityEnum in entityEnums)
			        {
				        enums.Add(new CustomFieldEnumValueViewModel(this, CommonServices, entityEnum));
			        }

			        Items = new ObservableCollectionEx<CustomFieldEnumValueViewModel>(enums);
			        AllCustomFieldEnumValues = enums;
		        }

		        // A new field (Id 0) gets no default editor here; one appears once ValueTypeText
		        // is set.
		        CreateDefaultViewModel();
			}
			return System.Threading.Tasks.Task.FromResult(Entity);
		}

		protected bool CustomFieldEnumValueSelected(object parameter)
        {
            return SelectedItem != null;
        }

        private void SetTextsForCreatePopup()
        {
            Title = GetTranslation.NewCustomField;
            OkButtonText = GetTranslation.Create;
        }

        private void SetTextsForModifyPopup()
        {
            Title = GetTranslation.CustomField;
            OkButtonText = GetTranslation.Save;
        }

        protected async void CancelCommand_Executed(object parameter)
        {
            using (var context = _dataContextFactory.GetContext(false))
            {
                // Reloads the stored field so edits made in the dialog are discarded; for a new
                // field (Id 0) nothing is reloaded.
                await ViewModelFromEntity(context, false);
            }
            SetTextsForModifyPopup();
            DialogResult = false;
            Close();
        }

        protected void OkCommand_Executed(object parameter)
        {
            using (var context = _dataContextFactory.GetContext(false))
            {
                // Keys must be unique per table type. The field's own row is excluded by id, so
                // saving an unchanged key passes.
                if (context.GetQuery<CustomField>().Any(x => x.Id != Entity.Id && x.Key == Entity.Key && x.TableTypeText == Entity.TableTypeText))
                {
                    _dialogService.ShowErrorDialog(GetTranslation.CustomFieldDuplicateKeysNotAllowed);
                    return;
                }

                CustomField customField;
                if (Id > 0)
                {
                    customField = context.GetQuery<CustomField>().FirstOrDefault(x => x.Id == Entity.Id);
                    if (customField == null) return;
                    customField.CopyDatabaseFieldsFrom(Entity);
                    context.SaveChanges();
                }
                else
                {
                    customField = Entity;
                    var maxFieldOrder = 0;
                    // Max is only run when at least one field exists: with orders 1 and 4 the new
                    // field gets 5, and with none it gets 1.
                    if (context.GetQuery<CustomField>().Any())
                    {
                        maxFieldOrder = context.GetQuery<CustomField>().Select(x => x.Order).Max();
                    }
                    customField.Order = maxFieldOrder + 1;
                    context.Add(customField);
                }
                context.SaveChanges();
                CreateDefaultViewModel();

                var newEnums = new Dictionary<int, CustomFieldEnumValue>();
                if (ValueTypeText == typeof(System.Enum).FullName)
                {
                    // Options present at load but no longer in Items were removed in the dialog,
                    // and those with a real id are deleted from the database. New options never
                    // enter AllCustomFieldEnumValues, so they are not considered here.
                    foreach (var enumValue in AllCustomFieldEnumValues.Except(Items).Where(x => x.Id > 0).ToList())
                    {
                        var match = context.GetQuery<CustomFieldEnumValue>().FirstOrDefault(x => x.Id == enumValue.Id);
                        if (match != null)
                        {
                            context.Delete(match);
                        }
                        AllCustomFieldEnumValues.Remove(enumValue);
                    }

                    foreach (var enumValue in Items.ToList())
                    {
                        if (enumValue.Id > 0)
                        {
                            var customFieldEnumValue = context.GetQuery<CustomFieldEnumValue>().FirstOrDefault(x => x.Id == enumValue.Id);
                            if (customFieldEnumValue == null) continue;
                            customFieldEnumValue.CopyDatabaseFieldsFrom(enumValue.Entity);
                        }
                        else
                        {
                            // New options are keyed by their temporary negative id, and Id is
                            // reset to 0 before Add so the stored row gets its own id.
                            newEnums.Add(enumValue.Entity.Id, enumValue.Entity);
                            enumValue.Entity.Id = 0;
                            context.Add(enumValue.Entity);
                        }
                    }
                    context.SaveChanges();

                    var foundDefaultEnumValue = false;
                    foreach (var id in newEnums.Keys)
                    {
                        // A default that points at a new option still holds its temporary id. For
                        // example, DefaultValue "-2" is replaced with the id that option has after
                        // SaveChanges, and the change is written to the saved field.
                        if (int.TryParse(DefaultValue, out var defaultId) && defaultId == id)
                        {
                            foundDefaultEnumValue = true;
                            var enumValue = newEnums[id];
                            DefaultValue = enumValue.Id.ToString();
                            customField.DefaultValue = DefaultValue;
                        }
                    }
                    if (foundDefaultEnumValue)
                    {
                        context.SaveChanges();
                    }
                }
                SetTextsForModifyPopup();
            }
            DialogResult = true;
            Close();
        }

        protected bool OkCommand_CanExecute(object parameter)
        {
	        // Saving needs a key, text, table type and value type, plus a default-value editor
	        // whose current value passes validation. A new field has no such editor until a value
	        // type is chosen.
	        return !string.IsNullOrEmpty(Key)
                   && !string.IsNullOrEmpty(Text)
                   && !string.IsNullOrEmpty(TableTypeText)
                   && !string.IsNullOrEmpty(ValueTypeText)
                   && DefaultValueViewModel != null
                   && DefaultValueViewModel.IsValid;
        }

        protected void AddCommand_Executed(object parameter)
        {
            using (var context = _dataContextFactory.GetContext(false))
            {
	            var customFieldEnumValue = new CustomFieldEnumValue();
	            // A saved field is linked by id; an unsaved one has no id yet, so the option
	            // refers to the entity itself.
	            if (Id > 0)
	            {
		            customFieldEnumValue.CustomFieldId = Id;
	            }
	            else
	            {
		            customFieldEnumValue.CustomField = Entity;
	            }

                // New options go last: Order is one past the highest, or 1 for an empty list.
                var maxOrder = Items.Count > 0 ? Items.Max(x => x.Entity.Order) : 0;
                customFieldEnumValue.Order = maxOrder + 1;
                
                var minId = Items.Count > 0 ? Items.Min(x => x.Entity.Id) : 0;
                // Temporary ids stay negative and unique. With ids 5 and 8 the new option gets -1,
                // then -2 once -1 is present, so they never clash with stored positive ids.
                customFieldEnumValue.Id = System.Math.Min(0, minId) - 1;
                Items.Add(new CustomFieldEnumValueViewModel(this, CommonServices, customFieldEnumValue));
            }
        }

        protected void DeleteCommand_Executed(object parameter)
        {
            Items.Remove(SelectedItem);
        }

        protected void DropCommand_Executed(object parameter)
        {
            _dropCommandState = 1;
        }

        private void CustomFieldEnumValues_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // After DropCommand, a drag-and-drop arrives as two collection changes. The first is
            // skipped; the second renumbers Order from 1 in list position and ends the sequence,
            // so three reordered options get 1, 2 and 3. The default editor is not rebuilt during
            // a drop.
            if (_dropCommandState == 1)
            {
                _dropCommandState++;
                return;
            }

            if (_dropCommandState == 2)
            {
                _dropCommandState = 0;
                for (int i = 0; i < Items.Count; i++)
                {
                    Items[i].Entity.Order = i+1;
                }

                return;
            }

            // Removing and then adding the handler leaves each option with one subscription,
            // however often this runs.
            foreach (var enumValue in Items)
            {
                enumValue.PropertyChanged -= EnumValue_PropertyChanged;
            }
            foreach (var enumValue in Items)
            {
                enumValue.PropertyChanged += EnumValue_PropertyChanged;
            }

            CreateDefaultViewModel();
        }

        private void EnumValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
	        // Any property change on an option rebuilds the default editor, so the combo box lists
	        // the current options.
	        CreateDefaultViewModel();
        }
    }
}
