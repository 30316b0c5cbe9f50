/*
 * Turns a stored report template into a ribbon command that fills the template's Word document
 * with values and then opens or saves the result. CanCreateReport reloads the template when needed
 * and enables the command only when the main view model has the selection the template asks for;
 * Execute passes that view model on to CreateReport. CreateReport reloads the template, copies its
 * document to an output path, fills it on a background task while a modal progress dialog is
 * shown, converts it to PDF when that format is chosen and reports whether an error dialog
 * appeared. GetMissingValue supplies each content control's value through the compiled class, and
 * ShowException limits a report run to one error dialog.
 */
using ZALRIRO.Common.Utils;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using BriveMex.MainUI.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Common.UITelerik.Dialogs;
using Common.DataModel.Interfaces;
using Common.Utils.Misc;
using Common.UITelerik.Interfaces;
using System.IO;
using Microsoft.EntityFrameworkCore;
using TemplateEngine.Docx.Helpers;
using FileFormat = BriveMex.DataModel.Models.FileFormat;

namespace BriveMex.MainUI.Models
{
    /// <summary>
    /// Keeps only the template id as fixed data; the template itself is reloaded from the database
    /// before use, so edits or deletions made elsewhere are picked up.
    /// </summary>
    public class ReportCommand : IRibbonCommand
    {
        /// <summary>
        /// Size of the progress scale; the ticking task in CreateReport counts up to this value.
        /// </summary>
        private const int MAX_PROGRESS = 1000;
        /// <summary>
        /// Longest pause in milliseconds between progress ticks; the actual pause grows with how
        /// far the bar has come.
        /// </summary>
        private const double SLEEP_LENGTH = 100;

        public int Order { get; }
        public int Id { get; }
        public Uri Icon { get; } = Icons.Report;
        public TranslationObject Text { get; }
        public bool CreateTab { get; } = true;
        public string RibbonTab { get; } = GetTranslation.Reports;
        public string RibbonGroup { get; }
        readonly IDataContextFactory _dataContextFactory;
        /// <summary>
        /// Cached template loaded together with its File; null before the first Refresh and after
        /// the template has been deleted.
        /// </summary>
        ReportTemplate _template;

		public DelegateCommand Command { get; }

        public ReportCommand(ReportTemplate template, IDataContextFactory dataContextFactory)
        {
            Id = template.Id;
            Text = new StaticText(template.Name);
            RibbonGroup = template.RibbonGroup;
            this._dataContextFactory = dataContextFactory;

            Command = new DelegateCommand(Execute, CanCreateReport);
        }

        /// <summary>
        /// Does nothing; the dialog service and log are taken from the MainViewModel handed to
        /// CreateReport.
        /// </summary>
        public void Initialize(IDialogService dialogService, IDataContextFactory dataContextFactory, ILogWriter log)
        {
        }

		/// <summary>
		/// param must be a MainViewModel, or the cast throws. When the template is null,
		/// RefreshNeeded is skipped by the short-circuit, and if Refresh still finds no template
		/// the command is disabled.
		/// </summary>
		public bool CanCreateReport(object param)
		{
			var currentMainViewModel = (MainViewModel)param;

			if (_template == null || RefreshNeeded())
				Refresh();

			if (_template == null)
				return false;

            // A null RequiredSelectionType or any value not listed reaches default and enables the
            // command; Design and DeliveryBatch return false when the needed parent view model or
            // tab is missing.
            switch (_template.RequiredSelectionType)
            {
                case "Project":
                    return currentMainViewModel.ProjectId != 0;
                case "Order":
                    return currentMainViewModel.SelectedOrderMainViewModel != null;
                case "Design":
                    if (currentMainViewModel.SelectedOrderMainViewModel != null && currentMainViewModel.SelectedOrderMainViewModel.IsDesignsTabSelected)
                        return currentMainViewModel.SelectedOrderMainViewModel.OrderDesignsViewModel.SelectedItem != null;
                    break;
				case "DeliveryBatch":
					if (currentMainViewModel.SelectedDeliveryMainViewModel != null && currentMainViewModel.SelectedDeliveryMainViewModel.SelectedDeliveryBatchesViewModel != null)
						return currentMainViewModel.SelectedDeliveryMainViewModel.SelectedDeliveryBatchesViewModel.SelectedItem != null;
					break;
				default:
				    return true;
		    }
		    return false;
	    }

