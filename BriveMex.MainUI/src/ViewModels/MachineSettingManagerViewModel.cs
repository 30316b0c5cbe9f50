/*
 * Builds the machine-specific settings page from the application's Settings.Default property
 * values. Each value is wrapped in a SettingEditorViewModel, and the editor type is chosen from
 * the setting's name. Settings is replaced with a new collection on every refresh, and
 * SelectedItem holds the row the view has selected. No data context is read; every value comes
 * from the local application settings.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using ZALRIRO.Common.Utils;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Properties;
using BriveMex.MainUI.Interfaces;
using Telerik.Windows.Controls;
using AppSettings = BriveMex.MainUI.Properties.Settings;
using Settings = BriveMex.MainUI.Properties.Settings;
using Common.UITelerik.Interfaces;

namespace BriveMex.MainUI.ViewModels
{
    public class MachineSettingManagerViewModel : CustomViewModelBaseExtension, ISettingsView
    {
        private Common.UI.Collections.ObservableCollectionEx<SettingEditorViewModel> _settings;
        private SettingEditorViewModel _selectedItem;

        public Common.UI.Collections.ObservableCollectionEx<SettingEditorViewModel> Settings
        {
            get => _settings;
            set
            {
                _settings = value;
                OnPropertyChanged("Settings");
            }
        }

        public SettingEditorViewModel SelectedItem
        {
            // The setter raises a change notification even when the value is unchanged.
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        public string Group { get; } = (string)GetTranslation.General;
        public System.Uri Image { get; } = Icons.ComputerSmall;

        public MachineSettingManagerViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices) : base(
            parent, commonServices)
        {
            // The page caption is set once here and is not changed by a refresh.
            this.Text = (string)GetTranslation.MachineSpecificSettings;
        }

        /// <summary>
        /// Builds the list from the application's settings. Settings without a Description are not
        /// shown.
        /// </summary>
        protected override System.Threading.Tasks.Task OnRefresh(bool minorRefresh)
        {
            var settings = new List<SettingEditorViewModel>();
            // The foreach casts each entry to SettingsPropertyValue because PropertyValues is a
            // non-generic collection.
            foreach (SettingsPropertyValue test in AppSettings.Default.PropertyValues)
            {
                // Custom is the fallback for names that contain neither "Path" nor "File", for
                // example "Language".
                BriveMex.DataModel.Models.SettingType settingType = BriveMex.DataModel.Models.SettingType.Custom;
                // Contains is case-sensitive, and "Path" is tested first, so a name containing
                // both words, such as "FilePath", becomes Folder.
                if (test.Name.Contains("Path"))
                {
                    settingType = DataModel.Models.SettingType.Folder;
                }
                else if (test.Name.Contains("File"))
                {
                    settingType = DataModel.Models.SettingType.File;
                }

                // Each editor is created with no parent view model.
                var newSetting = new SettingEditorViewModel(null, CommonServices, test, settingType);
                if (!string.IsNullOrEmpty(newSetting.Description))
                {
                    settings.Add(newSetting);
                }
            }

            // The filtered list replaces Settings as a whole, which raises a single change
            // notification for the view.
            Settings = new Common.UI.Collections.ObservableCollectionEx<SettingEditorViewModel>(settings);
            // All the work runs synchronously, so a completed task is returned.
            return System.Threading.Tasks.Task.CompletedTask;
        }
    }
}
