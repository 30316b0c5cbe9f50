/*
 * Tests ViewModelBaseExtension through a small view model and an ObjectSelectorComboBox. They
 * check that the OK command follows the selection, that property chains raise each dependent once,
 * and that Refresh runs OnRefresh on the thread pool while busy. They also check that Refresh
 * calls back afterwards and that two refreshes of one view model run one after the other. A gate
 * task lets a test hold OnRefresh open and look at the state mid-refresh.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.UITelerik.Classes;
using Common.UITelerik.Dialogs;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.UITelerik
{
    [TestClass]
    public class ViewModelBaseExtensionTests
    {
        /// <summary>
        /// A view model whose Total depends on Price, and Label on Total, the way BriveMex.MainUI's view models
        /// chain their computed properties.
        /// </summary>
        private class PricedViewModel : ViewModelBaseExtension
        {
            /// <summary>
            /// Until this task completes, OnRefresh cannot return, so tests can observe IsBusy and
            /// overlapping calls.
            /// </summary>
            private readonly Task _gate;

            public PricedViewModel(Task gate = null)
            {
                // Without a gate, OnRefresh finishes at once.
                _gate = gate ?? Task.CompletedTask;
                AddPropertyChain(nameof(Price), nameof(Total));
                // Total also lists Price, closing a cycle with the chain above.
                AddPropertyChain(nameof(Total), nameof(Label), nameof(Price));
            }

            public int Price { get; set; }
            public int Total => Price * 2;
            public string Label => "Total " + Total;

            public bool RefreshedOnPool { get; private set; }
            public bool BusyDuringRefresh { get; private set; }
            public bool? MinorRefresh { get; private set; }

            protected override async Task OnRefresh(bool minorRefresh)
            {
                // Recorded before the await, so it reflects the thread OnRefresh began on.
                RefreshedOnPool = Thread.CurrentThread.IsThreadPoolThread;
                BusyDuringRefresh = IsBusy;
                MinorRefresh = minorRefresh;
                await _gate;
            }
        }

        [TestMethod]
        public void ComboBoxSelectorReEvaluatesOkWhenTheSelectionChanges()
        {
            var selector = new ObjectSelectorComboBox<string>("Pick", new[] { "a", "b" }, null);
            var vm = selector.ViewModel;
            int okChanges = 0;
            vm.OkCommand.CanExecuteChanged += (s, e) => okChanges++;

            // With no selection, OK cannot run.
            Assert.IsFalse(vm.OkCommand.CanExecute(null));
            vm.SelectedObject = "b";

            // Setting the selection raises CanExecuteChanged exactly once.
            Assert.AreEqual(1, okChanges);
            Assert.IsTrue(vm.OkCommand.CanExecute(null));

            bool closed = false;
            vm.RequestClose += (s, e) => closed = true;
            // OK closes the dialog, sets DialogResult true and hands the chosen object to the
            // selector.
            vm.OkCommand.Execute(null);
            Assert.IsTrue(closed);
            Assert.AreEqual(true, vm.DialogResult);
            Assert.AreEqual("b", selector.SelectedObject);
        }

        [TestMethod]
        public void PropertyChainRaisesEachDependentOnceEvenAroundACycle()
        {
            var vm = new PricedViewModel();
            var raised = new List<string>();
            vm.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            vm.OnPropertyChanged(nameof(PricedViewModel.Price));

            // Each name appears once, in chain order; Price is not raised a second time, although
            // Total lists it.
            CollectionAssert.AreEqual(new[] { "Price", "Total", "Label" }, raised);
        }

        [TestMethod]
        public async Task RefreshRunsOnThePoolWhileBusyAndThenCallsBack()
        {
            var gate = new TaskCompletionSource<bool>();
            var vm = new PricedViewModel(gate.Task);
            bool calledBack = false;

            var refresh = vm.Refresh(minorRefresh: true, callback: () => calledBack = true);
            // Polls until OnRefresh has recorded its argument, which means it is running and
            // waiting on the gate.
            while (vm.MinorRefresh == null)
                await Task.Delay(5);

            Assert.IsTrue(vm.IsBusy);
            Assert.IsFalse(calledBack);
            // Releasing the gate lets OnRefresh finish, and only then do IsBusy clear and the
            // callback run.
            gate.SetResult(true);
            await refresh;

            Assert.IsTrue(vm.BusyDuringRefresh);
            Assert.AreEqual(true, vm.MinorRefresh);
            Assert.IsTrue(vm.RefreshedOnPool);
            Assert.IsFalse(vm.IsBusy);
            Assert.IsTrue(calledBack);
        }

        [TestMethod]
        public async Task RefreshesOfOneViewModelDoNotOverlap()
        {
            var gate = new TaskCompletionSource<bool>();
            var vm = new PricedViewModel(gate.Task);

            var first = vm.Refresh(busyIndicator: false);
            var second = vm.Refresh(busyIndicator: false, minorRefresh: true);
            // Gives the second refresh time to start if nothing held it back.
            await Task.Delay(50);

            // The second refresh waits for RefreshLock, so OnRefresh has run only once.
            Assert.AreEqual(false, vm.MinorRefresh);
            gate.SetResult(true);
            await Task.WhenAll(first, second);
            // After the release the second refresh ran and set MinorRefresh to true, so it ran
            // after the first rather than being dropped.
            Assert.AreEqual(true, vm.MinorRefresh);
        }
    }
}
