/*
 * Hosts a web-based LED strip designer in a maximized form and imports the design it returns into
 * the current room. The constructor finds the matching catalog reference and builds length-range
 * records from the catalog's unit names. It then gets a user name from an ini file or a dialog,
 * points the browser at the designer page and reads the install height. Page script calls
 * UtilizeLedcutCodeAndPrice through ObjectForScripting. That call checks the sum, replaces the old
 * order-code object and its linked sub-items with a new parent, adds one linked child per module
 * quantity and prices the parent with the remainder. The Cancel flag and ProductCode decide
 * whether FormClosing asks for confirmation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using Fusion.Scripting;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace FusionExtensions.FusionWebIntegration
{
    /// <summary>
    /// ComVisible is needed because the form itself is assigned as the browser's
    /// ObjectForScripting, so page script can reach its public methods.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class LedcutWebDesigner : Form
    {
        /// <summary>
        /// One catalog unit name, split by ParseUnitInfosToLedCutInfos into id, colour-temperature
        /// text, index and a millimetre length range; FillUpLciInfos matches module lengths against
        /// these ranges.
        /// </summary>
        public class LedCutInfo
        {
            public string ColorTemperature;
            public string ConductorDirection;
            public int ConductorPlacing;
            public string Description;
            public string FileNameMeasurements;
            public int Id;
            public int Index;
            public int Length;

            public int MaxLength;
            public int MinLength;

            /// <summary>
            /// Rebuilds the Id_ColorTemperature_[Index]measurements pattern that the parser splits,
            /// e.g. Id 100, "3K", Index 2, "10-20" gives "100_3K_[2]10-20"; with no colour
            /// temperature only the id is returned.
            /// </summary>
            public override string ToString()
            {
                if (!string.IsNullOrEmpty(ColorTemperature))
                {
                    return Id + "_" + ColorTemperature + "_[" + Index + "]" + FileNameMeasurements;
                }

                return Id.ToString();
            }
        }

        public double Price;

        /// <summary>
        /// Set to the order code only after an import succeeds; while it is empty, closing the form
        /// asks the user to confirm.
        /// </summary>
        public string ProductCode;
        private const string _iniFilename = "Ledcut.ini";
        /// <summary>
        /// Height used for the cursor and for created objects; the constructor replaces it when the
        /// height table has an entry with reference number 7.
        /// </summary>
        private readonly double _installHeight = 1360;

        private readonly string _ledcutIdString = "ledcut";

        /// <summary>
        /// Filled from the ini file or the user-name dialog, then sent to the page as the user
        /// query parameter.
        /// </summary>
        private readonly string _userName = "";
        /// <summary>
        /// Catalog unique id that is searched for before falling back to a name match.
        /// </summary>
        private const int valvidexUID = 1269245092;

        private IContainer components;
        private WebBrowser webBrowser1;

        /// <summary>
        /// Order matters here: CatRef must be found before InitInfos2, which reads CatRef.GetCat.
        /// Each failure path shows a message and returns before InitializeComponent, so webBrowser1
        /// is never created on those paths.
        /// </summary>
        public LedcutWebDesigner(Room room)
        {
            Cancel = false;
            LedCutInfoList = new List<LedCutInfo>();
            CurRoom = room;
            FormClosing += LedcutWebDesigner_FormClosing;


            var catrefs = CurRoom.GetCatRefs();

            // The exact unique id wins even when an earlier reference has a matching name; only
            // when no id matches is the first catalog whose lower-cased name contains "ledcut"
            // used.
            CatRef = null;
            foreach (var catref in catrefs)
            {
                if (catref.CatUniqueId == valvidexUID)
                {
                    CatRef = catref;
                    break;
                }
            }

            if (CatRef == null)
            {
                foreach (var catref in catrefs)
                {
                    if (catref.CatName.ToLower().Contains(_ledcutIdString))
                    {
                        CatRef = catref;
                        break;
                    }
                }
            }


            if (CatRef == null)
            {
                MessageBox.Show("Virhe: Yhtään Ledcut-luetteloa (Valvidex) ei ole käytössäsi.");
                Close();
                return;
            }

            // AddLedCutsToFusion creates the parent object from this unit, so a catalog without it
            // cannot take an import.
            if (CatRef.GetCat().GetUnit("Ledcut tilauskoodi") == null)
            {
                MessageBox.Show("Virhe: Luettelosi on vanhentunut. Ole hyvä ja päivitä uusin Tortaza Ledcut Fusion-luettelo.");
                Close();
                return;
            }

            // InitInfos2 yields null as soon as any unit name in the group fails to parse, so a
            // single malformed name stops the window from opening.
            InitialLedcutInfos = InitInfos2();

            if (InitialLedcutInfos == null)
            {
                MessageBox.Show("Virhe: Ledcut-tuotteita ei pystytty lukemaan Tortaza luettelostasi.");
                Close();
                return;
            }

            ProductCode = "";
            var oldProductCode = "";
            // Takes the description of the first room object whose unit is one of the two
            // order-code names; it is sent to the page as plname, and stays empty if there is
            // none.
            foreach (RoomObj ro in CurRoom.RoomObjs)
            {
                if (ro.UnitName == "Tilauskoodi" || ro.UnitName == "Ledcut tilauskoodi")
                {
                    oldProductCode = ro.Description;
                    break;
                }
            }

            // The ini file is looked up in the process's current directory, not next to the
            // assembly.
            var path = Path.Combine(Directory.GetCurrentDirectory(), _iniFilename);

            if (File.Exists(path))
            {
                var content = File.ReadAllText(path);
                if (!string.IsNullOrEmpty(content))
                {
                    // The stored name is accepted only if every character is a letter or digit, so
                    // a trailing newline in the file rejects it and the dialog is shown instead.
                    if (content.All(x => char.IsLetterOrDigit(x)))
                    {
                        _userName = content;
                    }
                }
            }


            if (string.IsNullOrEmpty(_userName))
            {
                var diag = new UserNameQuery();



                // Any dialog result other than OK disposes the dialog and this form and returns.
                // An OK with a name that is not alphanumeric, or with the box unchecked, is used
                // for this session but not saved.
                if (diag.IsDisposed == false)
                {
                    if (diag.ShowDialog() == DialogResult.OK)
                    {
                        _userName = diag.textBox1.Text;
                        if (!string.IsNullOrEmpty(_userName))
                        {
                            if (_userName.All(x => char.IsLetterOrDigit(x)) && diag.checkBox1.Checked == true)
                            {
                                File.WriteAllText(path, _userName);
                            }
                        }
                    }
                    else
                    {
                        diag.Dispose();
                        Dispose();
                        return;
                    }
                }
            }

            // InitializeComponent creates webBrowser1, so the browser settings below must stay
            // after this call.
            InitializeComponent(oldProductCode, _userName);

            ShowIcon = false;
            webBrowser1.ScriptErrorsSuppressed = true;
            // Exposes this form's public methods to page script as window.external.
            webBrowser1.ObjectForScripting = this;


            // Reads from the room's main catalog, not CatRef. The 1-based index is paired with the
            // table's iteration order. The first entry whose reference number is 7 supplies the
            // height for the default block's series; if none does, the default stays.
            var catRef = CurRoom.GetMainCatRef();
            var cat = catRef.GetCat();
            HeightTable = catRef.GetHeightTable();

            var blockRef = CurRoom.GetDefaultDLTBlock();

            var index = 1;
            foreach (var height in HeightTable)
            {
                if (cat.HeightGetNthsHeightRef(index) == 7) // install height
                {
                    var h = height.GetEntryHeight(blockRef.SeriesID);
                    _installHeight = h.Value;
                    break;
                }

                index++;
            }
        }

      


       
        public Room CurRoom { get; set; }

        public List<LedCutInfo> LedCutInfoList { get; set; }

        /// <summary>
        /// True only while UtilizeLedcutCodeAndPrice closes the form on a null/null call, so
        /// FormClosing skips its prompt.
        /// </summary>
        private bool Cancel { get; set; }
        private CatRef CatRef { get; set; }

        private ReadOnlyCollection<Height> HeightTable { get; set; }

        /// <summary>
        /// Length-range records from the catalog, searched in catalog unit order by FillUpLciInfos.
        /// </summary>
        private List<LedCutInfo> InitialLedcutInfos { get; set; }

        /// <summary>
        /// Called from page script. If both code and JSON are null, the form closes without a
        /// prompt. Otherwise the JSON is parsed, its Sum must equal price, and the modules are
        /// imported. Any exception, including those from AddLedCutsToFusion, is rethrown with a
        /// prefixed message and the form stays open.
        /// </summary>
        public void UtilizeLedcutCodeAndPrice(string ledcutCode, double price, string jsonData)
        {
            if (jsonData == null && ledcutCode == null)
            {
                Cancel = true;
                Close();
                Cancel = false;
                return;
            }

            var problemCounter = 0;
            try
            {
                var json = JsonConvert.DeserializeObject<JsonHelper>(jsonData);

                // NOTES make sure that sent price and vasklulues price match
                if (!double.TryParse(json.Sum, out var sum) && !double.TryParse(json.Sum.Replace(',', '.'), out sum) &&
                    !double.TryParse(json.Sum.Replace('.', ','), out sum) || price != sum)
                {
                    // Thrown when all three parse attempts fail, or when the parsed value differs
                    // from price; && binds tighter than ||, so the price check applies to
                    // whichever parse succeeded.
                    throw new Exception("Summan parsinta ei onnistunut parametrista");
                }

                problemCounter = AddLedCutsToFusion(price, ledcutCode, json);
                // Set before Close so FormClosing sees a non-empty code and closes without asking.
                ProductCode = ledcutCode;
            }
            catch (Exception e)
            {
                throw new Exception("Suunnitelmaa ei pystytty tuomaan. JSON-viestin parsinnassa ongelmia: " + e.Message);
            }

            Close();

            // Counts modules whose built unit name was not found in the catalog; the warning
            // appears after the form has closed.
            if (problemCounter > 0)
            {
                MessageBox.Show(
                    "Parsituista Ledcut tuotenimistä " + problemCounter +
                    " kappaletta ei pystytty yhdistää asennetun luettelon tuotteisiin.", "Varoitus!",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// searchStrings holds the length start marker, the end marker, the conductor start marker
        /// and the conductor end marker. The number between the first two markers in Length is read
        /// with the current culture and turned from metres into millimetres. The conductor parts
        /// are read only after the length parses. On empty or unmatched input it returns (0, "",
        /// 0).
        /// </summary>
        private static (int, string, int) ParseLength(List<string> searchStrings, string Length, string Conductor)
        {
            var halt = 0;
            var direction = "";
            var oota = 0;
            if (!string.IsNullOrEmpty(Length))
            {
                var pos = -1;
                var pos2 = -1;

                if (Length.IndexOf(searchStrings[0]) >= 0)
                {
                    pos = Length.IndexOf(searchStrings[0]) + searchStrings[0].Length;
                    pos2 = Length.IndexOf(searchStrings[1], pos);
                }
                if (pos > 0 && Length.IndexOf(searchStrings[0], pos - searchStrings[0].Length) >= 0 && pos2 > 0 && pos2 - pos > 0 && decimal.TryParse(Length.Substring(pos, pos2 - pos).TrimStart(' '), out var metersD))
                {
                    // The cast truncates, e.g. "Pituus: 1.2345 m" gives 1234 mm.
                    halt = (int) (metersD * 1000);

                    //conductor

                    Conductor = Conductor ?? "";
                    // Example: "Johtimen paikka: L 0.5 m" gives pos 0, then pos2 at the space at
                    // index 18, so direction is "L". The next search then finds " m" at 22,
                    // substring " 0.5" parses to 0.5, and the result is 500.
                    pos = Conductor.IndexOf(searchStrings[2]);
                    pos2 = Conductor.IndexOf(searchStrings[3], Math.Min(pos + searchStrings[2].Length + 1, Conductor.Length));

                    if (pos >= 0 && pos2 >= 0 && pos2 - (pos + searchStrings[2].Length) >= 0)
                    {
                        direction = Conductor.Substring(pos + searchStrings[2].Length, pos2 - (pos + searchStrings[2].Length)).TrimStart(' ');
                    }

                    pos = pos2;
                    pos2 = Conductor.IndexOf(searchStrings[1], pos + 1);

                    if (pos > 0 && pos2 > 0 && pos2 - pos > 0 && decimal.TryParse(Conductor.Substring(pos, pos2 - pos), out var metersI))
                    {
                        oota = (int) (metersI * 1000);
                    }
                }
            }

            return (halt, direction, oota);
        }

        /// <summary>
        /// Resets the cursor, deletes the previous order-code object with its sub-items, and
        /// creates a new parent described by the order code. Each module is then added as linked
        /// children. Returns the number of modules whose unit was not found.
        /// </summary>
        private int AddLedCutsToFusion(double price, string ledcutCode, JsonHelper json)
        {
            var cat = CatRef.GetCat();

            var secondaryLedInModuleOne = new Distance(0);
            var conductorInModuleOne = new Distance(0);

            var positive = new Distance(0);
            var negative = new Distance(0);
            var zAxis = new Distance(0);
            var height = new Distance(_installHeight);
            var problemCounter = 0;

            
            var productSum = 0;

            // The cursor is set before anything is created so the parent and the first module
            // start from a known point.
            CurRoom.SetCursorPosition(negative, zAxis, height);

            DeleteLedCutPlanItemPlusLinks();

            var roomObjRef = CurRoom.CreateObject(CatRef.LocalCatId, "Ledcut tilauskoodi", secondaryLedInModuleOne,
                conductorInModuleOne, positive, negative, zAxis, height, 0);

            // CreateObject returning -1 counts as failure; the exception reaches the caller, which
            // rewraps it.
            if (roomObjRef == -1)
            {
                throw new Exception("Ongelmia rivien luonnissa Fusioniin");
            }

            var ledcutPlanItem = CurRoom.GetObjectByRef(roomObjRef);
            ledcutPlanItem.SetDescription(ledcutCode);

            // These are passed by ref into GetSuggestedDims for each item, so whatever it leaves
            // in them is what CreateObject receives.
            secondaryLedInModuleOne = new Distance(1050);
            conductorInModuleOne = new Distance(25);
            positive = new Distance(25);

            foreach (var module in json.Mods)
            {
                // Modules without Product are skipped and are not counted as problems.
                if (module.Product == null) continue;

                var strings = new List<string> {"Pituus:", " m", "Johtimen paikka: ", " "};

                // ILength is overwritten only when Length text is present; otherwise the JSON
                // value stays.
                if (module.Length != null)
                {
                    module.ILength  = ParseLength(strings, module.Length, module.Conductor).Item1;
                }

                string addedProduct;
                string addon = "";


                // With a non-zero length and a colour temperature that is whole thousands from
                // 1000 to 10000, the name follows the catalog pattern, e.g. Product "100", "3000",
                // index 2, addon "10-20" gives "100_3K_[2]10-20". With no matching range the index
                // is 0 and addon empty, and GetUnit decides whether such a name exists.
                if (module.ILength != 0)
                {
                    (module.Index, addon) = FillUpLciInfos(module);

                    if (!string.IsNullOrEmpty(module.ColorTemperature) && int.TryParse(module.ColorTemperature, out var int32) && int32 % 1000 == 0 && int32 >= 1000 && int32 <= 10000)
                    {
                        var intColorTemp = int32 / 1000;
                        var intColorTemp2 = intColorTemp.ToString() + "K";

                        addedProduct = module.Product + "_" + intColorTemp2 + "_[" + module.Index + "]" + addon;
                    }
                    else
                    {
                        addedProduct = module.Product;
                    }
                }
                else
                {
                    addedProduct = module.Product;
                }


                var unit = cat.GetUnit(addedProduct);
                Unit banjo = null;

                
                // Optional second unit, created next to each instance of the main unit.
                if (!string.IsNullOrEmpty(module.OtherProduct))
                {
                    banjo = cat.GetUnit(module.OtherProduct);
                }

                if (unit != null)
                {
                    // A Qty that fails to parse, or is zero or negative, gives no iterations:
                    // nothing is created and no problem is counted.
                    int.TryParse(module.Qty, out var seconds);

                    for (var i = 0; i < seconds; i++)
                    {
                        // Each instance is placed at the current cursor, which is read into
                        // negative, zAxis and height.
                        CurRoom.GetCursorPosition(ref negative, ref zAxis, ref height);

                        var hangingDown = unit.GetHeightHangDown(0);

                        unit.GetSuggestedDims(0, ref secondaryLedInModuleOne, ref conductorInModuleOne,
                            ref positive);

                        // Units that hang down are lowered by the third suggested dimension.
                        if (hangingDown)
                        {
                            height -= positive;
                        }
                        // The module length in millimetres replaces the first suggested dimension.
                        secondaryLedInModuleOne = new Distance(module.ILength);
                        roomObjRef = CurRoom.CreateObject(CatRef.LocalCatId, addedProduct, secondaryLedInModuleOne,
                            conductorInModuleOne, positive, negative, zAxis, height, 0);

                        var negativeCopy = new Distance(negative.Value);
                        var zAxisCopy = new Distance(zAxis.Value + 100);

                        // For items with a length, this code moves the cursor 100 further along
                        // the second coordinate and restores the install height; it does not move
                        // the cursor for zero-length items.
                        if (module.ILength != 0)
                        {
                            height = new Distance(_installHeight);
                            CurRoom.SetCursorPosition(negativeCopy, zAxisCopy, height);
                        }

                        var planItem = CurRoom.GetObjectByRef(roomObjRef);

                        // Each created child is counted in productSum, linked to the parent and
                        // priced at 1, which the parent's price later subtracts.
                        if (planItem != null)
                        {
                            productSum++;
                            planItem.SetDescription(module.Name1 + "; " + module.Name2);
                            ledcutPlanItem.LinkSubItem(roomObjRef);
                            planItem.SetRetailPrice(1);
                        }

                        if (banjo != null)
                        {
                            // The extra unit is created with zero dimensions at the same position;
                            // these zeros are also what the next GetSuggestedDims call receives.
                            secondaryLedInModuleOne = new Distance(0);
                            conductorInModuleOne = new Distance(0);

                            positive = new Distance(0);

                            roomObjRef = CurRoom.CreateObject(CatRef.LocalCatId, module.OtherProduct, secondaryLedInModuleOne,
                                conductorInModuleOne, positive, negative, zAxis, height, 0);

                            var planItemBanjo = CurRoom.GetObjectByRef(roomObjRef);

                            if (planItemBanjo != null)
                            {
                                productSum++;
                                planItemBanjo.SetDescription(module.OtherName1 + "; " + module.OtherName2);
                                ledcutPlanItem.LinkSubItem(roomObjRef);
                                planItemBanjo.SetRetailPrice(1);
                            }
                        }

                        
                    }
                }
                else
                {
                    problemCounter++;
                }
            }

            // Price is rounded to hundredths and then reduced by one per child, e.g. 123.456
            // becomes 12346 and, with 3 children, 12343, so parent and children add up to 12346.
            ledcutPlanItem.SetRetailPrice((int) ((price + 0.005) * 100) - productSum);
            ledcutPlanItem.ForceResolve();
            
            return problemCounter;
        }

        /// <summary>
        /// Removes the first room object with either order-code unit name. Its sub-items are
        /// deleted from last to first, then the object itself. Returns whether one was found.
        /// </summary>
        private bool DeleteLedCutPlanItemPlusLinks()
        {
            RoomObj ledcutPlanItem = null;
            foreach (RoomObj ro in CurRoom.RoomObjs)
            {
                if (ro.UnitName == "Tilauskoodi" || ro.UnitName == "Ledcut tilauskoodi")
                {
                    ledcutPlanItem = ro;
                    break;
                }
            }
            if (ledcutPlanItem != null)
            {
                var ledcutComponents = ledcutPlanItem.GetSubItems();

                for (var i = ledcutComponents.Count - 1; i >= 0; i--)
                {
                    CurRoom.DeleteRoomObject(ledcutComponents[i].ObjectRef);
                }

                CurRoom.DeleteRoomObject(ledcutPlanItem.ObjectRef);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the index and measurement text of the first record whose Id text equals Product
        /// and whose range contains ILength; it returns (0, "") when none matches.
        /// </summary>
        private (int, string) FillUpLciInfos(Module module)
        {
            var index = 0;
            var addon = "";

            foreach (var ledCutInfo in InitialLedcutInfos)
            {
                if (module.Product == ledCutInfo.Id.ToString() && module.ILength >= ledCutInfo.MinLength && module.ILength <= ledCutInfo.MaxLength)
                {
                    index = ledCutInfo.Index;
                    addon =  ledCutInfo.FileNameMeasurements;
                    break;
                }
            }

            return (index, addon);
        }

        /// <summary>
        /// Finds the drawing group whose description is "LEDCUT" (ids are 1-based) and collects the
        /// names of units whose first drawing number is in that group. If no group matches, the id
        /// stays 0 and units in group 0 are collected. An empty list still yields an empty,
        /// non-null result.
        /// </summary>
        private List<LedCutInfo> InitInfos2()
        {
            var cat = CatRef.GetCat();
            var unitsCount = cat.CountUnits();
            var drawingGroupID = 0;

            var gr = cat.CountDrawingGroups();
            for (var i = 1; i <= gr; i++)
            {
                var groupID = cat.GetNthDrawingGroupID(i);
                if (cat.GetDrawingGroup(groupID).Description == "LEDCUT")
                {
                    drawingGroupID = groupID;
                    break;
                }
            }

            var names = new List<string>();
            for (var i = 1; i <= unitsCount; i++)
            {
                var unit = cat.GetNthUnit(i);
                var drawingGroup = 0;
                var innerDrawingGroup = 0;
                unit.GetDrawingNum(1, ref drawingGroup, ref innerDrawingGroup);

                if (drawingGroup == drawingGroupID)
                {
                    names.Add(unit.UnitName);
                }
            }

            return ParseUnitInfosToLedCutInfos(names);
        }



        /// <summary>
        /// Skipped while Cancel is set. With no imported code it asks for confirmation; the default
        /// button is the second one, and any answer but OK keeps the form open.
        /// </summary>
        private void LedcutWebDesigner_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Cancel)
            {
                return;
            }

            if (string.IsNullOrEmpty(ProductCode))
            {
                if (MessageBox.Show(
                        "Lisätäksesi valitsemasi tuotteet suunnitelmaan, valitse peruuta ja paina 'Yhteenveto'-välilehden 'Lisää suunnitelmaan'-nappia. Poistuaksesi lisäämättä tuotteita, valitse OK.",
                        "Varoitus!", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button2) != DialogResult.OK)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Expects names of the form Id_Colour_[Index]Min-Max, with Min and Max in hundreds of
        /// millimetres. Any name that breaks the pattern makes the whole result null. Example:
        /// "100_3K_[2]10-20" gives Id 100, Index 2, MinLength 1001, MaxLength 2000 and Length 2000,
        /// so ranges 10-20 and 20-30 do not overlap.
        /// </summary>
        private List<LedCutInfo> ParseUnitInfosToLedCutInfos(List<string> unitNames)
        {
            var infos = new List<LedCutInfo>();
            foreach (var name in unitNames)
            {
                var info = new LedCutInfo();

                var parts = name.Split('_');

                if (parts.Length != 3)
                {
                    return null;
                }

                if (!int.TryParse(parts[0], out info.Id))
                {
                    return null;
                }
                info.Description = "";

                info.ColorTemperature = parts[1];
                info.ConductorPlacing = 0;
                info.ConductorDirection = "";

                // Substring(1) drops the first character of the third part (the '['), and
                // splitting on ']' must give exactly the index and the measurement text.
                var miniParts = parts[2].Substring(1).Split(']');

                if (miniParts.Length != 2)
                {
                    return null;
                }

                if (!int.TryParse(miniParts[0], out info.Index))
                {
                    return null;
                }

                info.FileNameMeasurements = miniParts[1];

                var miniParts2 = miniParts[1].Split('-');

                if (miniParts2.Length != 2)
                {
                    return null;
                }

                if (!int.TryParse(miniParts2[0], out var min) || !int.TryParse(miniParts2[1], out var max))
                {
                    return null;
                }

                // A lower bound of 1 is kept as 1 mm rather than becoming 101.
                if (min == 1)
                {
                    info.MinLength = 1;
                }
                else
                {
                    info.MinLength = min * 100 + 1;
                }


                // For ids starting with "12505" with an upper bound of 40, the maximum is 4020
                // instead of 4000, while Length stays 4000.
                if (max == 40 && parts[0].StartsWith("12505"))
                {
                    info.MaxLength = 4020;
                }
                else
                {
                    info.MaxLength = max * 100;
                }

                info.Length = max * 100;
                infos.Add(info);
            }

            return infos;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Writes the browser emulation registry values before the WebBrowser is constructed. It
        /// then sizes the form and browser to the screen's working area. The URL carries the
        /// escaped user name and previous order code, plus the physical address of the first active
        /// non-loopback network adapter. A URI that fails to build is ignored and leaves the
        /// browser empty. The zoom handler is attached only when the working area is at least 3500
        /// by 2000.
        /// </summary>
        private void InitializeComponent(string oldProductCode, string username = "")
        {
            SuspendLayout();

            MaximizeBox = false;
            MinimizeBox = false;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "LedcutWebDesigner";
            ShowIcon = false;
            WindowState = FormWindowState.Maximized;


            WebBrowserHelper.FixBrowserVersion();

            webBrowser1 = new WebBrowser();
            webBrowser1.Location = new Point(0, 0);
            webBrowser1.MinimumSize = new Size(20, 20);
            webBrowser1.Name = "webBrowser1";
            webBrowser1.ScriptErrorsSuppressed = true;
            webBrowser1.TabIndex = 0;

            var screen = Screen.GetWorkingArea(this);

            var screenWidth = screen.Width - screen.Left;
            var screenHeight = screen.Height - screen.Top;

            ClientSize = new Size(screenWidth, screenHeight);
            Location = new Point(0, 0);
            webBrowser1.Size = new Size(screenWidth, screenHeight - 27);

            ResumeLayout(false);
            PerformLayout();
            SuspendLayout();

            string MAC = NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.OperationalStatus == OperationalStatus.Up &&
                              nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(nic => nic.GetPhysicalAddress().ToString()).FirstOrDefault();

            try
            {
                webBrowser1.Url = new Uri(
                    WebIntegrationSettings.LedcutDesignerUrl + "?user=" + Uri.EscapeDataString(username ?? "") + "&pw=&act=001&plname=" + Uri.EscapeDataString(oldProductCode ?? "") + "&mac=" + MAC,
                    UriKind.Absolute);
            }
            catch (Exception)
            {
            }

            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScroll = true;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowOnly;
            WindowState = FormWindowState.Maximized;
            Controls.Add(webBrowser1);
            Name = "Valvidex LEDCUT";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Valvidex LEDCUT";
            SetStyle(ControlStyles.FixedHeight, true);
            SetStyle(ControlStyles.FixedWidth, true);
            SetStyle(ControlStyles.Selectable, false);
            ResumeLayout(true);

            webBrowser1.Refresh(WebBrowserRefreshOption.Completely);

            if (screen.Width >= 3500 && screen.Height >= 2000)
            {
                webBrowser1.DocumentCompleted += WebBrowser1_DocumentCompleted1;
                
            }
        }

        /// <summary>
        /// Runs on every DocumentCompleted, including frames, and sets the browser's optical zoom
        /// to 300 percent.
        /// </summary>
        private void WebBrowser1_DocumentCompleted1(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            object pvaIn = 300;
            object pvaOut = IntPtr.Zero;
            // The browser's ActiveX object is called late-bound: ExecWB(OLECMDID_OPTICAL_ZOOM = 63,
            // OLECMDEXECOPT_DODEFAULT = 0).
            dynamic ie = webBrowser1.ActiveXInstance;
            ie.ExecWB(63, 0, ref pvaIn, ref pvaOut);
                    
        }

        /// <summary>
        /// Writes the emulation value for the host executable name under the current-user and
        /// machine-wide hives, in both the native and the Wow6432Node views. Each hive is tried
        /// separately, and failures such as lacking rights for the machine-wide hive are silently
        /// ignored.
        /// </summary>
        public class WebBrowserHelper
        {
            public static void FixBrowserVersion()
            {
                FixBrowserVersion_Internal("HKEY_CURRENT_USER", "2020 Fusion.exe", 11001);
                FixBrowserVersion_Internal("HKEY_LOCAL_MACHINE", "2020 Fusion.exe", 11001);
            }

            private static void FixBrowserVersion_Internal(string root, string appName, int ieVer)
            {
                try
                {
                    Microsoft.Win32.Registry.SetValue(
                        root +
                        @"\Software\Wow6432Node\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION",
                        appName,
                        ieVer,
                        RegistryValueKind.DWord);

                    Microsoft.Win32.Registry.SetValue(
                        root + @"\Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION",
                        appName,
                        ieVer,
                        RegistryValueKind.DWord);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
