/*
 * Checks that NewStyleViewModel's create command, run with an empty catalogue list and no
 * catalogue selected, never raises DialogClosed, so the dialog stays open.
 */
using System.Collections.Generic;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.ViewModels;
using BriveMex.Tests.DataModel;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.MainUI
{
    [TestClass]
    public class NewStyleViewModelTests
    {
        [TestMethod]
        public void CreateWithoutACatalogueKeepsTheDialogOpen()
        {
            // As EditSelectionPropertiesViewModel's AddStyleCommand opens the dialog when the
            // project has no catalogues.
            var services = new CommonUiServices(null, TestDatabase.Factory, null, null, null, null, null);
            // An empty style collection, so nothing clashes with a new style.
            var viewModel = new NewStyleViewModel(null, services, new StyleCollection { Styles = new List<Style>() });
            // The state the dialog is in when the project has no catalogues.
            viewModel.Catalogues = new List<FusionCatalogueVersion>();
            viewModel.Catalogue = null;
            var closed = false;
            // The flag flips only if the dialog reports that it closed.
            viewModel.DialogClosed += (sender, e) => closed = true;

            viewModel.CreateCommand.Execute(null);

            // Create did not close the dialog without a catalogue.
            Assert.IsFalse(closed);
        }
    }
}
