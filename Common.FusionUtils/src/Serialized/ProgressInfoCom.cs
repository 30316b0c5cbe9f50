namespace Common.FusionUtils.Serialized;

using System;
using System.Xml.Serialization;
using Common.Utils;

/// <summary>
/// Class to serialized ProgressInfo for cross-application operations.
/// </summary>
[Serializable]
[XmlRoot("ProgressInfo", IsNullable = false)]
public class ProgressInfoCom : SerializableXmlObject<ProgressInfoCom>
{
    /// <summary>
    /// Empty constructor used for serializer
    /// </summary>
    public ProgressInfoCom()
    {
    }

    /// <summary>
    /// Gets or sets the count.
    /// </summary>
    [XmlAttribute]
    public int CurrentCount { get; set; }

    /// <summary>
    /// Gets or sets the count.
    /// </summary>
    [XmlAttribute]
    public int TotalCount { get; set; }

    /// <summary>
    /// Gets or sets the percentage.
    /// </summary>
    [XmlAttribute]
    public double Percent { get; set; }

    /// <summary>
    /// Gets or sets the title.
    /// </summary>
    [XmlAttribute]
    public string Title { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is finished.
    /// </summary>
    [XmlAttribute]
    public bool IsFinished { get; set; }
}
