// Stand-in for Toolbelt's [IndexColumn] attribute (Toolbelt.EntityFrameworkCore.IndexAttribute), which no registry here serves.
using System;

namespace Toolbelt.ComponentModel.DataAnnotations.Schema.V5
{
    /// <summary>
    /// Marks a property as a column of a database index. Properties sharing a Name form one
    /// index, in Order; without a Name the property gets an index of its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class IndexColumnAttribute : Attribute
    {
        public string Name { get; }
        public int Order { get; }
        public bool IsUnique { get; set; }

        public IndexColumnAttribute() { }

        public IndexColumnAttribute(string name, int order = 0)
        {
            Name = name;
            Order = order;
        }
    }
}
