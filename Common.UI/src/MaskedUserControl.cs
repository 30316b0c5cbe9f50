/*
 * User control that, when IsMasked is set, dims the rest of its window with a half-transparent
 * black overlay in which a hole is cut over the control's own area. On first load it builds a
 * large canvas holding a path of a big rectangle minus the control's rectangle, adds it to the
 * window's root Panel, and listens weakly to the window's layout and size events so the hole
 * follows the control. The overlay's visibility comes from a multi-binding on the control's state.
 * Unloading removes the canvas from the window, and a later load puts the same canvas back.
 * Ctrl+Tab presses are swallowed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Input;

// ReSharper disable once CheckNamespace
namespace Common.UI
{
    public class MaskedUserControl : UserControl
    {
        public MaskedUserControl()
        {
            // In the designer no handlers are hooked, so no mask is ever built there.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            Loaded += EditorUserControlBase_Loaded;
            Unloaded += EditorUserControlBase_Unloaded;
            PreviewKeyDown += EditorUserControlBase_PreviewKeyDown;
        }

        private void EditorUserControlBase_Unloaded(object sender, RoutedEventArgs e)
        {
            // The mask is taken off the window here and added back when the control is loaded again.
            var destinationPanel = _window?.Content as Panel;
            if ((destinationPanel != null))
            {
                destinationPanel.Children.Remove(_canvasMask);
            }
        }

        public bool IsMasked
        {
            get
            {
                // Off the UI thread the getter blocks on Application.Current's dispatcher at
                // Background priority until the value is read there.
                if (!this.Dispatcher.CheckAccess()) //Falls BindungY schnell/oft wechselt, bekomme ich sonst Cross-Threat-Exceptions.
                    return (bool)Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Windows.Threading.DispatcherOperationCallback(_ => GetValue(IsMaskedProperty)), IsMaskedProperty);
                else
                    return (bool)GetValue(IsMaskedProperty);
            }
            set
            {
                // Off the UI thread the setter only posts the change, so the caller returns before
                // the value is actually set.
                if (!this.Dispatcher.CheckAccess()) //Falls BindungY schnell/oft wechselt, bekomme ich sonst Cross-Threat-Exceptions.
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.SendOrPostCallback(_ => SetValue(IsMaskedProperty, value)), value);
                else
                    SetValue(IsMaskedProperty, value);
            }
        }

        /// <summary>
        /// Defaults to false; the callback does nothing, and the overlay reacts through its
        /// multi-binding instead.
        /// </summary>
        public static readonly DependencyProperty IsMaskedProperty = DependencyProperty.Register("IsMasked", typeof(bool), typeof(MaskedUserControl), new PropertyMetadata(false, IsMaskedChanged));

        protected static void IsMaskedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The window, the hole's geometry and the overlay canvas are all set on first load and
        /// kept for later loads.
        /// </summary>
        private Window _window;
        RectangleGeometry _rectangleGeometry;
        Canvas _canvasMask;

        private void EditorUserControlBase_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Any Ctrl+Tab is marked handled before children see it, whether Shift is held or not.
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0 && e.Key == Key.Tab)
            {
                e.Handled = true;
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Control) != 0 && (Keyboard.Modifiers & ModifierKeys.Shift) != 0 && e.Key == Key.Tab)
            {
                e.Handled = true;
            }
        }

        bool _initializedAlready = false;

        void EditorUserControlBase_Loaded(object sender, RoutedEventArgs e)
        {
            // After the first load only the existing canvas is re-attached and its visibility
            // binding refreshed.
            if (_initializedAlready)
            {
                var panel = _window?.Content as Panel;
                if (panel != null && !panel.Children.Contains(_canvasMask))
                    panel.Children.Add(_canvasMask);
                // IsLoaded raises no change and was still false when IsVisible came back, so the
                // mask's visibility is worked out again now.
                BindingOperations.GetMultiBindingExpression(_canvasMask, VisibilityProperty)?.UpdateTarget();
                return;
            }

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                IsMasked = false;
            }

            // The canvas must exist first, because UpdateMask writes into the rectangle geometry
            // CreateTheCanvas creates.
            _canvasMask = CreateTheCanvas();
            UpdateMask();

            // Without a window no events are hooked and the canvas is never added, so no mask
            // appears.
            _window = Window.GetWindow(this);
            if (_window != null)
            {
                // Weak handlers keep the window from holding this control alive. LayoutUpdated
                // fires after every layout pass, so the hole is recomputed often.
                WeakEventManager<Window, EventArgs>.AddHandler(_window, "LayoutUpdated", Window_LayoutUpdated);
                WeakEventManager<Window, SizeChangedEventArgs>.AddHandler(_window, "SizeChanged", Window_SizeChanged);
                WeakEventManager<Window, CancelEventArgs>.AddHandler(_window, "Closing", OnWindowClosing);
                WeakEventManager<Window, EventArgs>.AddHandler(_window, "Closed", Window_Closed);

                this.SizeChanged += MaskedUserControl_SizeChanged;

                var destinationPanel = _window.Content as Panel;
                if ((destinationPanel != null))
                {
                    destinationPanel.Children.Add(_canvasMask);
                }
            }

            _initializedAlready = true;
        }

        /// <summary>
        /// Once the window closes the control drops its own handlers, so later Loaded events no
        /// longer re-attach the mask.
        /// </summary>
        void Window_Closed(object sender, EventArgs e)
        {
            Loaded -= EditorUserControlBase_Loaded;
            Unloaded -= EditorUserControlBase_Unloaded;
            PreviewKeyDown -= EditorUserControlBase_PreviewKeyDown;
        }

        void Window_LayoutUpdated(object sender, EventArgs e)
        {
            UpdateMask();
        }

        void MaskedUserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateMask();
        }

        void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateMask();
        }

        protected virtual void OnWindowClosing(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Converts the control's state into the overlay's visibility for the multi-binding set up
        /// in CreateTheCanvas.
        /// </summary>
        private class MaskVisibilityConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The state is read from the control passed as parameter, and the bound values
                // only trigger a new evaluation.
                var usc = (MaskedUserControl)parameter;

                // The mask shows only when all four hold; masked but with the control Collapsed,
                // for example, gives Collapsed.
                if (usc.IsVisible == false || usc.IsLoaded == false || usc.IsMasked == false || usc.Visibility != Visibility.Visible)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }

            /// <summary>
            /// Every target gets Binding.DoNothing, so nothing is ever written back to the control.
            /// </summary>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                var values = new object[targetTypes.Length];
                for (var i = 0; i < targetTypes.Length; i++)
                {
                    values[i] = Binding.DoNothing;
                }
                return values;
            }
        }

        /// <summary>
        /// Moves the hole onto the control's bounds in window coordinates and sets Tab handling by
        /// the mask state.
        /// </summary>
        private void UpdateMask()
        {
            var relativePoint = TranslatePoint(new Point(0, 0), Window.GetWindow(this));
            var topLeft = new Point(relativePoint.X, relativePoint.Y);
            // A control at (100, 50) in the window, 200 wide and 80 high, gives the hole Rect(100,
            // 50)–(300, 130).
            var bottomRight = new Point(topLeft.X + this.ActualWidth, topLeft.Y + this.ActualHeight);
            _rectangleGeometry.Rect = new Rect(topLeft, bottomRight);

            // While masked, Tab cycles within the control instead of leaving it.
            if (IsMasked)
            {
                KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Cycle);
            }
            else
            {
                KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Continue);
            }
        }

        private Canvas CreateTheCanvas()
        {
            // A 40000 by 40000 canvas covers any usual window; it starts hidden until the binding
            // decides.
            Canvas canvas = new Canvas { Width = 40000, Height = 40000, Visibility = Visibility.Hidden };
            Path p = new Path { StrokeThickness = 0, Fill = Brushes.Black, Opacity = 0.5 };
            canvas.Children.Add(p);

            CombinedGeometry combinedGeometry = new CombinedGeometry();
            // Exclude takes Geometry2 out of Geometry1, leaving the hole in the dark area.
            combinedGeometry.GeometryCombineMode = GeometryCombineMode.Exclude;

            combinedGeometry.Geometry1 = new RectangleGeometry(new Rect(0, 0, 40000, 40000));
            combinedGeometry.Geometry2 = new RectangleGeometry(new Rect());

            // The inner rectangle is kept so UpdateMask can move the hole without rebuilding the
            // path.
            _rectangleGeometry = combinedGeometry.Geometry2 as RectangleGeometry;
            p.Data = combinedGeometry;

            // A ZIndex of 50 draws the canvas above panel children with a lower ZIndex.
            Panel.SetZIndex(canvas, 50);

            // These four bindings only make the converter run again when one of them changes; it
            // reads the state from the control passed as parameter.
            var bindingLoaded = new Binding { Source = this, Path = new PropertyPath("IsLoaded") };
            var bindingMasked = new Binding { Source = this, Path = new PropertyPath("IsMasked") };
            var bindingVisibility = new Binding { Source = this, Path = new PropertyPath("Visibility") };
            var bindingIsVisible = new Binding { Source = this, Path = new PropertyPath("IsVisible") };
            MultiBinding multiBinding = new MultiBinding();
            multiBinding.Bindings.Add(bindingMasked);
            multiBinding.Bindings.Add(bindingLoaded);
            multiBinding.Bindings.Add(bindingVisibility);
            multiBinding.Bindings.Add(bindingIsVisible);
            multiBinding.Converter = new MaskVisibilityConverter();
            multiBinding.ConverterParameter = this;
            canvas.SetBinding(VisibilityProperty, multiBinding);

            return canvas;
        }
    }
}
