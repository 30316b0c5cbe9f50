namespace Common.FusionUtils.Serialized;

using System.Collections.Generic;
using System.Xml.Serialization;
using Common.FusionUtils.FusionExtensions;
using Fusion.Scripting;

/// <summary>
/// The entry a DLT block has chosen for one DLT type, with the colours chosen for the entry's
/// linked colours.
/// </summary>
[XmlType("FusionDltType")]
public class FusionDltTypeCom
{
    public FusionDltTypeCom()
    {
        this.Colors = new List<SelectedSelectionValueColorCom>();
    }

    /// <summary>
    /// order is the block's position among its catalogue's blocks, -1 for a block that is not
    /// one of them (the room's default block).
    /// </summary>
    public FusionDltTypeCom(DLTBlock dltBlock, DLTEntry dltEntry, int order)
        : this()
    {
        this.EntryId = dltEntry.EntryID;
        this.EntryName = dltEntry.EntryName;
        this.Order = order;
        // The entry does not name its type: it is the block's type whose chosen entry this is.
        // Entry ids are unique within a catalogue.
        for (int i = 1; i <= dltBlock.CountDLTEntries(); i++)
        {
            int typeId = dltBlock.GetNthDLTTypeID(i);
            if (dltBlock.GetDLTEntry(typeId)?.EntryID == this.EntryId)
            {
                this.TypeId = typeId;
                break;
            }
        }

        foreach (var colorLinkId in dltBlock.GetColorLinkIds(this.TypeId))
        {
            this.Colors.Add(new SelectedSelectionValueColorCom
            {
                ColorLink = new ColorLinkCom { LinkedColorRef = colorLinkId },
                Color = new ColorCom { ColStrRef = dltBlock.GetDLTMaterialID(colorLinkId) }
            });
        }
    }

    /// <summary>
    /// Gets or sets the DLT type id.
    /// </summary>
    [XmlAttribute]
    public int TypeId { get; set; }

    /// <summary>
    /// Gets or sets the chosen entry id.
    /// </summary>
    [XmlAttribute]
    public int EntryId { get; set; }

    /// <summary>
    /// Gets or sets the chosen entry's name.
    /// </summary>
    [XmlAttribute]
    public string EntryName { get; set; }

    /// <summary>
    /// Gets or sets the position of the block among its catalogue's blocks, -1 for none.
    /// </summary>
    [XmlAttribute]
    public int Order { get; set; }

    /// <summary>
    /// Gets or sets the colour chosen for each linked colour of the entry.
    /// </summary>
    [XmlElement("Color")]
    public List<SelectedSelectionValueColorCom> Colors { get; set; }
}
