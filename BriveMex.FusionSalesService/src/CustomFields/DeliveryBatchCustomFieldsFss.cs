using BriveMex.DataModel.Helpers;

namespace BriveMex.FusionSalesService.CustomFields
{
    /// <summary>
    /// The delivery batch's custom fields that the sales service transfer reads, each read from
    /// the field whose key is the property's name. A field that is not defined reads as false.
    /// </summary>
    public class DeliveryBatchCustomFieldsFss
    {
        readonly CustomFieldContainer _container;

        public DeliveryBatchCustomFieldsFss(CustomFieldContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// The goods go to the dealer's own storage instead of the batch's delivery address.
        /// </summary>
        public bool DeliveryToOwnStorage => _container.GetValue<bool>();
    }
}
