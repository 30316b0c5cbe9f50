/*
 * Maps the 0–100 progress of one step in a multi-step operation onto the overall progress of a
 * wrapped progress context, weighting each step by the number given for it. The caller advances
 * CurStep between steps and reports per-step progress. Status, cancellation and cancel-button
 * state pass straight through to the wrapped context, while Finish is not forwarded.
 */
using System;
using System.Linq;
using Common.Utils.Properties;
using ZALRIRO.Common.Utils;

namespace Common.Utils.Progress
{
    public class ProgressContextWithMultipleStepsHelper : IProgressContext
    {
        readonly double[] _stepWeights;

        public ProgressContextWithMultipleStepsHelper(IProgressContext? progressContext, params double[] stepWeights)
        {
            _stepWeights = stepWeights;

            if (progressContext == null)
                throw new ArgumentNullException(nameof(progressContext));

            ProgressContext = progressContext;
        }

        public void UpdateStatus(string status)
        {
            ProgressContext.UpdateStatus(status);
        }

        public IProgressContext ProgressContext { get; private set; }

        public int CurStep { get; set; }

        #region Implementation of IProgressContext

        public void UpdateProgress(double progress)
        {
            // A negative value is passed on as -1; once CurStep runs past the last weight,
            // progress is reported as 100.
            if (progress < 0)
            {
                ProgressContext.UpdateProgress(-1);
                return;
            }

            if (CurStep >= _stepWeights.Length)
            {
                ProgressContext.UpdateProgress(100);
                return;
            }

            double totalWeight = _stepWeights.Sum();
            double prevStepsWeight = _stepWeights.Take(CurStep).Sum();

            // With weights 1 and 3, step 1 at 50% gives (1 + 50 × 3 / 100) / 4 = 0.625, reported
            // as 62.5.
            double curWeight = progress * _stepWeights[CurStep] / 100;

            double totalProgressWeight = prevStepsWeight + curWeight;
            double updatedProgress = totalProgressWeight / totalWeight;

            // The cap keeps an input above 100 from reporting more than 100 overall.
            ProgressContext.UpdateProgress(Math.Min(updatedProgress * 100, 100));
        }

        #endregion

        #region Implementation of IProgressUpdater

        void IProgressContext.UpdateStatus(string status)
        {
            UpdateStatus(status);
        }

        #endregion

        #region Implementation of IProgressContext

        void IProgressContext.UpdateProgress(double progress)
        {
            UpdateProgress(progress);
        }

        void IProgressContext.Finish()
        {
        }

        bool IProgressContext.Canceled => ProgressContext.Canceled;

        bool IProgressContext.IsCancelButtonVisible => ProgressContext.IsCancelButtonVisible;

        bool IProgressContext.CancelForced => ProgressContext.CancelForced;

        #endregion
    }
}
