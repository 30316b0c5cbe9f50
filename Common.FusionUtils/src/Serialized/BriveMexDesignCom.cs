namespace Common.FusionUtils.Serialized;

using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Common.Utils;

/// <summary>
/// Class to send BriveMex design for cross-application operations.
/// </summary>
[Serializable]
[XmlRoot("BriveMexDesign", IsNullable = false)]
public class BriveMexDesignCom
{
    public BriveMexDesignCom()
    {
    }

    /// <summary>
    /// Only use for internal operation in BriveMex
    /// </summary>
    [XmlElement(IsNullable = true)]
    public SerializableDictionary<int, SerializableDictionary<SelectedSelectionValueCom, List<SelectedSelectionValueCom>>> 
        CataloguesDictionary { get; set; }

    /// <summary>
    /// Gets or sets the style information.
    /// </summary>
    [XmlElement(IsNullable = true)]
    public List<StyleCom> Styles { get; set; }

}

[XmlType("Style")]
public class StyleCom
{
    public StyleCom()
    {
    }

    /// <summary>
    /// Gets or sets the index.
    /// </summary>
    [XmlAttribute]
    public int Order { get; set; }

    /// <summary>
    /// Gets or sets the name of the catalogue.
    /// </summary>
    [XmlAttribute]
    public string CatalogueName { get; set; }

    /// <summary>
    /// Gets or sets the catalogue id.
    /// </summary>
    [XmlAttribute]
    public int CatalogueId { get; set; }

    /// <summary>
    /// Gets or sets the values.
    /// </summary>
    [XmlElement]
    public List<SelectedSelectionValueCom> SelectedSelectionValues { get; set; }
}

/// <summary>
/// Instances are used as dictionary keys in CataloguesDictionary. Equality and hash both come down
/// to Value.DltEntryId, so two selections with the same entry id but different ValueId or Colors
/// are the same key.
/// </summary>
[XmlType("SelectedSelectionValue")]
public class SelectedSelectionValueCom
{
    public SelectedSelectionValueCom()
    {
    }

    // Don't change as it is used for dictionary keys.

    /// <summary>
    /// Gets or sets the selection value used only by BriveMex.
    /// </summary>
    /// <value>
    /// The selection value id.
    /// </value>
    [XmlAttribute]
    public string ValueId { get; set; }

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    [XmlElement]
    public SelectionValueCom Value { get; set; }

    [XmlElement]
    public List<SelectedSelectionValueColorCom> Colors { get; set; }

    public override bool Equals(object obj)
    {
        var other = obj as SelectedSelectionValueCom;
        if (other == null)
        {
            return false;
        }
        // This instance must have a non-null Value or this throws NullReferenceException. When
        // only the other's Value is null, the result is false.
        return Value.Equals(other.Value);
    }

    public override int GetHashCode()
    {
        // Kept in step with Equals: both use only DltEntryId, so equal instances always hash
        // alike. A null Value throws here too.
        return Value.DltEntryId.GetHashCode();
    }
}

[XmlType("SelectionValue")]
public class SelectionValueCom
{
    public SelectionValueCom()
    {
    }

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    [XmlAttribute]
    public string Value { get; set; }

    /// <summary>
    /// Gets or sets the fixed price.
    /// </summary>
    [XmlAttribute]
    public string FixedPrice { get; set; }

    /// <summary>
    /// Gets or sets the name of the price group.
    /// </summary>
    [XmlAttribute]
    public string PriceGroupName { get; set; }

    /// <summary>
    /// Gets or sets the name of the group.
    /// </summary>
    /// <remarks>The name of the group is the name of the group that the  value is in e.g. Option or Finish</remarks>
    [XmlElement]
    public SelectionTypeCom SelectionType { get; set; }

    /// <summary>
    /// Gets or sets the DLT entry id.
    /// </summary>
    [XmlElement]
    public int DltEntryId { get; set; }

    /// <summary>
    /// Identity is DltEntryId alone; Value, FixedPrice, PriceGroupName and SelectionType are
    /// ignored. For example, two values with DltEntryId 12 and different fixed prices compare
    /// equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        // A null argument fails the type test and gives false.
        if (!(obj is SelectionValueCom))
        {
            return false;
        }

        return this.DltEntryId.Equals(((SelectionValueCom)obj).DltEntryId);
    }

    public override int GetHashCode()
    {
        return DltEntryId.GetHashCode();
    }

}

/// <summary>
/// ColorLink and Color carry no Xml attributes, so XmlSerializer writes them as child elements
/// named after the properties.
/// </summary>
[XmlType("SelectedSelectionValueColor")]
public class SelectedSelectionValueColorCom
{
    public SelectedSelectionValueColorCom()
    {
    }

    /// <summary>
    /// Gets or sets the colour link.
    /// </summary>
    public virtual ColorLinkCom ColorLink { get; set; }

    /// <summary>
    /// Gets or sets the colour.
    /// </summary>
    public virtual ColorCom Color { get; set; }
}

[XmlType("Color")]
public class ColorCom
{
    public ColorCom()
    {
    }

    /// <summary>
    /// Gets or sets the col str reference.
    /// </summary>
    /// <value>
    /// The col string reference.
    /// </value>
    [XmlAttribute]
    public int ColStrRef { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    [XmlAttribute]
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the red.
    /// </summary>
    [XmlAttribute]
    public byte Red { get; set; }

    /// <summary>
    /// Gets or sets the green.
    /// </summary>
    [XmlAttribute]
    public byte Green { get; set; }

    /// <summary>
    /// Gets or sets the blue.
    /// </summary>
    [XmlAttribute]
    public byte Blue { get; set; }
}

[XmlType("ColorLink")]
public class ColorLinkCom
{
    public ColorLinkCom()
    {
    }

    /// <summary>
    /// Gets or sets the linked colour reference.
    /// </summary>
    [XmlAttribute]
    public int LinkedColorRef { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    [XmlAttribute]
    public string Name { get; set; }
}

[XmlType("SelectionTypeCom")]
public class SelectionTypeCom
{
    public SelectionTypeCom()
    {
    }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    [XmlAttribute]
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the sort sequence.
    /// </summary>
    [XmlAttribute]
    public string SortSequence { get; set; }

    /// <summary>
    /// Gets or sets the DLT type id.
    /// </summary>
    [XmlAttribute]
    public int DltTypeId { get; set; }
}
