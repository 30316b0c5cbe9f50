/*
 * Names the price cells a calculation requires, with flags for strong reference and recalculation;
 * the single-cell constructor wraps its cell in a one-element array.
 */
namespace BriveMex.CommonLib.Pricing
{
    public class RequiredCell
    {
        public PriceRowCell[] AnyRequiredCells { get; }
        public bool StrongRef { get; }
        public bool CausesRecalculation { get; }

        public RequiredCell(PriceRowCell[] anyRequiredCells, bool strongRef = true,
            bool causesRecalculation = true)
        {
            // The array reference is kept as given, not copied.
            AnyRequiredCells = anyRequiredCells;
            StrongRef = strongRef;
            CausesRecalculation = causesRecalculation;
        }

        public RequiredCell(PriceRowCell requiredCell, bool strongRef = true, bool causesRecalculation = true) : this(
            new[] { requiredCell }, strongRef, causesRecalculation)
        {
        }
    }
}
