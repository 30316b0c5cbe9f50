/*
 * The dialog starts with the project's current number, and OK is enabled only while a number is
 * entered. OK checks the number against all other projects in a fresh data context. It then loads
 * the project in that context and saves the new number there.
 */
using System.Linq;
using Common.DataModel.Interfaces;
using Common.UITelerik.Interfaces;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using Telerik.Windows.Controls;
using Tomers.WPF.Localization;

namespace BriveMex.MainUI.ViewModels
{
    /// <summary>
    /// The dialog that changes a project's number. Project numbers are unique, so OK refuses a
    /// number another project has; it saves the number and closes with DialogResult true.
    /// </summary>
    public class ProjectNumberViewModel : CustomViewModelBaseExtension
    {
        private readonly int _projectId;
        private long? _number;

        public DelegateCommand OkCommand { get; }
        public DelegateCommand CancelCommand { get; }

        public long? Number
        {
            get => _number;
            set
            {
                _number = value;
                OnPropertyChanged(nameof(Number));
                // Re-evaluates OK's enabled state, since it depends on Number having a value.
                OkCommand.InvalidateCanExecute();
            }
        }

        public ProjectNumberViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices, Project project) : base(parent, commonServices)
        {
            _projectId = project.Id;
            OkCommand = new DelegateCommand(Ok_Executed, _ => Number.HasValue);
            CancelCommand = new DelegateCommand(Cancel_Executed);
            SetCommands(OkCommand, CancelCommand);
            // Must come after OkCommand is built, because the setter calls
            // OkCommand.InvalidateCanExecute.
            Number = project.Number;
        }

        private void Ok_Executed(object parameter)
        {
            long number = Number.Value;
            using (IDataContext context = _dataContextFactory.GetContext())
            {
                // The project itself is excluded, so keeping its own number passes. Example:
                // project 5 holding 1001 may save 1001, while project 6 may not.
                if (context.GetQuery<Project>().Any(x => x.Number == number && x.Id != _projectId))
                {
                    _dialogService.ShowErrorDialog(string.Format(LanguageDictionary.Current.Translate<string>(
                        "Loc.BriveMex.Common.Text.ProjectNumberInUse", "Text", "Projektin numero {0} on jo käytössä."), number));
                    // On a clash the dialog stays open and nothing is stored.
                    return;
                }

                var project = context.GetQuery<Project>().First(x => x.Id == _projectId);
                project.Number = number;
                context.SaveChanges();
            }

            // Set only after the save succeeded.
            DialogResult = true;
            Close();
        }

        private void Cancel_Executed(object parameter)
        {
            DialogResult = false;
            Close();
        }
    }
}
