/*
 * Pairs a label column with a control column in the LayoutRoot grid, showing a view or edit
 * control next to a text. When a caller sets ColumnDefinitionText or ColumnDefinitionControl, the
 * matching grid column is swapped for a new definition built from the supplied width and shared
 * size group. This lets several instances line up their columns.
 */
using System.Windows;
using System.Windows.Controls;
using Common.UI.Helpers;

namespace Common.UI.Controls
{
    /// <summary>
    /// Interaction logic for ViewEditControl.xaml
    /// </summary>
    public partial class ViewEditControl : UserControl
    {
        public static readonly DependencyProperty ColumnDefinitionTextProperty    =     UIHelper.RegisterDependencyProperty(null, nameof(ColumnDefinitionTextProperty));
        public static readonly DependencyProperty ColumnDefinitionControlProperty =     UIHelper.RegisterDependencyProperty(null, nameof(ColumnDefinitionControlProperty));
        public static readonly DependencyProperty ViewControlProperty =                 UIHelper.RegisterDependencyProperty(null, nameof(ViewControlProperty));
        public static readonly DependencyProperty EditControlProperty =                 UIHelper.RegisterDependencyProperty(null, nameof(EditControlProperty));
        public static readonly DependencyProperty TextProperty =                  UIHelper.RegisterDependencyProperty(null, nameof(TextProperty));
        
        public ColumnDefinition  ColumnDefinitionText
        {
            get { return (ColumnDefinition)GetValue(ColumnDefinitionTextProperty); }
            set { SetValue(ColumnDefinitionTextProperty, value); }
        }

        public ColumnDefinition  ColumnDefinitionControl
        {
            get { return (ColumnDefinition)GetValue(ColumnDefinitionControlProperty); }
            set { SetValue(ColumnDefinitionControlProperty, value); }
        }
        

        public object ViewControl
        {
            get { return GetValue(ViewControlProperty); }
            set { SetValue(ViewControlProperty, value); }
        }

        public object EditControl
        {
            get { return GetValue(EditControlProperty); }
            set { SetValue(EditControlProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ViewEditControl()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // A case matches only if the registered property name equals the CLR property name
            // used in nameof.
            switch (e.Property.Name)
            {
                case (nameof(ColumnDefinitionText)):
                    // LayoutRoot must already have a first column to remove.
                    LayoutRoot.ColumnDefinitions.RemoveAt(0);
                    // Only Width and SharedSizeGroup are copied into a new definition; the
                    // caller's object is never placed in this grid.
                    ColumnDefinition colDef = new ColumnDefinition() { Width = ColumnDefinitionText.Width, SharedSizeGroup = ColumnDefinitionText.SharedSizeGroup };
                    LayoutRoot.ColumnDefinitions.Insert(0, colDef);
                    break;
                case (nameof(ColumnDefinitionControl)):
                    // This needs at least two columns. Add appends the new definition, so it
                    // returns to the second slot only when the grid has exactly two columns.
                    LayoutRoot.ColumnDefinitions.RemoveAt(1);
                    ColumnDefinition colDef2 = new ColumnDefinition() { Width = ColumnDefinitionControl.Width, SharedSizeGroup = ColumnDefinitionControl.SharedSizeGroup };
                    LayoutRoot.ColumnDefinitions.Add(colDef2);
                    break;
            }
            
            // The base call keeps normal dependency property change handling for every property,
            // including the two handled here.
            base.OnPropertyChanged(e);
        }

    }
}
