/*
 * Imports catalogue files into the database as FusionCatalogueVersion entities, with a modal
 * progress dialog on the UI thread while a background task does the work. The public
 * LoadCatalogues sorts the files by size and hands them to a private overload. That overload
 * copies license files next to the executable once, then loads the files in parallel. Each file
 * goes through LoadCatalogue, which opens it, reads colours, selection types and their links,
 * images, primary types and unit types in that order, and then saves. Static lock objects
 * serialise catalogue opening, base catalogue access, loads of the same path and database saves.
 */
using Common.DataModel.Interfaces;
using Common.FusionUtils.FusionExtensions;
using Common.FusionUtils.Scripts;
using Common.UITelerik;
using Common.UITelerik.Dialogs;
using Common.Utils;
using Common.Utils.Misc;
using ZALRIRO.Common.Utils;
using Fusion.Scripting;
using Microsoft.Win32;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Tomers.WPF.Localization;

namespace BriveMex.MainUI.Helpers
{
    /// <summary>
    /// Holds no instance state; all shared state is in the static fields below, which every
    /// parallel load on any thread reads and writes.
    /// </summary>
    public static class FusionCatalogueHelpers
    {
        /// <summary>
        /// Set only after every copy succeeds, so a run where the copies failed but the files
        /// already existed leaves it false and the next run tries copying again.
        /// </summary>
        private static bool _licensesCopied;

        /// <summary>
        /// Returns only after the modal dialog closes. The work runs on a pool thread, and that
        /// thread closes the dialog through the dispatcher when it is done. catalogueLoaded is
        /// called once for each catalogue that is newly saved, and it is called on the worker
        /// thread.
        /// </summary>
        public static void LoadCatalogues(CommonUiServices commonServices, ILogWriter log, string[] fileNames, Action<FusionCatalogueVersion> catalogueLoaded = null)
        {

            // One progress step per file; each file later adds its own sub-progress to this
            // parent.
            var progress = new ProgressData(fileNames.Length, 0);
            var progressDialog = new ProgressDialogViewModel(true, progress);
            // Files are ordered by length, smallest first, so with parallel loading the small
            // catalogues tend to finish early. FileInfo.Length throws for a missing file, and that
            // exception is raised here on the calling thread before any dialog is shown.
            var files = fileNames
                .OrderBy(fileName =>
                                    {
                                        var file = new FileInfo(fileName);
                                        return file.Length;
                                    })
                                    .ToArray();
            // Started before ShowModalDialog because the modal call blocks this thread until
            // progressDialog.Finish is invoked from the task.
            Task.Run(() => LoadCatalogues(commonServices, log, files, progressDialog, progress, catalogueLoaded));

            // The singular title is used only when exactly one file is given.
            string dialogTitle = files.Length == 1 ? GetTranslation.LoadingCatalogue : GetTranslation.LoadingCatalogues;


            commonServices.DialogService.ShowModalDialog(progressDialog, dialogTitle, 700, 230);
        }

        /// <summary>
        /// Held only while a CatalogueManager is created and a catalogue opened, never during the
        /// reading that follows, so opening is one thread at a time while reading runs in parallel.
        /// </summary>
        private static readonly object _catalogueManagerLock = new object();
        /// <summary>
        /// Held for the whole of GetCatalogueColors whenever a base catalogue is opened, so only
        /// one thread works with a base catalogue at a time.
        /// </summary>
        private static readonly object _baseCatLock = new object();
        /// <summary>
        /// Guards _baseCatLocks only; it is held just long enough to find or add the per-path lock
        /// object.
        /// </summary>
        private static readonly object _baseCatDictionaryLock = new object();
        /// <summary>
        /// Maps a file's full path to its own lock object, so two loads of the same path run one
        /// after the other. The second load then finds the first load's saved version and stops
        /// early.
        /// </summary>
        private static readonly Dictionary<string, object> _baseCatLocks = new Dictionary<string, object>();
        /// <summary>
        /// Serialises SaveChanges across all parallel loads.
        /// </summary>
        private static readonly object _databaseLock = new object();

