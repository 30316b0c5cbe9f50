/*
 * Hosts a list of settings views for reports and tracks which one is selected. The list is built
 * empty in the constructor, so SelectedView stays null. Selecting a view refreshes it.
 */
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using Common.DataModel.Models;
using System.Windows;
using BriveMex.CommonLib.Helpers;
using Common.UITelerik.Interfaces;

namespace BriveMex.MainUI.ViewModels
{
    public class ReportManagerViewModel : EntityEditorViewModelBase<EntityBase, MainViewModel>
    {
        public ReportManagerViewModel(MainViewModel parent, CommonUiServices commonServices) : base(parent, commonServices, 0)
        {
            _views = new ISettingsView[]
            {
                
            };
        }
           

        private ISettingsView _selectedView;
        private ISettingsView[] _views;
        public ISettingsView SelectedView
        {
            get
            {
                // The first access picks the first view. It goes through the setter, so that view
                // is refreshed and a change notification is raised. With an empty array, nothing
                // is selected.
                if (_selectedView == null && _views.Length > 0)
                {
                    SelectedView = _views[0];
                }

                return _selectedView;
            }
            set
            {
                _selectedView = value;
                _selectedView?.Refresh();
                OnPropertyChanged(nameof(SelectedView));
            }
        }

        public ISettingsView[] Views => _views;
    }
}
