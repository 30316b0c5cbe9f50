/*
 * Lists the stored report templates and lets the user add, delete and edit them as Word documents.
 * ReportTemplateManagerViewModel loads every template with its file and wraps each in a
 * ReportTemplateViewModel. Adding shows a new editor as a modal dialog, and Items grows only when
 * that dialog ends with CreateCommand. Editing opens a temporary .docx copy in its default
 * program, and the FileLockWatcher hands the path back to FileReleased. FileReleased then sets
 * RequiredSelectionType from the content control tags, stores the file data and refreshes the
 * matching ribbon report command.
 */
using Common.UI.Collections;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using Common.Utils;
using Common.Utils.Misc;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using BriveMex.MainUI.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Common.DataModel.Interfaces;
using Common.FusionUtils;
using BriveMex.FusionSalesService;
using Common.Licensing;

using Task = System.Threading.Tasks.Task;
using System.Text.RegularExpressions;

namespace BriveMex.MainUI.ViewModels
{
    public class ReportTemplateManagerViewModel : ObjectManagerViewModel<ReportTemplateViewModel, SettingsManagerViewModel>, ISettingsView
    {
        public DelegateCommand AddCommand { get; }

        public override DelegateCommand DeleteItemsCommand { get; }

        public string Group { get; } = GetTranslation.General;
        public Uri Image { get; } = Icons.ReportSmall;

        public ReportTemplateManagerViewModel(SettingsManagerViewModel parent, CommonUiServices commonServices) : base(parent, commonServices, true)
        {
            _text = GetTranslation.ReportTemplates;

            AddCommand = new DelegateCommand(AddCommand_Execute);
            // Delete is enabled only while at least one row is selected. A null SelectedItems
            // counts as none, because null > 0 is false.
            DeleteItemsCommand = new DelegateCommand(DeleteCommand_Execute, AnySelectedItems);

            UserAction addCommand = new UserAction(GetTranslation.Add, Icons.AddNew, AddCommand);
            UserAction deleteCommand = new UserAction(GetTranslation.Delete, Icons.Delete, DeleteItemsCommand);
            UserActionGroup editGroup = new UserActionGroup(GetTranslation.ReportTemplates, new[] { addCommand, deleteCommand });

            UserActionTab = new UserActionTab(GetTranslation.ReportTemplates, new UserActionGroup[] { editGroup });

            SetCommands(AddCommand, DeleteItemsCommand);

            IsAutoInvalidateEnabled = true;
        }


        /// <summary>
        /// Builds a new Items collection each time rather than updating the old one. Including File
        /// means each template's file row arrives in the same query.
        /// </summary>
        protected override Task OnRefresh(bool minorRefresh)
        {
            using (var context = _dataContextFactory.GetContext())
            {
                var templateViewModels = new List<ReportTemplateViewModel>();
                foreach (var template in context.GetQuery<ReportTemplate>().Include(x => x.File).ToList())
                {

                    templateViewModels.Add(new ReportTemplateViewModel(this, CommonServices, template));
                }
                Items = new ObservableCollectionEx<ReportTemplateViewModel>(templateViewModels);
            }
            return Task.CompletedTask;
        }

        public bool AnySelectedItems(object parameter)
        {
            return SelectedItems?.Count > 0;
        }



        /// <summary>
        /// The new template has Id 0, so auto-save stays off in its editor. Only
        /// CreateCommand_Execute sets DialogResult to true, so cancelling or closing the dialog
        /// adds nothing to Items.
        /// </summary>
        public void AddCommand_Execute(object parameter)
        {
            var newTempViewModel = new ReportTemplateViewModel(this, CommonServices, new ReportTemplate());

            var result = _dialogService.ShowModalDialog(newTempViewModel);
            if (result.HasValue && result.Value == true)
            {
                Items.Add(newTempViewModel);
            }
        }

        public void DeleteCommand_Execute(object parameter)
        {
            // The ids are taken before the dialog opens, and the entities are loaded again in a
            // fresh context for deletion.
            var selectedIds = SelectedItems.Select(x => x.Entity.Id).ToList();
            var message = GetTranslation.GetDefault("Haluatko varmasti poistaa valitut raporttipohjat?", "ConfirmDeleteReportTemplates");
            // A second message key is used when exactly one template is selected.
            if (selectedIds.Count == 1)
            {
                message = GetTranslation.GetDefault("Haluatko varmasti poistaa valitun raporttipohjan?", "ConfirmDeleteReportTemplate");
            }
            if (UIHelper.ConfirmDelete(_dialogService, message))
            {
                using (var context = _dataContextFactory.GetContext())
                {
                    // File is included so each template's file row can be deleted in the same
                    // SaveChanges as the template.
                    var templates = context.GetQuery<ReportTemplate>().Include(x => x.File).Where(x => selectedIds.Contains(x.Id)).ToList();
                    foreach (var template in templates)
                    {
                        var file = template.File;
                        context.Delete(template);
                        context.Delete(file);
                    }
                    context.SaveChanges();
                }
                // The selection is copied first, so the loop does not enumerate a collection that
                // may change as rows leave Items.
                foreach (var template in SelectedItems.ToArray())
                {
                    Items.Remove(template);
                }
            }
        }
    }

    public class ReportTemplateViewModel : EntityEditorViewModelBase<ReportTemplate, ReportTemplateManagerViewModel>
    {
        private FileLockWatcher _fileWatcher;

        public DelegateCommand CreateCommand { get; }

        public DelegateCommand CancelCommand { get; }

        public DelegateCommand EditCommand { get; }

        public ObservableCollectionEx<FileFormat> AllFileFormats { get; }

        public string Name
        {
            get { return Entity.Name; }
            set { Entity.Name = value; OnPropertyChanged(nameof(Name)); }
        }

