/*
 * Builds the general settings page by turning every stored setting into its own
 * SettingEditorViewModel, ordered by key, and exposing that list for binding along with the group
 * name and icon used to place the page. On each refresh the ids are read in one short-lived data
 * context. One editor is created per id, all editors are refreshed concurrently, and then the
 * whole collection is replaced at once.
 */
using Common.UI.Collections;
using Common.UITelerik.Interfaces;
using Common.Utils.Misc;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BriveMex.MainUI.ViewModels
{
    public class CommonSettingManagerViewModel : CustomViewModelBaseExtension, ISettingsView
    {
        private ObservableCollectionEx<SettingEditorViewModel> _settings;
        private SettingEditorViewModel _selectedItem;

        public string Group { get; } = GetTranslation.General;

        public System.Uri Image => Icons.CommonSmall;

        public ObservableCollectionEx<SettingEditorViewModel> Settings {
            get { return _settings; }
            set { _settings = value; OnPropertyChanged("Settings"); }
        }
        
        public SettingEditorViewModel SelectedItem
        {
            get { return _selectedItem; }
            set { _selectedItem = value; OnPropertyChanged("SelectedItem"); }
        }

        public CommonSettingManagerViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices)
            : base(parent, commonServices)
        {
            // Display text comes from the language dictionary, with a built-in fallback used when
            // no translation exists.
            _text = Tomers.WPF.Localization.LanguageDictionary.Current.Translate("Loc.BriveMex.Common.Text.Common", "Text", "Yleiset");
        }

        protected override async Task OnRefresh(bool minorRefresh)
        {
            var settingVMs = new List<SettingEditorViewModel>();

            using (var context = _dataContextFactory.GetContext())
            {
                // The query is lazy, so it is enumerated inside Task.WhenAll while the context is
                // still open.
                var settingIds = context.GetQuery<Settings>()
                    .OrderBy(o => o.Key)
                    .Select(o => o.Id)
                    .AsEnumerable();

                await Task.WhenAll(settingIds.Select(async settingId =>
                {
                    var settingVM = new SettingEditorViewModel(null, CommonServices, settingId);
                    // Each editor is added before its refresh is awaited, so the list keeps key
                    // order even when the refreshes finish in a different order.
                    settingVMs.Add(settingVM);
                    await settingVM.Refresh(false, false);
                }));

                // One assignment raises a single Settings change for the whole list.
                Settings = new ObservableCollectionEx<SettingEditorViewModel>(settingVMs);
            }
        }
    }
}
