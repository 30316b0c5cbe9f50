/*
 * Overlay that shows progress while IsLoading is true, blocks key presses in its window and keeps
 * Tab cycling inside itself. When loading ends it plays the StoryboardFade resource and hides once
 * that finishes. The show and fade steps run both in the CLR setter and in the property-changed
 * callback, since bindings and styles set the dependency property directly and only reach the
 * callback. The window's PreviewKeyDown is hooked on Loaded and unhooked on Unloaded, with a weak
 * reference for finding the window once the control has left it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media.Animation;
using System.Windows.Controls;

// ReSharper disable once CheckNamespace
namespace Common.UI
{
    public partial class LoadingControl : UserControl
    {
        /// <summary>
        /// Defaults to true, so the control starts out shown as loading.
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register("IsLoading", typeof(bool), typeof(LoadingControl),
                                                                                                  new UIPropertyMetadata(true, IsLoadingChanged));

        private void LoadingControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            var parentWindow = Window.GetWindow(this);
            parentWindow.PreviewKeyDown += LoadingControl_PreviewKeyDown;
            wiredWindow = new WeakReference(parentWindow);

            // Loaded while not loading hides the control at once, without a fade.
            if (!IsLoading)
                Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Holds the hooked window weakly so the control does not keep it alive; on Unloaded
        /// GetWindow may already return null.
        /// </summary>
        WeakReference wiredWindow;
        void LoadingControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            var parentWindow = Window.GetWindow(this) ?? wiredWindow.Target as Window;
            if (parentWindow != null)
            {
                parentWindow.PreviewKeyDown -= LoadingControl_PreviewKeyDown;
            }
        }

        void LoadingControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown tunnels from the window down, so while loading and shown every key in
            // the whole window is swallowed.
            if (IsLoading && this.IsLoaded && this.IsVisible)
            {
                e.Handled = true;
            }
        }

        public LoadingControl()
        {
            InitializeComponent();
            Loaded += LoadingControl_Loaded;
            Unloaded += LoadingControl_Unloaded;
        }

        /// <summary>
        /// The last fade started; it is stopped when loading turns on again so an unfinished fade
        /// does not carry on.
        /// </summary>
        Storyboard runningAnimation = null;

        /// <summary>
        /// Show of the circular progressbar is controlled with a boolean value
        /// </summary>
        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            // The steps below mirror OnLoadingChanged; SetValue then raises IsLoadingChanged,
            // which runs them again whenever the value changes.
            set
            {
                if (value)
                {
                    Focus();
                    KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Cycle);

                    ((Storyboard)FindResource("StoryboardFade")).Stop(this);

                    if (runningAnimation != null)
                        runningAnimation.Stop(this);

                    Opacity = 100;
                    Visibility = Visibility.Visible;
                }
                else
                {
                    KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Continue);

                    if (value != IsLoading)
                    {
                        var fadeStoryboard = (Storyboard)FindResource("StoryboardFade");
                        // Starting it as controllable lets the later Stop(this) calls halt it.
                        fadeStoryboard.Begin(this, true);
                        fadeStoryboard.Completed += (a, x) => this.Visibility = Visibility.Hidden;
                        runningAnimation = fadeStoryboard;
                    }
                }

                SetValue(IsLoadingProperty, value);
                // Commands re-evaluate their CanExecute, since their state may depend on loading.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Static callback that forwards the old and new values to the instance.
        /// </summary>
        private static void IsLoadingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as LoadingControl;
            if (control != null)
                control.OnLoadingChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        private void OnLoadingChanged(bool oldValue, bool newValue)
        {
            if (newValue)
            {
                Focus();
                KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Cycle);

                ((Storyboard)FindResource("StoryboardFade")).Stop(this);

                if (runningAnimation != null)
                    runningAnimation.Stop(this);

                Opacity = 100;
                Visibility = Visibility.Visible;
            }
            else
            {
                KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Continue);

                if (newValue != oldValue)
                {
                    var fadeStoryboard = (Storyboard)FindResource("StoryboardFade");
                    // The Completed handler hides the control only after the fade ends.
                    fadeStoryboard.Begin(this, true);
                    fadeStoryboard.Completed += (a, x) => this.Visibility = Visibility.Hidden;
                    runningAnimation = fadeStoryboard;
                }
            }
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Status text shown below the progress indicator, "Loading..." unless set.
        /// </summary>
        public static readonly DependencyProperty LoadingStatusProperty = DependencyProperty.Register("LoadingStatus", typeof(string), typeof(LoadingControl), new UIPropertyMetadata("Loading..."));

        /// <summary>
        /// The messages below the circular progressbar
        /// </summary>
        public string LoadingStatus
        {
            get => (string)GetValue(LoadingStatusProperty);
            set => SetValue(LoadingStatusProperty, value);
        }
    }
}
