/*
 * Attaches a context-menu behavior typed to FusionCatalogueViewModel to the grid named Grid.
 */
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using Telerik.Windows.Controls;
using BriveMex.MainUI.Attached;
using BriveMex.MainUI.ViewModels;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for FusionCatalogueManagerView.xaml
    /// </summary>
    public partial class FusionCatalogueManagerView : UserControl
    {
        public FusionCatalogueManagerView()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates this.Grid.
            Interaction.GetBehaviors(this.Grid).Add(new ContextMenuBehavior<FusionCatalogueViewModel>());
        }
    }
}
