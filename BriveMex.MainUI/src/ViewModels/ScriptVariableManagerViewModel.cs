/*
 * Manages script variables in one of two modes, chosen by projectId. With projectId 0 it is the
 * global editor: stored rows are editable, each row auto-saves its name, variable name, type and
 * value, and Add and Delete write ScriptVariable rows directly. With a project id, stored
 * variables keep an editable value but a locked name and type, and system variables are appended
 * as read-only int entries. In that mode each row's value is loaded from, and saved to, a
 * VariableValue row for the project, and Add and Delete are disabled. SetVmBehavior applies the
 * mode to every row, both at construction and for newly added rows.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Common.Licensing;
using Common.UI.Helpers;
using Common.UI.MVVM;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using Common.Utils;
using Common.Utils.Misc;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib.Helpers;
using BriveMex.CommonLib.Pricing;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using Telerik.Windows.Controls;
using Tomers.WPF.Localization;
using Common.UI.Collections;
using Common.DataModel.Interfaces;
using System.Security.Policy;

namespace BriveMex.MainUI.ViewModels
{
    public class ScriptVariableManagerViewModel : ObjectManagerViewModel<VariableViewModel, IViewModelBaseExtension>, ISettingsView
    {
        public string Group { get; } = (string)GetTranslation.Pricing;

        public System.Uri Image { get; } = Icons.VariablesSmall;

        /// <summary>
        /// A value of 0 means no project; AllowEdit and SetVmBehavior branch on it.
        /// </summary>
        public int ProjectId { get; private set; }

        public DelegateCommand AddVariableCommand { get; }

        public override DelegateCommand DeleteItemsCommand { get; }

        public override string Text => GetTranslation.Variables;

        /// <summary>
        /// Adding and deleting variables is allowed only when no project is set.
        /// </summary>
        public bool AllowEdit => ProjectId == 0;

        public ScriptVariableManagerViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices, int projectId) :
            base(parent, commonServices, true)

        {
            this.ProjectId = projectId;

            using (IDataContext context = _dataContextFactory.GetContext(false))
            {
                var vars = context.GetQuery<ScriptVariable>().ToList();
                // The value stays editable for stored variables in both modes; name and type are
                // locked only when a project is set.
                Items = new ObservableCollectionEx<VariableViewModel>(vars.Select(x =>
                {
                    return new VariableViewModel(this, commonServices, x, (projectId != 0), false);
                }));

                if (projectId != 0)
                {
                    // system muuttujat
                    foreach (ScriptSystemVariable sv in PriceRowProvider.GetSystemVariables().Keys)
                    {
                        // Tätä ei saa olla ohjelmassa mihinkään kohtaan, mutta ViewModelissä ja DB:ssä
                        // system muuttujat tarvitaan. Alla väliaikainen malli, tarvittaessa ViewModel
                        // voidaan korvata ihan oikealla, jos UI:ssa täytyy tehdä JOTAIN muutoksia.
                        var testVar = new ScriptVariable()
                        {
                            Name = sv.ToString(),
                            VariableName = sv.ToString(),
                            TypeFullName = typeof(int).FullName
                        };

                        Items.Add(new VariableViewModel(this, CommonServices, testVar, true, true));
                    }
                }

                // Runs after the system entries are appended, so in project mode they also get the
                // value lookup and the change handler.
                foreach (var vm in Items)
                {
                    SetVmBehavior(vm);
                }
            }

            this.AddVariableCommand = new DelegateCommand(AddVariableCommand_Execute, AddVariableCommand_CanExecute);
            this.DeleteItemsCommand = new DelegateCommand(DeleteVariableCommand_Execute, DeleteVariableCommand_CanExecute);

            UserAction addNewAction = new UserAction(GetTranslation.Add, Icons.AddNew, AddVariableCommand);
            UserAction deleteAction = new UserAction(GetTranslation.Delete, Icons.Delete, DeleteItemsCommand);

            this.UserActionTab = new UserActionTab(GetTranslation.Variables,
                new UserActionGroup(GetTranslation.Variables, addNewAction, deleteAction));
            this.SetCommands(AddVariableCommand, DeleteItemsCommand);

            IsAutoInvalidateEnabled = true;
        }

        /// <summary>
        /// Built on first use and shared by all rows, so each row's AutoSaveProperties receives the
        /// same four names.
        /// </summary>
        private string[] _autoSaveProperties;

        /// <summary>
        /// In global mode this turns on the row's auto-save for the listed properties. In project
        /// mode the row's Value is replaced by the project's stored value, if one exists, and later
        /// edits go through VariableVM_PropertyChanged.
        /// </summary>
        private void SetVmBehavior(VariableViewModel vm)
        {
            if (ProjectId == 0)
            {
                vm.IsAutoSaveEnabled = true;

                if (_autoSaveProperties == null)
                {
                    _autoSaveProperties = new string[]
                    {
                        nameof(VariableViewModel.Name),
                        nameof(VariableViewModel.VariableName),
                        nameof(VariableViewModel.SelectedType),
                        nameof(VariableViewModel.Value)
                    };
                }

                vm.AutoSaveProperties.AddRange(_autoSaveProperties);
            }
            else
            {
                // Opens one context per row, so loading N rows makes N separate lookups.
                using (var context = _dataContextFactory.GetContext(false))
                {
                    var valueObj = context.GetQuery<VariableValue>().FirstOrDefault(x => x.ProjectId == ProjectId && x.VariableId == vm.Id);
                    if (valueObj != null)
                    {
                        // Value is assigned before the handler is attached below, so loading a
                        // stored value does not write it back.
                        vm.Value = valueObj.Value;
                    }
                }

                vm.PropertyChanged += VariableVM_PropertyChanged;
            }
        }

        /// <summary>
        /// Reacts only to changes of Value. For an int variable, "12" converts, while "abc" makes
        /// ConvertFrom throw before the database is touched. Rows whose Id is not above 0 are
        /// skipped.
        /// </summary>
        private void VariableVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VariableViewModel.ValuePropertyName)
            {
                var vm = (VariableViewModel)sender;
                var converter = System.ComponentModel.TypeDescriptor.GetConverter(vm.Type);
                var value = converter.ConvertFrom(vm.Value);

                if (vm.Id > 0)
                {
                    using (var context = _dataContextFactory.GetContext(false))
                    {
                        // Keeps one VariableValue per project and variable. A missing row is
                        // created with both keys, then its Value is overwritten with the raw
                        // string.
                        var valueObj = context.GetQuery<VariableValue>().FirstOrDefault(x => x.ProjectId == ProjectId && x.VariableId == vm.Id);
                        if (valueObj == null)
                        {
                            valueObj = new VariableValue();
                            valueObj.ProjectId = ProjectId;
                            valueObj.VariableId = vm.Id;
                            context.Add(valueObj);
                        }

                        valueObj.Value = vm.Value;

                        context.SaveChanges();
                    }
                }
            }
        }

        #region Commands

        /// <summary>
        /// Adds and saves an empty ScriptVariable in one context. SetVmBehavior runs on the new row
        /// first, so in global mode later edits to it auto-save.
        /// </summary>
        private void AddVariableCommand_Execute(object obj)
        {
            using (var context = this._dataContextFactory.GetContext(false))
            {
                var ent = new ScriptVariable();
                context.Add(ent);

                var vm = new VariableViewModel(this, CommonServices, ent, false, false);

                this.Items.Add(vm);
                SetVmBehavior(vm);

                context.SaveChanges();
            }
        }

        private bool AddVariableCommand_CanExecute(object obj)
        {
            return AllowEdit;
        }

        /// <summary>
        /// After confirmation, the selected entity is attached to a fresh context and deleted. The
        /// list entry is removed only after SaveChanges returns, so a failed save leaves it
        /// visible.
        /// </summary>
        private void DeleteVariableCommand_Execute(object obj)
        {
            string msg = GetTranslation.GetDefault("Haluatko varmasti poistaa muuttujan?", "ConfirmDeleteVariable");
            if (UIHelper.ConfirmDelete(_dialogService, msg))
            {
                using (IDataContext context = this._dataContextFactory.GetContext(false))
                {
                    context.Attach(SelectedItem.Entity);
                    context.Delete(SelectedItem.Entity);

                    context.SaveChanges();
                }

                this.Items.Remove(SelectedItem);
            }
        }

        /// <summary>
        /// Requires both a selection and the global mode.
        /// </summary>
        private bool DeleteVariableCommand_CanExecute(object obj)
        {
            return this.SelectedItem != null && AllowEdit;
        }
        #endregion
    }
}
