/*
 * Declares a contract for reporting progress in counted steps through an IProgressContext, with
 * members to start, hold with a status text, advance one step, finish and see cancellation.
 */
namespace ZALRIRO.Common.Utils
{
    /// <summary>
    /// Step-wise progress over an IProgressContext.
    /// </summary>
    public interface IProgressUpdater
    {
        IProgressContext ProgressContext { get; }

        int TotalSteps { get; set; }

        int CurrentStep { get; }

        bool ShowSteps { get; set; }

        bool Canceled { get; }

        void Start();

        void Hold(string status = "");

        void NextStep();

        void Finish();
    }
}
