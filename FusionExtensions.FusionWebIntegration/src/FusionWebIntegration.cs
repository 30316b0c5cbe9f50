/*
 * Finds grouping targets among Seldabex units and merges them into combined catalogue items.
 * ScriptMain first deletes combined items from an earlier run. It then groups every optimizable
 * room object under a product name whose last three characters are replaced by "0OP". Within each
 * group, it pairs lengths whose sum fits the combined unit's suggested length. Each pair or
 * leftover becomes a new item sized to the summed length, with the originals linked beneath it as
 * sub-items. JsonHelper and Module map JSON keys onto C# properties for Newtonsoft.Json;
 * properties without JsonProperty use their own names.
 */
using Fusion.Scripting;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;


//!#r "Newtonsoft.Json"


namespace FusionExtensions.FusionWebIntegration
{
    public class JsonHelper
    {
        [JsonProperty("moduulit")]
        public List<Module> Mods { get; set; }

        [JsonProperty("summa")]
        public string Sum { get; set; }
    }

    public class Module
    {
        [JsonProperty("ColorTemperature")]
        public string ColorTemperature { get; set; }

        [JsonProperty("johdin")]
        public string Conductor { get; set; }

        public int ILength { get; set; }

        public int Index { get; set; }

        [JsonProperty("lednauha")]
        public string LedString { get; set; }

        [JsonProperty("pituus")]
        public string Length { get; set; }

        public int MaxLength { get; set; }

        public int MinLength { get; set; }

        [JsonProperty("modunimi1")]
        public string ModuName1 { get; set; }

        [JsonProperty("modunimi2")]
        public string ModuName2 { get; set; }

        [JsonProperty("modutuote")]
        public string ModuProduct { get; set; }

        [JsonProperty("nimi1")]
        public string Name1 { get; set; }

        [JsonProperty("nimi2")]
        public string Name2 { get; set; }

        [JsonProperty("muunimi1")]
        public string OtherName1 { get; set; }

        [JsonProperty("muunimi2")]
        public string OtherName2 { get; set; }

        [JsonProperty("muutuote")]
        public string OtherProduct { get; set; }

        [JsonProperty("tuote")]
        public string Product { get; set; }

        [JsonProperty("kpl")]
        public string Qty { get; set; }

        [JsonProperty("rivi")]
        public string Row { get; set; }

        [JsonProperty("ahinta")]
        public string UnitPrice { get; set; }
    }

    public static class SeldaBexIntegration
    {
        public static string GetSeldabexProductName(string unitName)
        {
            return unitName.Substring(0, unitName.Length - 3) + "0OP";
        }

