namespace Common.FusionUtils.Serialized;

using BriveMex.DataModel.Models;
using Common.Utils;
using Fusion.Scripting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

[XmlType("FusionUnit")]
public class FusionUnitCom
{
    /// <summary>
    /// SubUnits is created up front so the recursive constructor can Add without a null check.
    /// </summary>
    public FusionUnitCom()
    {
        this.SubUnits = new List<FusionUnitCom>();
    }

    /// <summary>
    /// Gets or sets the object reference.
    /// </summary>
    [XmlAttribute]
    public int ObjectRef { get; set; }

    /// <summary>
    /// Gets or sets the order code.
    /// </summary>
    [XmlAttribute]
    public string OrderCode { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    [XmlAttribute]
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    [XmlAttribute]
    public string Description { get; set; }

    /// <summary>
    /// Gets or sets the human readable representation of the complete set of DLT selections of this object..
    /// </summary>
    [XmlAttribute]
    public string Index { get; set; }

    /// <summary>
    /// Gets or sets the quantity.
    /// </summary>
    [XmlAttribute]
    public int Qty { get; set; }

    /// <summary>
    /// Gets or sets the handedness.
    /// </summary>
    [XmlAttribute]
    public string Handedness { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is graphic.
    /// </summary>
    [XmlAttribute]
    public bool IsGraphic { get; set; }

    /// <summary>
    /// Gets or sets the type of the primary.
    /// </summary>
    [XmlAttribute]
    public int PrimaryType { get; set; }

    /// <summary>
    /// Gets or sets the type of the secondary.
    /// </summary>
    [XmlAttribute]
    public int SecondaryType { get; set; }

    /// <summary>
    /// Gets or sets the dimensions.
    /// </summary>
    [XmlElement]
    public DimensionsCom Dimensions { get; set; }

    /// <summary>
    /// Gets or sets the object position
    /// </summary>
    [XmlElement]
    public DimensionsCom Coordinates { get; set; }

    /// <summary>
    /// Gets or sets the orientation.
    /// </summary>
    [XmlElement]
    public DimensionsCom Orientation { get; set; }

    /// <summary>
    /// Gets or sets the prices.
    /// </summary>
    [XmlElement]
    public FusionPriceCom Prices { get; set; }

    /// <summary>
    /// Gets or sets the sub units.
    /// </summary>
    [XmlElement]
    public List<FusionUnitCom> SubUnits { get; set; }

    /// <summary>
    /// Gets or sets the catref.
    /// </summary>
    [XmlElement]
    public FusionCatRefCom CatRef { get; set; }

    /// <summary>
    /// Gets or sets the DLT block.
    /// </summary>
    /// <value>
    /// The DLT block.
    /// </value>
    [XmlElement]
    public FusionDltBlockCom DltBlock { get; set; }

    /// <summary>
    /// Gets or sets the report category.
    /// </summary>
    [XmlElement]
    public ReportCategory ReportCategory { get; set; }

    [XmlElement]
    public int AnnotationNumber { get; set; }

    /// <summary>
    /// Preconditions: catRefDictionary must hold the object's catalogue unique id, or the
    /// dictionary lookup throws KeyNotFoundException. The same catref is then indexed by the
    /// object's DLT block name.
    /// </summary>
    public FusionUnitCom(RoomObj roomObject, Dictionary<int, FusionCatRefCom> catRefDictionary)
        : this()
    {
        this.ObjectRef = roomObject.ObjectRef;
        this.OrderCode = roomObject.OrderCode;
        this.Name = roomObject.UnitName;
        this.Description = roomObject.Description;
        var objctRef = roomObject.GetObjectsCatRef();
        this.CatRef = catRefDictionary[objctRef.CatUniqueId];
        this.Index = roomObject.ObjectLinkIndex;
        this.Qty = roomObject.ObjectQuantity;
        this.Handedness = roomObject.GetObjectHanding();
        var isGraphicItem = roomObject.IsGraphicItem();
        this.PrimaryType = roomObject.PrimaryTypeRef;
        this.SecondaryType = roomObject.SecondaryTypeRef;
        // Casting through byte keeps only the low 8 bits in the default unchecked context, so 258
        // would become 2.
        this.ReportCategory = (ReportCategory)(byte)roomObject.ReportCategory;
        int annotationNumber;
        // An annotation that is empty, null or not an integer leaves AnnotationNumber at 0.
        if (int.TryParse(roomObject.Annotation, out annotationNumber))
        {
            AnnotationNumber = annotationNumber;
        }
        var dltBlockObj = roomObject.GetObjectDLTBlockObj();
        // The block is taken from the shared catref rather than built per unit. The pruning in
        // FusionUnitsCom matches units' blocks against catRef.DltBlocks.
        this.DltBlock = catRefDictionary[objctRef.CatUniqueId][dltBlockObj.Name];
        // Dimensions.
        Distance width = new Distance(), length = new Distance(), height = new Distance();
        roomObject.GetSizes(ref width, ref length, ref height);
        bool isFixedDims = roomObject.IsFixedDims();
        this.Dimensions = new DimensionsCom(width.Value, length.Value, height.Value, isFixedDims, true);
        // Position.
        Distance x = new Distance(), y = new Distance(), z = new Distance();
        roomObject.GetObjectPos(ref x, ref y, ref z);
        this.Coordinates = new DimensionsCom(x.Value, y.Value, z.Value, false, false);
        // Orientation.
        double xOrientation = 0, yOrientation = 0, zOrientation = 0;
        roomObject.GetObjectOrientation(ref xOrientation, ref yOrientation, ref zOrientation);
        this.Orientation = new DimensionsCom(xOrientation, yOrientation, zOrientation, false, false);
        // Prices.
        this.Prices = new FusionPriceCom();
        this.Prices.VAT = (decimal)roomObject.VAT;
        this.Prices.Basic = (decimal)roomObject.BasicPrice;
        this.Prices.Retail = (decimal)roomObject.RetailPrice;
        this.Prices.Trade = (decimal)roomObject.TradePrice;
        this.Prices.SurchargePrice = (decimal)roomObject.SurchargePrice;

        // Sub units.
        if (roomObject.CountSubItems() > 0)
        {
            // Sub items are 1-based. The recursion builds the whole tree, and every sub item needs
            // its catref in the same dictionary.
            for (int i = 1; i <= roomObject.CountSubItems(); i++)
            {
                var fusionSubUnitObject = new FusionUnitCom(roomObject.GetNthSubItem(i), catRefDictionary);
                this.SubUnits.Add(fusionSubUnitObject);
            }
        }
        // This must stay last: IsGraphicUnit reads this.Prices and this.Name, which are set above.
        this.IsGraphic = IsGraphicUnit(roomObject, isGraphicItem);
    }

    /// <summary>
    /// The order of the checks matters. A retail price of 1 or more returns false even for '#' or
    /// '*' names or a graphic flag.
    /// </summary>
    internal bool IsGraphicUnit(Fusion.Scripting.RoomObj roomObj, bool graphicItem)
    {
        // Items with an item number are items that have a pro formula.
        // These are never graphics, unless the price is less than 1, because you can't have a contents formulae at 0 cost.
        decimal traAbsPrice = decimal.Zero;
        if (this.Prices != null)
        {
            // Abs lets a negative retail price such as -5 count as priced. A price of 0.50 falls
            // through to the later checks.
            traAbsPrice = Math.Abs(this.Prices.Retail);
        }
        if (traAbsPrice >= decimal.One)
        {
            return false;
        }

        // Check if it has a # in the item number.
        if(Name.StartsWith("#"))
        {
            return true;
        }

        //Artifical items e.g. Optional Lighting should also  be treated as if they are graphics items.
        //As we cannot work out if they are quotable, you could get unexpected results.
        if (Name.StartsWith("*"))
        {
            return true;
        }

        //If we have now been marked as graphics, then we can stop here.
        if(graphicItem)
        {
            return true;
        }
        Unit catUnit = roomObj.GetCatUnit();

        // Transient type units are still priceable so skip this similar graphic detection check.
        if ((catUnit?.GetGeneralDataBlock()?.GetGeneralNumValue(1) ?? 0) != 0)
        {
            return false;
        }

        // If it has no price then it might be a graphic.
        {
            List<PriceTableList> curSeriesPriceTbls = new List<PriceTableList>();
            if (catUnit != null)
            {
                int seriesId = roomObj.SeriesID;
                int dateRanges = catUnit.CountDateRanges(seriesId);
                // Only date range id 0 is queried.
                List<PriceTableList> priceTablesInDateRange = this.GetPriceTablesInDateRange(catUnit, seriesId, 0);
                for (int iDR = 1; iDR <= priceTablesInDateRange.Count(); iDR++)
                {
                    curSeriesPriceTbls.Add(priceTablesInDateRange[iDR - 1]);
                }
            }

            // No price tables means it is a graphic.
            if (curSeriesPriceTbls.Count == 0)
            {
                return true;
            }
        }

        return false;
    }

    private List<PriceTableList> GetPriceTablesInDateRange(Unit catUnit, int seriesID, int dateRangeID)
    {
        PriceTableList curPriceTables;
        // Loop over each valid price stage type object.
        List<PriceTableList> priceTableLists = new List<PriceTableList>();
        // Every stage and table type pair is tried. Only non-empty lists are kept, so an empty
        // result means no pair had tables.
        foreach (EPriceStageType ePriceStageType in Enum.GetValues(typeof(EPriceStageType)))
        {
            // Loop over each valid price table type object.
            foreach (EPriceTableType ePriceTableType in Enum.GetValues(typeof(EPriceTableType)))
            {
                // Get price tables in the range.
                curPriceTables = catUnit.GetPriceTables(seriesID, ePriceTableType, ePriceStageType, dateRangeID);
                if (curPriceTables.Count() > 0)
                {
                    priceTableLists.Add(curPriceTables);
                }
            }
        }
        return priceTableLists;
    }
}

/// <summary>
/// Class to serialized CPLFXml for cross-application operations.
/// </summary>
[Serializable]
[XmlRoot("FusionUnits", IsNullable = false)]
public class FusionUnitsCom : SerializableXmlObject<FusionUnitsCom>
{
    public FusionUnitsCom()
    {
        this.Units = new List<FusionUnitCom>();
        this.GeneralTexts = new List<FusionGeneralTextCom>();
        this.CatRefs = new List<FusionCatRefCom>();
    }

    /// <summary>
    /// Gets or sets the DesignId of the room.
    /// </summary>
    [XmlAttribute]
    public int DesignId { get; set; }

    /// <summary>
    /// Gets or sets the room name.
    /// </summary>
    [XmlAttribute]
    public string RoomName { get; set; }

    /// <summary>
    /// Gets or sets the room file.
    /// </summary>
    [XmlAttribute]
    public string RoomFile { get; set; }

    /// <summary>
    /// Gets or sets the main catref.
    /// </summary>
    [XmlElement]
    public FusionCatRefCom MainCatRef { get; set; }

    /// <summary>
    /// Gets or sets the DLT default values of the block used in the main catref.
    /// </summary>
    [XmlElement]
    public List<FusionDltTypeCom> DltDefaultValues { get; set; }

    /// <summary>
    /// Gets or sets the general texts (used as properties).
    /// </summary>
    [XmlElement]
    public List<FusionGeneralTextCom> GeneralTexts { get; set; }

    /// <summary>
    /// Gets or sets the units
    /// </summary>
    [XmlElement]
    public List<FusionUnitCom> Units { get; set; }

    /// <summary>
    /// Gets or sets the catrefs.
    /// </summary>
    [XmlElement]
    public List<FusionCatRefCom> CatRefs { get; set; }

    public FusionUnitsCom(Room room, int designId)
        : this()
    {
        this.RoomName = room.RoomTitle;
        this.RoomFile = room.RoomFileSpec;
        this.DesignId = Convert.ToInt32(designId);

        foreach (var catRef in room.GetCatRefs())
        {
            this.CatRefs.Add(new FusionCatRefCom(catRef));
        }
        // ToDictionary throws ArgumentException if two catrefs share a UniqueId.
        var catRefDictionary = this.CatRefs.ToDictionary(x => x.UniqueId, x => x);
        var mainCatRef = room.GetMainCatRef();
        if (mainCatRef != null)
        {

            // The main catref must be among GetCatRefs, or this throws KeyNotFoundException.
            this.MainCatRef = catRefDictionary[mainCatRef.CatUniqueId];
        }
        // General text.
        for (int i = 1; i <= room.CountGeneralText(); i++)
        {
            string title = room.GetNthGeneralTextTitle(i);
            string value = room.GetNthGeneralTextValue(i);

            var generalText = new FusionGeneralTextCom(title, value);
            this.GeneralTexts.Add(generalText);
        }
        // DLT Defaults.
        this.DltDefaultValues = new List<FusionDltTypeCom>();
        DLTBlock defaultDltBlock = room.GetDefaultDLTBlock();
        if (defaultDltBlock != null)
        {
            for (int i = 1; i <= defaultDltBlock.CountDLTEntries(); i++)
            {
                int dltType = defaultDltBlock.GetNthDLTTypeID(i);

                DLTEntry dltEntry = defaultDltBlock.GetDLTEntry(dltType);
                var fusionDltEntry = new FusionDltTypeCom(defaultDltBlock, dltEntry, -1);
                this.DltDefaultValues.Add(fusionDltEntry);
            }
        }
        // Room objects.
        for (int p = 1; p <= room.CountObjects(); p++)
        {
            var roomObject = room.GetNthObject(p);
            // Only visible top-level objects are taken; sub items are reached through their
            // parent's recursion, so none is added twice. Blocks used only by hidden objects are
            // pruned below.
            if (!roomObject.IsSubItem() && roomObject.ObjectsLayerVisibility)
            {
                try
                {
                    var fusionObject = new FusionUnitCom(roomObject, catRefDictionary);
                    this.Units.Add(fusionObject);
                }
                catch
                {
                    throw;
                }
            }
        }
        // Remove DLT Blocks which haven't been used.
        // Sub units are walked at every depth, so a block used only by a nested sub unit stays.
        var usedDltBlocks = new List<FusionDltBlockCom>();
        var unitsToVisit = new Stack<FusionUnitCom>(Units);
        while (unitsToVisit.Count > 0)
        {
            var unit = unitsToVisit.Pop();
            usedDltBlocks.Add(unit.DltBlock);
            unit.SubUnits.ForEach(unitsToVisit.Push);
        }
        usedDltBlocks = usedDltBlocks.Distinct().ToList();
        foreach (var catRef in CatRefs)
        {
            // Walking backwards keeps the indices that are still to be visited valid after a
            // removal.
            for (int i = catRef.DltBlocks.Count - 1; i >= 0; i--)
            {
                var dltBlock = catRef.DltBlocks[i];
                if (!usedDltBlocks.Contains(dltBlock))
                {
                    catRef.DltBlocks.Remove(dltBlock);
                }
            }
        }
    }
}

[XmlType("FusionGeneralText")]
public class FusionGeneralTextCom
{
    public FusionGeneralTextCom()
    {
    }

    public FusionGeneralTextCom(string title, string value)
    {
        this.Title = title;
        this.Value = value;
    }

    /// <summary>
    /// Gets or sets the title.
    /// </summary>
    [XmlAttribute]
    public string Title { get; set; }

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    [XmlAttribute]
    public string Value { get; set; }
}