	    public bool RefreshNeeded()
	    {
		    return _template.RefreshNeeded(_dataContextFactory);
	    }

	    public void Refresh()
	    {
		    using (var _context = _dataContextFactory.GetContext())
			{
				// Gives null when no template with this Id exists any more, which callers treat as
				// a deleted template.
				_template = _context.GetQuery<ReportTemplate>().Include(x => x.File).FirstOrDefault(x => x.Id == Id);
			}
	    }

		public void Execute(object vm)
        {
            MainViewModel model = (MainViewModel)vm;
            CreateReport(model);
        }

        /// <summary>
        /// fixedFilePath sets the output file and, through its extension, the format; with null the
        /// template's own FileFormat is used and a temporary file is written. Returns false if an
        /// error dialog was shown during generation, yet the report is still opened when openReport
        /// is true.
        /// </summary>
        public bool CreateReport(MainViewModel mainViewModel, string fixedFilePath = null, bool openReport = true, Dictionary<string, object> otherParameters = null)
        {
            bool errorShown = false;

			var log = mainViewModel.CommonServices.LogWriterFactory.CreateWriter(GetType().Name);
			var dialogService = mainViewModel.CommonServices.DialogService;

			Refresh();
            

            if (_template == null)
            {
                dialogService.ShowErrorDialog(GetTranslation.ReportTemplateHasBeenDeleted);
                return false;
            }

            FileFormat format = _template.FileFormat;
            string outputPath;
			if (fixedFilePath == null)
			{
				outputPath = _template.File.SaveWithTempFileName(".docx");
			}
            else
            {
                // The extension is compared with the FileFormat names, e.g. "Report.PDF" gives
                // ".pdf" and selects FileFormat.pdf; an extension with no matching member throws
                // NotSupportedException.
                string ext = Path.GetExtension(fixedFilePath).ToLower();
                bool ok = false;
                foreach (var candidate in ((FileFormat[])Enum.GetValues(typeof(FileFormat))))
                {
                    if(ext == "." + candidate.ToString().ToLower())
                    {
                        format = candidate;
                        ok = true;
                        break;
                    }
                }
                if(!ok)
                    throw new NotSupportedException("Unsupported file format");
                if(!Directory.Exists(fixedFilePath))
                    Directory.CreateDirectory(Path.GetDirectoryName(fixedFilePath));

                // A docx target is filled in place; any other format fills a temporary docx that
                // is converted into fixedFilePath after generation.
                if (format == FileFormat.docx)
                {
                    outputPath = fixedFilePath;
                    File.WriteAllBytes(outputPath, _template.File.Data);
                }
                else
                    outputPath = _template.File.SaveWithTempFileName(".docx"); // Write the data to a temp file before conversion
            }

			var compiler = new CustomClassCompiler(mainViewModel.CommonServices);

			using (ValueParameters param = new ValueParameters(mainViewModel, compiler, otherParameters))
			{
				// Lets related entities load on demand while template values are read through this
				// context.
				param.Context.LazyLoadingEnabled = true;

				using (ReportHelper.Initialize(param.CommonUiServices.LoginService.LoggedInUser, param.Context, param.ProjectId, param.OrderId, param.DesignId, param.DeliveryBatchId))
				using (TemplateEngine.Docx.ReportProcessor.ReportProcessor repDoc = TemplateEngine.Docx.ReportProcessor.ReportProcessor.Open(outputPath))
				{
					var progress = new ProgressData(MAX_PROGRESS, 0, GetTranslation.GeneratingReport);
                    repDoc.Cache = mainViewModel.CommonServices.GlobalCache.ApplicationCache;

					var progressDialog = new ProgressDialogViewModel(false, progress);
					progressDialog.UpdateProgress(0);
					// Fills the document off the UI thread; failures are logged and shown, and the
					// finally block always finishes the progress and calls Finish on the dialog
					// through the dispatcher, because the dialog belongs to the UI thread.
					Task.Run(() =>
					{
						try
						{
							repDoc.Modify(GetMissingValue, ShowException, param);
						}
						catch (Exception e)
						{
							log.Error(e.ToString());
							ShowException(e, param);
						}
						finally
						{
							progress.Finish();
							Application.Current.Dispatcher.BeginInvoke((Action)(() =>
							{
								progressDialog.Finish();
							}));
						}
					});

					// Moves the bar on its own timing, not by real work: each tick sleeps
					// Current/Max × SLEEP_LENGTH ms, truncated, e.g. 50 ms at 500 of 1000, so
					// ticks slow down as the bar fills; the loop stops once Current reaches Max.
					Task.Run(() =>
					{
						do
						{
							progress.AddProgress(1);
							System.Threading.Thread.Sleep((int)(((double)progress.Current / (double)progress.Max) * SLEEP_LENGTH));
						}
						while (progress.Current < progress.Max);
					});

					// Modal, so the conversion and the ErrorShown read below wait until the dialog
					// is closed.
					mainViewModel.CommonServices.DialogService.ShowModalDialog(progressDialog, Text, 300, 130);

					if (format != FileFormat.docx)
					{
						if (fixedFilePath == null)
						{
							// With no fixed path the temporary name keeps its folder and stem,
							// e.g. "x.docx" becomes "x.pdf".
							outputPath = System.IO.Path.ChangeExtension(outputPath, format.ToString().ToLower());
						}
                        else
                        {
                            outputPath = fixedFilePath;
                        }

						// Only pdf has a conversion step here.
						switch (format)
						{
							case FileFormat.pdf:
								
								repDoc.SaveAs(outputPath, TemplateEngine.Docx.Helpers.FileFormat.pdf);
								break;
						}
					}
				    errorShown = param.ErrorShown;
	            }
            }

            if (openReport)
                new Process { StartInfo = { FileName = outputPath, UseShellExecute = true } }.Start();
            return !errorShown;
        }