        /// <summary>
        /// True when the name is longer than three characters, ends in "OP" preceded by a digit
        /// from 1 to 9, and the unit's maximum length divided by 800, rounded up, reaches that
        /// digit. For example, "ABC2OP" with a maximum length of 1700 gives ceil(2.125) = 3, which
        /// is at least 2. Names ending in "0OP", like the combined items this script creates,
        /// always fail this check.
        /// </summary>
        public static bool IsOptimizable(string unitName, Unit unit)
        {
            if (unitName.Length > 3)
            {
                if (unitName.Substring(unitName.Length - 2) == "OP")
                {
                    if (char.IsDigit(unitName[unitName.Length-3]))
                    {
                        int unitAmount = int.Parse(unitName.Substring(unitName.Length - 3, 1));
                        if (unitAmount > 0)
                        {
                            Distance maxLen = new Distance(0.0f);
                            Distance maxWid = new Distance(0.0f);
                            Distance maxHei = new Distance(0.0f);
                            unit.GetMaximumDims(0, ref maxLen, ref maxWid, ref maxHei);
                            if (Math.Ceiling(maxLen.DistanceValue / 800.0f) >= unitAmount)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        [Main]
        [EntryName("SeldaBexIntegration")]
        [EntryName("en-GB", "SeldaBexIntegration")]
        public static bool ScriptMain(Room room)
        {
            try
            {
                // Looks up the catalogue by its unique ID first, then falls back to the first
                // catalogue whose lowercased name contains "seldabex".
                ReadOnlyCollection<CatRef> catRefs = room.GetCatRefs();
                CatRef seldabexCatref = null;
                foreach (CatRef catRef in catRefs)
                {
                    if (catRef.CatUniqueId == 1411383416)
                    {
                        seldabexCatref = catRef;
                        break;
                    }
                }
                if (seldabexCatref == null)
                {
                    foreach (CatRef catRef in catRefs)
                    {
                        if (catRef.CatName.ToLower().Contains("seldabex"))
                        {
                            seldabexCatref = catRef;
                            break;
                        }
                    }
                }
                if (seldabexCatref == null)
                {
                    MessageBox.Show("Virhe: Yhtään Seldabex-luetteloa ei ole käytössäsi. Optimointia ei voitu tehdä.");
                    return true;
                }
                // Deleting earlier combined items first means each run rebuilds every grouping
                // from scratch.
                if (DeleteOldProductsWithPrices(room))
                {
                    MessageBox.Show("Poistettiin vanhat hinnalliset optimoitavat tuotteet. Aloita optimointi klikkaamalla OK.", "Seldabex OP-päätteisten tuotteiden optimointi");
                }
                else
                {
                    MessageBox.Show("Aloita optimointi klikkaamalla OK.", "Seldabex OP-päätteisten tuotteiden optimointi");
                }

                Dictionary<string, List<Tuple<RoomObj, double>>> objects = new Dictionary<string, List<Tuple<RoomObj, double>>>();
                foreach(RoomObj roomObj in room.RoomObjs)
                {
                    Unit tempUnit = roomObj.GetCatUnit();
                    if (IsOptimizable(roomObj.UnitName, tempUnit))
                    {
                        string productName = GetSeldabexProductName(roomObj.UnitName);
                        if (!string.IsNullOrEmpty(productName) && !objects.ContainsKey(productName))
                        {
                            objects.Add(productName, new List<Tuple<RoomObj, double>>());
                        }
                        Distance dimL = new Distance(0.0f);
                        Distance dimW = new Distance(0.0f);
                        Distance dimH = new Distance(0.0f);
                        roomObj.GetDimensions().GetGraphic(ref dimL, ref dimW, ref dimH);
                        // Stores each object with its graphic length, the value used for pairing
                        // and for the combined item sizes.
                        objects[productName].Add(new Tuple<RoomObj, double>(roomObj, dimL.DistanceValue));
                    }
                }
                Catalogue seldabexCatalogue = seldabexCatref.GetCat();
                foreach(KeyValuePair<string, List<Tuple<RoomObj, double>>> listPair in objects)
                {
                    // Sorted longest first, so each long item is tried against the shorter ones
                    // after it. The indexes below refer to this sorted list.
                    List<Tuple<RoomObj, double>> sortedObjs = new List<Tuple<RoomObj, double>>(listPair.Value.OrderByDescending(x => x.Item2));
                    List<int> usedIndexes = new List<int>();
                    List<Tuple<int, int>> validCombinationIndexes = new List<Tuple<int, int>>();
                    Unit optUnit = seldabexCatalogue.GetUnit(GetSeldabexProductName(listPair.Key));
                    if (optUnit != null)
                    {
                        Distance maxLen = new Distance(0.0f);
                        Distance maxWid = new Distance(0.0f);
                        Distance maxHei = new Distance(0.0f);
                        // Only the suggested length is used, as the upper limit for a pair's
                        // combined length.
                        optUnit.GetSuggestedDims(0, ref maxLen, ref maxWid, ref maxHei);

                        // Greedy pairing: each unused item takes the first later unused item that
                        // fits. For example, lengths 1500, 1000, 600 and 300 with a limit of 1800
                        // give the pairs 1500+300 and 1000+600. The limit is checked against the
                        // sum only; a single item longer than the limit still becomes a leftover.
                        for (int i = 0; i < listPair.Value.Count; i++)
                        {
                            if (!usedIndexes.Contains(i))
                            {
                                for (int k = 1; k < listPair.Value.Count; k++)
                                {
                                    if (i < k && !usedIndexes.Contains(k) && sortedObjs[i].Item2 + sortedObjs[k].Item2 <= maxLen.DistanceValue)
                                    {
                                        validCombinationIndexes.Add(new Tuple<int, int>(i, k));
                                        usedIndexes.Add(i);
                                        usedIndexes.Add(k);
                                        break;
                                    }
                                }
                            }
                        }

                        List<int> combinationLeftovers = new List<int>();
                        for (int i = 0; i < listPair.Value.Count; i++)
                        {
                            if (!usedIndexes.Contains(i))
                            {
                                combinationLeftovers.Add(i);
                            }
                        }

                        foreach (Tuple<int, int> tuple in validCombinationIndexes)
                        {
                            Distance usedDim = new Distance(0.0f);
                            Distance l2 = new Distance(0.0f);
                            Distance l3 = new Distance(0.0f);
                            // The combined item takes its unit name and order code from the longer
                            // item of the pair. It keeps the template's width and height, and its
                            // length is replaced by the pair's summed length.
                            int newRef2 = room.AddNonStandardTemplate(seldabexCatref.LocalCatId, GetSeldabexProductName(sortedObjs[tuple.Item1].Item1.UnitName), sortedObjs[tuple.Item1].Item1.OrderCode, 206, 1800);
                            RoomObj addedObj2 = room.GetObjectByRef(newRef2);
                            ObjectDimensions addedDims2 = addedObj2.GetDimensions();
                            addedDims2.GetGraphic(ref usedDim, ref l2, ref l3);
                            usedDim = new Distance(sortedObjs[tuple.Item1].Item2 + sortedObjs[tuple.Item2].Item2);
                            addedDims2.SetGraphic(usedDim, l2, l3);
                            addedObj2.SetDimensions(addedDims2);
                            // Linking both originals as sub-items is what
                            // DeleteOldProductsWithPrices undoes on the next run.
                            addedObj2.LinkSubItem(sortedObjs[tuple.Item1].Item1.ObjectRef);
                            addedObj2.LinkSubItem(sortedObjs[tuple.Item2].Item1.ObjectRef);
                        }

                        foreach (int addRoomIndex in combinationLeftovers)
                        {
                            Distance usedDim = new Distance(0.0f);
                            Distance l2 = new Distance(0.0f);
                            Distance l3 = new Distance(0.0f);
                            int newRef = room.AddNonStandardTemplate(seldabexCatref.LocalCatId, GetSeldabexProductName(sortedObjs[addRoomIndex].Item1.UnitName), sortedObjs[addRoomIndex].Item1.OrderCode, 206, 1800);
                            RoomObj addedObj = room.GetObjectByRef(newRef);
                            ObjectDimensions addedDims = addedObj.GetDimensions();
                            addedDims.GetGraphic(ref usedDim, ref l2, ref l3);
                            usedDim = new Distance(sortedObjs[addRoomIndex].Item2);
                            addedDims.SetGraphic(usedDim, l2, l3);
                            addedObj.SetDimensions(addedDims);
                            addedObj.LinkSubItem(sortedObjs[addRoomIndex].Item1.ObjectRef);
                        }
                    }
                }
                room.DocumentReset();
                // The count covers every grouped object, including groups skipped because the
                // catalogue had no matching unit.
                MessageBox.Show("Optimointi valmis! Yhteensä " + objects.Sum(x => x.Value.Count).ToString() + " piirtotuotetta optimoitu.", "Seldabex led optimointi");

            }
            catch (Exception exception)
            {
                // Errors are shown to the user, and the method still reports success by returning
                // true.
                MessageBox.Show(exception.Message);
                return true;
            }

            return true;
        }

        /// <summary>
        /// Finds every object whose unit name ends in "0OP" and unlinks its sub-items from the last
        /// index down, so the originals stay in the room as separate objects. Deletion happens in a
        /// second pass, so room.RoomObjs isn't changed while it is being enumerated. Returns
        /// whether anything was deleted.
        /// </summary>
        private static bool DeleteOldProductsWithPrices(Room room)
        {
            bool deletedSomething = false;
            List<RoomObj> removeList = new List<RoomObj>();
            foreach (RoomObj roomObj in room.RoomObjs)
            {
                if (roomObj.UnitName.EndsWith("0OP"))
                {
                    ReadOnlyCollection<RoomObj> subItems = roomObj.GetSubItems();
                    for (int i = subItems.Count - 1; i >= 0; i--)
                    {
                        roomObj.UnLinkSubItem(subItems[i].ObjectRef);
                    }
                    removeList.Add(roomObj);
                }
            }
            foreach (RoomObj roomObj in removeList)
            {
                room.DeleteRoomObject(roomObj.ObjectRef);
                deletedSomething = true;
            }
            return deletedSomething;
        }
    }
}
