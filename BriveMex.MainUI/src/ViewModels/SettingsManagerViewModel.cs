/*
 * Builds the settings screen and two related view models. The root view model creates a fixed list
 * of settings panels and exposes them through a CollectionViewSource grouped by each panel's Group
 * property. Selecting a panel refreshes it. SettingEditorViewModel edits a single setting. That
 * setting comes either from a database Settings row (Id above zero) or from an application
 * configuration property (Id zero). A template selector picks the editor template from the
 * setting's SettingType. OpenProjectViewModel holds a recent-projects panel and a search panel,
 * and both pass the chosen project id back to the main view model.
 */
using Common.DataModel.Interfaces;
using Common.UITelerik.Dialogs;
using Common.UITelerik.Interfaces;
using Common.Utils;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.DataModel.Models;
using System;
using System.Collections;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Models;
using BriveMex.MainUI.Interfaces;
using System.Windows.Data;
using Microsoft.EntityFrameworkCore;
using static BriveMex.MainUI.Helpers.SettingData;
using System.Linq;

namespace BriveMex.MainUI.ViewModels
{
    /// <summary>
    /// Root of the settings screen. It is created with entity id 0 and only hosts the panels in
    /// Items.
    /// </summary>
    public class SettingsManagerViewModel : EntityEditorViewModelBase<Common.DataModel.Models.EntityBase, MainViewModel>
    {
        public ISettingsView[] Items { get; private set; }
        private ISettingsView _selectedView;
        public CollectionViewSource CollectionView { get; private set; }

        public ISettingsView SelectedView
        {
            get
            {
                // The first read selects Items[0] through the setter, so the first panel is also
                // refreshed on that first read.
                if (_selectedView == null)
                {
                    SelectedView = Items[0];
                }
                return _selectedView;
            }
            set
            {
                _selectedView = value;
                ((IViewModelBaseExtension)_selectedView)?.Refresh(false, false);
                OnPropertyChanged("SelectedView");
            }
        }

        public SettingsManagerViewModel(MainViewModel parent, CommonUiServices commonServices) : base(parent, commonServices, 0)
        {

            // The array order is the display order within each group, and it makes the common
            // settings panel the default selection.
            Items = new ISettingsView[]
            {
                new CommonSettingManagerViewModel(this, commonServices),
                new MachineSettingManagerViewModel(this, commonServices),
                new CustomerManagerViewModel(this, commonServices, true), 
                new UserManagerViewModel(this, commonServices),
                new ReportTemplateManagerViewModel(this, CommonServices),
				new NumberSeriesSettingManagerViewModel(this, commonServices),
				new CustomFieldSettingManagerViewModel(this, commonServices),
				new SupplierSettingManagerViewModel(this, commonServices),
				new PricingColumnManagerViewModel(this, commonServices),
				new PricingGroupSettingManagerViewModel(this, commonServices),
				new PricingGroupConditionManagerViewModel(this, commonServices),
				new ScriptVariableManagerViewModel(this, commonServices, 0),
				new FusionCatalogueManagerViewModel(this, commonServices),
				new FusionCustomFieldManagerViewModel(this, commonServices),
			};

			CollectionView = new CollectionViewSource();
			// Grouping is by property name, so every panel in Items needs a public Group property.
			// SupplierSettingManagerViewModel.Group is one such property.
			CollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
			CollectionView.Source = Items;
		}
    }

