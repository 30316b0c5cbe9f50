// Stand-in for Toolbelt's BuildIndexesFromAnnotations (Toolbelt.EntityFrameworkCore.IndexAttribute), which no registry here serves.
using System.Linq;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Toolbelt.ComponentModel.DataAnnotations.Schema.V5;

namespace Toolbelt.ComponentModel.DataAnnotations
{
    public static class IndexAttributeModelBuilderExtensions
    {
        /// <summary>
        /// Turns the [IndexColumn] attributes of the model's entity properties into EF indexes.
        /// </summary>
        public static void BuildIndexesFromAnnotations(this ModelBuilder modelBuilder)
        {
            foreach (var entityType in modelBuilder.Model.GetEntityTypes().ToList())
            {
                if (entityType.ClrType == null)
                    continue;
                var columns = entityType.GetProperties()
                    .Where(p => p.PropertyInfo != null)
                    .SelectMany(p => p.PropertyInfo.GetCustomAttributes<IndexColumnAttribute>(true).Select(a => (Property: p, Attribute: a)))
                    .ToList();
                foreach (var group in columns.GroupBy(c => c.Attribute.Name ?? "IX_" + c.Property.Name))
                {
                    var ordered = group.OrderBy(c => c.Attribute.Order).ToList();
                    var index = entityType.AddIndex(ordered.Select(c => c.Property).ToList(), group.Key);
                    index.IsUnique = ordered.Any(c => c.Attribute.IsUnique);
                }
            }
        }
    }
}
