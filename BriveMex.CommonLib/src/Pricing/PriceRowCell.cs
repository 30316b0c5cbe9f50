/*
 * Models one cell of a price row whose value is either entered or computed from other cells of the
 * same row. Each RequiredCell is a group of cells, and the group is satisfied when any one of its
 * members is calculated. ValueChanged clears the calculated flag on dependents, marks this cell
 * calculated and runs Calculate on the cells that depend on it. Calculate first brings unsatisfied
 * prerequisite groups up to date, then stores its computed value and cascades to its own
 * dependents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Common.Utils.Pricing;
using ZALRIRO.Common.Utils;

namespace BriveMex.CommonLib.Pricing;

public class PriceRowCell : GenericPriceCellValue<double?>
{
    private readonly PriceRow _priceRow;

    private readonly Func<double?> _calculateValue;

    private readonly string _name;

    /// <summary>
    /// When true, IsCalculated always reads true and its setter does nothing, so the cell never
    /// becomes stale.
    /// </summary>
    private readonly bool _alwaysCalculated;

    private bool _isCalculated;

    public RequiredCell[] RequiredCells { get; private set; }

    /// <summary>
    /// True when every required group has at least one calculated member; an empty RequiredCells
    /// array makes this true.
    /// </summary>
    public bool CanBeCalculated => RequiredCells.All((RequiredCell x) => x.AnyRequiredCells.Any((PriceRowCell y) => y.IsCalculated));

    public bool CanBeCalculatedRecursive => CanBeCalculatedWithout(new HashSet<PriceRowCell>());

    /// <summary>
    /// The cells on the path walked so far don't count, so a cycle of cells that wait for each
    /// other (Total and SaleDiscountPercent) ends the walk instead of recursing without end.
    /// </summary>
    private bool CanBeCalculatedWithout(HashSet<PriceRowCell> path)
    {
        if (!path.Add(this))
        {
            return false;
        }
        bool result = RequiredCells.All((RequiredCell x) => x.AnyRequiredCells.Any((PriceRowCell y) => y.IsCalculated || y.CanBeCalculatedWithout(path)));
        path.Remove(this);
        return result;
    }

    public bool IsCalculated
    {
        get
        {
            if (!_alwaysCalculated)
            {
                return _isCalculated;
            }
            return true;
        }
        private set
        {
            if (!_alwaysCalculated)
            {
                bool isCalculated = _isCalculated;
                _isCalculated = value;
                // Only a change from true to false cascades, and only to cells holding a strong
                // requirement that causes recalculation. A dependent that is already false stops
                // the walk there.
                if (isCalculated && !value)
                {
                    _priceRow.AllCells.Where((PriceRowCell x) => x.RequiredCells.Where((RequiredCell y) => y.StrongRef && y.CausesRecalculation).SelectMany((RequiredCell y) => y.AnyRequiredCells).Contains(this)).ForEach(delegate(PriceRowCell x)
                    {
                        x.IsCalculated = value;
                    });
                }
            }
        }
    }

    /// <summary>
    /// Rebuilt on each access by scanning every cell in the row for a requirement that lists this
    /// one, whatever that requirement's flags.
    /// </summary>
    public PriceRowCell[] RequiredForCells => _priceRow.AllCells.Where((PriceRowCell x) => x.RequiredCells.SelectMany((RequiredCell y) => y.AnyRequiredCells).Contains(this)).ToArray();

    public override double? Value
    {
        get
        {
            return base.Value;
        }
        set
        {
            base.Value = value;
            // Every assignment marks the cell calculated, including the one made by Calculate.
            IsCalculated = true;
        }
    }

    public PriceRowCell(PriceRow priceRow, string name, Func<double?> calculateValue, Func<double?> getter, Action<double?> setter, Func<bool> isReadOnlyFunc = null, Func<bool> showResetToDefaultButtonFunc = null, ICommand resetToDefaultCommand = null, bool alwaysCalculated = false)
        : base(getter, setter, isReadOnlyFunc, showResetToDefaultButtonFunc, resetToDefaultCommand)
    {
        _priceRow = priceRow;
        _name = name;
        _calculateValue = calculateValue;
        RequiredCells = new RequiredCell[0];
        _alwaysCalculated = alwaysCalculated;
    }

    public void SetRequiredCells(params RequiredCell[] requiredCells)
    {
        RequiredCells = requiredCells;
    }

    public void ValueChanged()
    {
        // This clears every dependent with a requirement that causes recalculation, whether the
        // reference is strong or not.
        _priceRow.AllCells.Where((PriceRowCell x) => x.RequiredCells.Where((RequiredCell y) => y.CausesRecalculation).SelectMany((RequiredCell y) => y.AnyRequiredCells).Contains(this)).ForEach(delegate(PriceRowCell x)
        {
            x.IsCalculated = false;
        });
        // Set before dependents run, so their Calculate sees this cell as a satisfied
        // prerequisite.
        IsCalculated = true;
        RequiredForCells.ForEach(delegate(PriceRowCell x)
        {
            x.Calculate();
        });
    }

    public void Calculate()
    {
        if (!IsCalculated)
        {
            // Only groups with no calculated member need work. A member that can be calculated
            // from current inputs is preferred, then one that can be reached through a chain of
            // calculations. If neither exists, _calculateValue still runs.
            foreach (RequiredCell requiredCell in RequiredCells.Where((RequiredCell x) => x.AnyRequiredCells.All((PriceRowCell y) => !y.IsCalculated)))
            {
                PriceRowCell priceRowCell = requiredCell.AnyRequiredCells.FirstOrDefault((PriceRowCell x) => x.CanBeCalculated);
                if (priceRowCell != null)
                {
                    priceRowCell.Calculate();
                    continue;
                }
                priceRowCell = requiredCell.AnyRequiredCells.FirstOrDefault((PriceRowCell x) => x.CanBeCalculatedRecursive);
                if (priceRowCell != null)
                {
                    priceRowCell.Calculate();
                }
            }
            Value = _calculateValue();
            IsCalculated = true;
            // A dependent that is already calculated returns at once.
            RequiredForCells.ForEach(delegate(PriceRowCell x)
            {
                x.Calculate();
            });
        }
    }

    public override string ToString()
    {
        return $"{_name}: {Value}";
    }
}
