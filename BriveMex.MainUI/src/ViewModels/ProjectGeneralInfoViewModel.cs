/*
 * Gives the project screen's general tab a project entity for the base editor to hold;
 * ProjectMainViewModel refreshes it whenever the general view is switched on or the project
 * reloads.
 */
namespace BriveMex.MainUI.ViewModels
{
    using Common.DataModel.Interfaces;
    using BriveMex.DataModel.Entities;
    using BriveMex.MainUI.Helpers;
    using Common.UI;
    using Common.UITelerik.Classes;
    using Common.UITelerik.Interfaces;
    using Microsoft.EntityFrameworkCore;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Loads the project of its id, with its state, for the project screen's general tab.
    /// </summary>
    public class ProjectGeneralInfoViewModel : EntityEditorViewModelBase<Project, ProjectMainViewModel>
    {
        public ProjectGeneralInfoViewModel(ProjectMainViewModel parent, CommonUiServices services, int projectId) : base(parent, services, projectId)
        {
        }

        protected override Task<Project> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            // The query runs synchronously and yields null when no project has this id;
            // minorRefresh does not change what is loaded.
            var entity = context.GetQuery<Project>().Include(o => o.State).Where(o => o.Id == Id).FirstOrDefault();
            // The result is wrapped in an already completed task.
            return Task.FromResult(entity);
        }
    }
}
