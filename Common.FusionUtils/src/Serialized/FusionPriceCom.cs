namespace Common.FusionUtils.Serialized;

using System.Xml.Serialization;

/// <summary>
/// The prices of a unit as Fusion gives them.
/// </summary>
[XmlType("FusionPrice")]
public class FusionPriceCom
{
    public FusionPriceCom()
    {
    }

    [XmlAttribute]
    public decimal VAT { get; set; }

    [XmlAttribute]
    public decimal Basic { get; set; }

    [XmlAttribute]
    public decimal Retail { get; set; }

    [XmlAttribute]
    public decimal Trade { get; set; }

    [XmlAttribute]
    public decimal SurchargePrice { get; set; }
}
