/*
 * Raised when a concurrency conflict hits an entity whose row no longer exists in the database. It
 * carries the affected change-tracker entry.
 */
using System;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace Common.DataModel.Helpers
{
    public class EntityDeletedException : Exception
    {
        public EntityEntry Entry { get; }

        public EntityDeletedException(EntityEntry entry)
        {
            Entry = entry;
        }
    }
}