        /// <summary>
        /// Outer exceptions come only from the license copy or the cleanup calls, since
        /// LoadCatalogue catches its own errors. In either case an error dialog is shown and the
        /// dialog is still finished.
        /// </summary>
        private static void LoadCatalogues(CommonUiServices commonServices, ILogWriter log, string[] fileNames
            , ProgressDialogViewModel progressDialog, ProgressData progress, Action<FusionCatalogueVersion> catalogueLoaded = null)
        {
            // Starts the parent status at zero loaded; each LoadCatalogue rewrites it in its
            // finally block with the current count.
            progress.StatusText = $"{GetTranslation.CataloguesLoaded}: {0}/{fileNames.Length}";

            try
            {
                // Copies the DLL, the user strings file and every top-level .lix file from the
                // configured source directory into the executable's directory, overwriting
                // existing copies.
                if (!_licensesCopied)
                {
                    //licenses need to be copied to exe location or
                    // "Could not load file or assembly 'Tech2020.Foundation'" exceptions are thrown at some point
                    string sourceDir = Properties.Settings.Default.FusionPath;
                    string libPath = Path.Combine(sourceDir, "Tech2020.Foundation.dll");
                    string txtPath = Path.Combine(sourceDir, "UserStrings.txt");
                    string[] licensePaths = Directory.GetFiles(sourceDir, "*.lix", SearchOption.TopDirectoryOnly);

                    string entryPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

                    var destLibPath = Path.Combine(entryPath, Path.GetFileName(libPath));
                    var destTxtPath = Path.Combine(entryPath, Path.GetFileName(txtPath));

                    try
                    {
                        File.Copy(libPath, destLibPath, true);
                        File.Copy(txtPath, destTxtPath, true);

                        //copy all license files
                        foreach (string licensePath in licensePaths)
                        {
                            var licenseDestPath = Path.Combine(entryPath, Path.GetFileName(licensePath));
                            File.Copy(licensePath, licenseDestPath, true);
                        }

                        _licensesCopied = true;
                    }
                    catch
                    {
                        //in some cases files are locked..because they are in use in another session of this app, let's continue if they are already there

                        var fail = false;
                        // The copy is treated as good enough if every destination file exists,
                        // even though some copy threw; only when one of them is missing does the
                        // original exception propagate.
                        fail |= !File.Exists(destLibPath);
                        fail |= !File.Exists(destTxtPath);
                        foreach (string licensePath in licensePaths)
                        {
                            var licenseDestPath = Path.Combine(entryPath, Path.GetFileName(licensePath));
                            fail |= !File.Exists(licenseDestPath);
                        }

                        // A bare throw keeps the original copy exception and stack, which the
                        // outer catch shows in the error dialog.
                        if (fail) throw;
                    }
                }

                // One worker per processor at most; every file gets its own data context inside
                // LoadCatalogue.
                var parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount };
                FileData.CleanAllFiles(commonServices.DataContextFactory);
                // Each call catches and reports its own exception, so one bad file does not stop
                // the others; ForEach returns when all files are done.
                Parallel.ForEach(fileNames, parallelOptions, (fileName) =>
                {
                    LoadCatalogue(commonServices, log, fileName, progress, catalogueLoaded);
                });
                FileData.CleanAllFiles(commonServices.DataContextFactory);
            }
            catch (Exception ex)
            {
                commonServices.DialogService.ShowErrorDialog(ex);
            }
            finally
            {
                // Finish must run on the UI thread because it closes the modal dialog that
                // LoadCatalogues is blocked on.
                Application.Current.Dispatcher.Invoke(() => progressDialog.Finish());
            }
        }