    public class SettingsValueTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Items that are not SettingEditorViewModel get null, which means no template from this
        /// selector. For a SettingEditorViewModel, every SettingType other than the four listed
        /// falls through to the TextBox template.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is SettingEditorViewModel)
            {
                SettingEditorViewModel sev = item as SettingEditorViewModel;
                if (sev.SettingType == SettingType.Directory)
                    return FolderSelector;
                if (sev.SettingType == SettingType.FilePath)
                    return FileSelector;
                if (sev.SettingType == SettingType.Message)
                    return TextBlock;
                if (sev.SettingType == SettingType.ComboBox)
                    return ComboBox;
                return TextBox;
            }
            else
                return null;
        }

        /// <summary>
        /// The five template properties are set by whoever creates the selector, and SelectTemplate
        /// returns whatever is assigned to them, including null.
        /// </summary>
        public DataTemplate FolderSelector
        {
            get;
            set;
        }

        public DataTemplate FileSelector
        {
            get;
            set;
        }

        public DataTemplate TextBox
        {
            get;
            set;
        }

        public DataTemplate TextBlock
        {
            get;
            set;
        }

        public DataTemplate ComboBox
        {
            get;
            set;
        }
    }

    public class SettingEditorViewModel : EntityEditorViewModelBase<DataModel.Entities.Settings>
    {
        /// <summary>
        /// Only the configuration constructor sets this field. It is needed when saving with Id 0.
        /// </summary>
        private SettingsPropertyValue _property;

        public DelegateCommand BrowseFolderCommand { get; private set; }
        public DelegateCommand BrowseFileCommand { get; private set; }

        private string _key;
        public string Key
        {
            get { return _key; }
            set
            {
                _key = value;
                OnPropertyChanged("Key");
            }
        }

        private object _value;
        public object Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        private SettingType _settingType;
        public SettingType SettingType
        {
            get { return _settingType; }
            set
            {
                _settingType = value;
                OnPropertyChanged("SettingType");
            }
        }

        public string Description
        {
            // Lookup order is the AllKeys table first, then two hard-coded keys, then an empty
            // string. A null Key gives null rather than an empty string.
            get
            {
                if (Key == null)
                    return null;
                else if (AllKeys.ContainsKey(Key))
                    return AllKeys[Key].ToString();
                else if (Key == "SonetExportFile")
                    return GetTranslation.GetDefault("Sonet siirtotiedosto", "SonetExportFile");
                else if (Key == "FusionPath")
                    return GetTranslation.FusionPathDescription;
                else
                    return String.Empty;
            }
        }

        public IEnumerable<string> Options
        {
            // Only keys found in AllKeys can supply options. Every other key, and a null key,
            // gives null.
            get
            {
                if(Key == null)
                    return null;
                else if(AllKeys.ContainsKey(Key))
                {
                    return AllKeys[Key].Options;
                }
                else
                    return null;
            }
        }

        private bool _isReadOnly;
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set
            {
                _isReadOnly = value;
                OnPropertyChanged("IsReadOnly");
            }
        }

        /// <summary>
        /// Only Value is registered for auto-save. Key, SettingType and IsReadOnly are not.
        /// </summary>
        public SettingEditorViewModel(IEntityEditorViewModelBase parent, CommonUiServices commonServices, int settingId) : base(parent, commonServices, settingId)
        {
            InitializeCommands();
            AutoSaveProperties.Add(nameof(Value));
            IsAutoSaveEnabled = true;
        }

        /// <summary>
        /// Chaining to the id-0 constructor keeps Id at 0, so EntityFromViewModel takes the
        /// configuration path and ViewModelFromEntity leaves these values alone.
        /// </summary>
        public SettingEditorViewModel(IEntityEditorViewModelBase parent, CommonUiServices commonServices,
            SettingsPropertyValue property, SettingType settingType) : this(parent, commonServices, 0)
        {
            this._property = property;
            this.Key = property.Name;
            // Writing the backing field instead of Value raises no Value change notification while
            // the object is being built.
            this._value = property.PropertyValue;
            this.SettingType = settingType;
            // The editor is read-only for Message settings, or when App.CheckRights reports no
            // rights on the configuration file.
            IsReadOnly = SettingType == SettingType.Message || !App.CheckRights(App.AppConfigFilePath);
        }

        protected override Settings EntityFromViewModel(IDataContext context)
        {
            Settings s = null;
            // A database-backed setting (Id above zero) is reloaded from the given context and
            // gets the text of Value. Value must be non-null here because ToString is called on
            // it. A missing row or a null context leaves s null.
            if (Id > 0)
            {
                if (context != null)
                {
                    s = context.GetQuery<Settings>().Where(o => o.Id == Id).FirstOrDefault();
                    if (s != null)
                    {
                        s.Value = Value.ToString();
                    }
                }
            }
            else
            {
                // The configuration path updates the in-memory property first, then writes its
                // text into the application settings. It returns null, because no Settings entity
                // exists for it.
                _property.PropertyValue = Value;
                ZALRIRO.Common.Utils.IOHelper.ReplaceApplicationSetting(_property.Name, _property.PropertyValue.ToString());
            }
            return s;
        }

        protected override Task<Settings> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            // For Id 0 nothing is loaded and the properties keep what the configuration
            // constructor set. For database rows, read-only depends only on the Message type, with
            // no rights check.
            if (Id > 0)
            {
                var setting = context.GetQuery<Settings>().Where(o => o.Id == Id).FirstOrDefault();
                if (setting != null)
                {
                    Key = setting.Key;
                    Value = setting.Value;
                    SettingType = setting.SettingType;
                    IsReadOnly = SettingType == SettingType.Message;
                }
                // A missing row still returns a completed task with null and leaves the current
                // properties unchanged.
                return Task.FromResult(setting);
            }
            else
            {
                return Task.FromResult<Settings>(null);
            }
        }

        private void InitializeCommands()
        {
            BrowseFolderCommand = new DelegateCommand(BrowseFolderCommand_Executed);
            BrowseFileCommand = new DelegateCommand(BrowseFileCommand_Executed);
        }

        private void BrowseFolderCommand_Executed(Object parameter)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            // Value is assigned only when the user confirms, so cancelling keeps the old value.
            // Assigning through Value raises the change notification that auto-save is keyed on.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                Value = dialog.SelectedPath;
        }

        private void BrowseFileCommand_Executed(Object parameter)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.FileName = String.Empty;
            // ShowDialog returns a nullable bool here, so comparing with true treats both false
            // and null as cancelled.
            if (dialog.ShowDialog() == true)
                    Value = dialog.FileName;
        }
    }

    public class OpenProjectViewModel : CustomViewModelBaseExtension<MainViewModel>
    {
        private ISettingsView[] _views;
        public ISettingsView[] Views { get { return _views; } }

        private ISettingsView _selectedView;
        /// <summary>
        /// Same lazy first-selection pattern as SettingsManagerViewModel, except that the
        /// recent-projects panel is not refreshed on selection.
        /// </summary>
        public ISettingsView SelectedView
        {
            get
            {
                if (_selectedView == null)
                {
                    SelectedView = _views[0];
                }
                return _selectedView;
            }
            set
            {
                _selectedView = value;
                if(!(_selectedView is RecentProjectsViewModel))
                    ((IViewModelBaseExtension)_selectedView)?.Refresh(false, false);
                OnPropertyChanged("SelectedView");
            }
        }

        public OpenProjectViewModel(MainViewModel parent, CommonUiServices commonServices) :
            base(parent, commonServices)
        {
            RecentProjectsViewModel rprojViewModel = new RecentProjectsViewModel(this, commonServices);
            // Both panels share one callback, so a project opened from either panel ends in
            // ParentViewModel.OpenProject.
            rprojViewModel.ProjectOpenedCallback  = ProjectOpened;

            SearchProjectsViewModel sprojViewModel = new SearchProjectsViewModel(this, commonServices);
            sprojViewModel.ProjectOpenedCallback  = ProjectOpened;

            // Recent projects comes first and is therefore the default selection.
            _views = new ISettingsView[] { rprojViewModel, sprojViewModel };
        }

        public async Task ProjectOpened(int projectId)
        {
            await ParentViewModel.OpenProject(projectId);
        }
    }
}
