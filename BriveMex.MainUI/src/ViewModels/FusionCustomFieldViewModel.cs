/*
 * Edits one FusionCustomField, which names a source entity type and one of that type's values to
 * show under a text key. The user picks a source from a fixed set of four data-model types, and
 * picking one rebuilds the Properties list from the type's reflected properties and its custom
 * fields. Title and OK-button text depend on whether the entity already has an Id. OK inserts or
 * updates the entity and closes with a true result. Cancel reloads saved values and closes with a
 * false result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Common.DataModel.Helpers;
using Common.DataModel.Interfaces;
using Common.UI.Collections;
using ZALRIRO.Common.Utils.Helpers;
using ZALRIRO.Common.Utils;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.MainUI.Helpers;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    public class FusionCustomFieldViewModel : EntityEditorViewModelBase<FusionCustomField, FusionCustomFieldManagerViewModel>
    {
        public List<CustomFieldEnumValueViewModel> AllCustomFieldEnumValues { get; private set; }
        public DelegateCommand OkCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        private string _title;

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public string Key
        {
            get => Entity.GeneralTextTitle;
            set
            {
                Entity.GeneralTextTitle = value;
                OnPropertyChanged("Key");
            }
        }

        /// <summary>
        /// Options for the source picker, built once in the constructor from _valueSourceTexts.
        /// </summary>
        private ObservableCollectionEx<KeyValueViewModel<string, string>> _valueSources;

        /// <summary>
        /// Maps a data-model type's full name, which is what Entity.ValueSource stores, to its
        /// translated label.
        /// </summary>
        private Dictionary<string, string> _valueSourceTexts;
        public ObservableCollectionEx<KeyValueViewModel<string, string>> ValueSources
        {
            get => _valueSources;
            set
            {
                _valueSources = value;
                OnPropertyChanged("ValueSources");
            }
        }

        /// <summary>
        /// Null when nothing is selected or the stored name is not one of the four mapped types.
        /// </summary>
        public string SelectedValueSourceText => SelectedValueSource != null && _valueSourceTexts.ContainsKey(SelectedValueSource) ? _valueSourceTexts[SelectedValueSource] : null;

        public string SelectedValueSource
        {
            get => Entity.ValueSource;
            set
            {
                Entity.ValueSource = value;
                OnPropertyChanged("SelectedValueSource");
                // Changing the source rebuilds Properties right away so the property picker
                // matches the new type.
                UpdateProperties();
            }
        }

        private ObservableCollectionEx<KeyValueViewModel<string, string>> _properties;
        public ObservableCollectionEx<KeyValueViewModel<string, string>> Properties
        {
            get => _properties;
            set
            {
                _properties = value;
                OnPropertyChanged("Properties");
            }
        }

        /// <summary>
        /// Looks up the Properties entry whose Value equals the stored property and returns its
        /// text, or null when no entry matches.
        /// </summary>
        public string SelectedPropertyText => SelectedProperty != null ? Properties.FirstOrDefault(x => x.Value == SelectedProperty)?.ToString() : null;

        public string SelectedProperty
        {
            get => Entity.ValueProperty;
            set
            {
                Entity.ValueProperty = value;
                OnPropertyChanged("SelectedProperty");
            }
        }

        private string _okButtonText;

        public string OkButtonText
        {
            get => _okButtonText;
            set
            {
                _okButtonText = value;
                OnPropertyChanged("OkButtonText");
            }
        }

        /// <summary>
        /// Rebuilds Properties for the selected source type, with plain properties first and custom
        /// fields after them.
        /// </summary>
        private void UpdateProperties()
        {
            bool operationOk = false;
            if (!string.IsNullOrEmpty(SelectedValueSource))
            {
                // The type is resolved by full name inside the assembly that defines DataContext,
                // so only types from that assembly can be found.
                var type = Assembly.GetAssembly(typeof(DataContext)).GetType(SelectedValueSource);
                if (type != null)
                {
                    var ps = ReflectionHelper.GetCachedProperties(type).ToArray();

                    var propertyViewModels = new List<KeyValueViewModel<string, string>>();
                    foreach (var p in ps)
                    {
                        // Plain properties use the property name both as the shown text and as the
                        // stored value.
                        propertyViewModels.Add(new KeyValueViewModel<string, string>(this, CommonServices, p.Name, p.Name));
                    }
                   
                    using (var context = _dataContextFactory.GetContext())
                    {
                        var cfContainer = new CustomFieldContainer(type, context);
                        foreach (var key in cfContainer.TypeDictionary.Keys)
                        {
                            // Custom fields store the dictionary key as the value and show the
                            // ToString of the matching TypeDictionary entry as the text.
                            propertyViewModels.Add(new KeyValueViewModel<string, string>(this, CommonServices, cfContainer.TypeDictionary[key].ToString(), key));
                        }
                    }
                    Properties = new ObservableCollectionEx<KeyValueViewModel<string, string>>(propertyViewModels);
                    operationOk = true;
                }
            }

            // An empty source or an unresolvable type name leaves an empty list, so Properties is
            // never null after this runs.
            if (!operationOk)
            {
                Properties = new ObservableCollectionEx<KeyValueViewModel<string, string>>();
            }
        }

        public FusionCustomFieldViewModel(FusionCustomFieldManagerViewModel parent, CommonUiServices commonServices, FusionCustomField entity) : base(parent, commonServices, entity)
        {
            // A positive Id means the entity is already stored, so the dialog uses the edit texts.
            if (entity.Id > 0)
            {
                SetTextsForModifyPopup();
            }
            else
            {
                SetTextsForCreatePopup();
            }

            // This map must be filled before UpdateProperties and SelectedValueSourceText run,
            // because both depend on it.
            _valueSourceTexts = new Dictionary<string, string>()
            {
                { typeof(Project).FullName, (string)GetTranslation.Project },
                { typeof(Customer).FullName, (string)GetTranslation.Customer },
                { typeof(Order).FullName, (string)GetTranslation.Order },
                { typeof(Design).FullName, (string)GetTranslation.Design },
            };

            _valueSources = new ObservableCollectionEx<KeyValueViewModel<string, string>>();
            foreach (var key in _valueSourceTexts.Keys)
            {
                _valueSources.Add(new KeyValueViewModel<string, string>(this, CommonServices, _valueSourceTexts[key], key));
            }

            OkCommand = new DelegateCommand(OkCommand_Executed, OkCommand_CanExecute);
            CancelCommand = new DelegateCommand(CancelCommand_Executed);

            Commands.AddRange(new[] { OkCommand, CancelCommand });

            this.IsAutoInvalidateEnabled = true;

            // Fills Properties for the source already stored on the entity when the dialog opens.
            UpdateProperties();
        }

        public override string ToString()
        {
            return Key;
        }

        protected override Task<FusionCustomField> ViewModelFromEntity(IDataContext context,
            bool minorRefresh)
        {
            // For a stored entity, the database row is copied into the existing Entity object so
            // bindings to it stay valid. First throws if the row no longer exists. For a new
            // entity, Entity is returned unchanged.
            if (Id > 0)
            {
                var entity = context.GetQuery<FusionCustomField>().First(x => x.Id == Id);
                Entity.CopyDatabaseFieldsFrom(entity);
            }
            return Task.FromResult(Entity);
        }

        private void SetTextsForCreatePopup()
        {
            Title = (string)GetTranslation.NewCustomField;
            OkButtonText = (string)GetTranslation.Create;
        }

        private void SetTextsForModifyPopup()
        {
            Title = GetTranslation.FusionCustomField;
            OkButtonText = (string)GetTranslation.Save;
        }


        protected async void CancelCommand_Executed(object parameter)
        {
            using (var context = _dataContextFactory.GetContext())
            {
                // Reloading throws away unsaved edits to a stored entity. A new entity is not
                // reset, because ViewModelFromEntity skips it.
                await ViewModelFromEntity(context, false);
            }
            SetTextsForModifyPopup();
            DialogResult = false;
            Close();
        }

        protected void OkCommand_Executed(object parameter)
        {
            SetTextsForModifyPopup();
            using (var context = _dataContextFactory.GetContext())
            {
                // A stored entity is attached and marked Modified so every column is written. A
                // new one is added so SaveChanges inserts it.
                if (Entity.Id > 0)
                {
                    context.Attach(Entity);
                    context.SetState(Entity, Microsoft.EntityFrameworkCore.EntityState.Modified);
                }
                else
                {
                    context.Add(Entity);
                }

                context.SaveChanges();
            }
            DialogResult = true;
            Close();
        }

        protected bool OkCommand_CanExecute(object parameter)
        {
            // OK is enabled only when the key, the source and the property are all non-empty.
            return !string.IsNullOrEmpty(Key) && !string.IsNullOrEmpty(SelectedValueSource) && !string.IsNullOrEmpty(SelectedProperty);
        }
    }
}
