/*
 * Wraps entities in EntityWrapper, either one at a time or a whole list, returning a new list with
 * one wrapper per entity in the same order.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DataModel.Models;
using BriveMex.MainUI.ViewModels;

namespace BriveMex.MainUI.Helpers
{
    public static class Extensions
    {
        public static EntityWrapper<TEntity> ToEntityWrapper<TEntity>(this TEntity entity)
            where TEntity : EntityBase
        {
            return new EntityWrapper<TEntity>(entity);
        }
        public static List<EntityWrapper<TEntity>> ToEntityWrapper<TEntity>(this List<TEntity> entities)
            where TEntity : EntityBase
        {
            return entities.Select(x => new EntityWrapper<TEntity>(x)).ToList();
        }
    }
}
