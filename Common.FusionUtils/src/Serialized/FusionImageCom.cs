namespace Common.FusionUtils.Serialized;

using System;
using System.IO;
using System.Xml.Serialization;
using Common.Utils;

/// <summary>
/// Class to serialized CPLFImage for cross-application operations.
/// </summary>
[Serializable]
[XmlRoot("Image", IsNullable=false)]
public class FusionImageCom : SerializableXmlObject<FusionImageCom>
{
    /// <summary>
    /// Empty constructor used for serializer
    /// </summary>
    public FusionImageCom()
    {
    }

    /// <summary>
    /// Full constructor.
    /// </summary>
    /// <param name="room">
    /// Room to which the image belongs
    /// </param>
    /// <param name="file">
    /// File location where to store the bytes from.
    /// </param>
    /// <param name="designId">
    /// Design Id the image belongs to.
    /// </param>
    /// <param name="namedView">
    /// Full path of the named view or null if no named view is specified
    /// </param>
    public FusionImageCom(Fusion.Scripting.Room room, string file, string designId, string namedView = null)
    {
        this.RoomFile = room.RoomFileSpec;
        this.FileFullPath = file;
        // The whole file is read into memory here, so later changes to the file do not reach this
        // object. A missing file throws at construction.
        this.Bytes = File.ReadAllBytes(file);
        // Convert.ToInt32 turns a null id into 0 and throws FormatException on non-numeric text.
        this.DesignId = Convert.ToInt32(designId);
        this.NamedView = namedView;
    }

    /// <summary>
    /// Gets or sets the full path of the image.
    /// </summary>
    [XmlAttribute]
    public string FileFullPath { get; set; }

    /// <summary>
    /// Gets or sets the room to which the image belongs.
    /// </summary>
    [XmlAttribute]
    public string RoomFile { get; set; }

    /// <summary>
    /// Gets or sets the design id.
    /// </summary>
    [XmlAttribute]
    public int DesignId { get; set; }

    /// <summary>
    /// Gets or sets the bytes.
    /// </summary>
    [XmlAttribute]
    public byte[] Bytes { get; set; }

    /// <summary>
    /// Gets or sets the name of the named view.
    /// </summary>
    [XmlAttribute]
    public string NamedView { get; set; }

}
