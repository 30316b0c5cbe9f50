/*
 * Supplier type has one member, Default, whose value 0 is also what default(SupplierType) gives.
 */
namespace BriveMex.DataModel.Models
{
    public enum SupplierType
    {
        Default = 0,
    }
}
