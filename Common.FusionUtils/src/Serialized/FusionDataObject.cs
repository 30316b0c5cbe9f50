namespace Common.FusionUtils.Serialized;

using System;
using System.Xml.Serialization;
using Common.Utils;

/// <summary>
/// Class to serialized a Fusion status for cross-application operations.
/// </summary>
[Serializable]
[XmlRoot("FusionData", IsNullable = false)]
public class FusionDataObject : SerializableXmlObject<FusionDataObject>
{
    /// <summary>
    /// Empty constructor used for serializer
    /// </summary>
    public FusionDataObject()
    {
    }

    public FusionDataObject(FusionStatus status)
    {
        this.Status = status;
    }

    /// <summary>
    /// Gets or sets the status.
    /// </summary>
    [XmlAttribute]
    public FusionStatus Status { get; set; }
}
