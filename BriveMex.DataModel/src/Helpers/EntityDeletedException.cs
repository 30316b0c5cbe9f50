/*
 * An exception that carries the EF Core EntityEntry of the entity involved, so a handler can
 * inspect its state and values.
 */
using System;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace BriveMex.DataModel.Helpers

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
