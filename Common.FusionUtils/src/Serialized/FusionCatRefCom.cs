namespace Common.FusionUtils.Serialized;

using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Common.FusionUtils.FusionExtensions;
using Fusion.Scripting;

/// <summary>
/// A catalogue used in a room, with the room's DLT blocks (styles) of it in catalogue order.
/// </summary>
[XmlType("FusionCatRef")]
public class FusionCatRefCom
{
    public FusionCatRefCom()
    {
        this.DltBlocks = new List<FusionDltBlockCom>();
    }

    public FusionCatRefCom(CatRef catRef)
        : this()
    {
        this.UniqueId = catRef.CatUniqueId;
        this.LocalId = catRef.LocalCatId;
        this.Name = catRef.CatName;
        var dltBlocks = catRef.GetDltBlocks();
        // The order is the block's 0-based position, the index styles are matched by.
        for (int i = 0; i < dltBlocks.Count; i++)
        {
            this.DltBlocks.Add(new FusionDltBlockCom(dltBlocks[i], i));
        }
    }

    /// <summary>
    /// Gets or sets the catalogue's unique id.
    /// </summary>
    [XmlAttribute]
    public int UniqueId { get; set; }

    /// <summary>
    /// Gets or sets the catalogue's id in the room.
    /// </summary>
    [XmlAttribute]
    public int LocalId { get; set; }

    /// <summary>
    /// Gets or sets the catalogue's name.
    /// </summary>
    [XmlAttribute]
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the DLT blocks.
    /// </summary>
    [XmlElement("DltBlock")]
    public List<FusionDltBlockCom> DltBlocks { get; set; }

    /// <summary>
    /// The DLT block of the given name; throws KeyNotFoundException when there is none.
    /// </summary>
    public FusionDltBlockCom this[string dltBlockName]
    {
        get
        {
            return this.DltBlocks.FirstOrDefault(x => x.Name == dltBlockName)
                ?? throw new KeyNotFoundException($"No DLT block \"{dltBlockName}\" in catalogue {this.UniqueId}");
        }
    }
}
