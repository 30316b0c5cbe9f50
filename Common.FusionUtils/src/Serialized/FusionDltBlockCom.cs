namespace Common.FusionUtils.Serialized;

using System.Collections.Generic;
using System.Xml.Serialization;
using Fusion.Scripting;

/// <summary>
/// A DLT block (a style): the chosen entry and colours of each DLT type.
/// </summary>
[XmlType("FusionDltBlock")]
public class FusionDltBlockCom
{
    public FusionDltBlockCom()
    {
        this.DltTypes = new List<FusionDltTypeCom>();
    }

    public FusionDltBlockCom(DLTBlock dltBlock, int order)
        : this()
    {
        this.Name = dltBlock.Name;
        this.Order = order;
        for (int i = 1; i <= dltBlock.CountDLTEntries(); i++)
        {
            var dltEntry = dltBlock.GetDLTEntry(dltBlock.GetNthDLTTypeID(i));
            if (dltEntry != null)
            {
                this.DltTypes.Add(new FusionDltTypeCom(dltBlock, dltEntry, order));
            }
        }
    }

    /// <summary>
    /// Gets or sets the block's name.
    /// </summary>
    [XmlAttribute]
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the block's 0-based position among its catalogue's blocks.
    /// </summary>
    [XmlAttribute]
    public int Order { get; set; }

    /// <summary>
    /// Gets or sets the chosen values.
    /// </summary>
    [XmlElement("DltType")]
    public List<FusionDltTypeCom> DltTypes { get; set; }
}
