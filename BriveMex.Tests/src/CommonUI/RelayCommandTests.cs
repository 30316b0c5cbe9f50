/*
 * Checks RelayCommand and RelayCommand<T>: a typed command passes its object parameter on to both
 * its predicate and its action, and a command built without a predicate reports itself enabled.
 * The non-generic case carries the WindowsDesktop category so test runs can filter it out.
 */
using System;
using Common.UI.MVVM;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.CommonUI
{
    [TestClass]
    public class RelayCommandTests
    {
        [TestMethod]
        public void TypedCommandAsksItsPredicateWithTheParameter()
        {
            string executed = null;
            var command = new RelayCommand<string>(s => executed = s, s => s == "go");

            Assert.IsFalse(command.CanExecute((object)"stop"));
            Assert.IsTrue(command.CanExecute((object)"go"));
            command.Execute((object)"go");
            Assert.AreEqual("go", executed);
        }

        [TestMethod]
        public void TypedCommandWithoutPredicateIsAlwaysEnabledAndNeedsAnAction()
        {
            Assert.IsTrue(new RelayCommand<int>(i => { }).CanExecute(3));
            // A null action is refused at construction, with exactly ArgumentNullException and not
            // a subclass.
            Assert.ThrowsExactly<ArgumentNullException>(() => new RelayCommand<int>(null));
        }

        [TestMethod]
        [TestCategory("WindowsDesktop")]
        public void CommandAsksItsPredicate()
        {
            var enabled = false;
            var command = new RelayCommand(o => { }, o => enabled);

            Assert.IsFalse(command.CanExecute(null));
            enabled = true;
            Assert.IsTrue(command.CanExecute(null));
            Assert.IsTrue(new RelayCommand(o => { }).CanExecute(null));
        }
    }
}
