namespace Common.FusionUtils.Serialized;

using System.Xml.Serialization;

/// <summary>
/// Three values of a unit: its sizes, its position or its orientation.
/// </summary>
[XmlType("Dimensions")]
public class DimensionsCom
{
    /// <summary>
    /// Empty constructor used for serializer
    /// </summary>
    public DimensionsCom()
    {
    }

    public DimensionsCom(double x, double y, double z, bool isFixed, bool isSize)
    {
        this.X = x;
        this.Y = y;
        this.Z = z;
        this.IsFixed = isFixed;
        this.IsSize = isSize;
    }

    /// <summary>
    /// Gets or sets the width, or the x coordinate.
    /// </summary>
    [XmlAttribute]
    public double X { get; set; }

    /// <summary>
    /// Gets or sets the length, or the y coordinate.
    /// </summary>
    [XmlAttribute]
    public double Y { get; set; }

    /// <summary>
    /// Gets or sets the height, or the z coordinate.
    /// </summary>
    [XmlAttribute]
    public double Z { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the sizes are the catalogue's fixed ones.
    /// </summary>
    [XmlAttribute]
    public bool IsFixed { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the values are sizes rather than a position or
    /// an orientation.
    /// </summary>
    [XmlAttribute]
    public bool IsSize { get; set; }
}
