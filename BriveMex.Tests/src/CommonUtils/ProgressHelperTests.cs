/*
 * Checks the progress helpers against recording fakes that store every status, value and finish
 * they receive. ProgressHelper.Create obtains its IProgress through the Services registry. The
 * first test therefore registers a RecordingProgress, reads the context it created through Last,
 * and unregisters in finally. DoNotParallelize keeps other tests from running while that
 * registration is in place. The second test wraps a RecordingContext directly in
 * ProgressContextWithMultipleStepsHelper.
 */
using System;
using System.Collections.Generic;
using Common.Utils.Progress;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using ZALRIRO.Common.Utils;

namespace BriveMex.Tests.CommonUtils
{
    [TestClass]
    [DoNotParallelize]
    public class ProgressHelperTests
    {
        private class RecordingContext : IProgressContext
        {
            public List<string> Statuses { get; } = new List<string>();
            public List<double> Values { get; } = new List<double>();
            public bool Finished { get; private set; }
            public string Title { get; set; }

            public void UpdateStatus(string status) => Statuses.Add(status);
            public void UpdateProgress(double progress) => Values.Add(progress);
            public void Finish() => Finished = true;
            public bool Canceled => false;
            public bool IsCancelButtonVisible => false;
            public bool CancelForced => false;
        }

        private class RecordingProgress : IProgress
        {
            public RecordingContext Last { get; private set; }

            /// <summary>
            /// Each creation overload replaces Last, so the test sees only the most recently
            /// created context.
            /// </summary>
            public IProgressContext CreateNewProgress() => Last = new RecordingContext();
            public IProgressContext CreateNewProgress(string title, bool isCancelButtonVisible = false) => Last = new RecordingContext { Title = title };
            public IProgressContext CreateNewProgress(string title, string caption, bool isCancelButtonVisible = false, TimeSpan? forceCancelTime = null) => Last = new RecordingContext { Title = title };
            public void Show(IProgressContext progressContext) { }
        }

        [TestMethod]
        public void ProgressHelperReportsWholePercentsOnlyWhenTheyChange()
        {
            var progress = new RecordingProgress();
            Services.Register<IProgress>(progress);
            try
            {
                var helper = ProgressHelper.Create("Importing");
                var context = progress.Last;
                Assert.AreEqual("Importing", context.Title);
                // Created on hold: an empty status and an indeterminate bar.
                CollectionAssert.AreEqual(new[] { "" }, context.Statuses);
                CollectionAssert.AreEqual(new[] { -1.0 }, context.Values);

                // Worked through: step 1 is 1/300 = 0.33 %, step 2 is 0.67 % and step 3 is 1 %.
                // Whole percents drop the fraction, so only step 3 changes the reported value.
                helper.TotalSteps = 300;
                // ShowSteps appends the (current/total) count to each status.
                helper.ShowSteps = true;
                helper.Start();
                helper.NextStep();
                helper.NextStep();
                helper.NextStep();
                // Start adds no entry of its own, and Finish marks the context finished without a
                // further status or value.
                helper.Finish();

                // Steps 1 and 2 both give 0 %, so step 2 reports nothing.
                CollectionAssert.AreEqual(new[] { "", "0 % (1/300)", "1 % (3/300)" }, context.Statuses);
                CollectionAssert.AreEqual(new[] { -1.0, 0, 1 }, context.Values);
                Assert.IsTrue(context.Finished);
            }
            finally
            {
                Services.Unregister<IProgress>();
            }
        }

        [TestMethod]
        public void MultipleStepsHelperWeighsEachStep()
        {
            var context = new RecordingContext();
            var helper = new ProgressContextWithMultipleStepsHelper(context, 1, 3);

            helper.CurStep = 1;
            helper.UpdateProgress(50);
            // A negative input is expected to show up as -1, the indeterminate value.
            helper.UpdateProgress(-5);
            helper.CurStep = 2;
            helper.UpdateProgress(10);
            ((IProgressContext)helper).Finish();

            CollectionAssert.AreEqual(new[] { 62.5, -1, 100 }, context.Values);
            // The wrapped context stays open for its owner to finish.
            Assert.IsFalse(context.Finished);
        }
    }
}
