/*
 * Tests that DateRangeViewModel keeps the begin no later than the end by moving the other date,
 * raises a begin before EarliestDeliveryDate up to it, and shows a week-mode range inside one week
 * as a single week/year.
 */
using System;
using Common.UI.ViewModels;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.CommonUI
{
    [TestClass]
    [TestCategory("WindowsDesktop")]
    public class DateRangeViewModelTests
    {
        [TestMethod]
        public void BeginAfterTheEndMovesTheEndAlong()
        {
            var vm = new DateRangeViewModel();
            vm.DeliveryDateBegin = new DateTime(2026, 3, 2);
            vm.DeliveryDateEnd = new DateTime(2026, 3, 9);

            // 12 March is past the 9 March end, so the end is moved to 12 March.
            vm.DeliveryDateBegin = new DateTime(2026, 3, 12);

            Assert.AreEqual(new DateTime(2026, 3, 12), vm.DeliveryDateEnd);
        }

        [TestMethod]
        public void EndBeforeTheBeginPullsTheBeginBack()
        {
            var vm = new DateRangeViewModel();
            vm.DeliveryDateBegin = new DateTime(2026, 3, 10);

            vm.DeliveryDateEnd = new DateTime(2026, 3, 4);

            Assert.AreEqual(new DateTime(2026, 3, 4), vm.DeliveryDateBegin);
        }

        [TestMethod]
        public void BeginBeforeTheEarliestDateIsRaisedToIt()
        {
            var vm = new DateRangeViewModel { EarliestDeliveryDate = new DateTime(2026, 3, 10) };

            vm.DeliveryDateBegin = new DateTime(2026, 3, 8);

            Assert.AreEqual(new DateTime(2026, 3, 10), vm.DeliveryDateBegin);
        }

        [TestMethod]
        public void WeekRangeInTheSameWeekShowsOneWeek()
        {
            var vm = new DateRangeViewModel();
            // Week display is on by default.
            Assert.IsTrue(vm.ShowWeeks);
            vm.DeliveryDateBegin = new DateTime(2026, 3, 3);
            vm.DeliveryDateEnd = new DateTime(2026, 3, 5);

            // 3 and 5 March 2026 both fall in week 10, so it is shown once as week/year.
            Assert.AreEqual("10/2026", vm.Display);
        }
    }
}
