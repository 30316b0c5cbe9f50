// Stand-in for Telerik UI for WPF's RadRibbonWindow, which no registry here serves.
using System.Windows;

namespace Telerik.Windows.Controls
{
    /// <summary>The main window that hosts a ribbon.</summary>
    public class RadRibbonWindow : Window
    {
    }
}
