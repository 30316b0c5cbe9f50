/*
 * Attached LoadedCommand property for WPF. Setting an ICommand on a FrameworkElement makes each
 * Loaded event of that element execute the command with a null parameter.
 */
using System.Windows;
using System.Windows.Input;

namespace BriveMex.MainUI.Helpers
{
	public static class Commands
	{
		public static readonly DependencyProperty LoadedCommandProperty =
			DependencyProperty.RegisterAttached("LoadedCommand", typeof(ICommand), typeof(Commands), new PropertyMetadata(null, OnLoadedCommandChanged));

		private static void OnLoadedCommandChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
		{
			if (depObj is FrameworkElement element && e.NewValue is ICommand)
			{
				// Each change of the property adds another handler, and that handler keeps the
				// command it was set with.
				element.Loaded += (o, args) => { (e.NewValue as ICommand).Execute(null); };
			}
		}

		public static ICommand GetLoadedCommand(DependencyObject depObj)
		{
			return (ICommand)depObj.GetValue(LoadedCommandProperty);
		}

		public static void SetLoadedCommand(DependencyObject depObj, ICommand value)
		{
			depObj.SetValue(LoadedCommandProperty, value);
		}
	}
}
