/*
 * Stores the units, plan image and installation images that Fusion sent for a design's room.
 * ImportFusionData takes the data from its argument or, if none is given, from the design's
 * session results for its room file. It then loads the design in one data context and lets
 * ImportUnits replace the design's units. AddUnit walks the unit tree depth-first, asking a single
 * UnitFilter about each unit, so the ignore settings are read once per import. All changes go to
 * the database in the one SaveChanges call at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Common.DataModel.Interfaces;
using Common.FusionUtils.Serialized;
using Common.UITelerik.Dialogs;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.ViewModels;
using Style = BriveMex.DataModel.Entities.Style;

namespace BriveMex.MainUI.Helpers
{
    /// <summary>
    /// Stores what Fusion sent for a design's room: its units replace the design's units, its plan
    /// image becomes the design's image, and its installation images replace the design's other
    /// images. A unit's style is the design's style of the unit's catalogue whose order is the order
    /// of the unit's DLT block. Graphic units are not products and are left out, as are the units
    /// the ignore settings match; a unit without a price follows the ImportUnitsWithoutPrice setting.
    /// A unit left out takes its sub units with it.
    /// </summary>
    public class ImportFromFusion
    {
        private readonly DesignViewModel _design;

        public ImportFromFusion(DesignViewModel design)
        {
            _design = design;
        }

        /// <summary>
        /// Imports data, or else what Fusion sent for the design's room file in this session. With
        /// silent (a batch of designs updated at once) nobody is asked: a unit without a price is
        /// imported when the setting says Ask.
        /// </summary>
        public async Task ImportFusionData(bool silent, FusionData data = null)
        {
            // Data passed in wins, so a batch update can supply each design's data itself.
            data = data ?? GetLatestData();
            if (data == null)
                return;

            var commonServices = _design.CommonServices;
            using (IDataContext context = commonServices.DataContextFactory.GetContext())
            {
                // First throws if the design row no longer exists.
                var design = context.GetQuery<Design>()
                    .Include(x => x.DesignImages).ThenInclude(x => x.Image)
                    .First(x => x.Id == _design.Id);

                if (data.Units != null)
                    ImportUnits(context, design, data.Units, silent);

                // A plan image without bytes leaves the design's current image in place.
                if (data.PlanImage?.Bytes != null)
                {
                    // Only the file name is kept; the folder part of the path Fusion reported is
                    // dropped.
                    design.ImageFile = FileData.AddFile(null, Path.GetFileName(data.PlanImage.FileFullPath), data.PlanImage.Bytes, context, false);
                }

                var installationImages = data.InstallationImages.Where(x => x?.Bytes != null).ToList();
                // The old images are cleared only when at least one new image has bytes, so an
                // empty list keeps them.
                if (installationImages.Count > 0)
                {
                    design.OtherImages.Clear();
                    foreach (var image in installationImages)
                    {
                        design.OtherImages.Add(FileData.AddFile(null, Path.GetFileName(image.FileFullPath), image.Bytes, context, false));
                    }
                }

                // Runs only if no unit threw in AddUnit, because an exception leaves the using
                // block before this call.
                context.SaveChanges();
            }

            await Task.CompletedTask;
        }

        private FusionData GetLatestData()
        {
            var latest = _design.LatestDataFromFusion;
            var romFile = _design.RomFileTempPath;
            // With no session results or no room file there is nothing to import, and the caller
            // returns quietly.
            if (latest == null || string.IsNullOrEmpty(romFile))
                return null;

            if (latest.TryGetValue(romFile, out FusionData data))
                return data;

            // The exact key lookup failed, so paths are compared after normalising and ignoring
            // case. For example, a key "C:\Temp\x\..\a.rom" matches a RomFileTempPath of
            // "c:\temp\a.rom".
            string fullPath = Path.GetFullPath(romFile);
            return latest.FirstOrDefault(x => !string.IsNullOrEmpty(x.Key)
                && string.Equals(Path.GetFullPath(x.Key), fullPath, StringComparison.OrdinalIgnoreCase)).Value;
        }

        private void ImportUnits(IDataContext context, Design design, FusionUnitsCom fusionUnits, bool silent)
        {
            // The design's styles by catalogue, each under the name of the DLT block of its order.
            var styles = context.GetQuery<Style>()
                .Include(x => x.FusionCatalogue)
                .Where(x => design.StyleCollectionId != null && x.StyleCollectionId == design.StyleCollectionId)
                .ToList();
            // Only catalogues that one of the design's styles refers to are loaded.
            var catalogueIds = styles.Select(x => x.FusionCatalogueId).Distinct().ToList();
            var catalogues = context.GetQuery<FusionCatalogueVersion>()
                .Include(x => x.UnitTypes)
                .Where(x => catalogueIds.Contains(x.Id))
                .ToList();

            var catalogueData = new Dictionary<int, FusionCatalogueVersion>();
            foreach (var catalogue in catalogues)
            {
                // Several catalogue versions can share a UniqueCatalogueId. The first one the
                // query returns is kept.
                if (!catalogueData.ContainsKey(catalogue.UniqueCatalogueId))
                    catalogueData.Add(catalogue.UniqueCatalogueId, catalogue);
            }

            var privateStyleDict = new Dictionary<int, Dictionary<string, Style>>();
            foreach (var catRef in fusionUnits.CatRefs)
            {
                var blockStyles = new Dictionary<string, Style>();
                foreach (var block in catRef.DltBlocks)
                {
                    // A block's style is the design style whose catalogue has the CatRef's unique
                    // id and whose Order equals the block's Order. If two blocks share a name, the
                    // first one decides.
                    var style = styles.FirstOrDefault(x => x.FusionCatalogue.UniqueCatalogueId == catRef.UniqueId && x.Order == block.Order);
                    if (style != null && !blockStyles.ContainsKey(block.Name))
                        blockStyles.Add(block.Name, style);
                }
                // The indexer overwrites, so a later CatRef with the same UniqueId replaces the
                // earlier map.
                privateStyleDict[catRef.UniqueId] = blockStyles;
            }

            // Built before the old units are deleted. An invalid ignore pattern makes the Regex
            // constructor throw here, before anything is changed.
            var filter = new UnitFilter(context, _design.CommonServices.DialogService, silent);

            // The old units make way for what Fusion sent.
            foreach (var oldUnit in context.GetQuery<Unit>().Where(x => x.DesignId == design.Id).ToList())
                context.Delete(oldUnit);

            foreach (var fusionUnit in fusionUnits.Units)
            {
                // Top-level units have no parent. Their sub units get one through the recursion.
                AddUnit(context, design, fusionUnit, null, privateStyleDict, catalogueData, filter);
            }
        }

        private void AddUnit(IDataContext context, Design design, FusionUnitCom fusionUnit, Unit parent,
            Dictionary<int, Dictionary<string, Style>> privateStyleDict, Dictionary<int, FusionCatalogueVersion> catalogueData, UnitFilter filter)
        {
            // Returning here also skips the unit's sub units, because the recursion below is never
            // reached.
            if (!filter.Imports(fusionUnit))
                return;

            // A unit kept by the filter must have both its catalogue and a style for its DLT
            // block. Otherwise the whole import stops with this exception.
            if (!catalogueData.ContainsKey(fusionUnit.CatRef.UniqueId)
                || !privateStyleDict.ContainsKey(fusionUnit.CatRef.UniqueId)
                || !privateStyleDict[fusionUnit.CatRef.UniqueId].ContainsKey(fusionUnit.DltBlock.Name))
            {
                throw new InvalidOperationException(string.Format(
                    "The unit '{0}' ({1}) is of catalogue {2} style '{3}', which the design's styles do not hold.",
                    fusionUnit.Name, fusionUnit.OrderCode, fusionUnit.CatRef.Name, fusionUnit.DltBlock.Name));
            }

            var unit = fusionUnit.ToUnitEntity(privateStyleDict, catalogueData);
            unit.DesignId = design.Id;
            // The foreign key is copied from the Style that ToUnitEntity set on the entity.
            unit.StyleId = unit.Style.Id;
            if (parent != null)
                unit.Parent = parent;
            context.Add(unit);

            foreach (var subUnit in fusionUnit.SubUnits)
            {
                // Sub units are added right after their parent, each with the same filter and
                // lookup maps.
                AddUnit(context, design, subUnit, unit, privateStyleDict, catalogueData, filter);
            }
        }

        /// <summary>
        /// Which units are imported: not graphic, not matched by an ignore setting, and, without a
        /// price, as ImportUnitsWithoutPrice says.
        /// </summary>
        private class UnitFilter
        {
            private readonly Regex _ignoreByName;
            private readonly Regex _ignoreByOrderCode;
            private readonly Regex _ignoreByDescription;
            private readonly ImportUnitsWithoutPrice _withoutPrice;
            private readonly Common.UITelerik.Interfaces.IDialogService _dialogService;
            private readonly bool _silent;

            public UnitFilter(IDataContext context, Common.UITelerik.Interfaces.IDialogService dialogService, bool silent)
            {
                _dialogService = dialogService;
                _silent = silent;
                _ignoreByName = GetRegex(context, SettingData.IgnoreUnitsByNameRegex.Key);
                _ignoreByOrderCode = GetRegex(context, SettingData.IgnoreUnitsByOrderCodeRegex.Key);
                _ignoreByDescription = GetRegex(context, SettingData.IgnoreUnitsByDescriptionRegex.Key);

                // Stored as the option's name or its index (No, Ask, Always).
                string withoutPrice = BriveMex.DataModel.Entities.Settings.GetExistingOrNew(context, SettingData.ImportUnitsWithoutPrice.Key,
                    ImportUnitsWithoutPrice.Ask.ToString());
                // TryParse also accepts a number. For example, "2" gives Always, while "7" parses
                // but is not defined, so it falls back to Ask, as does any unreadable text.
                if (!Enum.TryParse(withoutPrice, true, out _withoutPrice) || !Enum.IsDefined(typeof(ImportUnitsWithoutPrice), _withoutPrice))
                    _withoutPrice = ImportUnitsWithoutPrice.Ask;
            }

            private static Regex GetRegex(IDataContext context, string key)
            {
                string pattern = BriveMex.DataModel.Entities.Settings.GetExistingOrNew(context, key, string.Empty);
                // A blank pattern gives null, which IsMatch treats as never matching.
                return string.IsNullOrWhiteSpace(pattern) ? null : new Regex(pattern);
            }

            public bool Imports(FusionUnitCom unit)
            {
                if (unit.IsGraphic)
                    return false;
                // A match on any one of the three ignore settings is enough. A null field matches
                // nothing.
                if (IsMatch(_ignoreByName, unit.Name) || IsMatch(_ignoreByOrderCode, unit.OrderCode) || IsMatch(_ignoreByDescription, unit.Description))
                    return false;

                // The price is retail plus surcharge. For example, Retail 10 with SurchargePrice
                // −10 sums to 0, so the unit is handled as one without a price.
                decimal price = unit.Prices == null ? 0 : unit.Prices.Retail + unit.Prices.SurchargePrice;
                if (price != 0)
                    return true;

                switch (_withoutPrice)
                {
                    case ImportUnitsWithoutPrice.Always:
                        return true;
                    case ImportUnitsWithoutPrice.No:
                        return false;
                    // Ask is both the stored default and the fallback for unreadable values.
                    default:
                        // In a batch nobody can answer, so the unit is imported.
                        if (_silent)
                            return true;
                        string question = string.Format(GetTranslation.AskIfToIgnoreUnitWithoutPriceFormat, unit.Name, unit.OrderCode);
                        // A Yes answer leaves the unit out. Any other answer imports it. The
                        // question is asked once for each unpriced unit.
                        return _dialogService.ShowConfirmDialog(GetTranslation.ImportUnitsWithoutPrice, question) != DialogService.Result.Yes;
                }
            }

            private static bool IsMatch(Regex regex, string text) => regex != null && text != null && regex.IsMatch(text);
        }
    }
}