        /// <summary>
        /// Order of the steps matters. Colours must exist before selection types can attach them.
        /// All selection types must be read before FillLinks can resolve link targets. Images and
        /// primary types must exist before unit types look them up. Failures are logged and shown
        /// as an error dialog, not rethrown.
        /// </summary>
        private static void LoadCatalogue(CommonUiServices commonServices, ILogWriter log, string fileName, ProgressData parentProgress, Action<FusionCatalogueVersion> catalogueLoaded = null)
        {
            // Used in status text until the catalogue's own long name is known.
            var catalogueFileName = Path.GetFileNameWithoutExtension(fileName);
            //lataukset kestävät (progressbar)
            int delayTime = 50;
            // The explicit weights used below are 1, 1, 1, 5, 1, 10, 5 and 25, which sum to 49,
            // plus three StartSubProgress calls with no weight.
            var progress = parentProgress.StartSubProgress(1, 52);

            bool catalogueManagerLockActive = false;
            object baseCatalogueLock = null;

            try
            {
                using (IDataContext context = commonServices.DataContextFactory.GetContext())
                {
                    FusionCatalogueVersion retVal = null;

                    FileInfo fi = new FileInfo(fileName);
                    // Finds or creates the lock for this exact full path under the dictionary
                    // lock, so two threads asking for the same new path get the same object.
                    lock (_baseCatDictionaryLock)
                    {
                        if (!_baseCatLocks.ContainsKey(fi.FullName))
                        {
                            baseCatalogueLock = new object();
                            _baseCatLocks.Add(fi.FullName, baseCatalogueLock);
                        }
                        else
                        {
                            baseCatalogueLock = _baseCatLocks[fi.FullName];
                        }
                    }
                    // The per-path lock taken next is held until the finally block, across reading
                    // and saving alike.
                    SetCatalogueStatus(progress, catalogueFileName, GetTranslation.OpeningCatalogueFile);
                    //lukko, jotta lisäykset tapahtuvat yksitellen
                    Monitor.Enter(baseCatalogueLock);

                    // The flag mirrors whether this thread holds _catalogueManagerLock, so the
                    // catch block can release it if opening the catalogue throws.
                    Monitor.Enter(_catalogueManagerLock);
                    catalogueManagerLockActive = true;
                    using (CatalogueManager catalogueManager = new CatalogueManager())
                    using (Catalogue fusionCatalogue = catalogueManager.OpenCatalogue(fi.FullName, FileAccess.ReadWrite))
                    {
                        // Released inside the using, right after the catalogue opened; reading
                        // does not need it.
                        Monitor.Exit(_catalogueManagerLock);
                        catalogueManagerLockActive = false;
                        progress.AddProgress(1);
                        // Each stage is followed by a 50 ms pause; with eight pauses a file takes
                        // at least 400 ms beyond its actual work.
                        Thread.Sleep(delayTime);

                        Catalogue shaderCatalogue = fusionCatalogue;
                        string baseCatPath = null;

                        // A positive BaseCatalogueFileID means colours' shaders come from another
                        // catalogue; otherwise baseCatPath stays null and shaders are read from
                        // this file itself.
                        if (fusionCatalogue.BaseCatalogueFileID > 0)
                        {
                            // May show a file dialog if the catalogue library ini cannot be found,
                            // and returns null if no entry matches.
                            baseCatPath = GetBaseCatalogue(commonServices, fusionCatalogue, baseCatPath);
                        }

                        progress.AddProgress(1);

                        SetCatalogueStatus(progress, catalogueFileName, GetTranslation.ReadingCatalogueData);
                        Thread.Sleep(delayTime);

                        // Returns null when a non-archived version with the same unique id and
                        // version exists. The return exits the using blocks and skips the save and
                        // the callback, while the finally block still finishes progress and
                        // releases the per-path lock.
                        retVal = GetCatalogue(context, fusionCatalogue);
                        if (retVal == null)
                            return; //Already imported

                        progress.AddProgress(1);
                        SetCatalogueStatus(progress, retVal.Name, GetTranslation.ReadingColorData);
                        Thread.Sleep(delayTime);

                        Dictionary<int, ColorLink> colorLinkDict = new Dictionary<int, ColorLink>();
                        // colorLinkDict starts empty and is filled while selection types are read.
                        // GetCatalogueColors may take _catalogueManagerLock and reports that
                        // through the ref flag.
                        Dictionary<int, Color> colorDict = GetCatalogueColors(ref catalogueManagerLockActive, catalogueManager, fusionCatalogue, ref shaderCatalogue, baseCatPath, progress.StartSubProgress(5, 1));

                        SetCatalogueStatus(progress, retVal.Name, GetTranslation.ReadingSelectionTypes);
                        Thread.Sleep(delayTime);

                        LinkDictionary links = new LinkDictionary();
                        // Dependencies and defaults are only collected into links here; they point
                        // at values that may be in types not read yet.
                        var selectionTypes = GetSelectionTypes(retVal, fusionCatalogue, colorLinkDict, colorDict, links, progress.StartSubProgress(1, 1));
                        retVal.FusionSelectionTypes = retVal.FusionSelectionTypes.OrderBy(x => x.SortSequence).ToList();

                        SetCatalogueStatus(progress, retVal.Name, GetTranslation.ReadingDependencies);
                        Thread.Sleep(delayTime);

                        // Runs after every selection type is read, so each link target can be
                        // resolved. Targets that were skipped as expired or that are missing are
                        // dropped.
                        FillLinks(links, selectionTypes, progress.StartSubProgress());

                        SetCatalogueStatus(progress, retVal.Name, GetTranslation.ReadingIcons);
                        Thread.Sleep(delayTime);

                        // Produces the name-to-image map that GetUnitTypes uses for icons.
                        var iconDict = GetImages(log, context, retVal, fusionCatalogue, progress.StartSubProgress(10));

                        SetCatalogueStatus(progress, retVal.Name, GetTranslation.ReadingUnitTypes);
                        Thread.Sleep(delayTime);

                        // The nested map from primary id to secondary id to SecondaryType lets
                        // GetUnitTypes find each unit's type.
                        var typeDictionary = GetPrimaryTypes(retVal, fusionCatalogue, progress.StartSubProgress());
                        GetUnitTypes(retVal, fusionCatalogue, typeDictionary, iconDict, progress.StartSubProgress());
                    }
                    // Runs after the catalogue and its manager have been disposed; everything read
                    // is already held in retVal and the context.
                    SetCatalogueStatus(progress, retVal.Name, GetTranslation.SavingCatalogueData);
                    Thread.Sleep(delayTime);

                    //at least there's some problem with parallel adds, so let's only do this sequentially
                    lock (_databaseLock)
                    {
                        // Saving happens inside _databaseLock, and the per-path lock is still
                        // held, so a second load of the same file sees this version only after it
                        // is committed.
                        progress.AddProgress(5);
                        context.SaveChanges(true, true, false, 10);
                    }
                    progress.AddProgress(25);

                    if (catalogueLoaded != null)
                        catalogueLoaded(retVal);
                }
            }
            catch (Exception ex)
            {
                // Releases the opening lock only if the failure happened while it was held, either
                // during OpenCatalogue or during the base catalogue open in GetCatalogueColors.
                if (catalogueManagerLockActive)
                    Monitor.Exit(_catalogueManagerLock);

                log.Error(ex);
                // The third argument is the fallback text used when the key has no translation;
                // the file name is put in its placeholder.
                string errorMessage = string.Format(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.FusionCatalogueManagerViewModel.Text.ImportCatalogueError", "Text", "Virhe lisättäessä luetteloa \"{0}\"."), fileName);
                commonServices.DialogService.ShowErrorDialog(errorMessage);
            }
            finally
            {
                progress.Finish();
                // Reports how many files have finished so far; with parallel loads the count can
                // rise in any order.
                parentProgress.StatusText = $"{GetTranslation.CataloguesLoaded}: {parentProgress.Current}/{parentProgress.Max}";
                // Non-null means this thread entered the per-path lock, which is released last,
                // after progress is updated.
                if (baseCatalogueLock != null)
                    Monitor.Exit(baseCatalogueLock);
            }
        }

        private static void SetCatalogueStatus(ProgressData progress, string catalogueName, SingleTranslation text)
        {
            progress.StatusText = $"{catalogueName}: {text}";
        }

        /// <summary>
        /// Adds the new version to the context and returns it. It reuses the FusionCatalogue row
        /// with the same unique id, or creates a new one named after this version. Archived
        /// versions do not block a re-import of the same version.
        /// </summary>
        private static FusionCatalogueVersion GetCatalogue(IDataContext context, Catalogue fusionCat)
        {
            FusionCatalogueVersion catalogue = new FusionCatalogueVersion
            {
                FusionSelectionTypes = new List<SelectionType>(),
                UnitTypes = new List<UnitType>(),
                PrimaryTypes = new List<PrimaryType>(),
                UniqueCatalogueId = fusionCat.CatalogueUniqueID,
                Version = fusionCat.CatalogueVersion,
                Name = fusionCat.CatLongName
            };

            //Jo ladattu
            if (context.GetQuery<FusionCatalogueVersion>().Where(x => x.UniqueCatalogueId == catalogue.UniqueCatalogueId &&
                                                                      x.Version == catalogue.Version && !x.IsArchived).ToList().Count > 0)
            {
                return null;
            }

            FusionCatalogue uniqueCat = context.GetQuery<FusionCatalogue>().FirstOrDefault(x => x.Id == catalogue.UniqueCatalogueId);
            if (uniqueCat == null)
            {
                uniqueCat = new FusionCatalogue();
                uniqueCat.Id = catalogue.UniqueCatalogueId;
                uniqueCat.Name = catalogue.Name;
            }

            catalogue.UniqueCatalogue = uniqueCat;
            context.Add(catalogue);

            return catalogue;
        }

        /// <summary>
        /// Each image of the catalogue becomes one PNG ImageData of the catalogue version, keyed by
        /// the image name that units give as their graphic. An image that cannot be read is logged
        /// and left out.
        /// </summary>
        private static Dictionary<string, ImageData> GetImages(ILogWriter log, IDataContext context, FusionCatalogueVersion catalogue, Catalogue fusionCat, ProgressData progress)
        {
            var retVal = new Dictionary<string, ImageData>();
            var files = new List<FileData>();
            ImageManager imageManager = fusionCat.GetImageManager();
            // One temporary file is reused for every image and deleted in the finally block, even
            // if the loop throws.
            string tempFile = Path.GetTempFileName();
            try
            {
                // Image indices are one-based, running from 1 to CountImages. A name that occurs
                // twice keeps only its first image.
                foreach (int nth in progress.LoopCollection(Enumerable.Range(1, imageManager.CountImages())))
                {
                    string name = imageManager.GetNthImageName(nth);
                    if (retVal.ContainsKey(name))
                        continue;
                    try
                    {
                        using (Fusion.Scripting.Image image = imageManager.GetImage(name))
                        {
                            // Each image is written to disk and read back as bytes, because the
                            // image is stored through its file contents.
                            image.SaveAs(tempFile);
                        }
                        ImageData imageData = new ImageData
                        {
                            Description = name,
                            Type = BriveMex.DataModel.Models.ImageType.Png,
                            FusionCatalogueVersion = catalogue,
                            File = FileData.AddFile(null, name, File.ReadAllBytes(tempFile), context, true, files, false)
                        };
                        context.Add(imageData);
                        retVal.Add(name, imageData);
                    }
                    catch (Exception ex)
                    {
                        // Failures for a single image are only warnings; units that name that
                        // image get no icon.
                        log.Warning($"{catalogue.Name}: {name}: {ex.Message}");
                    }
                }
            }
            finally
            {
                File.Delete(tempFile);
            }
            return retVal;
        }

        /// <summary>
        /// Primary and secondary keys come from dictionaries, so they are unique and the Add calls
        /// cannot collide. A primary type with no secondary types keeps SecondaryTypes unassigned
        /// here.
        /// </summary>
        private static Dictionary<int, Dictionary<int, SecondaryType>> GetPrimaryTypes(FusionCatalogueVersion catalogue, Catalogue fusionCat, ProgressData progress)
        {
            var retVal = new Dictionary<int, Dictionary<int, SecondaryType>>();
            Dictionary<int, string> primaryTypeData = fusionCat.GetPrimaryTypeData();
            foreach (int priKey in progress.LoopCollection(primaryTypeData.Keys))
            {
                PrimaryType primaryType = new PrimaryType { Name = primaryTypeData[priKey], FusionId = priKey };
                catalogue.PrimaryTypes.Add(primaryType);

                Dictionary<int, SecondaryType> subTypes = new Dictionary<int, SecondaryType>();
                retVal.Add(priKey, subTypes);
                Dictionary<int, string> secondaryTypeData = fusionCat.GetSecondaryTypeData(priKey);
                List<SecondaryType> secondaryTypes = new List<SecondaryType>();
                foreach (int secKey in secondaryTypeData.Keys)
                {
                    SecondaryType secondaryType = new SecondaryType { Name = secondaryTypeData[secKey], FusionId = secKey, PrimaryType = primaryType };
                    secondaryTypes.Add(secondaryType);
                    // The same list is assigned on every pass, so after the loop it holds every
                    // secondary type of this primary type.
                    primaryType.SecondaryTypes = secondaryTypes;
                    subTypes.Add(secKey, secondaryType);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Resolves the file path of the catalogue named by BaseCatalogueFileID. It looks in the
        /// Files section of the catalogue library ini, and asks the user for the ini when it cannot
        /// be found. The incoming baseCatPath is returned unchanged when nothing matches.
        /// </summary>
        private static string GetBaseCatalogue(CommonUiServices commonServices, Catalogue fusionCat, string baseCatPath)
        {
            string catLibFullPath = FusionScriptBase.GetCorrectCatLibPath();
            if (string.IsNullOrEmpty(catLibFullPath) || !File.Exists(catLibFullPath))
            {
                catLibFullPath = commonServices.DialogService.ShowOpenFileDialog(() => new OpenFileDialog
                {
                    Title = GetTranslation.SelectCatLibIni,
                    Filter = GetTranslation.IniFileFilter,
                    RestoreDirectory = true

                });

            }
            // A null path, such as one coming back from the file dialog, skips the search
            // entirely.
            if (catLibFullPath != null)
            {
                Common.Utils.IniFile cacheIniFile = new Common.Utils.IniFile(catLibFullPath);
                var iniDict = cacheIniFile.ParseSpecialIni();
                if (iniDict.ContainsKey("Files"))
                {
                    // Each entry is split into its quoted parts, and text outside quotes is
                    // ignored. For "a.cat" "12" "b", the parts are a.cat, 12 and b. A text left in
                    // an unclosed quote is dropped.
                    foreach (string fileRef in iniDict["Files"]["File"])
                    {
                        bool inString = false;
                        List<string> parts = new List<string>();
                        StringBuilder currentBuff = new StringBuilder();
                        foreach (var character in fileRef)
                        {
                            if (character == '"')
                            {
                                if (inString)
                                {
                                    parts.Add(currentBuff.ToString());
                                    currentBuff.Clear();
                                }
                                inString = !inString;
                            }
                            else
                            {
                                if (inString)
                                    currentBuff.Append(character);
                            }
                        }

                        // At least three quoted parts are required. The second part is the file id
                        // and the first is the path, and the first matching entry wins.
                        if (parts.Count > 2)
                        {
                            if (parts[1] == fusionCat.BaseCatalogueFileID.ToString())
                            {
                                baseCatPath = parts[0];
                                break;
                            }
                        }
                    }
                }
            }

            return baseCatPath;
        }

        private static void GetUnitTypes(FusionCatalogueVersion catalogue, Catalogue fusionCat, Dictionary<int, Dictionary<int, SecondaryType>> types, Dictionary<string, ImageData> imageDict, ProgressData progress)
        {
            // Maps DltTypeId to its SelectionType so units can find their pricing type by
            // DLTPriceType.
            Dictionary<int, SelectionType> selTypeDict = catalogue.FusionSelectionTypes.ToDictionary(x => x.DltTypeId, x => x);

            foreach (Fusion.Scripting.Unit unit in progress.LoopCollection(fusionCat.GetUnits()))
            {
                UnitType unitType = new UnitType
                {
                    Name = unit.UnitName,
                    Code = unit.OrderCode,
                    FusionCatalogue = catalogue
                };

                // A unit whose primary or secondary id is not in the map keeps no Type; the same
                // holds for an unknown price type or image name.
                if (types.ContainsKey(unit.PrimaryType))
                {
                    if (types[unit.PrimaryType].ContainsKey(unit.SecondaryType))
                    {
                        unitType.Type = types[unit.PrimaryType][unit.SecondaryType];
                    }
                }

                if (selTypeDict.ContainsKey(unit.DLTPriceType))
                {
                    unitType.PricingType = selTypeDict[unit.DLTPriceType];
                }

                if (imageDict.ContainsKey(unit.GraphicAddFileName))
                {
                    unitType.Icon = imageDict[unit.GraphicAddFileName];
                }
                
                GenDataBlock unitGeneralData = unit.GetGeneralDataBlock();

                // CountGeneralNumValues - montako arvoa data sisältää
                // GetNthGeneralNumValue(index, ref valueType, ref value) - hakee yhden arvon

                if (unitGeneralData != null)
                {
                    int countGeneralNumValues = unitGeneralData.CountGeneralNumValues();
                    // General values are one-based, from 1 to CountGeneralNumValues; each call
                    // fills in a type id and an integer value.
                    for (int i = 1; i <= countGeneralNumValues; i++)
                    {
                        int generalValueType = 0;
                        int generalValue = 0;
                        unitGeneralData.GetNthGeneralNumValue(i, ref generalValueType, ref generalValue);

                        switch ((GeneralNumberId)generalValueType)
                        {
                            // The three unit counts are stored in hundredths, so a raw 250 becomes
                            // 2.5. GeneralNumber is kept as the raw integer, and any other type id
                            // is ignored.
                            case GeneralNumberId.CargoUnits:
                                unitType.CargoUnits = generalValue / 100.0;
                                break;
                            case GeneralNumberId.InstallUnits:
                                unitType.InstallUnits = generalValue / 100.0;
                                break;
                            case GeneralNumberId.ManufacturingUnits:
                                unitType.ManufacturingUnits = generalValue / 100.0;
                                break;
                            case GeneralNumberId.GeneralNumber:
                                unitType.GeneralNumber = generalValue;
                                break;
                        }
                    }
                }

                catalogue.UnitTypes.Add(unitType);
            }
        }

        /// <summary>
        /// Turns the collected link data into SelectionValueLink objects. The key is a source
        /// value, then a target type id, then a target entry id, with flags for dependency and
        /// default. A source's Links list is replaced, not appended to.
        /// </summary>
        private static void FillLinks(LinkDictionary links, Dictionary<int, Dictionary<int, SelectionValue>> selectionTypes, ProgressData progress)
        {
            foreach (SelectionValue priValue in progress.LoopCollection(links.Keys))
            {
                Dictionary<int, Dictionary<int, (bool, bool)>> valLinks = links[priValue];

                priValue.Links = new List<SelectionValueLink>();

                foreach (int secKey in valLinks.Keys)
                {
                    Dictionary<int, (bool, bool)> secDictionary = valLinks[secKey];
                    if (selectionTypes.ContainsKey(secKey))
                    {
                        Dictionary<int, SelectionValue> secValueDictionary = selectionTypes[secKey];
                        foreach (int secValKey in secDictionary.Keys)
                        {
                            // Targets not in the value maps are skipped silently; these are values
                            // of unknown types or entries that GetSelectionTypes left out as
                            // expired.
                            if (secValueDictionary.ContainsKey(secValKey))
                            {
                                SelectionValueLink link = new SelectionValueLink()
                                {
                                    Source = priValue,
                                    Target = secValueDictionary[secValKey],
                                    IsDependency = secDictionary[secValKey].Item1,
                                    IsDefault = secDictionary[secValKey].Item2
                                };
                                priValue.Links.Add(link);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the DLT type id mapped to each entry id and its SelectionValue, which FillLinks
        /// uses to resolve link targets. It also adds every type to the catalogue and records
        /// dependencies, defaults and colour links on each value.
        /// </summary>
        private static Dictionary<int, Dictionary<int, SelectionValue>> GetSelectionTypes(FusionCatalogueVersion catalogue, Catalogue fusionCat
            , Dictionary<int, ColorLink> colorLinkDict, Dictionary<int, Color> colorDict, LinkDictionary links, ProgressData progress)
        {
            Dictionary<int, Dictionary<int, SelectionValue>> retVal = new Dictionary<int, Dictionary<int, SelectionValue>>();
            foreach (int dltTypeID in progress.LoopCollection(fusionCat.GetDltTypeIds()))
            {

                SelectionType type = new SelectionType()
                {
                    DltTypeId = dltTypeID
                };

                Dictionary<int, SelectionValue> valueDictionary = new Dictionary<int, SelectionValue>();
                retVal.Add(dltTypeID, valueDictionary);

                type.SelectionValues = new List<SelectionValue>();
                type.Name = fusionCat.GetDLTTypeDesc(dltTypeID);
                type.SortSequence = fusionCat.GetDLTTypeSortSequence(dltTypeID);

                catalogue.FusionSelectionTypes.Add(type);

                for (int y = 1; y <= fusionCat.DLTTypeCountPriceSplits(dltTypeID); y++)
                {
                    fusionCat.DLTTypeGetNthSplitName(dltTypeID, y);
                }

                // Entry indices are one-based. A repeated entry id makes valueDictionary.Add
                // throw, which fails the whole catalogue in LoadCatalogue.
                for (int x = 1; x <= fusionCat.CountDLTItems(dltTypeID); x++)
                {
                    SelectionValue selectionValue = new SelectionValue();

                    selectionValue.DltEntryId = fusionCat.GetNthDLTItemID(dltTypeID, x);

                    DLTEntry entry = fusionCat.GetDLTEntry(dltTypeID, selectionValue.DltEntryId);
                    // An entry is skipped only if its end date has a year above 1970 and has
                    // already passed. Skipped entries are not in valueDictionary, so links
                    // pointing at them are dropped later.
                    if (entry.AvailableToDate.Year > 1970 && DateTime.Now >= entry.AvailableToDate)
                    {
                        continue; //archived entry, not available anymore
                    }

                    valueDictionary.Add(selectionValue.DltEntryId, selectionValue);

                    selectionValue.ColorLinks = new List<SelectionValueColorLink>();
                    selectionValue.SelectionType = type;
                    type.SelectionValues.Add(selectionValue);

                    selectionValue.Value = entry.EntryName;

                    if (entry.CountDependTypes() > 0)
                    {
                        var allDependancies = entry.GetDependencies();
                        // Dependencies and defaults go into the same LinkDictionary under
                        // different link types; FillLinks reads them back as the two flags of each
                        // link.
                        links.AddValue(selectionValue, allDependancies, LinkDictionary.LinkType.IsDependency);
                    }

                    if (entry.CountDefaults() > 0)
                    {
                        var allDependancies = entry.GetDefaults();
                        links.AddValue(selectionValue, allDependancies, LinkDictionary.LinkType.IsDefault);
                    }

                    foreach (int colorLinkRef in entry.GetColorLinkIds())
                    {
                        ColorLink colorLink;
                        // One ColorLink object is kept per reference across all values of the
                        // catalogue, so values that share a colour link share the same object.
                        if (!colorLinkDict.ContainsKey(colorLinkRef))
                        {
                            colorLink = new ColorLink() { LinkedColorRef = colorLinkRef };
                            colorLinkDict.Add(colorLinkRef, colorLink);
                        }
                        else
                        {
                            colorLink = colorLinkDict[colorLinkRef];
                        }

                        SelectionValueColorLink link = new SelectionValueColorLink() { ColorLink = colorLink, SelectionValue = selectionValue };
                        selectionValue.ColorLinks.Add(link);

                        LinkedColour linkedColor = fusionCat.GetLinkedColour(colorLinkRef);
                        // The name is written again each time the same reference is met, using the
                        // description of that linked colour.
                        colorLink.Name = linkedColor.Description;

                        var colorRefs = entry.GetColourList(colorLinkRef);
                        foreach (int colorRef in colorRefs.GetColorIds())
                        {
                            // Only colours that GetCatalogueColors read are attached; ids missing
                            // from colorDict are skipped.
                            if (colorDict.ContainsKey(colorRef))
                            {
                                link.Colors.Add(colorDict[colorRef]); //color info is used for CatalogueColorItemViewModel
                            }
                        }
                    }
                }

                // Values are ordered by their text only after every entry of the type has been
                // read.
                type.SelectionValues = type.SelectionValues.OrderBy(x => x.Value).ToList(); // sortitaan tässä hetkellä
            }

            return retVal;
        }

        /// <summary>
        /// Reads every colour of fusionCat and takes its RGB and description from a shader looked
        /// up by material id. When baseCatPath is set, shaders come from the base catalogue, and
        /// the caller's shaderCatalogue is pointed at it.
        /// </summary>
        private static Dictionary<int, Color> GetCatalogueColors(ref bool catalogueManagerLockActive, CatalogueManager fusionCatMngr, Catalogue fusionCat, ref Catalogue shaderCatalogue
            , string baseCatPath, ProgressData progress)
        {
            Dictionary<int, Color> retVal = new Dictionary<int, Color>();

            try
            {

                // Both locks are taken only for a base catalogue. The ref flag tells
                // LoadCatalogue's catch that _catalogueManagerLock is held if opening fails.
                if (baseCatPath != null)
                {
                    Monitor.Enter(_baseCatLock);
                    Monitor.Enter(_catalogueManagerLock);
                    catalogueManagerLockActive = true;
                }

                // A using statement accepts null, so with no base path nothing is created, opened
                // or disposed.
                using (CatalogueManager baseCatManager = baseCatPath != null ? new CatalogueManager() : null)
                using (Catalogue baseCatalogue = baseCatPath != null ? fusionCatMngr.OpenCatalogue(baseCatPath, FileAccess.Read) : null)
                {
                    if (baseCatPath != null)
                    {
                        // Released as soon as the base catalogue is open, while _baseCatLock stays
                        // held until the finally block.
                        Monitor.Exit(_catalogueManagerLock);
                        catalogueManagerLockActive = false;
                    }

                    if (baseCatalogue != null)
                        shaderCatalogue = baseCatalogue;

                    foreach (int colorId in progress.LoopCollection(fusionCat.GetColorIds()))
                    {
                        int materialID = 0;
                        string colorDescription = "";
                        // Fills in the description and material id; a material with no shader
                        // leaves the colour's RGB and Description at their defaults.
                        fusionCat.ColStrGetValue(colorId, ref colorDescription, ref materialID);

                        Color col = new Color
                        {
                            FusionId = colorId,
                            FusionMaterialId = materialID,
                            Name = colorDescription
                        };

                        Shader shader = shaderCatalogue.GetShader(EShaderType.ESTPiecePart, materialID);
                        if (shader != null)
                        {
                            int R = 0, G = 0, B = 0;
                            shader.GetRGBColour(ref R, ref G, ref B);
                            // The byte casts keep only the low eight bits, so channel values are
                            // expected to be in the range 0 to 255.
                            col.Red = (byte)R;
                            col.Green = (byte)G;
                            col.Blue = (byte)B;
                            col.Description = shader.Description;
                        }

                        // A repeated colour id would make Add throw and fail this catalogue's
                        // import.
                        retVal.Add(colorId, col);
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // _baseCatLock was entered only when baseCatPath was set, so it is released under
                // the same condition.
                if (baseCatPath != null)
                {
                    Monitor.Exit(_baseCatLock);
                }
            }

            return retVal;
        }
    }
}
