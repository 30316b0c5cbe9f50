using Common.UITelerik.Interfaces;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    /// <summary>
    /// View model for the dialog used to create a new selection (StyleCollection).
    /// Provides properties and commands to input selection details and handle creation/cancel actions.
    /// </summary>
    public class NewSelectionViewModel : EntityEditorViewModelBase<StyleCollection>
    {
        /// <summary>
        /// Gets the command used to confirm creation of the new selection.
        /// </summary>
        public DelegateCommand CreateCommand { get; private set; }
        /// <summary>
        /// Gets the command used to cancel the selection creation dialog.
        /// </summary>
        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>
        /// Callback invoked when the dialog is closed. Indicates if the dialog result was confirmed.
        /// Used to propagate the dialog result to the caller.
        /// </summary>
        public Action<bool> DialogClosed { get; set; }

        /// <summary>
        /// Gets or sets the name of the selection (StyleCollection).
        /// </summary>
        public string Name
        {
            get
            {
                // Name has no field of its own; it reads and writes Entity.Name, so edits land
                // directly on the new StyleCollection.
                return Entity.Name;
            }
            set
            {
                Entity.Name = value;
                OnPropertyChanged("Name");
            }

        }

     
        /// <summary>
        /// Initializes a new instance of <see cref="NewSelectionViewModel"/>.
        /// </summary>
        /// <param name="parent">Parent view model in the editor flow.</param>
        /// <param name="commonServices">Shared UI services helper.</param>
        /// <param name="project">Project to which the selection will be added.</param>
        public NewSelectionViewModel(IEntityEditorViewModelBase parent, CommonUiServices commonServices, Project project): base(parent, commonServices, new StyleCollection())
        {
            // The new collection is tied to the given project and gets an empty style list, so
            // Styles is never null after construction.
            Entity.Project = project;
            Entity.Styles = new List<Style>();
            // Both commands only report the result through DialogClosed. Nothing is saved here,
            // and if no callback is set, executing either command does nothing.
            CreateCommand = new DelegateCommand(CreateCommand_Execute, CreateCommand_CanExecute);
            CancelCommand = new DelegateCommand(CancelCommand_Execute);
        }


        /// <summary>
        /// Determines whether the create command can currently execute.
        /// Always returns true.
        /// </summary>
        private bool CreateCommand_CanExecute(object obj)
        {
            // Create is always enabled, even while Name is empty or null.
            return true;
        }
        
        /// <summary>
        /// Executes the create command. Closes the dialog with a positive result.
        /// </summary>
        private void CreateCommand_Execute(object obj)
        {
            // Invoke DialogClosed with 'true' to indicate that the dialog result is positive
            DialogClosed?.Invoke(true);
        }
        
        /// <summary>
        /// Cancels the dialog (no changes). Invokes <see cref="DialogClosed"/> with false.
        /// </summary>
        private void CancelCommand_Execute(object obj)
        {
            // Invoke DialogClosed with 'false' to indicate that the dialog result is negative
            DialogClosed?.Invoke(false);
        }

    }
}
