namespace ZALRIRO.Common.Utils
{
    /// <summary>
    /// One progress display: a bar (0..100, -1 for indeterminate) and a status line.
    /// </summary>
    public interface IProgressContext
    {
        void UpdateStatus(string status);

        void UpdateProgress(double progress);

        void Finish();

        bool Canceled { get; }

        bool IsCancelButtonVisible { get; }

        bool CancelForced { get; }
    }
}
