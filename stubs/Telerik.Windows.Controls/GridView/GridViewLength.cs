// Stand-in for Telerik UI for WPF's GridViewLength (a grid column's width), which no registry here serves.
using System;
using System.ComponentModel;
using System.Globalization;

namespace Telerik.Windows.Controls
{
    public enum GridViewLengthUnitType
    {
        Auto,
        Pixel,
        SizeToCells,
        SizeToHeader,
        Star
    }

    /// <summary>A column width: pixels, a star share, or automatic.</summary>
    [TypeConverter(typeof(GridViewLengthConverter))]
    public struct GridViewLength : IEquatable<GridViewLength>
    {
        public GridViewLength(double value) : this(value, GridViewLengthUnitType.Pixel)
        {
        }

        public GridViewLength(double value, GridViewLengthUnitType unitType)
        {
            Value = value;
            UnitType = unitType;
        }

        public static GridViewLength Auto => new GridViewLength(1.0, GridViewLengthUnitType.Auto);

        public double Value { get; }

        public GridViewLengthUnitType UnitType { get; }

        public bool IsAbsolute => UnitType == GridViewLengthUnitType.Pixel;

        public bool IsStar => UnitType == GridViewLengthUnitType.Star;

        public bool IsAuto => UnitType == GridViewLengthUnitType.Auto;

        public static implicit operator GridViewLength(double value) => new GridViewLength(value);

        public bool Equals(GridViewLength other) => Value.Equals(other.Value) && UnitType == other.UnitType;

        public override bool Equals(object obj) => obj is GridViewLength other && Equals(other);

        public override int GetHashCode() => Value.GetHashCode() ^ (int)UnitType;

        public static bool operator ==(GridViewLength a, GridViewLength b) => a.Equals(b);

        public static bool operator !=(GridViewLength a, GridViewLength b) => !a.Equals(b);

        public override string ToString()
        {
            switch (UnitType)
            {
                case GridViewLengthUnitType.Auto: return "Auto";
                case GridViewLengthUnitType.SizeToCells: return "SizeToCells";
                case GridViewLengthUnitType.SizeToHeader: return "SizeToHeader";
                case GridViewLengthUnitType.Star: return Value == 1.0 ? "*" : Value.ToString(CultureInfo.InvariantCulture) + "*";
                default: return Value.ToString(CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>Reads a GridViewLength from a number or from "Auto", "*", "2*", "SizeToCells", "SizeToHeader".</summary>
    public class GridViewLengthConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || sourceType == typeof(double) || sourceType == typeof(int) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            switch (value)
            {
                case double d: return new GridViewLength(d);
                case int i: return new GridViewLength(i);
                case string s:
                    s = s.Trim();
                    if (string.Equals(s, "Auto", StringComparison.OrdinalIgnoreCase))
                        return GridViewLength.Auto;
                    if (string.Equals(s, "SizeToCells", StringComparison.OrdinalIgnoreCase))
                        return new GridViewLength(1.0, GridViewLengthUnitType.SizeToCells);
                    if (string.Equals(s, "SizeToHeader", StringComparison.OrdinalIgnoreCase))
                        return new GridViewLength(1.0, GridViewLengthUnitType.SizeToHeader);
                    if (s.EndsWith("*", StringComparison.Ordinal))
                    {
                        var share = s.Substring(0, s.Length - 1);
                        return new GridViewLength(share.Length == 0 ? 1.0 : double.Parse(share, CultureInfo.InvariantCulture), GridViewLengthUnitType.Star);
                    }
                    return new GridViewLength(double.Parse(s, CultureInfo.InvariantCulture));
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
