// Stand-in for Telerik UI for WPF's docking (RadDocking, split containers, pane groups, panes), which no registry here serves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Telerik.Windows.Controls.Docking;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Lays out split containers around a document host. Dragging a pane raises PreviewShowCompass;
    /// SaveLayout/LoadLayout keep which panes are shown, keyed by their header.
    /// </summary>
    public class RadDocking : ItemsControl
    {
        public static readonly DependencyProperty DocumentHostProperty =
            DependencyProperty.Register(nameof(DocumentHost), typeof(object), typeof(RadDocking), new PropertyMetadata(null));

        public event EventHandler<PreviewShowCompassEventArgs> PreviewShowCompass;

        public object DocumentHost
        {
            get => GetValue(DocumentHostProperty);
            set => SetValue(DocumentHostProperty, value);
        }

        public IEnumerable<RadPane> Panes
        {
            get
            {
                var containers = Items.OfType<RadSplitContainer>().ToList();
                if (DocumentHost is RadSplitContainer host)
                    containers.Insert(0, host);
                return containers.SelectMany(c => c.EnumeratePanes());
            }
        }

        /// <summary>Raises PreviewShowCompass for a pane dragged over a group (or the root, with no group); false when cancelled.</summary>
        public bool RaisePreviewShowCompass(object draggedElement, RadPaneGroup targetGroup)
        {
            var args = new PreviewShowCompassEventArgs(draggedElement, targetGroup, new Compass());
            PreviewShowCompass?.Invoke(this, args);
            return !args.Canceled;
        }

        public void SaveLayout(Stream destination)
        {
            var root = new XElement("RadDocking",
                Panes.Select(p => new XElement("RadPane",
                    new XAttribute("Header", p.Header?.ToString() ?? string.Empty),
                    new XAttribute("IsHidden", p.IsHidden))));
            root.Save(destination);
        }

        public void LoadLayout(Stream source)
        {
            var root = XElement.Load(source);
            var panes = Panes.ToList();
            foreach (var element in root.Elements("RadPane"))
            {
                var header = (string)element.Attribute("Header");
                var pane = panes.FirstOrDefault(p => (p.Header?.ToString() ?? string.Empty) == header);
                if (pane != null)
                    pane.IsHidden = (bool)element.Attribute("IsHidden");
            }
        }
    }

    /// <summary>A docked area holding pane groups (or further split containers).</summary>
    public class RadSplitContainer : ItemsControl
    {
        public static readonly DependencyProperty InitialPositionProperty =
            DependencyProperty.Register(nameof(InitialPosition), typeof(DockState), typeof(RadSplitContainer), new PropertyMetadata(DockState.DockedLeft));

        public DockState InitialPosition
        {
            get => (DockState)GetValue(InitialPositionProperty);
            set => SetValue(InitialPositionProperty, value);
        }

        public IEnumerable<RadPane> EnumeratePanes()
        {
            foreach (var item in Items)
            {
                if (item is RadPaneGroup group)
                {
                    foreach (var pane in group.Items.OfType<RadPane>())
                        yield return pane;
                }
                else if (item is RadSplitContainer inner)
                {
                    foreach (var pane in inner.EnumeratePanes())
                        yield return pane;
                }
                else if (item is RadPane pane)
                {
                    yield return pane;
                }
            }
        }
    }

    /// <summary>A group of panes shown as tabs.</summary>
    public class RadPaneGroup : TabControl
    {
    }

    /// <summary>A pane: a tab of a pane group that can be hidden.</summary>
    public class RadPane : TabItem
    {
        public static readonly DependencyProperty IsHiddenProperty =
            DependencyProperty.Register(nameof(IsHidden), typeof(bool), typeof(RadPane), new PropertyMetadata(false, OnIsHiddenChanged));

        public bool IsHidden
        {
            get => (bool)GetValue(IsHiddenProperty);
            set => SetValue(IsHiddenProperty, value);
        }

        public bool CanUserClose { get; set; } = true;

        public bool CanFloat { get; set; } = true;

        private static void OnIsHiddenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadPane)d).Visibility = (bool)e.NewValue ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