        /// <summary>
        /// Resolves a content control's Key through the compiled class, passing the parent and
        /// current objects and the extra parameters. An ArgumentException is shown to the user
        /// through ShowException, any other failure is only logged, and in both cases null is
        /// returned as the value.
        /// </summary>
        private object GetMissingValue(TemplateEngine.Docx.ReportProcessor.ContentControl cc, Object parentObject, Object currentObject, ValueParameters param)
        {
            object value = null;
            string key = cc.Key;

            try
            {
                value = param.Compiler.GetValueMethod(parentObject, currentObject, key).Invoke(parentObject, currentObject, parentObject, currentObject, param.OtherParameters);
            }
            catch (ArgumentException e)
            {
                ShowException(e, param);
            }
            catch (Exception e)
            {
                string msg = $"No report value found for key {key}: {e}";
                param.Log.Error(msg);
            }
            return value;
        }

        /// <summary>
        /// Logs every exception as a warning but shows the error dialog only for the first one in a
        /// run, recorded in param.ErrorShown, which CreateReport turns into its return value.
        /// </summary>
        private static void ShowException(Exception e, ValueParameters param)
        {
            param.Log.Warning(e.Message);

            if (!param.ErrorShown)
            {


                param.ErrorShown = true;
                param.CommonUiServices.DialogService.ShowCorrectErrorDialog(e.Message, GetTranslation.ReportSyntaxIsInvalid);
            }
        }
    }
}
