namespace BriveMex.MainUI.ViewModels
{
    using Common.DataModel.Interfaces;
    using BriveMex.DataModel.Entities;
    using BriveMex.MainUI.Helpers;
    using Common.UI;
    using Common.UITelerik.Classes;
    using Common.UITelerik.Interfaces;

    /// <summary>
    /// Adds no behaviour of its own; it binds the base editor to the project's id, with the project
    /// screen as parent.
    /// </summary>
    public class ProjectGeneralInfoViewModel : EntityEditorViewModelBase<Project, ProjectMainViewModel>
    {
        public ProjectGeneralInfoViewModel(ProjectMainViewModel parent, CommonUiServices services, int projectId) : base(parent, services, projectId)
        {
        }
    }
}
