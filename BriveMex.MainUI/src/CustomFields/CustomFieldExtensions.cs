/*
 * Adds an extension on Project that wraps the entity and a data context in a new
 * ProjectCustomFields, passing the manual-saving flag through unchanged.
 */
using BriveMex.DataModel.Entities;
using Common.DataModel.Interfaces;

namespace BriveMex.MainUI.CustomFields
{
    public static class CustomFieldExtensions
    {
        public static ProjectCustomFields GetFixedCustomFields(this Project entity, IDataContext context, bool manualSaving = true)
        {
            return new ProjectCustomFields(entity, context, manualSaving);
        }
    }
}