        public string RibbonGroup
        {
            get { return Entity.RibbonGroup; }
            set { Entity.RibbonGroup = value; OnPropertyChanged(nameof(RibbonGroup)); }
        }

        public FileFormat FileFormat
        {
            get { return Entity.FileFormat; }
            set { Entity.FileFormat = value; OnPropertyChanged(nameof(FileFormat)); }
        }

        /// <summary>
        /// Rank of content control tag types for GetTypePriority. The row index plus one is the
        /// priority, so the last row ranks highest.
        /// </summary>
        private readonly string[][] _typePriorities = new string[][]
        {
            new string[] {"Project"},
            new string[] {"Order"},
            new string[] {"Design", "DeliveryBatch" },
        };

        public ReportTemplateViewModel(ReportTemplateManagerViewModel parent, CommonUiServices commonServices, ReportTemplate entity) : base(parent, commonServices, entity)
        {
            // Offers every FileFormat value in the order Enum.GetValues returns them.
            AllFileFormats = new ObservableCollectionEx<FileFormat>(((FileFormat[])Enum.GetValues(typeof(FileFormat))).Cast<FileFormat>());
            _fileWatcher = new FileLockWatcher(FileReleased);

            CreateCommand = new DelegateCommand(CreateCommand_Execute, CreateCommand_CanExecute);
            CancelCommand = new DelegateCommand(CancelCommand_Execute);
            EditCommand = new DelegateCommand(EditCommand_Execute);
            Commands.AddRange(new[] { CreateCommand, CancelCommand, EditCommand });
            IsAutoInvalidateEnabled = true;

            AutoSaveProperties.AddRange(new[] { nameof(Name), nameof(RibbonGroup), nameof(FileFormat) });

            // A stored template (Id above zero) saves its edits automatically. A new one is first
            // written by CreateCommand_Execute.
            if (entity.Id > 0)
            {
                IsAutoSaveEnabled = true;
            }
        }

        /// <summary>
        /// Name and RibbonGroup must both be non-empty; FileFormat is not checked.
        /// </summary>
        public bool CreateCommand_CanExecute(object parameter)
        {
            return !string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(RibbonGroup);
        }

        public void CreateCommand_Execute(object parameter)
        {
            using (var context = _dataContextFactory.GetContext())
            {
                // GetTempFileName creates a .tmp file, and ChangeExtension only gives a sibling
                // path ending in .docx for the new document.
                var filePath = Path.ChangeExtension(Path.GetTempFileName(), ".docx");

                //Save Docx to file and make it report template file 
                TemplateEngine.Docx.ReportProcessor.ReportProcessor.Create(filePath).Dispose();
                var file = FileData.AddFile(filePath, context, useExistingIfValid: false);

                // The entity and its new file are written by the single SaveChanges below.
                Entity.File = file;
                context.Add(Entity);
                context.SaveChanges();
            }

            // A true result makes AddCommand_Execute append this editor to the manager's Items.
            DialogResult = true;
            Close();
        }

        public void CancelCommand_Execute(object parameter)
        {
            DialogResult = false;
            Close();
        }

        public void EditCommand_Execute(object parameter)
        {
            // The template's stored file is written to a temporary .docx. That copy, not the
            // stored data, is opened with the shell's default program for the extension.
            var tempFile = Entity.File.SaveWithTempFileName(".docx");
            var process = new System.Diagnostics.Process
            {
                StartInfo = new System.Diagnostics.ProcessStartInfo { FileName = tempFile, UseShellExecute = true },
                EnableRaisingEvents = true,
            };
            process.Start();

            // The watcher calls FileReleased with this path, and FileReleased saves the copy's
            // contents back to the template.
            _fileWatcher.AddFile(tempFile);
        }

        /// <summary>
        /// Returns 0 for null or an unlisted tag, otherwise the 1-based row of _typePriorities. For
        /// example, "Project" gives 1, "Order" gives 2, and "Design" or "DeliveryBatch" gives 3.
        /// </summary>
        private int GetTypePriority(string type)
        {
            if (type == null)
            {
                return 0;
            }

            for (var i = 0; i < _typePriorities.Length; i++)
            {
                if (_typePriorities[i].Any(x => x == type))
                {
                    return i + 1;
                }
            }

            return 0;
        }

        private void FileReleased(string filePath)
        {
            // Use highest priority content control type as RequiredSelectionType
            using (var document = TemplateEngine.Docx.ReportProcessor.ReportProcessor.Open(filePath))
            {
                var bestPrio = 0;
                foreach (var contentControl in document.GetContentControls())
                {
                    // Only the part of the key before the first '.' is ranked. For keys
                    // "Project.Name", "Order.Id" and "Design.Code", "Design" scores 3 and wins. A
                    // tie keeps the first tag found, and if no tag is listed RequiredSelectionType
                    // keeps its old value.
                    var parts = contentControl.Key.Split('.');
                    var tag = parts[0];
                    var prio = GetTypePriority(tag);
                    if (prio > bestPrio)
                    {
                        bestPrio = prio;
                        Entity.RequiredSelectionType = tag;
                    }
                }
            }

            using (var context = _dataContextFactory.GetContext())
            {
                // Entity was loaded by another context, so it is attached and marked Modified for
                // SaveChanges to write it.
                context.Attach(Entity);
                context.SetState(Entity, Microsoft.EntityFrameworkCore.EntityState.Modified);
                Entity.File.UpdateData(filePath);
                context.SaveChanges();
            }

            // Refresh report commands.
            CommonServices.RibbonService
                .Commands
                .Where(x => x is ReportCommand)
                .Cast<ReportCommand>()
                .FirstOrDefault(x => x.Id == Entity.Id)?
                .Refresh();
        }
    }

}
