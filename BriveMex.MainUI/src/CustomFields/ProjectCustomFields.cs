using Common.DataModel.Interfaces;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;

namespace BriveMex.MainUI.CustomFields
{
    /// <summary>
    /// A project's custom fields with the ones the program itself reads as properties, each read
    /// from the field whose key is the property's name. A project without such a field gives the
    /// type's default (0).
    /// </summary>
    public class ProjectCustomFields : CustomFieldContainer
    {
        public ProjectCustomFields(Project entity, IDataContext context, bool manualSaving) : base(entity, context, manualSaving)
        {
        }

        /// <summary>
        /// The volume (m³) one delivery container holds; 0 or less turns the check off.
        /// </summary>
        public double ContainerSize => GetValue<double>();
    }
}
