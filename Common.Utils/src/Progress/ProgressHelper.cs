/*
 * Drives a progress display as a count of equal steps. Create obtains a progress context from the
 * IProgress service and puts it on hold. The caller then sets TotalSteps, and Start and NextStep
 * turn the step number into a percentage and status text. Progress and status are pushed only when
 * the whole-number percentage changes.
 */
using System;
using ZALRIRO.Common.Utils;

namespace Common.Utils.Progress
{
    public class ProgressHelper : IProgressUpdater
    {
        int _oldProgress;

        ProgressHelper(IProgressContext progressContext)
        {
            ProgressContext = progressContext;

            TotalSteps = 0;
            CurrentStep = 1;
            // A computed percentage is never -1 for a positive TotalSteps, so the first update is
            // always pushed.
            _oldProgress = -1;
            ShowSteps = false;
        }

        public IProgressContext ProgressContext { get; private set; }

        public int TotalSteps { get; set; }

        public int CurrentStep { get; private set; }

        public bool ShowSteps { get; set; }

        public void Start()
        {
            UpdateCurrent(1);
        }

        public void Hold(string status = "")
        {
            ProgressContext.UpdateStatus(status);
            ProgressContext.UpdateProgress(-1);
        }

        public void NextStep()
        {
            UpdateCurrent(CurrentStep + 1);
        }

        public void Finish()
        {
            ProgressContext.Finish();
        }

        public bool Canceled
        {
            get
            {
                return ProgressContext.Canceled;
            }
        }

        public static ProgressHelper Create(string title, bool isCancelButtonVisible = false)
        {
            var progressContext = Services.Get<IProgress>().CreateNewProgress(title, title, isCancelButtonVisible);
            var res = new ProgressHelper(progressContext);
            res.Hold();
            return res;
        }

        void UpdateCurrent(int currentStep)
        {
            CurrentStep = currentStep;
            // TotalSteps must be set before Start or NextStep because it is the divisor; integer
            // division truncates, so step 1 of 3 gives 33.
            var newProgress = CurrentStep*100/TotalSteps;
            if (newProgress != _oldProgress)
            {
                _oldProgress = newProgress;
                var status = string.Empty;
                if (ShowSteps) 
                    status = string.Format("{0} % ({1}/{2})", newProgress, CurrentStep, TotalSteps);
                else
                    status = string.Format("{0} %", newProgress);
                ProgressContext.UpdateStatus(status);
                ProgressContext.UpdateProgress(newProgress);
            }
        }
    }
}
