using Common.DataModel.Interfaces;
using BriveMex.DataModel.Entities;

namespace BriveMex.FusionSalesService.CustomFields
{
    /// <summary>
    /// The custom fields of the sales service transfer, read from the entity's stored values.
    /// </summary>
    public static class CustomFieldsFssExtensions
    {
        public static DeliveryBatchCustomFieldsFss GetCustomFieldsFss(this DeliveryBatch deliveryBatch, IDataContext context)
        {
            return new DeliveryBatchCustomFieldsFss(deliveryBatch.GetCustomFields(context));
        }

        public static CustomerCustomFieldsFss GetCustomFieldsFss(this Customer customer, IDataContext context)
        {
            return new CustomerCustomFieldsFss(customer.GetCustomFields(context));
        }
    }
}
