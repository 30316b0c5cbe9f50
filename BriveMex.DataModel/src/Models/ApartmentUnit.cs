using Common.DataModel;
using BriveMex.DataModel.Entities;
using System.Collections.Generic;
using System.Linq;

namespace BriveMex.DataModel.Models
{
  public class ApartmentUnit
  {
    public ApartmentDesign ApartmentDesign { get; }
    public Unit Unit { get; }

    public ApartmentUnit(ApartmentDesign apartmentDesign, Unit unit)
    {
      this.ApartmentDesign = apartmentDesign;
      this.Unit = unit;
    }

    // Formt eine Sammlung von Wohneinheiten in eine aggregierte Liste zusammen.
    // Wohneinheiten mit denselben Attributen (Einheitentyp, Bestellnummer, Breite, Höhe, Länge, Stil, Beschreibung und Wohnung)
    // werden zusammengefasst; die erste Einheit jeder Gruppe erhält die Summe der Mengen als TotalAmount.
    public static List<ApartmentUnit> FormGroup(IEnumerable<ApartmentUnit> units)
    {
      // ApartmentId is part of the key, so identical units in different apartments stay in
      // separate groups.
      var grouped = units
        .GroupBy(x => (x.Unit.UnitTypeId, x.Unit.OrderCode, x.Unit.Width, x.Unit.Height, x.Unit.Length, x.Unit.StyleId, x.Unit.Description, x.ApartmentDesign.ApartmentId))
        .Select(x => (x.Sum(y => y.Unit.Amount), x.First()))
        .ToList();
      var _echtUnits = new List<ApartmentUnit>();

      foreach (var unit in grouped)
      {
        // The first unit is reused, not copied, so the caller's Unit gets TotalAmount and the
        // others are dropped. Amounts 2 and 3 give one unit with TotalAmount 5.
        var _echtUnit = unit.Item2;
        _echtUnit.Unit.TotalAmount = unit.Item1;
        _echtUnits.Add(_echtUnit);
      }

      return _echtUnits;
    }
  }
}
