/*
 * Stores one recorded event: a text payload, event and entity type names, the entity Id, and an
 * optional user Id.
 */
using Common.DataModel.Models;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriveMex.DataModel.Entities;

public class EventHistory : EntityBase<EventHistory>
{
    public virtual string Data { get; set; }
    public virtual string EventType { get; set; }
    public virtual string EntityType { get; set; }
    public virtual int EntityId { get; set; }
    public virtual int? UserId { get; set; }
}
