/*
 * Discovers plugin modules through MEF and starts them. Each Custom.*.dll whose assembly version
 * matches the executing assembly's is added to one catalog; the composition fills Modules on a
 * fresh CustomModules instance. Modules are initialized in InitializationOrder, and load failures
 * are reported per file without stopping the scan.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Reflection;
using System.Windows;
using Common.DataModel.Interfaces;
using Common.UITelerik.Interfaces;
using ZALRIRO.Common.Utils;
using BriveMex.CommonLib.Helpers;
using BriveMex.MainUI.Interfaces;
using BriveMex.MainUI.ViewModels;

namespace BriveMex.MainUI.Helpers
{
    public class CustomModules
    {
        [ImportMany]
        public List<ICustomModule> Modules { get; set; }

        public static IEnumerable<ICustomModule> Initialize(IDataContextFactory dataContextFactory, IDialogService dialogService, ILogWriter log)
        {
            //Create aggregate catalog for all candidates
            var catalog = new AggregateCatalog();
            // Only DLLs with exactly this four-part version are used; others are skipped silently,
            // with no dialog.
            Version version = Assembly.GetExecutingAssembly().GetName().Version;

            //Scan dll files from current directory and return successful loads to be added to catalog
            var info = new System.IO.DirectoryInfo(".");
            // "." is the process's current directory, which need not be the executable's folder.
            foreach (var file in info.EnumerateFiles("Custom.*.dll"))
            {
                try
                {
                    var assembly = Assembly.LoadFile(file.FullName);
                    var version2 = assembly.GetName().Version;
                    if (version == version2)
                    {
                        var assemblyCatalog = new AssemblyCatalog(assembly);
                        // Listing the parts reads the assembly's types now, so a type-load failure
                        // is thrown inside this try and the catalog is not added.
                        var parts = assemblyCatalog.Parts.ToList();
                        catalog.Catalogs.Add(assemblyCatalog);
                    }
                }
                catch (ReflectionTypeLoadException ex)
                {
                    string errorinfo = $"{file.Name}: {ex}";
                    string message = string.Format(GetTranslation.UnableToLoadModuleFormat, file.Name);
                    dialogService.ShowCorrectErrorDialog(errorinfo, message);
                    // Each loader exception is logged separately, since the dialog shows only the
                    // outer one.
                    foreach (Exception exSub in ex.LoaderExceptions)
                    {
                        log.Error(exSub);
                    }
                }
                catch (Exception ex)
                {
                    string errorinfo = $"{file.Name}: {ex}";
                    string message = string.Format(GetTranslation.UnableToLoadModuleFormat, file.Name);
                    dialogService.ShowCorrectErrorDialog(errorinfo, message);
                }
            }

            var container = new CompositionContainer(catalog);
            var batch = new CompositionBatch();
            var cm = new CustomModules();
            batch.AddPart(cm);
            container.Compose(batch);

            // OrderBy is stable, so modules with equal InitializationOrder keep composition order.
            foreach (var module in cm.Modules.OrderBy(x => x.InitializationOrder))
            {
                module.Initialize(dataContextFactory, dialogService, log);
            }

            // The returned list is in composition order, not initialization order.
            return cm.Modules;
        }
    }
}
