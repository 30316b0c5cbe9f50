namespace BriveMex.DataModel.Interfaces
{
    /// <summary>
    /// An entity that a user can lock for editing; LockedById is the holder, null when free.
    /// </summary>
    public interface ILockSupport
    {
        int? LockedById { get; set; }
    }
}
