using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using Common.DataModel;
using Common.Licensing;
using Common.UI.ServiceLocator;
using Common.UI.ServiceLocator.Impl;
using Common.UITelerik.Dialogs;
using Common.UITelerik.Interfaces;
using Common.Utils;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Telerik.Windows.Controls;
using Tomers.WPF.Localization;
using ZALRIRO.Common.Utils;
using BriveMex.DataModel;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.ViewModels;
using BriveMex.MainUI.Views;

namespace BriveMex.MainUI
{
    /// <summary>
    /// The program. OnStartup sets it going: services, logging, database, licence, login, then the
    /// main window; when that closes the layout is saved, the user logged out and the licence
    /// released. Its static members are the program-wide settings and checks the view models
    /// use: the design file type, the backup index of designs open in Fusion, and the user's
    /// rights to the configuration file and the program folder.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The local licence: the file in the program data folder, checked against the product's
        /// licence parameters. Those come with the licensing vendor's key generator and are not in
        /// this source, so no licence file validates until they are filled in.
        /// </summary>
        private const string LicenseParameters = "";
        private const string LicenseFileName = "BriveMex.lic";
        private const string EvaluationMonitorKey = "BriveMex.Evaluation";
        private const string SilentWaitingMonitorKey = "BriveMex.FloatingLicenseWaiting";
        private static readonly string LicenseFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BriveMex");

