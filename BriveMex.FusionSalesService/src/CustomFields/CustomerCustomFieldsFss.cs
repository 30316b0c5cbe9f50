using BriveMex.DataModel.Helpers;

namespace BriveMex.FusionSalesService.CustomFields
{
    /// <summary>
    /// The customer's custom fields that the sales service transfer reads, each read from the field
    /// whose key is the property's name. A field that is not defined reads as 0.
    /// </summary>
    public class CustomerCustomFieldsFss
    {
        readonly CustomFieldContainer _container;

        public CustomerCustomFieldsFss(CustomFieldContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// The customer's number in the sales service.
        /// </summary>
        public int ReferenceId => _container.GetValue<int>();
    }
}
