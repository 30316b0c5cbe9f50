using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using BriveMex.DataModel.Helpers;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace BriveMex.DataModel.Entities;

/// <summary>
/// Adds custom field access to entities that derive from it.
/// </summary>
public abstract class ExtendedEntityBase<TEntity> : EntityBase<TEntity> where TEntity : EntityBase
{
    private readonly Lazy<CustomFieldContainer> _lazyCustomFieldContainer;

    [NotMapped]
    [IgnoreDataMember]
    public CustomFieldContainer CustomFieldContainer => _lazyCustomFieldContainer.Value;

    [NotMapped]
    [IgnoreDataMember]
    [Browsable(false)]
    public object CF => new DynamicCustomFieldContainer(CustomFieldContainer);

    public ExtendedEntityBase()
    {
        // The container is built on first access, using the entity's active context at that time.
        // Before a context tracks the entity the build fails; that failure is not kept, so the
        // next access once the entity is tracked builds it.
        _lazyCustomFieldContainer = new(() => new CustomFieldContainer(this, DataContext.GetActiveContext<TEntity>(this), false), System.Threading.LazyThreadSafetyMode.PublicationOnly);
    }

    /// <summary>
    /// Skips unmapped properties, references to TEntity subtypes, and generic properties whose
    /// first type argument is such a subtype.
    /// </summary>
    public static bool ExcludeProperty(PropertyInfo pi)
    {
        return
            pi.GetCustomAttribute(typeof(NotMappedAttribute)) != null ||
            pi.PropertyType.IsSubclassOf(typeof(TEntity)) ||
            pi.PropertyType.GenericTypeArguments.Count() > 0 && pi.PropertyType.GenericTypeArguments[0].IsSubclassOf(typeof(TEntity));
    }

    public static CustomFieldContainer GetCustomFieldContainer(IDataContext context)
    {
        return new CustomFieldContainer(typeof(TEntity), context);
    }

    /// <summary>
    /// Builds a fresh container on each call for the given context, unlike the cached
    /// CustomFieldContainer.
    /// </summary>
    public CustomFieldContainer GetCustomFields(IDataContext context)
    {
        return new CustomFieldContainer(this, context, true);
    }
}
