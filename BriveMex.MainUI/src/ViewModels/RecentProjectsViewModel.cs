/*
 * Builds the grouped list of recently modified active projects for a settings view and lets the
 * user open one. ViewModelFromEntity produces a flat list in a fixed order. It starts with a today
 * header row marked "Bold", then today's projects newest first or a "-" placeholder. After that
 * come an older header row and projects from the preceding five days, or another placeholder.
 * Selecting a row enables OpenProjectCommand, which passes that row's ProjectId to
 * ProjectOpenedCallback.
 */
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Common.UITelerik.Interfaces;
using Common.Utils.Misc;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using Tomers.WPF.Localization;

namespace BriveMex.MainUI.ViewModels
{
    public class RecentProjectsViewModel : EntityEditorViewModelBase<EntityBase, IViewModelBaseExtension>, ISettingsView
    {
        /// <summary>
        /// The number of whole days before today that the older group covers; see the worked
        /// example at olderDateLimit.
        /// </summary>
        private const int OlderProjectDayLimit = 5;
        public string Group { get; } = GetTranslation.General;

        public Uri Image { get; } = Icons.LatestSmall;

        private List<RecentItemViewModel> _recentProjects;
        public DelegateCommand OpenProjectCommand { get; private set; }

        private RecentItemViewModel _selectedItem;
        private void InitializeCommands()
        {
            OpenProjectCommand = new DelegateCommand(OpenProjectCommand_Executed, CanExecuteOpenProject);
        }

        private async void OpenProjectCommand_Executed(object parameter)
        {
            // With no callback set, a completed task is awaited and nothing happens. Header and
            // placeholder rows are built with 0 where project rows pass project.Id.
            await (ProjectOpenedCallback?.Invoke(SelectedItem.ProjectId) ?? Task.CompletedTask);
        }

        public bool CanExecuteOpenProject(object parameter)
        {
            return SelectedItem != null;
        }

        public Func<int, Task> ProjectOpenedCallback { get; set; }

        public List<RecentItemViewModel> RecentProjects
        {
            get { return _recentProjects; }
            set { _recentProjects = value; OnPropertyChanged(nameof(RecentProjects)); }
        }
        public string TodayGroupHeader
        {
            get
            {
                return LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.Today",
                                         "Text", "Tänään");
            }
        }

        public string OlderGroupHeader
        {
            get
            {
                return LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.Later",
                                         "Text", "Vanhemmat");
            }
        }

        public RecentItemViewModel SelectedItem
        {
            get { return _selectedItem; }
            // Re-evaluates CanExecuteOpenProject, so the command's enabled state follows the
            // selection.
            set { _selectedItem = value; OnPropertyChanged(nameof(SelectedItem)); OpenProjectCommand.InvalidateCanExecute(); }
        }

        /// <summary>
        /// The base id is 0. No stored entity is edited: ViewModelFromEntity only rebuilds
        /// RecentProjects and returns Entity unchanged.
        /// </summary>
        public RecentProjectsViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices) : base(parent, commonServices,0)
        {
            _text = GetTranslation.Latest;
            InitializeCommands();
            RecentProjects = new List<RecentItemViewModel>();
        }
        protected override Task<EntityBase> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            List<RecentItemViewModel> items = new List<RecentItemViewModel>()
            {
                new RecentItemViewModel(this, CommonServices, TodayGroupHeader, TodayGroupHeader, 0, default, "Bold", 0, true)
            };
            // Local midnight of the current day; every date comparison below uses this value.
            DateTime today = DateTime.Now.Date;
            // Anything modified at or after midnight counts as today. The results are read into an
            // array, newest first.
            var todaysProjects = context.GetQuery<Project>().Where(x => x.ModifiedDate >= today && x.IsActive).OrderByDescending(o => o.ModifiedDate).ToArray();
            if (!todaysProjects.Any())
            {
                items.Add(new RecentItemViewModel(this, CommonServices, TodayGroupHeader, "-", 0, default, "Normal", 10, true));
            }
            else
            {
                foreach (Project project in todaysProjects)
                {
                    RecentItemViewModel vm = new RecentItemViewModel(this, CommonServices, TodayGroupHeader, project.Name, project.Id,
                        project.ModifiedDate, "Normal", 10, false);
                    items.Add(vm);
                }
            }
            items.Add(new RecentItemViewModel(this, CommonServices, OlderGroupHeader, OlderGroupHeader, 0, default, "Bold", 0, true));
            // Example: on the 10th at 14:00, today is the 10th at 00:00 and the limit is the 5th
            // at 00:00, so the older group covers the 5th through the end of the 9th.
            var olderDateLimit = today.AddDays(-OlderProjectDayLimit);
            var olderProjects = context.GetQuery<Project>().Where(x => x.ModifiedDate < today && x.IsActive && x.ModifiedDate >= olderDateLimit)
                .OrderByDescending(o => o.ModifiedDate);
            if (!olderProjects.Any())
            {
                items.Add(new RecentItemViewModel(this, CommonServices, OlderGroupHeader, "-", 0, default, "Normal", 10, true));
            }
            else
            {
                foreach (Project project in olderProjects)
                {
                    RecentItemViewModel vm = new RecentItemViewModel(this, CommonServices, OlderGroupHeader, project.Name, project.Id,
                        project.ModifiedDate, "Normal", 10, false);
                    items.Add(vm);
                }
            }
            // The whole list is replaced at once, so the setter raises RecentProjects a single
            // time after all rows are built.
            RecentProjects = items;
            return Task.FromResult<EntityBase>(Entity);
        }
    }
}
