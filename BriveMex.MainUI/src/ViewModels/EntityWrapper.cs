using Common.DataModel.Models;

namespace BriveMex.MainUI.ViewModels
{
    /// <summary>
    /// An entity as an item of a selection list, which may also hold an empty item (a null Key):
    /// its Id is then 0 and its text empty.
    /// </summary>
    public class EntityWrapper<TEntity> where TEntity : EntityBase
    {
        public TEntity Key { get; }

        public int Id => Key?.Id ?? 0;

        public EntityWrapper(TEntity entity)
        {
            Key = entity;
        }

        public string Text => Key?.ToString() ?? string.Empty;

        public override string ToString() => Text;
    }
}
