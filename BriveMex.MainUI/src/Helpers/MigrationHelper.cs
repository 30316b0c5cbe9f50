/*
 * Brings the database schema up to date with the EF Core migrations in the running assembly, and
 * stops when this build cannot use the database. When migrations are pending, it blocks databases
 * that still hold rows in the older __MigrationHistory table; otherwise it applies them once the
 * user confirms. When nothing is pending, it compares the highest applied version with the highest
 * version this build knows. Versions come from migration names through GetVersion. A false result
 * means the caller should not go on.
 */
namespace BriveMex.MainUI.Helpers;

using Common.DataModel.Interfaces;
using Common.UITelerik.Dialogs;
using Common.UITelerik.Interfaces;
using ZALRIRO.Common.Utils;
using ZALRIRO.Common.Utils.Extensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Tomers.WPF.Localization;

public class MigrationHelper
{
    public const string MigrationPrefix = "Migration_";
    private IDataContext _dataContext;
    private DatabaseFacade _database;
    private IDialogService _dialogService;
    private readonly ILogWriter _logWriter;
    /// <summary>
    /// If this migration is still pending, the database has no EF Core history yet, so the older
    /// history table is checked below.
    /// </summary>
    private const string EFCoreInitialCreateMigration = "20190910121743_InitialCreate";

    public MigrationHelper(IDataContext dataContext, IDialogService dialogService, ILogWriter logWriter)
    {
        _dataContext = dataContext;
        _dialogService = dialogService;
        _logWriter = logWriter;
        _database = dataContext.Database;
    }

    public async Task<bool> Migrate()
    {
        var pendingMigrations = await _database.GetPendingMigrationsAsync();
        if (pendingMigrations.Any())
        {
            if (pendingMigrations.Any(x => x == EFCoreInitialCreateMigration))
            {
                List<OldMigrationHistory> result;
                try
                {
                    // A single row in the old table is enough to block the upgrade, so only one
                    // row is read.
                    result = await ((DbSet<OldMigrationHistory>)_dataContext.GetNonEntityQuery<OldMigrationHistory>()).FromSqlRaw("SELECT TOP 1 MigrationId FROM __MigrationHistory").ToListAsync();
                }
                catch (System.Data.Common.DbException)
                {
                    // A new database has no old history table (or no database yet): nothing to
                    // upgrade with the older version first.
                    result = new List<OldMigrationHistory>();
                }
                if (result.Count > 0)
                {
                    var msg = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.DatabaseHasToMigratedWithOlderVersion", "Text", @"Tietokanta on ensin päivitettävä BriveMex:n versiolla 2019.4!");
                    _dialogService.ShowErrorDialog(msg);
                    return false;
                }
            }
            var result2 = await Migrate(pendingMigrations);
            if (!result2)
            {
                return false;
            }
        }
        else
        {
            // Ensure application is up-to-date. This could happen especially if there's more than one installation base.
            var latestAppliedVersion = new Version(0, 0, 0);
            var appliedMigrations = await _database.GetAppliedMigrationsAsync();
            foreach (string migration in appliedMigrations)
            {
                Version version = GetVersion(migration);
                // Names without MigrationPrefix give null and are skipped, so they never count
                // toward either maximum.
                if (version != null && version > latestAppliedVersion)
                {
                    latestAppliedVersion = version;
                }
            }

            var runningVersion = new Version(0, 0, 0);
            foreach (var migration in _database.GetMigrations())
            {
                var version = GetVersion(migration);
                if (version != null && version > runningVersion)
                {
                    runningVersion = version;
                }
            }

            // For example, applied migrations up to 4.5.1 against a build that knows only 4.5.0
            // are refused. Equal versions pass.
            if (latestAppliedVersion > runningVersion)
            {
                _dialogService.ShowErrorDialog(GetTranslation.ProgramVersionTooOld);
                return false;
            }
        }
        return true;
    }

    private async Task<bool> Migrate(IEnumerable<string> pendingMigrations)
    {
        var info = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.DatabaseOutdatedButUpgradable", "Text", @"Käyttämäsi tietokantaversio ei ole yhteensopiva BriveMex:n nykyisen version kanssa. Haluatko päivittää tietokannan?

HUOM! On suositeltavaa ottaa tietokannasta varmuuskopio ennen tietokannan päivittämistä!");
        var title = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.UpgradeDatabase", "Text", @"Tietokannan päivitys");
        // Any answer other than Yes leaves the database untouched and returns false.
        if(_dialogService.ShowConfirmDialog(title, info) != DialogService.Result.Yes)
        {
            return false;
        }

        var msg = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.MigrateDatabaseMessage", "Text", @"Päivitetään tietokantaa versioon {0}");
        // Each migration is applied in turn with its own progress display. A failure stops the
        // loop at that step, and the steps before it stay applied.
        foreach (var migration in pendingMigrations)
        {
            Version version;
            
            version = GetVersion(migration);
            var progress = Services.Get<IProgress>().CreateNewProgress(msg.FormatEx(version));
            progress.UpdateProgress(-1);
            Exception migrateException = null;
            // MigrateAsync with a target migrates up to that migration. The continuation records
            // any fault and finishes the progress, even when the migration fails.
            var migrationTask = Task.Run(async () => await _database.GetService<IMigrator>().MigrateAsync(migration)).ContinueWith(x =>
            {
                migrateException = x.Exception;
                progress.Finish();
            });
            // Shown while the migration runs; Finish closes it.
            Services.Get<IProgress>().Show(progress);
            // The fault captured is the task's AggregateException. It is rethrown once the
            // progress has finished and reaches the caller of Migrate.
            await migrationTask;
            if(migrateException != null)
            {
                throw migrateException;
            }
        }

        var msg2 = GetTranslation.DatabaseMigrationDone;
        _dialogService.ShowAlertDialog(msg2);

        return true;
    }

    /// <summary>
    /// Reads the three characters after MigrationPrefix and joins them with dots, so a name
    /// containing Migration_451 becomes 4.5.1. A name without the prefix returns null. Fewer than
    /// three characters make Substring throw, and a non-digit makes Version.Parse throw.
    /// </summary>
    public static Version GetVersion(string migration)
    {
        var start = migration.IndexOf(MigrationPrefix);
        if (start < 0)
        {
            return null;
        }
        start += MigrationPrefix.Length;
        var versionStr = migration.Substring(start, 3);

        var versionText = new StringBuilder();
        foreach (char c in versionStr)
        {
            if (versionText.Length > 0)
            {
                versionText.Append('.');
            }
            versionText.Append(c);
        }

        return Version.Parse(versionText.ToString());
    }
}