        private ILoggerFactory _loggerFactory;
        private ILogWriter _log;
        private ILicenseService _licenseService;
        private CommonUiServices _commonServices;

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            try
            {
                if (!await Start())
                    End(1);
            }
            catch (Exception ex)
            {
                _log?.Error(ex);
                Services.Get<IMessage>().ShowDialog(ex);
                End(1);
            }
        }

        /// <summary>
        /// False when the start ends early: the database was not brought up to date, the licence
        /// was refused or nobody logged in (each has told the user why).
        /// </summary>
        private async Task<bool> Start()
        {
            // The service implementations the parts look up in Services.
            Services.Register<IMessage>(new Common.UI.ServiceLocator.Impl.Message());
            Services.Register<IDialog>(new Dialog());
            Services.Register<IObjectSelector>(new ObjectSelector());
            Services.Register<ZALRIRO.Common.Utils.IProgress>(new Common.UI.ServiceLocator.Impl.Progress());
            Services.Register<IPostalService>(new PostalService());
            Services.Register<IUserSettings>(new UserSettings(new IniFile(Path.Combine(IOHelper.GetUIConfigFolder(Assembly.GetExecutingAssembly()), "UserSettings.ini"))));
            IDialogService dialogService = new DialogService();
            Services.Register(dialogService);
            // No translation dictionary ships with the program: every text is the default the
            // code gives.
            LanguageDictionary.Current = new LanguageDictionary(CultureInfo.CurrentUICulture);

            // Logging: the data contexts log to the logger factory, the parts to log writers over it.
            _loggerFactory = LoggerFactory.Create(builder => builder.AddDebug());
            ILogWriterFactory logWriterFactory = new LogWriterFactory(_loggerFactory);
            Services.Register<ILogWriter>(name => logWriterFactory.CreateWriter(name ?? nameof(BriveMex)));
            Services.Register(_loggerFactory.CreateLogger(nameof(BriveMex)));
            _log = logWriterFactory.CreateWriter(nameof(App));

            // The database of the connection string "DataContext", brought up to date.
            var dataContextFactory = await DataContextFactory<DataContext>.CreateDataContextFactory(_loggerFactory, CreateDataContext, ConfigurationManager.ConnectionStrings["DataContext"]);
            using (var context = dataContextFactory.GetContext())
            {
                if (!await new MigrationHelper(context, dialogService, _log).Migrate())
                    return false;
                ProjectState.AddDefaultStates(context);
            }

            // The licence: the floating licence service when its address is set, else the local
            // licence file. A refusal ends the start.
            string floatingLicenseServiceUri, licenseAuthServiceUri;
            using (var context = dataContextFactory.GetContext())
            {
                floatingLicenseServiceUri = Settings.GetExistingOrNew(context, SettingData.FloatingLicenseServiceUri.Key, string.Empty);
                licenseAuthServiceUri = Settings.GetExistingOrNew(context, SettingData.LicenseAuthServiceUri.Key, string.Empty);
            }
            _licenseService = LicenseServiceBuilder.Build(floatingLicenseServiceUri,
                new LocalLicenseConfig(LicenseParameters, licenseAuthServiceUri, LicenseFolder, LicenseFileName, EvaluationMonitorKey, SilentWaitingMonitorKey));
            if (!_licenseService.CheckLicense())
                return false;

            var loginService = new LoginService(dataContextFactory, dialogService);
            var modules = CustomModules.Initialize(dataContextFactory, dialogService, _log);
            var ribbonService = RibbonService.Create(dialogService, dataContextFactory, _log, modules.SelectMany(x => x.GetRibbonCommands()));
            _commonServices = new CommonUiServices(logWriterFactory, dataContextFactory, dialogService, ribbonService, _licenseService, loginService, new GlobalCache());

            if (!new LoginViewModel(_commonServices) { LogoImagePath = Icons.BriveMexLogin }.DoLogin())
                return false;

            RestoreBackupFiles(_commonServices);

            var mainViewModel = new MainViewModel(_commonServices);
            mainViewModel.ActivateStartingViewCommand.Execute(null);
            var window = new RadRibbonWindow
            {
                Title = nameof(BriveMex),
                WindowState = WindowState.Maximized,
                Content = new MainView { DataContext = mainViewModel }
            };
            // Saved while the docking still stands; MainView loads it again on the next start.
            window.Closing += (sender, args) => mainViewModel.SaveLayoutCommand.Execute(null);
            window.Closed += (sender, args) => End(0);
            MainWindow = window;
            window.Show();
            return true;
        }

        private DataContext CreateDataContext(DbContextOptionsBuilder<DataContext> optionsBuilder, BaseDataContext.WriteToLog log, bool startTransaction, bool lazyLoadEnabled)
        {
            return new DataContext(optionsBuilder.Options, log, _loggerFactory, startTransaction) { LazyLoadingEnabled = lazyLoadEnabled };
        }

        /// <summary>
        /// Logs the user out (disposing the services), releases the licence and ends the program.
        /// </summary>
        private void End(int exitCode)
        {
            _commonServices?.Dispose();
            _licenseService?.ReleaseLicense();
            _loggerFactory?.Dispose();
            Shutdown(exitCode);
        }

        /// <summary>
        /// The file type of a design's room file, as Fusion opens and saves it.
        /// </summary>
        public const string DesignFileExtension = ".rom";

        private const string BackupFileName = "BackupFiles.txt";

        /// <summary>
        /// The configuration file beside the program (connection string and machine settings).
        /// </summary>
        public static string AppConfigFilePath => ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath;

        /// <summary>
        /// Set by CheckRightsForProgramFolder: the user may not write into the program folder,
        /// where catalogue imports copy their licence files.
        /// </summary>
        public static bool NotEnoughUserRightsForProgramFolder { get; private set; }

        public static void CheckRightsForProgramFolder()
        {
            NotEnoughUserRightsForProgramFolder = !CheckRights(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// True when the user may write the file, or into the folder when path is a folder or a
        /// file that does not exist yet.
        /// </summary>
        public static bool CheckRights(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    using (new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
                    {
                    }
                    return true;
                }

                var folder = Directory.Exists(path) ? path : Path.GetDirectoryName(path);
                var testFile = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".tmp");
                using (new FileStream(testFile, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException || ex is SecurityException || ex is IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// The index of the room files handed to Fusion whose contents are not yet back in the
        /// database; it lives in the temp folder beside the room files.
        /// </summary>
        public static BackupFileParser GetBackupFileParser()
        {
            return new BackupFileParser(Path.Combine(IOHelper.GetTempPath(), BackupFileName));
        }

        /// <summary>
        /// Puts the room files left from Fusion sessions that ended without their import (the
        /// program closed or failed) back into their designs in this database, and drops their
        /// index lines. Lines of other databases stay for the program that uses them.
        /// </summary>
        public static void RestoreBackupFiles(CommonUiServices commonServices)
        {
            var parser = GetBackupFileParser();
            if (!parser.Exists)
                return;

            var dataContextFactory = commonServices.DataContextFactory;
            foreach (var line in parser.Lines.Where(x => x.IsEqual(dataContextFactory)).ToList())
            {
                if (File.Exists(line.FilePath))
                {
                    using (var context = dataContextFactory.GetContext())
                    {
                        var design = context.GetQuery<Design>().FirstOrDefault(x => x.Id == line.DesignId);
                        var romFile = design == null ? null : context.GetQuery<FileData>().FirstOrDefault(x => x.Id == design.RomFileId);
                        if (romFile != null)
                        {
                            var hashBefore = romFile.Hash;
                            romFile.UpdateData(line.FilePath);
                            if (hashBefore != romFile.Hash)
                                design.UpdatedDate = DateTime.Now;
                            context.SaveChanges();
                        }
                    }
                    File.Delete(line.FilePath);
                }
                parser.Lines.Remove(line);
            }
            parser.Save();
        }

        /// <summary>
        /// Shows the error of a background task to the user; a task that ended without one passes
        /// null, and nothing is shown.
        /// </summary>
        public static void HandleException(Exception exception)
        {
            if (exception == null)
                return;

            var shown = exception is AggregateException aggregate && aggregate.InnerExceptions.Count == 1 ? aggregate.InnerException : exception;
            Current.Dispatcher.Invoke(() => Services.Get<IMessage>().ShowDialog(shown));
        }
    }
}
